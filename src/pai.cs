/*
 * Holds one playing card's suit, rank and swap mark on a Unity component.
 */
using UnityEngine;

// 一张扑克牌
public class pai : MonoBehaviour
{
    public int Type;//花色 0-3
    public int Num;//点数 0-12
    public bool change;//换牌
}
