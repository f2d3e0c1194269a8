/*
 * Plays a story script from main.getins.jubenolist in an NGUI panel and applies its outcome.
 * createjuben finds the entry by id, splits its des text on '&' and starts jubenxc, which adds one
 * label per line and pauses every nine lines until nextjuben sets jubenstop. At the end the
 * coroutine either builds choice buttons through showchose and createeventchose or shows the close
 * button, whose closejuben applies the entry's type, its anniu toggles and the saves. Choice
 * clicks go to eventclickchose, which may close the script and chain into another one through
 * createjuben. The 沉睡 choice uploads a floor to the server, and it needs a nick that surenick
 * stores first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class Juben : MonoBehaviour {
    /// <summary>
    /// jubenm is instantiated once per script line and needs a UILabel. chosem is instantiated once
    /// per choice and needs choseitem, a UILabel and at least one child, because the click listener
    /// goes on child 0.
    /// </summary>
    public GameObject jubenm,chosem;
    /// <summary>
    /// Gate for the page pause in jubenxc. It is set false before the wait, and only nextjuben sets
    /// it true to release the WaitUntil.
    /// </summary>
    private bool jubenstop = false;
    /// <summary>
    /// Seconds between lines is this value plus 1, unless speed-up is on.
    /// </summary>
    public float jubendelay;
    /// <summary>
    /// Id of the script being shown. closejuben and showchose look up the entry by comparing it as
    /// a string with each entry's "id".
    /// </summary>
    private int jubenid = 1;
    /// <summary>
    /// Endpoint file names are appended with no separator, so the value must end with a slash.
    /// </summary>
    public string url = "https://game.example/api/";
    /// <summary>
    /// Input label read by surenick for the nick to register.
    /// </summary>
    public UILabel nick;
    // Use this for initialization
    void Start() {

    }
    // Update is called once per frame
    void Update() {

    }
    /// <summary>
    /// Resets both roots and hides the close and next buttons before playback, so leftovers from an
    /// earlier script never show. Each entry whose id matches starts its own playback coroutine.
    /// </summary>
    public void createjuben(int jubenid) {
        this.jubenid = jubenid;
        main.getins.uilist["剧本面板"].SetActive(true);
        NGUITools.DestroyChildren(main.getins.uilist["剧本面板根"].transform);
        NGUITools.DestroyChildren(main.getins.uilist["剧本选项根"].transform);
        main.getins.uilist["剧本关闭"].SetActive(false);
        main.getins.uilist["剧本下一页"].SetActive(false);

        foreach (JsonData i in main.getins.jubenolist) {
            if (i["id"].ToString() == this.jubenid.ToString()) {
                string[] jblist = i["des"].ToString().Split('&');
                // The coroutine is started by name, which is what lets StopAllCoroutines and the
                // name-based coroutine calls of this component reach it.
                StartCoroutine("jubenxc", jblist);
            }
        }
    }
    IEnumerator jubenxc(string[] jblist) {
        for (int i = 0; i < jblist.Length; i++) {
            GameObject go = Instantiate(jubenm, main.getins.uilist["剧本面板根"].transform);
            go.GetComponent<UILabel>().text = jblist[i];
            main.getins.uilist["剧本面板根"].GetComponent<UIGrid>().Reposition();
            // The last-line check comes before the page check, so a script never ends on a page
            // pause.
            if (i == jblist.Length - 1) {
                StopAllCoroutines();
                foreach (JsonData j in main.getins.jubenolist) {
                    if (j["id"].ToString() == jubenid.ToString()) {
                        // The "chose" value "无" means no choices. Any other value hands over to
                        // showchose and ends the coroutine without showing the close button.
                        if (j["chose"].ToString() != "无") {
                            showchose();
                            yield break;
                        } else {
                            main.getins.uilist["剧本关闭"].SetActive(true);
                            main.getins.uilist["剧本关闭"].GetComponent<TweenAlpha>().PlayForward();
                        }
                    }
                }

                break;
            } else {
                // i is zero-based, so (i + 1) % 9 == 0 is true after the 9th, 18th and later
                // lines.
                if ((i + 1) % 9 == 0) {
                    jubenstop = false;
                    main.getins.uilist["剧本下一页"].SetActive(true);
                    main.getins.uilist["剧本下一页"].GetComponent<TweenAlpha>().PlayForward();
                    yield return new WaitUntil(() => jubenstop);
                } else {
                    // The delay is read again on every line, so toggling speed-up during playback
                    // takes effect at the next line. With speed-up on, every gap is 0.2 seconds.
                    float delay = jubendelay + 1f;
                    if (main.getins.mydata.jiasu == 1) {
                        delay = 0.2f;
                    }
                    yield return new WaitForSeconds(delay);
                }
            }

        }
    }
    /// <summary>
    /// Any jiasu value other than 1 becomes 1, and 1 becomes 0. The label is then refreshed to
    /// match.
    /// </summary>
    public void jiasujuqing() {
        main.getins.playmusic(main.getins.tapmap3);
        if (main.getins.mydata.jiasu == 1) {
            main.getins.mydata.jiasu = 0;
        } else {
            main.getins.mydata.jiasu = 1;
        }
        updatejiasu();
    }
    public void updatejiasu() {
        if (main.getins.mydata.jiasu == 1) {
            main.getins.uilist["加速"].GetComponent<UILabel>().text = "加速:开";
        } else {
            main.getins.uilist["加速"].GetComponent<UILabel>().text = "加速:关";
        }
    }
    /// <summary>
    /// Clears the lines already shown before setting jubenstop, so the next page starts on an empty
    /// grid.
    /// </summary>
    public void nextjuben() {
        main.getins.playmusic(main.getins.nextmp3);
        NGUITools.DestroyChildren(main.getins.uilist["剧本面板根"].transform);
        main.getins.uilist["剧本下一页"].SetActive(false);
        jubenstop = true;
    }
    /// <summary>
    /// Resetting the tweens makes both buttons fade in again the next time they are shown.
    /// </summary>
    public void closejuben() {
        main.getins.playmusic(main.getins.tapmap3);
        main.getins.uilist["剧本面板"].SetActive(false);
        main.getins.uilist["剧本关闭"].GetComponent<TweenAlpha>().ResetToBeginning();
        main.getins.uilist["剧本下一页"].GetComponent<TweenAlpha>().ResetToBeginning();
        // Only the first entry with a matching id is processed, because every path through the
        // loop body ends in a break.
        foreach (JsonData j in main.getins.jubenolist) {
            if (j["id"].ToString() == jubenid.ToString()) {
                // A battle entry starts the enemy from "go", then still goes on to the anniu
                // handling below.
                if (j["type"].ToString() == "battle") {
                    //类型        type  battle  剧本id   重开战斗
                    main.getins.initenemy(int.Parse(j["go"].ToString()));
                }
                // "anniu" lists main button indexes joined by '&'. Each one is flipped, not set,
                // so "3&5" flips buttons 3 and 5, and "3&3" leaves button 3 as it was.
                if (j["anniu"].ToString() != "-1") {
                    foreach (string duan in j["anniu"].ToString().Split('&')) {
                        main.getins.mainbtnlist[int.Parse(duan)] = !main.getins.mainbtnlist[int.Parse(duan)];
                        // Toggling button 7 also sets zhanjipro.hp to 2000 and clears
                        // mypro.rebolock.
                        if (duan == "7") { main.getins.zhanjipro.hp = 2000; main.getins.mypro.rebolock = false;
                        }
                    }
                    if (main.getins.canautosave) {
                        main.getins.savemybtn("auto");
                        main.getins.savemypro("auto");
                        main.getins.savezhanjihp("auto");
                    }
                    main.getins.updatemainbtn();
                }
                // Moving to a chapter records the chapter and this script id, sets tansuo to 20,
                // then refreshes, saves and backs up.
                if (j["type"].ToString() == "chapter") {//类型      type   chapter    go    章节     id   剧本id
                    main.getins.mypro.chapter = int.Parse(j["go"].ToString());
                    main.getins.mypro.jubenid = int.Parse(j["id"].ToString());
                    main.getins.mypro.tansuo = 20;
                    main.getins.updatechapter();
                    main.getins.saveall("auto");//自动存档
                    main.getins.backup();//备份
                    break;
                }
                // A link opens the target script at once. createjuben re-shows the panel that was
                // hidden above and overwrites jubenid, so the checks after the loop see the target
                // id.
                if (j["type"].ToString() == "link") {//类型      type   link      go     跳转目标剧本
                    main.getins.mypro.jubenid = int.Parse(j["go"].ToString());
                    createjuben(main.getins.mypro.jubenid);
                    break;
                }
                if (j["type"].ToString() == "caidan") {//类型      type   caidan     go    章节    主界面
                    if (System.DateTime.Now.Year == 2030) {
                        main.getins.initenemy(int.Parse(j["go"].ToString()));
                        break;
                    }
                    main.getins.allclear();
                    main.getins.uilist["剧本面板"].SetActive(false);
                    main.getins.uilist["战斗信息面板"].SetActive(false);
                    main.getins.uilist["主页"].SetActive(false);
                    main.getins.uilist["首页"].SetActive(true);
                    break;
                }
                // Ends the run. allclear is called and only the 首页 panel is left active.
                if (j["type"].ToString() == "over") {//类型      type   over     go      剧本
                    main.getins.allclear();
                    main.getins.uilist["剧本面板"].SetActive(false);
                    main.getins.uilist["战斗信息面板"].SetActive(false);
                    main.getins.uilist["主页"].SetActive(false);
                    main.getins.uilist["首页"].SetActive(true);
                    break;
                }
                break;
            }
        }
        // Scripts 1 and 51 also save and back up on close, whatever their type.
        if (jubenid == 1) {
            main.getins.saveall("auto");
            main.getins.backup();
        }
        if (jubenid == 51) {
            main.getins.saveall("auto");
            main.getins.backup();
        }
    }
    /// <summary>
    /// If several entries share the id, the last one's "chose" value is used, because this loop
    /// does not break.
    /// </summary>
    private void showchose() {
        string chose = "";
        foreach (JsonData j in main.getins.jubenolist) {
            if (j["id"].ToString() == jubenid.ToString()) {
                chose = j["chose"].ToString();
            }
        }
        switch (chose) {
            case "编个故事":
                createeventchose("实话实话", "实话实说");
                createeventchose("编个故事", "编个故事");
                break;
            // Each of the first four places is offered until its flag becomes 1. 撒哈拉沙漠 appears
            // only once all four are 1, and 北极冰狱 only once 撒哈拉沙漠 is also 1. With all six flags at
            // 1, no choice is added.
            case "地点选择":
                if (main.getins.mypro.卢浮宫 == 0) { createeventchose("卢浮宫", "卢浮宫"); }
                if (main.getins.mypro.圣彼得大教堂 == 0) { createeventchose("圣彼得大教堂", "圣彼得大教堂"); }
                if (main.getins.mypro.大英博物馆 == 0) { createeventchose("大英博物馆", "大英博物馆"); }
                if (main.getins.mypro.大昭寺 == 0) { createeventchose("大昭寺", "大昭寺"); }
                if (main.getins.mypro.撒哈拉沙漠 == 0 && main.getins.mypro.卢浮宫 == 1 && main.getins.mypro.圣彼得大教堂 == 1 && main.getins.mypro.大英博物馆 == 1 && main.getins.mypro.大昭寺 == 1) { createeventchose("撒哈拉沙漠", "撒哈拉沙漠"); }
                if (main.getins.mypro.北极冰狱 == 0 && main.getins.mypro.撒哈拉沙漠 == 1 && main.getins.mypro.卢浮宫 == 1 && main.getins.mypro.圣彼得大教堂 == 1 && main.getins.mypro.大英博物馆 == 1 && main.getins.mypro.大昭寺 == 1) { createeventchose("北极冰狱", "北极冰狱"); }
                break;
            case "进攻方式":
                createeventchose("正面进攻", "正面进攻");
                createeventchose("偷偷潜入", "偷偷潜入");
                break;
            case "给尸体":
                // Restores hp to bhp + ehp and refreshes the display before the choice is offered.
                main.getins.mypro.hp = main.getins.mypro.bhp + main.getins.mypro.ehp;
                main.getins.updatemyproshow();
                createeventchose("给", "给尸体");
                createeventchose("不给", "不给尸体");
                break;
            case "死亡":
                createeventchose("复活", "复活");
                createeventchose("死亡", "死亡");
                break;
            case "无尽死亡":
                createeventchose("唤醒", "唤醒");
                createeventchose("沉睡", "沉睡");
                break;
        }
        main.getins.uilist["剧本选项根"].GetComponent<UITable>().Reposition();
    }
    /// <summary>
    /// The shown calls pass only txt and type, so id and num keep their defaults of "0" and 0.
    /// </summary>
    private void createeventchose(string txt, string type = "", string id= "0", int num = 0) {
        GameObject choseitemgo = Instantiate(chosem, main.getins.uilist["剧本选项根"].transform);
        choseitemgo.GetComponent<choseitem>().type = type;
        choseitemgo.GetComponent<choseitem>().id = id;
        choseitemgo.GetComponent<choseitem>().num = num;
        choseitemgo.GetComponent<UILabel>().text = txt;
        // The listener sits on child 0, so the click handler has to look upward to find the
        // choseitem.
        UIEventListener.Get(choseitemgo.transform.GetChild(0).gameObject).onClick = eventclickchose;
    }
    /// <summary>
    /// Several types run closejuben first. That applies the current entry's type, anniu and saves
    /// before jubenid is changed. After that, the chained types open their follow-up script.
    /// </summary>
    private void eventclickchose(GameObject go) {
        if (go == null) { return; }
        main.getins.playmusic(main.getins.tapmap3);
        if (go.GetComponentInParent<choseitem>().type == "实话实说") {
            // The current script is closed and the next id is set to 14. One item with id 7 is
            // added and a tip is shown, then script 14 is opened.
            closejuben();
            //给石头
            main.getins.mypro.jubenid = 14;
            main.getins.additem(7, 1);
            main.getins.tips("获得【回避石】*1");
            createjuben(main.getins.mypro.jubenid);
        }
        if (go.GetComponentInParent<choseitem>().type == "编个故事") {
            closejuben();
            //给石头
            main.getins.mypro.jubenid = 15;
            main.getins.additem(8, 1);
            main.getins.tips("获得【幸运石】*1");
            createjuben(main.getins.mypro.jubenid);
        }
        // Choosing a place marks it visited, sets the chapter and next script id, then saves and
        // backs up. No new script is opened; the panel stays closed.
        if (go.GetComponentInParent<choseitem>().type == "卢浮宫") {
            closejuben();
            main.getins.mypro.卢浮宫 = 1;
            main.getins.mypro.chapter = 9;
            main.getins.mypro.jubenid = 23;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "大英博物馆") {
            closejuben();
            main.getins.mypro.大英博物馆 = 1;
            main.getins.mypro.chapter = 10;
            main.getins.mypro.jubenid = 24;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "圣彼得大教堂") {
            closejuben();
            main.getins.mypro.圣彼得大教堂 = 1;
            main.getins.mypro.chapter = 11;
            main.getins.mypro.jubenid = 26;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "大昭寺") {
            closejuben();
            main.getins.mypro.大昭寺 = 1;
            main.getins.mypro.chapter = 12;
            main.getins.mypro.jubenid = 25;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "撒哈拉沙漠") {
            closejuben();
            main.getins.mypro.撒哈拉沙漠 = 1;
            main.getins.mypro.chapter = 13;
            main.getins.mypro.jubenid = 27;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "北极冰狱") {
            closejuben();
            main.getins.mypro.北极冰狱 = 1;
            main.getins.mypro.chapter = 14;
            main.getins.mypro.jubenid = 28;
            main.getins.updatechapter();
            main.getins.saveall("auto");//自动存档
            main.getins.backup();//备份
        }
        if (go.GetComponentInParent<choseitem>().type == "给尸体") {
            closejuben();
            main.getins.mypro.jubenid = 31;
            createjuben(main.getins.mypro.jubenid);
        }
        if (go.GetComponentInParent<choseitem>().type == "不给尸体") {
            closejuben();
            main.getins.mypro.jubenid = 32;
            createjuben(main.getins.mypro.jubenid);
        }
        if (go.GetComponentInParent<choseitem>().type == "正面进攻") {
            closejuben();
            //链接
            main.getins.mypro.jubenid = 45;
            createjuben(main.getins.mypro.jubenid);
        }
        if (go.GetComponentInParent<choseitem>().type == "偷偷潜入") {
            closejuben();
            //链接
            main.getins.mypro.jubenid = 35;
            createjuben(main.getins.mypro.jubenid);
        }
        if (go.GetComponentInParent<choseitem>().type == "复活") {
            main.getins.changeback();
        }
        // Deletes the "auto" save file and returns to the main view, with no closejuben.
        if (go.GetComponentInParent<choseitem>().type == "死亡") {
            ES3.DeleteFile("auto");
            main.getins.uilist["剧本面板"].SetActive(false);
            main.getins.gomain();
        }
        if (go.GetComponentInParent<choseitem>().type == "沉睡") {
            // With no nick stored, only the naming panel opens. The floor is uploaded only when
            // this choice is clicked while a nick is stored.
            if (PlayerPrefs.GetString("nick") == "") {
                main.getins.uilist["取名面板"].SetActive(true);
            } else {
                WWWForm form = new WWWForm();
                form.AddField("nick", PlayerPrefs.GetString("nick"));
                // The floor value comes from the stored PlayerPrefs key "wujinfloor", not from
                // this component.
                form.AddField("floor", PlayerPrefs.GetInt("wujinfloor"));
                StartCoroutine("SendPost", form);
            }
        }
        if (go.GetComponentInParent<choseitem>().type == "唤醒") {
            main.getins.changeback();
        }
    }
    /// <summary>
    /// Rejects an empty nick and any nick longer than 8 characters, so a 9-character nick gets the
    /// length tip. Otherwise it posts the nick through SendNick.
    /// </summary>
    public void surenick() {
        if (nick.text == "") {
            main.getins.tips("输入昵称");
            return;
        }
        if (nick.text.Length > 8) {
            main.getins.tips("昵称不可大于8位");
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("nick", nick.text);
        StartCoroutine("SendNick", form);
    }
    /// <summary>
    /// Posts the form to savefloor.php. Connection errors, an empty reply and a non-"0" result each
    /// show a tip and leave the panel open. A "0" result deletes the "auto" save and returns to the
    /// main view.
    /// </summary>
    protected IEnumerator SendPost(WWWForm f) {
        if (!string.IsNullOrEmpty(url)) {
            WWW wwwRequest = new WWW(url + "savefloor.php", f);
            yield return wwwRequest;
            // 连接错误
            if (wwwRequest.error != null) {
                // 错误处理 

                main.getins.tips("上传失败");
            } else {
                // The body is parsed as JSON only after the error and empty checks pass.
                if (string.IsNullOrEmpty(wwwRequest.text)) {
                    // 假如结果为空
                    main.getins.tips("返回值为空");
                } else {
                    // 成功
                    if (JsonMapper.ToObject(wwwRequest.text)["result"].ToString() == "0") {
                        ES3.DeleteFile("auto");
                        main.getins.uilist["剧本面板"].SetActive(false);
                        main.getins.gomain();
                    } else {
                        main.getins.tips("上传失败");

                    }
                }
            }
        } else {
            main.getins.tips("URL不能为空");
        }
    }
    /// <summary>
    /// Posts the nick to savenick.php. It uses the same error and empty-reply handling as SendPost.
    /// </summary>
    protected IEnumerator SendNick(WWWForm f) {
        if (!string.IsNullOrEmpty(url)) {
            WWW wwwRequest = new WWW(url + "savenick.php", f);
            yield return wwwRequest;
            // 连接错误
            if (wwwRequest.error != null) {
                // 错误处理
                main.getins.tips("上传失败");
            } else {
                if (string.IsNullOrEmpty(wwwRequest.text)) {
                    // 假如结果为空
                    main.getins.tips("返回值为空");
                } else {
                    // 成功
                    JsonData j = JsonMapper.ToObject(wwwRequest.text);
                    if (j["result"].ToString() == "0") {
                        // Stores the nick the server returns, not the typed text, so the stored
                        // value is whatever the server sends back.
                        PlayerPrefs.SetString("nick", j["nick"].ToString());
                        main.getins.uilist["取名面板"].SetActive(false);
                        main.getins.tips("取名成功");
                    } else {
                        // Any non-"0" result gets this same tip, and the naming panel stays open.
                        main.getins.tips("该昵称已存在");
                    }
                }
            }
        } else {
            main.getins.tips("URL不能为空");
        }
    }
}
