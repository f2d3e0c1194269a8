// The scene that Unity would load: the objects the scripts look up, the prefabs, the settings.
// Nothing is drawn; each object is a name, its children and the components the scripts ask for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// Builds the object tree the game scripts expect from a loaded Unity scene, so main and Juben can
/// run with nothing drawn. build walks the layout rows in order and registers every object by its
/// plain name in named. It then hides objects, adds close buttons and extra children, and creates
/// main and Juben with their prefabs, tables and settings before running one engine frame. find
/// turns a text path into an object by trying main.uilist, then a public field of main or Juben,
/// then a depth-first search from root. path writes the reverse, starting from the nearest object
/// that uilist holds under its own name, so Shell can print paths that find reads back.
/// </summary>
public class Scene
{
    /// <summary>
    /// The "UI Root" object that every layout row hangs from; find's search and Shell's label walk
    /// both start here.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// main and juben are set only at the end of build, after every field the two scripts read has
    /// been filled.
    /// </summary>
    public main main;
    public Juben juben;

    // Panels, each with the objects inside it; a name ending in '*' is a button, captioned by its name.
    static readonly string[][] layout =
    {
        new[] { "", "首页", "难度", "主页", "事件面板", "赌场面板", "战斗信息面板", "剧本面板", "取名面板", "礼包面板", "排行榜面板", "成就面板" },
        new[] { "首页", "首页按钮根", "李四死亡次数", "新游戏提示", "音效" },
        new[] { "首页按钮根", "继续游戏*" },
        new[] { "难度", "简单*", "普通*", "困难*", "无尽*" },
        new[] { "主页", "主页展现", "血量", "天数", "行动力", "食物", "生命力", "射击", "防御", "灵能", "金钱", "探索", "距离", "目的地", "难度显示", "加速",
            "装备面板", "食物面板", "核心面板", "工厂面板", "战机面板", "商店面板", "图鉴面板" },
        new[] { "装备面板", "装备面板根", "装备道具根" },
        new[] { "食物面板", "食物面板根" },
        new[] { "核心面板", "弹药面板", "生活面板", "战斗面板", "普通箱", "高级箱", "高级箱提示" },
        new[] { "弹药面板", "子弹根" },
        new[] { "生活面板", "生活名称", "生活描述" },
        new[] { "战斗面板", "战斗名称", "战斗描述" },
        new[] { "工厂面板", "生产面板", "进阶面板", "普通挖矿", "高级挖矿", "高级挖矿提示面板" },
        new[] { "生产面板", "生产根" },
        new[] { "进阶面板", "进阶根" },
        new[] { "战机面板", "机器人面板", "嵌入面板" },
        new[] { "机器人面板", "机器人模式", "战机血量" },
        new[] { "嵌入面板", "嵌入根" },
        new[] { "商店面板", "商店根" },
        new[] { "图鉴面板", "图鉴根" },
        new[] { "事件面板", "事件根", "事件选项根", "事件关闭*", "事件下一页*" },
        new[] { "赌场面板", "赌场关闭*", "一元*", "五元*", "十元*", "发牌*", "换牌*", "开牌*", "赌场消息", "赌场结果", "我的牌堆", "敌方牌堆" },
        new[] { "战斗信息面板", "战斗主面板", "战斗关闭*", "切换面板", "战斗消息根", "敌人信息根", "瞄准" },
        new[] { "战斗主面板", "攻击", "逃跑", "吸收", "切换*" },
        new[] { "切换面板", "切换根" },
        new[] { "剧本面板", "剧本面板根", "剧本选项根", "剧本关闭*", "剧本下一页*" },
        new[] { "取名面板", "昵称" },
        new[] { "礼包面板", "礼包码" },
        new[] { "排行榜面板", "排行榜根", "我的排名" },
        new[] { "成就面板", "成就根", "成就总数", "称号", "成就进度条" },
    };

    // Hidden when the scene loads; the scripts open them.
    static readonly string[] hidden =
    {
        "难度", "主页", "新游戏提示", "装备面板", "食物面板", "核心面板", "生活面板", "战斗面板", "高级箱提示", "工厂面板", "进阶面板",
        "高级挖矿提示面板", "战机面板", "嵌入面板", "商店面板", "图鉴面板", "事件面板", "事件关闭", "事件下一页", "赌场面板", "战斗信息面板",
        "切换面板", "瞄准", "剧本面板", "剧本关闭", "剧本下一页", "取名面板", "礼包面板", "排行榜面板", "成就面板",
    };

    // Panels that only the scene's own close button hides, as Unity's inspector wires it.
    static readonly string[] closable =
    {
        "新游戏提示", "装备面板", "食物面板", "核心面板", "高级箱提示", "工厂面板", "高级挖矿提示面板", "战机面板", "商店面板", "图鉴面板",
        "取名面板", "礼包面板", "排行榜面板",
    };

    // Scene objects that the scripts reach through fields, not through uilist.
    static readonly string[] notui = { "", "简单", "普通", "困难", "音效", "昵称", "我的排名" };

    /// <summary>
    /// Every object created from layout, keyed by its name without the trailing '*', plus the root
    /// under the empty key. A repeated name overwrites the earlier entry, and a row whose parent is
    /// not registered yet throws on lookup, so parent rows must come before their children.
    /// </summary>
    readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    /// <summary>
    /// Creates a named object under parent and gives it numbered children through add. A null
    /// parent leaves it at top level, as prefab does.
    /// </summary>
    GameObject make(string name, Transform parent, int children = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        this.add(go, children);
        return go;
    }

    // Children named by their index.
    void add(GameObject go, int children)
    {
        // For children = 4 this makes objects named "0" to "3", in that order, so a fresh object's
        // GetChild(i) is the child named i.
        for (int i = 0; i < children; i++)
        {
            this.make(i.ToString(), go.transform);
        }
    }

    /// <summary>
    /// Prefabs stay outside root, so Shell's label walk from root never reports them; the scripts
    /// Instantiate copies under the panels. The prefab's own label starts as the given text, empty
    /// by default.
    /// </summary>
    GameObject prefab(string name, int children, string label = "")
    {
        GameObject go = this.make(name, null, children);
        go.GetComponent<UILabel>().text = label;
        return go;
    }

    /// <summary>
    /// Reads a table the same way the game does, through initlist.loaditem, and returns its rows in
    /// order.
    /// </summary>
    static List<JsonData> table(string name)
    {
        List<JsonData> list = new List<JsonData>();
        new initlist().loaditem(name, list);
        return list;
    }

    public static Scene build(string url)
    {
        // Engine and main's static getins are reset before anything is made, so a second build
        // does not start from what the first one left in them.
        Engine.Reset();
        main.getins = null;
        Scene scene = new Scene();
        scene.root = new GameObject("UI Root");
        // The empty key stands for the root, so the first layout row, whose parent is "", puts the
        // top-level panels directly under it. notui lists "", so the root itself never enters
        // uiolist.
        scene.named[""] = scene.root;
        foreach (string[] panel in Scene.layout)
        {
            foreach (string name in panel.Skip(1))
            {
                // A trailing '*' marks a button: the star is dropped from the object's name and
                // the name becomes its caption. For example, "继续游戏*" makes an object "继续游戏" whose
                // UILabel reads "继续游戏".
                string plain = name.TrimEnd('*');
                GameObject go = scene.make(plain, scene.named[panel[0]].transform);
                scene.named[plain] = go;
                if (name.EndsWith("*"))
                {
                    go.GetComponent<UILabel>().text = plain;
                }
            }
        }
        // hidden uses plain names without '*', because it is looked up in named after the stars
        // were stripped.
        foreach (string name in Scene.hidden)
        {
            scene.named[name].SetActive(false);
        }
        foreach (string name in Scene.closable)
        {
            GameObject panel = scene.named[name];
            // Each closable panel gets a "关闭" child whose click hides that panel. The lambda
            // captures the panel declared inside its own loop pass, so each button closes only its
            // own parent.
            GameObject close = scene.make("关闭", panel.transform);
            close.GetComponent<UILabel>().text = "关闭";
            UIEventListener.Get(close).onClick = go => panel.SetActive(false);
        }
        // 装备道具根 and the new 准星 object get numbered children, and the 准星's second child has its
        // width set to 10 before any script runs.
        scene.add(scene.named["装备道具根"], 4);
        GameObject zhunxin = scene.make("准星", scene.named["瞄准"].transform, 4);
        zhunxin.transform.GetChild(1).GetComponent<UIWidget>().width = 10;
        scene.named["继续游戏"].SetActive(false);

        GameObject maingo = new GameObject("main");
        main m = maingo.AddComponent<main>();
        m.playaudio = maingo.AddComponent<AudioSource>();
        // Every public AudioClip field of main gets its own clip, named after the field, so calls
        // such as playmusic(tapmap3) receive a clip object rather than null.
        foreach (FieldInfo clip in typeof(main).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            clip.SetValue(m, new AudioClip { name = clip.Name });
        }
        // uiolist gets every registered object except those in notui; the scripts reach those
        // through their own fields instead.
        m.uiolist = scene.named.Where(kv => !Scene.notui.Contains(kv.Key)).Select(kv => kv.Value).ToList();
        m.yinxiao = scene.named["音效"].GetComponent<UILabel>();
        // The child counts match the indexes the scripts use: tujianm and chengjium fill children
        // 0 to 3, phbm and myphb use children 1 and 2, and paim's child 0 carries each card's
        // click listener.
        m.equipm = scene.prefab("equipm", 4);
        m.foodm = scene.prefab("foodm", 4);
        // foodm and shopm get a "购买" caption on child 2 before any copy of them is made.
        m.foodm.transform.GetChild(2).GetComponent<UILabel>().text = "购买";
        m.zidanm = scene.prefab("zidanm", 5);
        m.shengchanm = scene.prefab("shengchanm", 5);
        m.jinjiem = scene.prefab("jinjiem", 5);
        m.qianrum = scene.prefab("qianrum", 4);
        m.shopm = scene.prefab("shopm", 4);
        m.shopm.transform.GetChild(2).GetComponent<UILabel>().text = "购买";
        m.jubenm = scene.prefab("jubenm", 0);
        m.chosem = scene.prefab("chosem", 1);
        // The result is unused; asking for the component attaches a choseitem to the prefab,
        // because scene objects get whichever components are asked of them. paim gets its pai
        // component the same way below.
        m.chosem.GetComponent<choseitem>();
        m.enemymsgm = scene.prefab("enemymsgm", 0);
        m.enmeym = scene.prefab("enmeym", 2);
        m.paim = scene.prefab("paim", 1);
        m.paim.GetComponent<pai>();
        m.tujianm = scene.prefab("tujianm", 4);
        m.chengjium = scene.prefab("chengjium", 4);
        m.phbm = scene.prefab("phbm", 3);
        m.tipm = scene.prefab("tipm", 0);
        m.cjm = scene.prefab("cjm", 0);
        m.myphb = scene.named["我的排名"];
        scene.add(m.myphb, 3);
        // Nine buttons, "按钮0" to "按钮8", sit under 主页; Shell reaches them as mainbtn/0 to
        // mainbtn/8.
        m.mainbtn = Enumerable.Range(0, 9).Select(i => scene.make("按钮" + i, scene.named["主页"].transform)).ToArray();
        // Six objects all share the name "0", each with one child that is renamed "1" to "6"
        // below. Because their names are the same, Shell reaches them by index as zhanjiitem/i.
        m.zhanjiitem = Enumerable.Range(0, 6).Select(i => scene.make("0", scene.named["机器人面板"].transform, 1)).ToArray();
        for (int i = 0; i < 6; i++)
        {
            m.zhanjiitem[i].transform.GetChild(0).gameObject.name = (i + 1).ToString();
        }
        m.shenghuom = Scene.skills("生活", scene.named["生活面板"].transform, scene);
        m.battlem = Scene.skills("战斗", scene.named["战斗面板"].transform, scene);
        // chosesoul is non-public, so it is bound through reflection into the VoidDelegate that
        // onClick takes. The public chosebattle is assigned directly.
        MethodInfo chosesoul = typeof(main).GetMethod("chosesoul", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (GameObject go in m.shenghuom)
        {
            UIEventListener.Get(go).onClick = (UIEventListener.VoidDelegate)chosesoul.CreateDelegate(typeof(UIEventListener.VoidDelegate), m);
        }
        foreach (GameObject go in m.battlem)
        {
            UIEventListener.Get(go).onClick = m.chosebattle;
        }
        // Only the 素材 rows that the 工厂 table uses become objects. Every field whose key ends in
        // "sucai" holds ids joined by '&', so "3&5" adds "3" and "5" to used. Each 素材 row whose id
        // is in used becomes an object under 工厂面板, named by its nick.
        List<JsonData> items = Scene.table("素材");
        HashSet<string> used = new HashSet<string>();
        foreach (JsonData row in Scene.table("工厂"))
        {
            foreach (string key in row.Keys.Where(k => k.EndsWith("sucai")))
            {
                used.UnionWith(row[key].ToString().Split('&'));
            }
        }
        m.shengchanitem = items.Where(j => used.Contains(j["id"].ToString())).Select(j => scene.make(j["nick"].ToString(), scene.named["工厂面板"].transform)).ToArray();
        // Autosave stays on, the event delay is set to 0.3 and Juben's delay to 0. Both scripts
        // get the same url, which SendPost and ophb prefix to their requests.
        m.canautosave = true;
        m.eventdelay = 0.3f;
        m.url = url;

        GameObject jubengo = new GameObject("Juben");
        Juben juben = jubengo.AddComponent<Juben>();
        // Juben shares main's jubenm and chosem prefabs, and main keeps a reference back to Juben.
        juben.jubenm = m.jubenm;
        juben.chosem = m.chosem;
        juben.jubendelay = 0f;
        juben.nick = scene.named["昵称"].GetComponent<UILabel>();
        juben.url = url;
        m.juben = juben;
        scene.main = m;
        scene.juben = juben;
        // One engine frame runs before the scene is returned, once every field above has been set.
        Engine.Frame();
        return scene;
    }

    // The skill tree's nodes, named after the rows of the table: label, progress bar, highlight.
    static GameObject[] skills(string name, Transform parent, Scene scene)
    {
        return Scene.table(name).Select(j =>
        {
            GameObject go = scene.make(j["nick"].ToString(), parent, 3);
            // Child 0 of each node is renamed to the row's id, so a node's children are named id,
            // "1" and "2".
            go.transform.GetChild(0).gameObject.name = j["id"].ToString();
            return go;
        }).ToArray();
    }

    // A path: a uilist name, a field of main or Juben (an array takes an index next) or a scene
    // object's name, then child indexes or names.
    public GameObject find(string path)
    {
        string[] parts = path.Split('/');
        int next = 1;
        GameObject go;
        // The field is looked up for both scripts up front but used only when uilist has no entry
        // under that name. GetField finds public fields only, and a field of main hides a Juben
        // field with the same name.
        FieldInfo field = typeof(main).GetField(parts[0]) ?? typeof(Juben).GetField(parts[0]);
        // A uilist name wins over a field or a search and uses up only the first part.
        if (this.main.uilist.TryGetValue(parts[0], out go))
        {
        }
        else if (field != null)
        {
            // An array field takes the next part as its index, so "mainbtn/3" is mainbtn[3]. A
            // GameObject field is used as it is; any other value must be a Component, and that
            // component's object is taken.
            object value = field.GetValue(field.DeclaringType == typeof(main) ? (object)this.main : this.juben);
            GameObject[] array = value as GameObject[];
            go = array != null ? array[int.Parse(parts[next++])] : value as GameObject ?? ((Component)value).gameObject;
        }
        else
        {
            // Otherwise the result is the first object named parts[0] in a depth-first walk from
            // root. Prefabs and tips lie outside root and are not found this way.
            go = this.search(this.root.transform, parts[0]) ?? throw new ArgumentException("找不到 " + parts[0]);
        }
        for (; next < parts.Length; next++)
        {
            int index;
            Transform t = go.transform;
            // A part that parses as an integer is always a child index, never a name: "我的牌堆/2/0"
            // is the third card's first child. Other parts pick the first child with that exact
            // name and throw if none matches.
            go = int.TryParse(parts[next], out index) ? t.GetChild(index).gameObject : Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).First(c => c.name == parts[next]);
        }
        return go;
    }

    /// <summary>
    /// Searches depth-first, t before its children and children in index order. A deep match under
    /// an earlier sibling therefore wins over a later sibling with the same name.
    /// </summary>
    GameObject search(Transform t, string name)
    {
        if (t.gameObject.name == name)
        {
            return t.gameObject;
        }
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject found = this.search(t.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // Where an object stands: its nearest named ancestor, then child indexes.
    public string path(Transform t)
    {
        List<string> parts = new List<string>();
        GameObject ui;
        // Climbs until t is the very object that uilist keeps under t's own name, or until t has
        // no parent. An object that only shares a uilist name does not stop the climb.
        while (t.parent != null && !(this.main.uilist.TryGetValue(t.gameObject.name, out ui) && ui == t.gameObject))
        {
            Transform up = t.parent;
            // Each step records t's index among its parent's children, so the result reads back
            // through find's numeric parts; the third card under 我的牌堆 gives "我的牌堆/2".
            parts.Insert(0, Enumerable.Range(0, up.childCount).First(i => up.GetChild(i) == t).ToString());
            t = up;
        }
        // The first part is the stopping object's name: a uilist key, or the name of a parentless
        // object such as "UI Root" or a prefab.
        parts.Insert(0, t.gameObject.name);
        return string.Join("/", parts);
    }
}
