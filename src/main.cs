/*
 * Drives the game's main screen. On Start it indexes UI objects by name, loads the JSON definition
 * tables and the cross-run record, then shows the home panel. A new run goes through the
 * difficulty picker into initmypro, which builds a fresh character and inventory. Continuing
 * rebuilds the same state from the "auto" ES3 file, where each inventory list is kept as JSON
 * strings. Almost every state change ends in updatemyproshow, which recomputes equipment bonuses,
 * clamps stats and rewrites the HUD labels. Ad callbacks grant rewards into the same state, and
 * saves are split between a global file, a per-run slot file and PlayerPrefs flags.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Together;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class main : MonoBehaviour
{
    /// <summary>
    /// Static handle to the running instance; Start assigns it only while it is still null, so the
    /// first main to start keeps it.
    /// </summary>
    public static main getins;
    #region 变量
    /// <summary>
    /// Only the first nine are used: updatemainbtn shows or hides each one from the matching
    /// mainbtnlist entry, so this array needs at least nine elements.
    /// </summary>
    public GameObject[] mainbtn;//主页面按钮按
    public Juben juben;
    public GameObject equipm, foodm, zidanm, shengchanm, jinjiem, qianrum, shopm, jubenm, chosem, enemymsgm, enmeym;//生活页面和事件预制体
    public GameObject[] shenghuom;//生活面板数组
    public GameObject[] battlem;
    public GameObject[] shengchanitem;
    public GameObject[] zhanjiitem;//生产详细生活按钮数组
    public GameObject tipm;//提示框预制体
    public Mydata mydata;
    public Mypro mypro;
    private List<Enemypro> enemyprolist;
    public Zhanjipro zhanjipro;
    /// <summary>
    /// Scene objects registered for lookup. inituilist copies them into uilist keyed by GameObject
    /// name, so every name must be unique and must match the string keys used throughout, such as
    /// "首页" or "血量".
    /// </summary>
    public List<GameObject> uiolist;
    public Dictionary<string, GameObject> uilist;
    private string adUnitId;
    /// <summary>
    /// Counter appended to screenshot file names in Update, so each capture in a session gets a new
    /// name.
    /// </summary>
    private int jietunum;
    private int nowqianru;
    private bool isbuy;
    private int eventid;
    private int diaoluomoney;
    private bool eventstop;
    public float eventdelay;
    public bool isbattle;
    private int round;
    private bool anxia;
    private Enemypro nowenemypro;
    private List<GameObject> mycardlist;
    private List<GameObject> enemycardlist;
    public GameObject paim;
    private List<int> pos;
    public GameObject tujianm;
    public GameObject chengjium;
    public GameObject phbm;
    public GameObject myphb;
    /// <summary>
    /// Gates the autosaves in additem, addfood, addequip and the mining ad reward; when false,
    /// those changes stay in memory until something else saves.
    /// </summary>
    public bool canautosave;
    public GameObject cjm;//成就弹窗
    public List<string> btnsort;//按钮排序
    public AudioSource playaudio;//声音
    public AudioClip foodmp3;
    public AudioClip equipmp3;
    public AudioClip tansuomp3;
    public AudioClip soulmp3;
    public AudioClip buymp3;
    public AudioClip atkmp3;
    public AudioClip xipaimp3;
    public AudioClip drinkmp3;
    public AudioClip taopaomp3;
    public AudioClip baojimp3;
    public AudioClip aidamp3;
    public AudioClip tapmap3;
    public AudioClip vatorymp3;
    public AudioClip changegun;
    public AudioClip xishoump3;
    public AudioClip zhuangbeimp3;
    public AudioClip sleepmp3;
    public AudioClip nextmp3;
    public AudioClip wajuemp3;
    public UILabel yinxiao;//音效
    /// <summary>
    /// The *olist tables are read-only definitions filled by loadlist, while the lists below hold
    /// the player's own entries, which point back to them by "id".
    /// </summary>
    public List<JsonData> equipolist = new List<JsonData>();//装备表
    public List<JsonData> foodolist = new List<JsonData>();//食物表
    public List<JsonData> enemyolist = new List<JsonData>();//敌人表
    public List<JsonData> zidanolist = new List<JsonData>();//子弹表
    public List<JsonData> shenghuoolist = new List<JsonData>();//生活表
    public List<JsonData> itemolist = new List<JsonData>();//素材表
    public List<JsonData> mudidiolist = new List<JsonData>();//所在地表
    public List<JsonData> jubenolist = new List<JsonData>();//剧本表
    public List<JsonData> eventchoseolist = new List<JsonData>();//事件表
    public List<JsonData> chengjiuolist = new List<JsonData>();//成就表
    public List<JsonData> battleolist = new List<JsonData>();//战斗表
    public List<JsonData> factoryolist = new List<JsonData>();//工厂表
    /// <summary>
    /// Player-owned entries as JsonData with an "id" plus a count ("num" for items and food) or a
    /// level ("lv" for equipment and skills); initmypro and clickcontinue each replace these lists
    /// wholesale.
    /// </summary>
    public List<JsonData> itemlist, foodlist, equiplist, shenghuolist, battlelist, factorylist, zidanlist;//背包
    public List<int> tujianlist;//图鉴
    /// <summary>
    /// Nine flags saved with the run; entry i drives mainbtn[i].
    /// </summary>
    public List<bool> mainbtnlist;//主页面按钮开关
    public initlist initlist = new initlist();
    public int equippage = 1, foodpage = 1, shenghuoid = 1, battleid = 1, xishounum, duchangmoney;
    public bool cantouch;
    public string url = "https://game.example/api/";//服务器地址
    #endregion

    /// <summary>
    /// Cross-run record, saved under key "mydata" in the "全局资料" file and kept apart from the
    /// per-run slot. nandu holds 1 to 4 as set by chosenandu; 4 switches floors, distances and stat
    /// scaling to the PlayerPrefs "wujinfloor" counter. dienum is printed on the home screen.
    /// </summary>
    public struct Mydata
    {
        public int dienum, nandu, jiasu, nowdie;
    }

    /// <summary>
    /// Per-run character state, saved whole by savemypro. money is counted in the unit moneychange
    /// splits by 10 and 100, and food is clamped to 0..30 on each refresh. The e-prefixed bonus
    /// fields and isxingdongli are overwritten by updatemyproshow from equipment, so values written
    /// to them directly last only until the next refresh.
    /// </summary>
    public struct Mypro
    {
        public int hp, bhp, day, act, bact, food, batk, bdef, soul, life, money, ehuibi, ebaoji, ehuixue,
            ehuixin, efanji, ebaoshang, etaopao, efanshang, tansuo, chapter, jubenid, zidannum, rebomode,
            gaojiwaikuangnum, touzi, zhutie, normalboxday, highboxday, distance, ehp, eact, eatk, edef, exixue,
            atksplip, defsplip, slipatk, slipdef, satk, sdef, 卢浮宫, 圣彼得大教堂, 大昭寺, 大英博物馆, 撒哈拉沙漠,
            北极冰狱;
        public bool isxingdongli, gaojiwaikuangzige, rebolock, highboxzige;
        public List<int> timeslip;
        public string[] rebo;
        public List<JsonData> status;
    }

    /// <summary>
    /// Battle stat block that initmypro seeds from the character's base values. Only hp is
    /// persisted, through savezhanjihp under "zhanjihp"; the other fields are not read back from
    /// the slot file.
    /// </summary>
    public struct Zhanjipro
    {
        public int atk, def, bhp, hp, huifu, hudun, baoji, baoshang, all, zhongshang, ganrao, zhiliao, yuanzhu, quanti;
    }

    public struct Enemypro
    {
        public string nick, skill, des, diaoluotype, diaoluo;
        public int id, bhp, hp, batk, bdef, escape, diaonick, baoshang, efanshang, exixue, satk, sdef, baoji, huibi, zhuibi;
        public List<JsonData> status;
    }

    /// <summary>
    /// Totals that calculatequip builds from all owned equipment; isxingdongli turns true when any
    /// owned piece lists "行动伤害".
    /// </summary>
    public struct Equipadd
    {
        public int ehp, eact, eatk, edef, ebaoji, exixue, ehuixin, ehuixue, etaopao, efanshang, ehuibi, ebaoshang, efanji;
        public bool isxingdongli;
    }

    #region Mono生命周期
    /// <summary>
    /// The singleton is registered before initgame so code reached during setup can use
    /// main.getins; the ad SDK is set up last.
    /// </summary>
    void Start()
    {
        if (main.getins == null)
        {
            main.getins = this;
        }
        this.initgame();
        this.btnsort = new List<string>();
        this.setadv();
    }

    /// <summary>
    /// Starts the ad SDK, preloads ads and routes show-failure, close and click events to the
    /// handlers below. Rewards are granted only inside those handlers, chosen by the scene id
    /// string each event reports.
    /// </summary>
    public void setadv()
    {
        TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        TGSDK.PreloadAd();
        TGSDK.AdShowFailedCallback = new Action<string, string, string>(this.OnAdShowFailed);
        TGSDK.AdCloseCallback = new Action<string, string, bool>(this.OnAdClose);
        TGSDK.AdClickCallback = new Action<string, string>(this.OnAdClick);
    }

    /// <summary>
    /// Shows the SDK's error text as a red warning tip.
    /// </summary>
    public void OnAdShowFailed(string scene, string name, string error)
    {
        this.tips(error,0);
    }
    
    /// <summary>
    /// Grants the reward for the ad's scene once the player closes the ad.
    /// </summary>
    public void OnAdClose(string scene, string name, bool award)
    {
        // Each reward is given only when the ad was closed with the award flag set and the scene
        // id matches. A mining dig that OnAdClick already started for this ad is not started again.
        if (scene == "YOUR_HIGHBOX_SCENE_ID" & award)
        {
            this.mypro.highboxzige = true;
            this.mypro.highboxday = 5;
            this.savemypro("auto");
            this.tips("开始为期5天的制作", 0);
            this.updatebox();
            this.uilist["高级箱提示"].SetActive(false);
        }

        if (scene == "YOUR_MINING_SCENE_ID" & award & this.mypro.gaojiwaikuangnum == 0)
        {
            this.uilist["高级挖矿提示面板"].SetActive(false);
            this.mypro.gaojiwaikuangzige = true;
            this.mypro.act -= 5;
            this.mypro.gaojiwaikuangnum++;
            if (this.canautosave)
            {
                this.savemypro("auto");
            }

            // Calls gaojiwakuangdoing at once and then every 0.05 seconds, until a CancelInvoke
            // for that method.
            base.InvokeRepeating("gaojiwakuangdoing", 0f, 0.05f);
            this.updatemyproshow();
        }

        if (scene == "YOUR_CHOOSEITEM_SCENE_ID" & award)
        {
            this.updatechoseitem();
        }
    }

    /// <summary>
    /// Grants the same rewards as OnAdClose when an ad is clicked, with no award flag required, and
    /// also sets the PlayerPrefs flags "highboxzige" and "gaojiwakuang" to 1. The mining branch has
    /// no gaojiwaikuangnum check, so each click spends 5 action points, raises the counter and
    /// starts another repeating dig.
    /// </summary>
    public void OnAdClick(string scene, string name)
    {
        if (scene == "YOUR_HIGHBOX_SCENE_ID")
        {
            PlayerPrefs.SetInt("highboxzige", 1);
            this.mypro.highboxzige = true;
            this.mypro.highboxday = 5;
            this.savemypro("auto");
            this.tips("开始为期5天的制作", 0);
            this.updatebox();
            this.uilist["高级箱提示"].SetActive(false);
        }

        if (scene == "YOUR_MINING_SCENE_ID")
        {
            PlayerPrefs.SetInt("gaojiwakuang", 1);
            this.uilist["高级挖矿提示面板"].SetActive(false);
            this.mypro.gaojiwaikuangzige = true;
            this.mypro.act -= 5;
            this.mypro.gaojiwaikuangnum++;
            if (canautosave)
            {
                this.savemypro("auto");
            }
            base.InvokeRepeating("gaojiwakuangdoing", 0f, 0.05f);
            this.updatemyproshow();
        }

        if (scene == "YOUR_CHOOSEITEM_SCENE_ID")
        {
            updatechoseitem();
        }
    }

    /// <summary>
    /// Pressing A writes a screenshot to the working directory with a running counter appended,
    /// e.g. 截图4800.png and then 截图4801.png.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            ScreenCapture.CaptureScreenshot("./截图480" + this.jietunum + ".png");
            this.jietunum++;
            print("已截图");
        }
    }
    #endregion

    #region 初始化
    /// <summary>
    /// Rebuilds the name lookup from scratch. Dictionary.Add throws on a repeated key, so two
    /// registered objects with the same name stop setup here.
    /// </summary>
    private void inituilist()
    {
        this.uilist = new Dictionary<string, GameObject>();
        foreach (GameObject go in this.uiolist)
        {
            this.uilist.Add(go.name, go);
        }
    }

    /// <summary>
    /// Order matters here: uilist must exist before updatehome looks up panels, and loadmydata must
    /// run before updatehome prints dienum. The sound label reads the same PlayerPrefs "yinxiao"
    /// flag that playmusic checks, where 0 means on.
    /// </summary>
    private void initgame()
    {
        this.inituilist();
        this.loadlist();
        this.loadmydata();
        this.updatehome();
        this.uilist["首页"].SetActive(true);
        if (PlayerPrefs.GetInt("yinxiao") == 0)
        {
            this.yinxiao.text = "音效:开";
            return;
        }

        this.yinxiao.text = "音效:关";
    }
    #endregion

    /// <summary>
    /// Fills each definition table from its sheet name. All of them must be loaded before any
    /// lookup such as calculatequip, getskillnum or the achievement sum in initmypro.
    /// </summary>
    private void loadlist()
    {
        this.initlist.loaditem("装备", this.equipolist);
        this.initlist.loaditem("食物", this.foodolist);
        this.initlist.loaditem("敌人", this.enemyolist);
        this.initlist.loaditem("子弹", this.zidanolist);
        this.initlist.loaditem("生活", this.shenghuoolist);
        this.initlist.loaditem("素材", this.itemolist);
        this.initlist.loaditem("所在地", this.mudidiolist);
        this.initlist.loaditem("剧本", this.jubenolist);
        this.initlist.loaditem("事件", this.eventchoseolist);
        this.initlist.loaditem("成就", this.chengjiuolist);
        this.initlist.loaditem("战斗", this.battleolist);
        this.initlist.loaditem("工厂", this.factoryolist);
    }

    /// <summary>
    /// Loads the cross-run record. When the file or the key is missing, it writes a fresh record
    /// with difficulty 1 and zero counters, so the record exists from the first launch on.
    /// </summary>
    private void loadmydata()
    {
        if (ES3.FileExists("全局资料"))
        {
            if (ES3.KeyExists("mydata", "全局资料"))
            {
                this.mydata = ES3.Load<Mydata>("mydata", "全局资料");
            }
            else
            {
                this.mydata = default(Mydata);
                this.mydata.dienum = 0;
                this.mydata.nandu = 1;
                this.mydata.jiasu = 0;
                this.mydata.nowdie = 0;
                this.savemydata();
            }
            return;
        }
        this.mydata = default(Mydata);
        this.mydata.dienum = 0;
        this.mydata.nandu = 1;
        this.mydata.jiasu = 0;
        this.mydata.nowdie = 0;
        this.savemydata();
    }

    /// <summary>
    /// The continue button appears only when the "auto" file holds a "mypro" key. The table is
    /// repositioned afterwards so the layout follows the button's new visibility.
    /// </summary>
    private void updatehome()
    {
        if (ES3.KeyExists("mypro", "auto"))
        {
            this.uilist["继续游戏"].SetActive(true);
        }
        else
        {
            this.uilist["继续游戏"].SetActive(false);
        }
        this.uilist["首页按钮根"].GetComponent<UITable>().Reposition();
        this.uilist["李四死亡次数"].GetComponent<UILabel>().text = "李四死亡次数:" + this.mydata.dienum;
    }

    /// <summary>
    /// When a run is already saved, it asks for confirmation through the "新游戏提示" panel instead of
    /// starting; clickjianchi is the confirm path, which deletes the save.
    /// </summary>
    public void clicknewgame()
    {
        this.playmusic(this.tapmap3);
        if (ES3.KeyExists("mypro", "auto"))
        {
            this.uilist["新游戏提示"].SetActive(true);
            return;
        }
        this.initnewgame();
    }

    /// <summary>
    /// Rebuilds the run from the "auto" file. Each inventory list was saved as JSON strings by
    /// savelist and is parsed back into fresh JsonData objects in the same order. ES3.Load without
    /// a default throws when a key is missing, so every key that saveall writes must be present.
    /// HUD, buttons and labels are refreshed only after all state is loaded.
    /// </summary>
    public void clickcontinue()
    {
        this.playmusic(this.tapmap3);
        this.mypro = ES3.Load<Mypro>("mypro", "auto");
        this.mydata = ES3.Load<Mydata>("mydata", "全局资料");
        this.mainbtnlist = ES3.Load<List<bool>>("mainbtnlist", "auto");
        List<string> itemjsons = ES3.Load<List<string>>("itemlist", "auto");
        this.itemlist = new List<JsonData>();
        foreach (string itemjson in itemjsons)
        {
            this.itemlist.Add(JsonMapper.ToObject(itemjson));
        }
        List<string> foodjsons = ES3.Load<List<string>>("foodlist", "auto");
        this.foodlist = new List<JsonData>();
        foreach (string foodjson in foodjsons)
        {
            this.foodlist.Add(JsonMapper.ToObject(foodjson));
        }
        List<string> equipjsons = ES3.Load<List<string>>("equiplist", "auto");
        this.equiplist = new List<JsonData>();
        foreach (string equipjson in equipjsons)
        {
            this.equiplist.Add(JsonMapper.ToObject(equipjson));
        }
        List<string> shenghuojsons = ES3.Load<List<string>>("shenghuolist", "auto");
        this.shenghuolist = new List<JsonData>();
        foreach (string shenghuojson in shenghuojsons)
        {
            this.shenghuolist.Add(JsonMapper.ToObject(shenghuojson));
        }
        List<string> battlejsons = ES3.Load<List<string>>("battlelist", "auto");
        this.battlelist = new List<JsonData>();
        foreach (string battlejson in battlejsons)
        {
            this.battlelist.Add(JsonMapper.ToObject(battlejson));
        }
        List<string> factoryjsons = ES3.Load<List<string>>("factorylist", "auto");
        this.factorylist = new List<JsonData>();
        foreach (string factoryjson in factoryjsons)
        {
            this.factorylist.Add(JsonMapper.ToObject(factoryjson));
        }
        List<string> zidanjsons = ES3.Load<List<string>>("zidanlist", "auto");
        this.zidanlist = new List<JsonData>();
        foreach (string zidanjson in zidanjsons)
        {
            this.zidanlist.Add(JsonMapper.ToObject(zidanjson));
        }
        this.tujianlist = ES3.Load<List<int>>("tujianlist", "auto");
        this.zhanjipro.hp = ES3.Load<int>("zhanjihp", "auto");
        this.updatemyproshow();
        this.updatemainbtn();
        this.updatenandu();
        this.updatechaptershow();
        this.juben.jiasujuqing();
        this.updatehome();
        this.uilist["首页"].SetActive(false);
        this.uilist["主页"].SetActive(true);
        this.uilist["战斗信息面板"].SetActive(false);
    }

    /// <summary>
    /// Deletes the whole "auto" slot before starting over, so the old run can no longer be
    /// continued; a "backup" file, if one exists, is left as it is.
    /// </summary>
    public void clickjianchi()
    {
        ES3.DeleteFile("auto");
        this.playmusic(this.tapmap3);
        this.uilist["首页按钮根"].GetComponent<UITable>().Reposition();
        this.uilist["新游戏提示"].SetActive(false);
        this.initnewgame();
    }

    /// <summary>
    /// Shows the difficulty picker. The endless option appears only after allclear has set the
    /// PlayerPrefs "clear" flag to 1.
    /// </summary>
    private void initnewgame()
    {
        this.uilist["首页"].SetActive(false);
        this.uilist["难度"].SetActive(true);
        this.uilist["战斗信息面板"].SetActive(false);
        if (PlayerPrefs.GetInt("clear") == 1)
        {
            this.uilist["无尽"].SetActive(true);
            return;
        }
        this.uilist["无尽"].SetActive(false);
    }

    /// <summary>
    /// Maps the pressed button's GameObject name to difficulty 1 to 4; any other name keeps the
    /// current value. The choice is saved before initmypro builds the run, because initmypro
    /// branches on it.
    /// </summary>
    public void chosenandu(GameObject nandu)
    {
        switch (nandu.name)
        {
            case "简单":
                this.mydata.nandu = 1;
                break;
            case "普通":
                this.mydata.nandu = 2;
                        break;
            case "困难":
                this.mydata.nandu = 3;
                break;
            case "无尽":
                this.mydata.nandu = 4;
                break;
        }
        this.uilist["难度"].SetActive(false);
        this.savemydata();
        this.initmypro();
        this.playmusic(this.tapmap3);
    }

   
    //初始化角色信息
    private void initmypro()
    {
        // Resets every run field from scratch, so nothing carries over from a previous run except
        // the cross-run record and PlayerPrefs achievement progress.
        this.mypro = default(Mypro);
        this.mypro.hp = 100;
        this.mypro.bhp = 100;
        this.mypro.day = 0;
        this.mypro.act = 30;
        this.mypro.bact = 30;
        this.mypro.food = 30;
        this.mypro.batk = 10;
        this.mypro.bdef = 5;
        this.mypro.soul = 0;
        this.mypro.life = 30;
        this.mypro.money = 0;
        this.mypro.ehuibi = 0;
        this.mypro.ebaoji = 1;
        this.mypro.ehuixue = 30;
        this.mypro.ehuixin = 0;
        this.mypro.efanji = 0;
        this.mypro.ebaoshang = 0;
        this.mypro.etaopao = 0;
        this.mypro.efanshang = 0;
        this.mypro.isxingdongli = false;
        this.mypro.tansuo = 40;
        this.mypro.chapter = 1;
        this.mainbtnlist = new List<bool>();
        // Nine flags, one per main button, all off until the branches below or later play turn
        // them on.
        for (int i = 0; i < 9; i++)
        {
            this.mainbtnlist.Add(false);
        }
        // Difficulty 4 starts at script 51 with the first seven buttons on. Its starting money is
        // twice the prize total of every achievement whose PlayerPrefs progress has reached its
        // target; e.g. two finished achievements with prizes 100 and 300 give 800.
        if (this.mydata.nandu >= 4)
        {
            this.mypro.jubenid = 51;
            this.mainbtnlist[0] = true;
            this.mainbtnlist[1] = true;
            this.mainbtnlist[2] = true;
            this.mainbtnlist[3] = true;
            this.mainbtnlist[4] = true;
            this.mainbtnlist[5] = true;
            this.mainbtnlist[6] = true;
            int prizesum = 0;
            foreach (JsonData chengjiuinfo in this.chengjiuolist)
            {
                int num = int.Parse(chengjiuinfo["num"].ToString());
                int prize = int.Parse(chengjiuinfo["prize"].ToString());
                int id = int.Parse(chengjiuinfo["id"].ToString());
                if (PlayerPrefs.GetInt("cj" + id) >= num)
                {
                    prizesum += prize;
                }
            }
            this.mypro.money = prizesum * 2;
        }
        else
        {
            // Below difficulty 4, the run starts at script 1 and the PlayerPrefs "extralife"
            // counter is reset to 0.
            PlayerPrefs.SetInt("extralife", 0);
            this.mypro.jubenid = 1;
        }
        // The endless floor and round counters reset on every new game, whatever the difficulty.
        PlayerPrefs.SetInt("wujinfloor", 1);
        PlayerPrefs.SetInt("wujinround", 1);
        PlayerPrefs.SetInt("sblb", 0);
        this.mypro.zidannum = 1;
        this.mypro.rebomode = 0;
        this.mypro.gaojiwaikuangzige = false;
        this.mypro.gaojiwaikuangnum = 0;
        this.mypro.touzi = 0;
        this.mypro.zhutie = 0;
        this.mypro.rebolock = true;
        this.mypro.highboxzige = false;
        this.mypro.timeslip = new List<int>();
        this.mypro.rebo = new string[]
        {
            "0",
            "0",
            "0",
            "0",
            "0",
            "0"
        };
        this.mypro.normalboxday = -1;
        this.mypro.highboxday = -1;
        this.mypro.卢浮宫 = 0;
        this.mypro.圣彼得大教堂 = 0;
        this.mypro.大昭寺 = 0;
        this.mypro.大英博物馆 = 0;
        this.mypro.撒哈拉沙漠 = 0;
        this.mypro.北极冰狱 = 0;
        // The battle block copies the base stats, so it must come after the mypro defaults above.
        this.zhanjipro = default(Zhanjipro);
        this.zhanjipro.atk = this.mypro.batk;
        this.zhanjipro.def = this.mypro.bdef;
        this.zhanjipro.bhp = this.mypro.bhp;
        this.zhanjipro.hp = this.mypro.bhp;
        this.zhanjipro.huifu = 0;
        this.zhanjipro.baoji = 0;
        this.zhanjipro.baoshang = 150;
        this.zhanjipro.all = 0;
        this.zhanjipro.zhongshang = 0;
        this.zhanjipro.ganrao = 0;
        this.zhanjipro.zhiliao = 0;
        this.zhanjipro.yuanzhu = 0;
        this.zhanjipro.quanti = 0;
        this.mydata.jiasu = 0;
        this.mydata.nowdie = 0;
        this.itemlist = new List<JsonData>();
        this.foodlist = new List<JsonData>();
        this.equiplist = new List<JsonData>();
        this.shenghuolist = new List<JsonData>();
        this.battlelist = new List<JsonData>();
        this.zidanlist = new List<JsonData>();
        this.factorylist = new List<JsonData>();
        this.tujianlist = new List<int>();
        // updatechapter sets distance, which needs mudidiolist and the chosen difficulty.
        // updatemyproshow then replaces the e-prefixed values above with equipment totals, which
        // are all zero while equiplist is empty; for example ebaoji 1 and ehuixue 30 become 0.
        this.updatechapter();
        this.updatemainbtn();
        this.updatemyproshow();
        this.updatenandu();
        this.updatezhanjipro();
        this.savemydata();
        // Starting stock of 99 for bullet id 1.
        this.addzidan(1, 99);
        // Clears the ad reward flags left over from an earlier run.
        PlayerPrefs.SetInt("highboxzige", 0);
        PlayerPrefs.SetInt("gaojiwakuang", 0);
        this.uilist["主页"].SetActive(true);
        // The script for the chosen start id runs last, after the main page is visible.
        this.juben.createjuben(this.mypro.jubenid);
    }

    /// <summary>
    /// Refreshes the destination and distance labels without changing distance, unlike
    /// updatechapter, so a resumed run keeps its saved distance.
    /// </summary>
    public void updatechaptershow()
    {
        if (this.mydata.nandu >= 4)
        {
            this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:第" + PlayerPrefs.GetInt("wujinfloor") + "层";
            this.uilist["距离"].GetComponent<UILabel>().text = "距离:" + this.mypro.distance + "米";
            return;
        }
        foreach (JsonData jsonData in this.mudidiolist)
        {
            if (int.Parse(jsonData["id"].ToString()) == this.mypro.chapter)
            {
                this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:" + jsonData["nick"];
                this.uilist["距离"].GetComponent<UILabel>().text = "距离:" + this.mypro.distance + "米";
            }
        }
    }

    /// <summary>
    /// Sets the distance for the current stage. In endless mode it is 35, or 50 on every fifth
    /// floor (floor 10 gives 50, floor 11 gives 35). Otherwise it comes from the mudidiolist row
    /// whose id equals chapter; with no matching row, distance and labels keep their old values.
    /// </summary>
    public void updatechapter()
    {
        if (mydata.nandu >= 4)
        {
            this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:第" + PlayerPrefs.GetInt("wujinfloor") + "层";
            int distance = 35;
            if (PlayerPrefs.GetInt("wujinfloor") % 5 == 0)
            {
                distance = 50;
            }
            this.mypro.distance = distance;
            this.uilist["距离"].GetComponent<UILabel>().text = "距离:" + this.mypro.distance + "米";
            return;
        }
        print(this.mydata.nandu);
        foreach (JsonData m in this.mudidiolist)
        {
            if (int.Parse(m["id"].ToString()) == this.mypro.chapter)
            {
                this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:" + m["nick"];
                this.mypro.distance = int.Parse(m["distance"].ToString());
                this.uilist["距离"].GetComponent<UILabel>().text = "距离:" + m["distance"] + "米";
            }
        }
    }

    /// <summary>
    /// Needs at least nine entries in both mainbtn and mainbtnlist.
    /// </summary>
    public void updatemainbtn()
    {
        for (int i = 0; i < 9; i++)
        {
            this.mainbtn[i].SetActive(this.mainbtnlist[i]);
        }
    }

    /// <summary>
    /// Central refresh after any stat change. It copies equipment totals into mypro, derives the
    /// slip bonuses, rebuilds battle stats, clamps hp, food and money, rewrites the HUD labels and
    /// checks three achievements. It can also call nextday, so callers should expect the day to
    /// advance.
    /// </summary>
    public void updatemyproshow()
    {
        Equipadd equipadd = this.calculatequip();
        this.mypro.ehp = equipadd.ehp;
        this.mypro.eact = equipadd.eact;
        this.mypro.eatk = equipadd.eatk;
        this.mypro.edef = equipadd.edef;
        this.mypro.ebaoji = equipadd.ebaoji;
        this.mypro.exixue = equipadd.exixue;
        this.mypro.isxingdongli = equipadd.isxingdongli;
        this.mypro.ehuixin = equipadd.ehuixin;
        this.mypro.ehuixue = equipadd.ehuixue;
        this.mypro.etaopao = equipadd.etaopao;
        this.mypro.efanshang = equipadd.efanshang;
        this.mypro.ehuixin = equipadd.ehuixin;
        this.mypro.ehuibi = equipadd.ehuibi;
        this.mypro.ebaoshang = equipadd.ebaoshang;
        this.mypro.efanji = equipadd.efanji;
        // The slip bonus is a tenth of total attack, rounded down, and applies only while atksplip
        // is positive; e.g. batk 10, eatk 5 and satk 0 give 1.
        if (this.mypro.atksplip > 0)
        {
            this.mypro.slipatk = Mathf.FloorToInt((this.mypro.batk + equipadd.eatk + this.mypro.satk) * 0.1f);
        }
        else
        {
            this.mypro.slipatk = 0;
        }
        if (this.mypro.defsplip > 0)
        {
            this.mypro.slipdef = Mathf.FloorToInt((this.mypro.bdef + equipadd.edef + this.mypro.sdef) * 0.1f);
        }
        else
        {
            this.mypro.slipdef = 0;
        }
        this.updatezhanjipro();
        // Maximum hp is base plus equipment; e.g. bhp 100 and ehp 20 cap hp at 120. Clamping
        // happens after updatezhanjipro, so the battle block sees the unclamped value.
        if (this.mypro.hp > this.mypro.bhp + equipadd.ehp)
        {
            this.mypro.hp = this.mypro.bhp + equipadd.ehp;
        }
        if (this.mypro.food > 30)
        {
            this.mypro.food = 30;
        }
        if (this.mypro.food < 0)
        {
            this.mypro.food = 0;
        }
        if (this.mypro.money < 0)
        {
            this.mypro.money = 0;
        }
        this.uilist["血量"].GetComponent<UILabel>().text = string.Concat(new object[]
        {
            "血量:",
            this.mypro.hp,
            "/",
            this.mypro.bhp + equipadd.ehp
        });
        this.uilist["天数"].GetComponent<UILabel>().text = "天数:" + this.mypro.day;
        this.uilist["行动力"].GetComponent<UILabel>().text = string.Concat(new object[]
        {
            "行动力:",
            this.mypro.act,
            "/",
            this.mypro.bact + equipadd.eact
        });
        this.uilist["食物"].GetComponent<UILabel>().text = "食物:" + this.mypro.food + "/30";
        this.uilist["生命力"].GetComponent<UILabel>().text = "生命力:" + this.mypro.life + "/30";
        this.uilist["射击"].GetComponent<UILabel>().text = "射击:" + (this.mypro.batk + equipadd.eatk + this.mypro.satk + this.mypro.slipatk);
        this.uilist["防御"].GetComponent<UILabel>().text = "防御:" + (this.mypro.bdef + this.mypro.edef + this.mypro.sdef + this.mypro.slipdef);
        this.uilist["灵能"].GetComponent<UILabel>().text = "核心:" + this.mypro.soul;
        this.uilist["距离"].GetComponent<UILabel>().text = "距离:" + this.mypro.distance + "m";
        this.uilist["金钱"].GetComponent<UILabel>().text = this.moneychange(this.mypro.money);
        this.uilist["探索"].GetComponent<UILabel>().text = "可探索次数:" + this.mypro.tansuo;
        if (this.mydata.nandu >= 4)
        {
            this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:第" + PlayerPrefs.GetInt("wujinfloor") + "层";
        }
        else
        {
            foreach (JsonData jsonData in this.mudidiolist)
            {
                if (int.Parse(jsonData["id"].ToString()) == this.mypro.chapter)
                {
                    this.uilist["目的地"].GetComponent<UILabel>().text = "目的地:" + jsonData["nick"];
                }
            }
        }
        // Outside endless mode, while day is 4 or less, an action count of 4 or less moves on to
        // the next day automatically.
        if (this.mydata.nandu < 4 && this.mypro.day <= 4 && this.mypro.act <= 4)
        {
            this.nextday();
        }
        // savecj adds 1 on each refresh until an achievement's target is met and then ignores
        // further calls, so these checks can run on every refresh.
        if (this.mypro.money >= 50000)
        {
            this.savecj("cj4", 1);
        }
        if (this.mypro.batk + this.mypro.eatk + this.mypro.satk >= 1999)
        {
            this.savecj("cj5", 1);
        }
        if (this.mypro.bdef + this.mypro.edef + this.mypro.sdef >= 1000)
        {
            this.savecj("cj6", 1);
        }
    }

    /// <summary>
    /// Sums bonuses over owned equipment of level 1 or more. For each stat named in the
    /// definition's "pro" list, the matching "proadd" entry is multiplied by the level; e.g. proadd
    /// 3 at level 4 adds 12. "pro" and "proadd" must have the same number of parts, and names the
    /// switch doesn't list, such as "生命", add nothing here.
    /// </summary>
    private Equipadd calculatequip()
    {
        Equipadd result = default(Equipadd);
        foreach (JsonData myequip in this.equiplist)
        {
            int lv = int.Parse(myequip["lv"].ToString());
            if (lv >= 1)
            {
                foreach (JsonData equipinfo in this.equipolist)
                {
                    if (myequip["id"].ToString() == equipinfo["id"].ToString())
                    {
                        string[] pros = equipinfo["pro"].ToString().Split('&');
                        string[] proadds = equipinfo["proadd"].ToString().Split('&');
                        for (int i = 0; i < pros.Length; i++)
                        {
                            int bonus = lv * int.Parse(proadds[i]);
                            switch (pros[i])
                            {
                                case "血量":
                                    result.ehp += bonus;
                                    break;
                                case "射击":
                                    result.eatk += bonus;
                                    break;
                                case "防御":
                                    result.edef += bonus;
                                    break;
                                case "行动力":
                                    result.eact += bonus;
                                    break;
                                case "反伤":
                                    result.efanshang += bonus;
                                    break;
                                case "暴击":
                                    result.ebaoji += bonus;
                                    break;
                                case "回血":
                                    result.ehuixue += bonus;
                                    break;
                                case "会心伤害":
                                    result.ehuixin += bonus;
                                    break;
                                case "回避":
                                    result.ehuibi += bonus;
                                    break;
                                case "暴伤":
                                    result.ebaoshang += bonus;
                                    break;
                                case "反击":
                                    result.efanji += bonus;
                                    break;
                                case "逃跑":
                                    result.etaopao += bonus;
                                    break;
                                case "行动伤害":
                                    result.isxingdongli = true;
                                    break;
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A value outside 1 to 4 leaves the label with an empty difficulty name.
    /// </summary>
    private void updatenandu()
    {
        string text = "";
        switch (this.mydata.nandu)
        {
            case 1:
                text = "简单";
                break;
            case 2:
                text = "普通";
                break;
            case 3:
                text = "困难";
                break;
            case 4:
                text = "无尽";
                break;
        }
        this.uilist["难度显示"].GetComponent<UILabel>().text = "难度:" + text;
    }

    /// <summary>
    /// Adds num, which may be negative, to every entry with this id, or appends a new entry when
    /// none matches. Counts are stored as they come, with no lower bound.
    /// </summary>
    public void additem(int id, int num)
    {
        int matchnum = 0;
        foreach (JsonData myitem in this.itemlist)
        {
            if (myitem["id"].ToString() == id.ToString())
            {
                int havenum = int.Parse(myitem["num"].ToString());
                havenum += num;
                myitem["num"] = havenum;
                matchnum++;
            }
        }
        if (matchnum <= 0)
        {
            JsonData newitem = new JsonData();
            newitem["id"] = id;
            newitem["num"] = num;
            this.itemlist.Add(newitem);
        }
        if (this.canautosave)
        {
            this.saveitem("auto");
        }
    }

    /// <summary>
    /// Same merge rule as additem, applied to foodlist and saved with savefood.
    /// </summary>
    private void addfood(int id, int num)
    {
        int matchnum = 0;
        foreach (JsonData myfood in this.foodlist)
        {
            if (myfood["id"].ToString() == id.ToString())
            {
                int havenum = int.Parse(myfood["num"].ToString());
                havenum += num;
                myfood["num"] = havenum;
                matchnum++;
            }
        }
        if (matchnum <= 0)
        {
            JsonData newfood = new JsonData();
            newfood["id"] = id;
            newfood["num"] = num;
            this.foodlist.Add(newfood);
        }
        if (this.canautosave)
        {
            this.savefood("auto");
        }
    }

    /// <summary>
    /// Raises the equipment's level by one or adds it at level 1, charges the materials, applies
    /// direct hp and life gains, then saves and refreshes.
    /// </summary>
    private void addequip(int id)
    {
        bool found = false;
        int lv = 0;
        // Id 16 also grants 20 soul on every call, upgrades included.
        if (id == 16)
        {
            this.mypro.soul += 20;
        }
        foreach (JsonData myequip in this.equiplist)
        {
            if (id.ToString() == myequip["id"].ToString())
            {
                // The level before the upgrade is kept in lv, because the cost formula below uses
                // it.
                lv = int.Parse(myequip["lv"].ToString());
                myequip["lv"] = lv + 1;
                found = true;
            }
        }
        // New equipment starts at level 1; the cost below is then charged with lv still 0.
        if (!found)
        {
            JsonData newequip = new JsonData();
            newequip["lv"] = 1;
            newequip["id"] = id;
            this.equiplist.Add(newequip);
        }
        foreach (JsonData equipinfo in this.equipolist)
        {
            int equipid = int.Parse(equipinfo["id"].ToString());
            if (id == equipid)
            {
                string[] sucais = equipinfo["sucai"].ToString().Split('&');
                string[] sucaiadds = equipinfo["sucaiadd"].ToString().Split('&');
                string[] sucainums = equipinfo["sucainum"].ToString().Split('&');
                string[] pros = equipinfo["pro"].ToString().Split('&');
                string[] proadds = equipinfo["proadd"].ToString().Split('&');
                for (int i = 0; i < sucais.Length; i++)
                {
                    // Material cost is the base amount plus the per-level step times the level
                    // before this upgrade; lv is 0 when the equipment is new. For example,
                    // sucainum 10 and sucaiadd 5 at level 2 cost 10 + 5*2 = 20. "sucai",
                    // "sucaiadd" and "sucainum" must line up part for part.
                    int needsucai = int.Parse(sucainums[i]) + int.Parse(sucaiadds[i]) * lv;
                    int havenum = 0;
                    // Materials are matched by display name to an item id, and that id's owned
                    // count is then reduced.
                    foreach (JsonData iteminfo in this.itemolist)
                    {
                        if (iteminfo["nick"].ToString() == sucais[i])
                        {
                            int itemid = int.Parse(iteminfo["id"].ToString());
                            foreach (JsonData myitem in this.itemlist)
                            {
                                int myitemid = int.Parse(myitem["id"].ToString());
                                if (itemid == myitemid)
                                {
                                    havenum = int.Parse(myitem["num"].ToString());
                                    havenum -= needsucai;
                                    myitem["num"] = havenum;
                                }
                            }
                        }
                    }
                }
                // After the material loop, so the hp and life bonuses are added once per upgrade.
                for (int j = 0; j < pros.Length; j++)
                {
                    if (pros[j] == "血量")
                    {
                        this.mypro.hp += int.Parse(proadds[j]);
                        this.updatemyproshow();
                    }
                    if (pros[j] == "生命")
                    {
                        this.mypro.life += int.Parse(proadds[j]);
                        this.updatemyproshow();
                    }
                }
                this.tips("升级成功", 1);
            }
        }
        // The equipment, item and character saves go out together, so levels and spent materials
        // stay consistent in the slot.
        if (this.canautosave)
        {
            this.saveequip("auto");
            this.saveitem("auto");
            this.savemypro("auto");
        }
        this.updateequip();
        this.updatemyproshow();
    }

    public void openequip()
    {
        this.playmusic(this.tapmap3);
        this.uilist["装备面板"].SetActive(true);
        this.updateequip();
    }

    #region 工具
    //提示框 type 1 获得 0 警告
    public void tips(string msg, int type = 0)
    {
        // Spawns the tip as a child of this object and destroys it after two seconds; type 1 shows
        // green, any other value red.
        GameObject go = Instantiate(this.tipm, base.transform);
        go.GetComponent<UILabel>().text = msg;
        if (type == 1)
        {
            go.GetComponent<UILabel>().color = new Color32(120, 220, 90, 255);
        }
        else
        {
            go.GetComponent<UILabel>().color = new Color32(235, 90, 70, 255);
        }
        Destroy(go, 2f);
    }

    //金钱以分计
    public string moneychange(int money)
    {
        // Splits the count into 元, 角 and 分 and drops parts that are zero: 1234 gives 12元3角4分, 1204
        // gives 12元4分, and 0 gives 0元.
        int yuan = money / 100;
        int jiao = money / 10 % 10;
        int fen = money % 10;
        string text = "";
        if (yuan > 0)
        {
            text += yuan + "元";
        }
        if (jiao > 0)
        {
            text += jiao + "角";
        }
        if (fen > 0)
        {
            text += fen + "分";
        }
        if (text == "")
        {
            text = "0元";
        }
        return text;
    }

    public void playmusic(AudioClip clip)
    {
        // Plays only while PlayerPrefs "yinxiao" is 0. PlayOneShot lets clips overlap instead of
        // cutting each other off.
        if (PlayerPrefs.GetInt("yinxiao") == 0)
        {
            this.playaudio.PlayOneShot(clip);
        }
    }

    //生活技能数值
    int getlifenum(string id)
    {
        return this.getskillnum(id, this.shenghuoolist, this.shenghuolist);
    }

    //核心技能数值
    int getcorenum(string id)
    {
        return this.getskillnum(id, this.battleolist, this.battlelist);
    }

    /// <summary>
    /// Returns 0 when the skill isn't owned or its level is 0 or less. Otherwise it returns the
    /// base "num" plus "numadd" for each level above 1; e.g. num 5 and numadd 2 at level 3 give 9.
    /// If an id is owned more than once, the last level found wins.
    /// </summary>
    int getskillnum(string id, List<JsonData> olist, List<JsonData> list)
    {
        int lv = 0;
        foreach (JsonData j in list)
        {
            if (j["id"].ToString() == id)
            {
                lv = int.Parse(j["lv"].ToString());
            }
        }
        if (lv <= 0)
        {
            return 0;
        }
        foreach (JsonData j in olist)
        {
            if (j["id"].ToString() == id)
            {
                return int.Parse(j["num"].ToString()) + int.Parse(j["numadd"].ToString()) * (lv - 1);
            }
        }
        return 0;
    }

    //难度修正
    JsonData changenanduvalue2(int atk, int def, int hp)
    {
        // The multiplier is 1 on difficulty 1, 1.5 on 2 and 2 on 3 or higher, rounded down after
        // scaling; e.g. atk 15 on difficulty 2 gives 22.
        float xs = 1f;
        if (this.mydata.nandu == 2)
        {
            xs = 1.5f;
        }
        if (this.mydata.nandu >= 3)
        {
            xs = 2f;
        }
        JsonData jsonData = new JsonData();
        jsonData["atk"] = Mathf.FloorToInt(atk * xs);
        jsonData["def"] = Mathf.FloorToInt(def * xs);
        jsonData["hp"] = Mathf.FloorToInt(hp * xs);
        return jsonData;
    }

    //无尽每层加成
    JsonData changenanduvalue()
    {
        // Adds a bonus per endless floor above the first: 2 attack, 1 defence and 20 hp each, so
        // floor 6 gives 10, 5 and 100. On other difficulties all three are 0.
        int floor = 0;
        if (this.mydata.nandu >= 4)
        {
            floor = PlayerPrefs.GetInt("wujinfloor") - 1;
        }
        JsonData jsonData = new JsonData();
        jsonData["atk"] = floor * 2;
        jsonData["def"] = floor;
        jsonData["hp"] = floor * 20;
        return jsonData;
    }

    /// <summary>
    /// Current Unix time in whole seconds, UTC.
    /// </summary>
    long GetCurTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    //成就进度
    void savecj(string key, int add)
    {
        // The key is "cj" plus the table id. Progress grows by add only while it is under the
        // target, and the popup appears on the call that reaches or passes the target, so it shows
        // once per achievement.
        foreach (JsonData jd in this.chengjiuolist)
        {
            int num = int.Parse(jd["num"].ToString());
            if ("cj" + jd["id"] == key && PlayerPrefs.GetInt(key) < num)
            {
                PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + add);
                if (PlayerPrefs.GetInt(key) >= num)
                {
                    GameObject go = Instantiate(this.cjm, base.transform);
                    go.GetComponent<UILabel>().text = "达成成就:" + jd["nick"];
                    Destroy(go, 2f);
                }
            }
        }
    }
    #endregion

    #region 存档
    public void savemydata()
    {
        // Always writes to the global file, never to a run slot, so difficulty and death count
        // survive slot deletion.
        ES3.Save<Mydata>("mydata", this.mydata, "全局资料");
    }

    public void savemypro(string file)
    {
        ES3.Save<Mypro>("mypro", this.mypro, file);
    }

    void savelist(string key, List<JsonData> list, string file)
    {
        // ES3 stores each JsonData as its JSON text; clickcontinue parses the strings back in the
        // same order.
        List<string> strlist = new List<string>();
        foreach (JsonData jsonData in list)
        {
            strlist.Add(jsonData.ToJson());
        }
        ES3.Save<List<string>>(key, strlist, file);
    }

    public void saveitem(string file)
    {
        this.savelist("itemlist", this.itemlist, file);
    }

    public void savefood(string file)
    {
        this.savelist("foodlist", this.foodlist, file);
    }

    public void saveequip(string file)
    {
        this.savelist("equiplist", this.equiplist, file);
    }

    public void saveshenghuo(string file)
    {
        this.savelist("shenghuolist", this.shenghuolist, file);
    }

    public void savebattle(string file)
    {
        this.savelist("battlelist", this.battlelist, file);
    }

    public void savefactory(string file)
    {
        this.savelist("factorylist", this.factorylist, file);
    }

    public void savezidan(string file)
    {
        this.savelist("zidanlist", this.zidanlist, file);
    }

    public void savetujian(string file)
    {
        ES3.Save<List<int>>("tujianlist", this.tujianlist, file);
    }

    public void savemybtn(string file)
    {
        ES3.Save<List<bool>>("mainbtnlist", this.mainbtnlist, file);
    }

    public void savezhanjihp(string file)
    {
        ES3.Save<int>("zhanjihp", this.zhanjipro.hp, file);
    }

    public void saveall(string file)
    {
        // Writes every run key to the given slot, while mydata still goes to the global file.
        this.savemydata();
        this.savemypro(file);
        this.saveitem(file);
        this.savefood(file);
        this.saveequip(file);
        this.saveshenghuo(file);
        this.savebattle(file);
        this.savefactory(file);
        this.savezidan(file);
        this.savetujian(file);
        this.savemybtn(file);
        this.savezhanjihp(file);
    }

    //备份
    public void backup()
    {
        // Copies the whole "auto" slot file to "backup", replacing any earlier backup.
        ES3.CopyFile("auto", "backup");
    }

    //读取备份
    public void changeback()
    {
        // Overwrites the current slot with the backup and reloads it through clickcontinue, which
        // needs every run key to be present in the copy.
        ES3.CopyFile("backup", "auto");
        this.uilist["剧本面板"].SetActive(false);
        this.clickcontinue();
    }

    //通关
    public void allclear()
    {
        // Setting "clear" unlocks the endless option in initnewgame; deleting the slot then lets
        // updatehome hide the continue button.
        PlayerPrefs.SetInt("clear", 1);
        ES3.DeleteFile("auto");
        this.updatehome();
    }
    #endregion
}
