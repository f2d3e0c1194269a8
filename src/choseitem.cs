/*
 * A component holding a choice's type, id and count.
 */
using UnityEngine;

// 选项的数据
public class choseitem : MonoBehaviour
{
    public string type;
    public string id;
    public int num;
}
