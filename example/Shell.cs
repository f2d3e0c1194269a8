// Turns typed commands into the calls that taps would make in Unity, and prints what they change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Drives the built Scene from text commands: each line becomes a wait, a key press, a label edit,
/// a listener call on a found object or a reflected call of a public main or Juben method. Most
/// commands are followed by one engine frame. After every command, changes compares a snapshot of
/// open uilist panels and visible labels with the previous snapshot and prints only what differs.
/// It also prints any tip objects that have appeared under main. Paths in input and output both go
/// through Scene.find and Scene.path, so a printed path can be typed back.
/// </summary>
public class Shell
{
    public readonly Scene scene;
    /// <summary>
    /// The last snapshot maps a "+name" key to each uilist entry active in the hierarchy, and label
    /// paths to their text. changes replaces it whole on every call.
    /// </summary>
    Dictionary<string, string> seen;
    /// <summary>
    /// Tip objects already printed, so each tip is reported once, with the text it had when first
    /// seen.
    /// </summary>
    readonly HashSet<GameObject> tipsseen = new HashSet<GameObject>();

    public Shell(Scene scene)
    {
        this.scene = scene;
        this.seen = new Dictionary<string, string>();
    }

    // Runs one command line and returns what it printed.
    public string run(string line)
    {
        StringBuilder output = new StringBuilder();
        // The line is split at most once, so everything after the first word, spaces included,
        // stays one argument. A blank line prints nothing and runs no frame.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string arg = words.Length > 1 ? words[1].Trim() : null;
        try
        {
            switch (words[0])
            {
                // wait runs the engine for the given number of seconds; key presses one KeyCode,
                // given by its enum name, and runs a frame.
                case "wait":
                    Engine.Run(float.Parse(arg));
                    break;
                case "key":
                    Engine.Press((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                    Engine.Frame();
                    break;
                // type sets a label's text without running a frame; "type 礼包码 abc" fills the field
                // that sendjihuoma reads. With no text after the path, the label is emptied.
                case "type":
                    string[] typed = arg.Split(' ', 2);
                    this.scene.find(typed[0]).GetComponent<UILabel>().text = typed.Length > 1 ? typed[1] : "";
                    break;
                case "click":
                case "press":
                case "release":
                    GameObject go = this.scene.find(arg);
                    UIEventListener listener;
                    // A missing or disabled listener is reported instead of called, which is how
                    // cards locked by changecard respond. A frame still runs either way.
                    if (!go.TryGetComponent(out listener) || !listener.enabled)
                    {
                        output.AppendLine("(" + arg + " 不响应)");
                    }
                    else if (words[0] == "click")
                    {
                        listener.onClick(go);
                    }
                    else
                    {
                        listener.onPress(go, words[0] == "press");
                    }
                    Engine.Frame();
                    break;
                case "show":
                    // show with no path lists every visible label under root.
                    foreach (KeyValuePair<string, string> label in this.labels(arg == null ? this.scene.root : this.scene.find(arg)))
                    {
                        output.AppendLine(label.Key + ": " + label.Value);
                    }
                    // The diff is written into a discarded builder so the snapshot catches up with
                    // what show already printed, and the next command reports only new changes.
                    this.changes(new StringBuilder());
                    return output.ToString();
                default:
                    this.call(words[0], arg);
                    Engine.Frame();
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflected calls wrap the script's exception in TargetInvocationException, so the
            // inner one is printed. The diff below is still printed after an error, so partial
            // effects stay visible.
            Exception inner = e is TargetInvocationException ? e.InnerException : e;
            output.AppendLine("错误: " + inner.GetType().Name + ": " + inner.Message);
        }
        this.changes(output);
        return output.ToString();
    }

    void call(string name, string arg)
    {
        foreach (object target in new object[] { this.scene.main, this.scene.juben })
        {
            // main is tried before Juben. Only public instance methods declared on the script's
            // own class count, so inherited MonoBehaviour methods can't be called by name; with
            // overloads, the first one found is used.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == name && m.DeclaringType == target.GetType());
            if (method == null)
            {
                continue;
            }
            // Only the first parameter gets the argument; later ones take their default value, or
            // null when they have none. For a method with no parameters the argument is ignored.
            object[] values = method.GetParameters().Select(p => p.Position > 0 ? (p.HasDefaultValue ? p.DefaultValue : null) : this.convert(p.ParameterType, arg)).ToArray();
            method.Invoke(target, values);
            return;
        }
        // Reached only when neither script has the method; run catches it and prints the message.
        throw new MissingMethodException("没有这个命令: " + name);
    }

    object convert(Type type, string arg)
    {
        // GameObject parameters take a Scene path and int parameters must parse. Anything else
        // receives the raw text, which is null when the command had no argument.
        if (type == typeof(GameObject))
        {
            return this.scene.find(arg);
        }
        if (type == typeof(int))
        {
            return int.Parse(arg);
        }
        return arg;
    }

    // The labels that can be seen under an object, by path.
    public List<KeyValuePair<string, string>> labels(GameObject top)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        // An inactive top yields nothing. Below it, walk skips each child that is itself inactive,
        // and with it that child's whole subtree.
        if (top.activeInHierarchy)
        {
            this.walk(top.transform, list);
        }
        return list;
    }

    void walk(Transform t, List<KeyValuePair<string, string>> list)
    {
        UILabel label;
        // Empty labels are left out, so clearing a label drops its key from the snapshot and
        // changes prints nothing for it.
        if (t.gameObject.TryGetComponent(out label) && label.text != "")
        {
            list.Add(new KeyValuePair<string, string>(this.scene.path(t), label.text));
        }
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                this.walk(t.GetChild(i), list);
            }
        }
    }

    /// <summary>
    /// Returns true when some ancestor, not go itself, is in the set. changes uses this to name
    /// only the outermost of a group of panels that opened or closed together.
    /// </summary>
    static bool inside(GameObject go, HashSet<GameObject> set)
    {
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            if (set.Contains(t.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    // Prints the panels that opened or closed, the labels that changed and the tips that appeared.
    void changes(StringBuilder output)
    {
        Dictionary<string, string> now = new Dictionary<string, string>();
        // Open panels go in under a "+" prefix so they share one dictionary with label paths
        // without clashing. A panel counts as open only while all its ancestors are active as
        // well.
        foreach (KeyValuePair<string, GameObject> ui in this.scene.main.uilist.Where(ui => ui.Value.activeInHierarchy))
        {
            now["+" + ui.Key] = "";
        }
        foreach (KeyValuePair<string, string> label in this.labels(this.scene.root))
        {
            now[label.Key] = label.Value;
        }
        // Only the outermost panel that opens or closes is named.
        HashSet<GameObject> closed = new HashSet<GameObject>(this.seen.Keys.Where(k => k.StartsWith("+") && !now.ContainsKey(k)).Select(k => this.scene.main.uilist[k.Substring(1)]));
        // closed maps keys that vanished back to their uilist objects, and opened does the same
        // for new keys. When 主页 closes, its open sub-panels vanish too, but only "关闭 主页" is
        // printed, because the others have 主页 as an ancestor.
        HashSet<GameObject> opened = new HashSet<GameObject>(now.Keys.Where(k => k.StartsWith("+") && !this.seen.ContainsKey(k)).Select(k => this.scene.main.uilist[k.Substring(1)]));
        foreach (GameObject go in closed.Where(go => !Shell.inside(go, closed)))
        {
            output.AppendLine("关闭 " + go.name);
        }
        foreach (GameObject go in opened.Where(go => !Shell.inside(go, opened)))
        {
            output.AppendLine("打开 " + go.name);
        }
        // A label is printed when its path is new or its text differs from the last snapshot;
        // labels that disappeared are not listed.
        foreach (KeyValuePair<string, string> item in now.Where(item => !item.Key.StartsWith("+")))
        {
            string old;
            if (!this.seen.TryGetValue(item.Key, out old) || old != item.Value)
            {
                output.AppendLine(item.Key + ": " + item.Value);
            }
        }
        // The new snapshot replaces the old one before tips are checked, because tips are tracked
        // apart from it.
        this.seen = now;
        // Tips are whatever children main's own object has. Any tip not yet in tipsseen is printed
        // once with its label text, and later changes to that tip are not reported.
        Transform tips = this.scene.main.transform;
        for (int i = 0; i < tips.childCount; i++)
        {
            GameObject tip = tips.GetChild(i).gameObject;
            if (this.tipsseen.Add(tip))
            {
                output.AppendLine("提示: " + tip.GetComponent<UILabel>().text);
            }
        }
    }
}
