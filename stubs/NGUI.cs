// Stand-in for the NGUI interface kit (global namespace, as NGUI has it): only the widgets and
// helpers that the game's scripts call. Nothing is drawn; the values are kept for the start to show.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
    public Color32 color = new Color32(255, 255, 255, 255);
}

public class UI2DSprite : UIWidget
{
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UISlider : UIProgressBar
{
}

// Lays the active children out in a column.
public class UITable : MonoBehaviour
{
    public float cellHeight = 40f;

    public void Reposition()
    {
        int row = 0;
        foreach (Transform child in Enumerable.Range(0, this.transform.childCount).Select(i => this.transform.GetChild(i)))
        {
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(child.localPosition.x, -this.cellHeight * row++, child.localPosition.z);
            }
        }
    }
}

public class UIGrid : UITable
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public VoidDelegate onClick;
    public BoolDelegate onPress;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>();
    }
}

public static class NGUITools
{
    public static void DestroyChildren(Transform t)
    {
        while (t.childCount != 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}

// Tweens only remember whether they were played forward.
public class UITweener : MonoBehaviour
{
    public bool played;

    public void PlayForward()
    {
        this.played = true;
    }

    public void ResetToBeginning()
    {
        this.played = false;
    }
}

public class TweenAlpha : UITweener
{
}

public class TweenScale : UITweener
{
}
