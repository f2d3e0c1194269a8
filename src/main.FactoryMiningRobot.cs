/*
 * Runs several player systems inside the partial main MonoBehaviour: spending cores to level
 * battle skills, crafting and upgrading factory parts from items, timed mining that yields ore
 * items, fitting parts into robot slots to work out combat stats, and switching the shop between
 * buy and sell. The code reads static definition lists (battleolist, factoryolist, itemolist) for
 * costs and bonuses. It changes the owned-state lists (battlelist, factorylist, itemlist) and
 * mypro in place. After each change the affected panel is rebuilt, and when canautosave is set the
 * changed data is saved. Mining runs as a repeating Invoke that fills a progress bar and pays out
 * when the bar reaches 1.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class main : MonoBehaviour
{
    #region battle

    /// <summary>
    /// Puts one core from mypro.soul into the skill whose id is battleid. The definition in
    /// battleolist supplies maxlv, cost and costadd. The owned entry in battlelist, if there is
    /// one, supplies the current lv and stored soul; both are 0 when there is none. The method
    /// returns after the first matching definition, so a battleid with no definition does nothing.
    /// </summary>
    public void battleadd()
    {
        playmusic(tapmap3);
        foreach (JsonData je in this.battleolist)
        {
            int id = int.Parse(je["id"].ToString());
            if (this.battleid == id)
            {
                int soul = 0;
                int lv = 0;
                int maxlv = int.Parse(je["maxlv"].ToString());
                int cost = int.Parse(je["cost"].ToString());
                int costadd = int.Parse(je["costadd"].ToString());
                int num = int.Parse(je["num"].ToString());
                int numadd = int.Parse(je["numadd"].ToString());
                // parent holds one or more ids joined by '&'. Each piece is later passed to
                // int.Parse, so a non-numeric piece throws.
                string[] parents = je["parent"].ToString().Split('&');

                // If several owned entries share this id, the last one sets lv and soul.
                foreach (JsonData mybattle in this.battlelist)
                {
                    int mybattleid = int.Parse(mybattle["id"].ToString());
                    if (id == mybattleid)
                    {
                        lv = int.Parse(mybattle["lv"].ToString());
                        soul = int.Parse(mybattle["soul"].ToString());
                    }
                }

                // The cores needed to finish the current level grow linearly with lv. With cost 3,
                // costadd 2 and lv 2 this is 3 + 2*2 = 7.
                int needsoul = cost + lv * costadd;
               

                // A maxed skill is rejected before the core count is checked, so no core is spent
                // on it.
                if (lv >= maxlv)
                {
                  
                    this.tips("已达到最高", 0);
                }
                else if (this.mypro.soul < 1)
                {
                    this.tips("核心不足", 0);
                }
                else
                {
                    // Each id in "parent" must already be at its own maxlv before this skill can
                    // take a core. hasparent only records that at least one parent has an entry in
                    // battlelist.
                    bool hasparent = false;
                    for (int i = 0; i < parents.Length; i++)
                    {
                        int parentid = int.Parse(parents[i].ToString());
                        int parentmaxlv = 0;
                        // parentmaxlv stays 0 when a parent id has no definition, and then any
                        // owned level of that parent passes.
                        foreach (JsonData battleinfo in this.battleolist)
                        {
                            if (int.Parse(battleinfo["id"].ToString()) == parentid)
                            {
                                parentmaxlv = int.Parse(battleinfo["maxlv"].ToString());
                            }
                        }

                        foreach (JsonData mybattle in this.battlelist)
                        {
                            int mybattleid = int.Parse(mybattle["id"].ToString());
                            if (parentid == mybattleid)
                            {
                                hasparent = true;
                                // The first parent below its max ends the whole method with a tip,
                                // before any core is spent.
                                if (int.Parse(mybattle["lv"].ToString()) < parentmaxlv)
                                {
                                    this.tips("前置核心不足", 0);
                                    return;
                                }
                            }
                        }
                    }

                    // Ids 1 and 2 can be raised with no owned parent entry. Every other id needs
                    // at least one.
                    if (id != 1 && id != 2 && !hasparent)
                    {
                        this.tips("前置核心不足", 0);
                    }
                    else if (id != 2 && id != 1 && !hasparent)
                    {
                        this.tips("前置核心不足", 0);
                    }
                    else
                    {
                        // This is the only place a core is taken, and it happens after every check
                        // has passed.
                        this.mypro.soul--;
                        soul++;
                        // A positive getlifenum("10") adds a second point of progress for the same
                        // single core.
                        if (this.getlifenum("10") > 0)
                        {
                            soul++;
                            this.tips("额外增加了1", 1);
                        }
                        // Worked case: needsoul is 7 and stored soul 6 plus 1 gives 7, so lv rises
                        // by one and soul starts again at 0. When the new lv reaches maxlv it is
                        // clamped, and soul keeps its total instead of being reset. A single call
                        // raises lv by at most one.
                        if (soul >= needsoul)
                        {
                            if (++lv >= maxlv)
                            {
                                lv = maxlv;
                            }
                            else
                            {
                                soul = 0;
                            }
                        }
                        bool found = false;
                        // Every owned entry with this id is overwritten, so duplicate entries stay
                        // in step.
                        foreach (JsonData mybattle in this.battlelist)
                        {
                            int mybattleid = int.Parse(mybattle["id"].ToString());
                            if (this.battleid == mybattleid)
                            {
                                mybattle["lv"] = lv;
                                mybattle["soul"] = soul;
                                found = true;
                            }
                        }
                        // When no entry matched, a new one is added holding the level and
                        // progress worked out above.
                        if (!found)
                        {
                            JsonData jsonData = new JsonData();
                            jsonData["id"] = this.battleid;
                            jsonData["lv"] = lv;
                            jsonData["soul"] = soul;
                            this.battlelist.Add(jsonData);
                        }

                        // The skill list and mypro are saved together because the core count and
                        // the skill changed in the same step.
                        if (canautosave)
                        {
                            this.savebattle("auto");
                            this.savemypro("auto");
                        }
                        // Redraws the skill view and the player stats so the spent core and any
                        // new level show at once.
                        this.updatebattles();
                        this.updatemyproshow();
                    }
                }
                return;
            }
        }
    }

    #endregion

    #region factory

    /// <summary>
    /// Shows the factory panel on the production tab. updateshengchan also hides the upgrade tab.
    /// </summary>
    public void openfactory()
    {
        playmusic(tapmap3);
        this.uilist["工厂面板"].SetActive(true);
        this.updateshengchan();
    }

    /// <summary>
    /// Rebuilds the production list from scratch. Old rows are destroyed, the material counters are
    /// refreshed, and one row is made for each definition in factoryolist using its level-1 recipe.
    /// Each row's button child is named with the factory id, which shengchan parses back with
    /// int.Parse on click, so the name must stay numeric.
    /// </summary>
    public void updateshengchan()
    {
        this.uilist["进阶面板"].SetActive(false);
        this.uilist["生产面板"].SetActive(true);
        NGUITools.DestroyChildren(this.uilist["生产根"].transform);
        this.updateshengchanitem();
        foreach (JsonData je in this.factoryolist)
        {
            int factoryid = int.Parse(je["id"].ToString());
            string nick = je["nick"].ToString();
            string des = je["des"].ToString();
            int maxlv = int.Parse(je["maxlv"].ToString());
            // lv1sucai and lv1sucainum are parallel '&'-separated lists, and entry i of one pairs
            // with entry i of the other. For example, "23&24" with "2&3" means two of item 23 and
            // three of item 24.
            string[] sucais = je["lv1sucai"].ToString().Split('&');
            string[] sucainums = je["lv1sucainum"].ToString().Split('&');
            int num = int.Parse(je["lv1num"].ToString());
            string[] places = je["place"].ToString().Split('&');
            GameObject go = Instantiate(this.shengchanm, this.uilist["生产根"].transform);
            go.transform.GetChild(0).GetComponent<UILabel>().text = nick;
            string sucaitext = "";
            for (int i = 0; i < sucais.Length; i++)
            {
                // A material id with no itemolist entry adds nothing to the recipe text.
                foreach (JsonData iteminfo in this.itemolist)
                {
                    if (iteminfo["id"].ToString() == sucais[i])
                    {
                        sucaitext += iteminfo["nick"].ToString();
                        sucaitext = sucaitext + sucainums[i] + " ";
                    }
                }
            }

            go.transform.GetChild(1).GetComponent<UILabel>().text = sucaitext;
            // The literal token "num" in des is replaced by lv1num. With lv1num 5, "+num" reads
            // "+5".
            string destext = des.Replace("num", num.ToString());
            go.transform.GetChild(2).GetComponent<UILabel>().text = destext;
            go.transform.GetChild(3).name = factoryid.ToString();
            UIEventListener.Get(go.transform.GetChild(3).gameObject).onClick = this.shengchan;
            // Place codes "1" through "6" each add a slot label. Any other code is skipped without
            // a label.
            string placetext = "位置:";
            foreach (string place in places)
            {
                switch (place)
                {
                   
                    case "1":
                        placetext += "头部 ";
                        break;
                    case "2":
                        placetext += "左手 ";
                        break;
                    case "3":
                        placetext += "右手 ";
                        break;
                    case "4":
                        placetext += "胸部 ";
                        break;
                    case "5":
                        placetext += "左腿 ";
                        break;
                    case "6":
                        placetext += "右腿 ";
                        break;
                }
            }

            go.transform.GetChild(4).GetComponent<UILabel>().text = placetext;
        }
        // Reposition lays out the UITable once all new rows exist.
        this.uilist["生产根"].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Sets each counter label in shengchanitem to "name:count". The GameObject's name must equal
    /// an item nick in itemolist. The count comes from itemlist and is 0 when the player owns none.
    /// A counter whose name matches no nick keeps its old text.
    /// </summary>
    private void updateshengchanitem()
    {
        for (int i = 0; i < this.shengchanitem.Length; i++)
        {
            foreach (JsonData je in this.itemolist)
            {
                if (this.shengchanitem[i].name == je["nick"].ToString())
                {
                    string itemid = je["id"].ToString();
                    int num = 0;
                    foreach (JsonData myitem in this.itemlist)
                    {
                        if (myitem["id"].ToString() == itemid)
                        {
                            num = int.Parse(myitem["num"].ToString());
                        }
                    }

                    this.shengchanitem[i].GetComponent<UILabel>().text = this.shengchanitem[i].name + ":" + num;
                }
            }
        }
    }

    /// <summary>
    /// Crafts a new level-1 part of the factory id named on the clicked button. Every material in
    /// the level-1 recipe is checked against itemlist first. The first shortfall shows a tip and
    /// returns with nothing spent. On success, addejingpian adds the part and takes the materials.
    /// </summary>
    public void shengchan(GameObject go)
    {
        int id = int.Parse(go.name);
        int passnum = 0;
        foreach (JsonData je in this.factoryolist)
        {
            int factoryid = int.Parse(je["id"].ToString());
            if (id == factoryid)
            {
                string[] sucais = je["lv1sucai"].ToString().Split('&');
                string[] sucainums = je["lv1sucainum"].ToString().Split('&');
                for (int i = 0; i < sucais.Length; i++)
                {
                    // sucainums needs at least as many entries as sucais, because index i is read
                    // from both.
                    int sucainum = int.Parse(sucainums[i]);
                    int havenum = 0;
                    // A material is counted only if its id also appears in itemolist. Without that
                    // entry the owned amount is taken as 0.
                    foreach (JsonData iteminfo in this.itemolist)
                    {
                        if (iteminfo["id"].ToString() == sucais[i].ToString())
                        {
                            int itemid = int.Parse(iteminfo["id"].ToString());
                            foreach (JsonData myitem in this.itemlist)
                            {
                                int myitemid = int.Parse(myitem["id"].ToString());
                                if (itemid == myitemid)
                                {
                                    havenum = int.Parse(myitem["num"].ToString());
                                }
                            }
                        }
                    }

                    if (havenum < sucainum)
                    {
                        this.tips("材料不足", 0);
                        return;
                    }
                    // passnum counts materials that passed the check. It stays 0 when no definition
                    // matches the id, and then no part is made.
                    passnum++;
                }
            }
        }

        // updateshengchan runs here and once more inside addejingpian. Both calls only redraw.
        if (passnum >= 1)
        {
            this.addejingpian(id);
            playmusic(equipmp3);
            this.updateshengchan();
            if (canautosave)
            {
                // Items and parts are saved together because crafting changed both.
                this.saveitem("auto");
                this.savefactory("auto");
            }
        }
    }

    /// <summary>
    /// Appends a new part entry at level 1 to factorylist and subtracts the level-1 recipe from
    /// itemlist. The uid is GetCurTime() as a string with a random int from 150000 to 399999
    /// appended as text; if GetCurTime() gave 1700 and the roll were 234567, the uid would be
    /// "1700234567". This method does no stock check itself, so callers check first, as shengchan
    /// does.
    /// </summary>
    private void addejingpian(int id)
    {
        JsonData jsonData = new JsonData();
        jsonData["lv"] = 1;
        jsonData["id"] = id;
        jsonData["uid"] = this.GetCurTime().ToString() + Random.Range(150000, 400000);
        // The entry is added before the materials are taken off, and both happen in this one call.
        this.factorylist.Add(jsonData);
        foreach (JsonData je in this.factoryolist)
        {
            int factoryid = int.Parse(je["id"].ToString());
            if (id == factoryid)
            {
                string[] sucais = je["lv1sucai"].ToString().Split('&');
                string[] sucainums = je["lv1sucainum"].ToString().Split('&');
                for (int i = 0; i < sucais.Length; i++)
                {
                    int sucainum = int.Parse(sucainums[i]);
                    int havenum = 0;
                    foreach (JsonData iteminfo in this.itemolist)
                    {
                        if (iteminfo["id"].ToString() == sucais[i].ToString())
                        {
                            int itemid = int.Parse(iteminfo["id"].ToString());
                            foreach (JsonData myitem in this.itemlist)
                            {
                                int myitemid = int.Parse(myitem["id"].ToString());
                                if (itemid == myitemid)
                                {
                                    havenum = int.Parse(myitem["num"].ToString());
                                    havenum -= sucainum;
                                    myitem["num"] = havenum;
                                    // The tip is shown once for each material taken off.
                                    this.tips("升级成功", 1);
                                }
                            }
                        }
                    }
                }
            }
        }

        this.updateshengchan();
    }

    /// <summary>
    /// Switches to the upgrade tab and builds one row per owned part, ordered first by definition
    /// in factoryolist and then by position in factorylist. Each row shows the recipe for the
    /// part's current level, read from keys built as "lv"+lv+"sucai", "lv"+lv+"sucainum" and
    /// "lv"+lv+"num". A part at lv 2 uses lv2sucai, lv2sucainum and lv2num. The button child
    /// carries the part's uid, which jinjie matches on click.
    /// </summary>
    public void updatejinjie()
    {
        this.uilist["进阶面板"].SetActive(true);
        this.uilist["生产面板"].SetActive(false);
        NGUITools.DestroyChildren(this.uilist["进阶根"].transform);
        // Repeats the counter refresh done by updateshengchanitem.
        for (int i = 0; i < this.shengchanitem.Length; i++)
        {
            foreach (JsonData je in this.itemolist)
            {
                if (this.shengchanitem[i].name == je["nick"].ToString())
                {
                    string itemid = je["id"].ToString();
                    int num = 0;
                    foreach (JsonData myitem in this.itemlist)
                    {
                        if (myitem["id"].ToString() == itemid)
                        {
                            num = int.Parse(myitem["num"].ToString());
                        }
                    }

                    this.shengchanitem[i].GetComponent<UILabel>().text = this.shengchanitem[i].name + ":" + num;
                }
            }
        }
        foreach (JsonData factoryinfo in this.factoryolist)
        {
            int factoryid = int.Parse(factoryinfo["id"].ToString());
            string nick = factoryinfo["nick"].ToString();
            string des = factoryinfo["des"].ToString();
            int maxlv = int.Parse(factoryinfo["maxlv"].ToString());
            string[] places = factoryinfo["place"].ToString().Split('&');
            foreach (JsonData myfactory in this.factorylist)
            {
                string uid = myfactory["uid"].ToString();
                int myfactoryid = int.Parse(myfactory["id"].ToString());
                string lv = myfactory["lv"].ToString();
                if (factoryid == myfactoryid)
                {
                    GameObject go = Instantiate(this.jinjiem, this.uilist["进阶根"].transform);
                    go.transform.GetChild(0).GetComponent<UILabel>().text = nick+"lv"+lv;
                    // A definition needs lv<N>sucai, lv<N>sucainum and lv<N>num keys for every
                    // level a part can hold, maxlv included, because these keys are read before
                    // the max check below.
                    string[] sucais = factoryinfo["lv" + lv + "sucai"].ToString().Split('&');
                    string[] sucainums = factoryinfo["lv" + lv + "sucainum"].ToString().Split('&');
                    int num = int.Parse(factoryinfo["lv" + lv + "num"].ToString());
                    string sucaitext = "";
                    for (int i = 0; i < sucais.Length; i++)
                    {
                        foreach (JsonData iteminfo in this.itemolist)
                        {
                            if (iteminfo["id"].ToString() == sucais[i])
                            {
                                sucaitext += iteminfo["nick"].ToString();
                                sucaitext = sucaitext + sucainums[i] + " ";
                            }
                        }
                    }
                    // At or above maxlv, the recipe text is replaced by the max label. The
                    // description still uses that level's num.
                    if(int.Parse(lv)>=maxlv)
                    {
                        sucaitext = "最高级";
                    }
                    go.transform.GetChild(1).GetComponent<UILabel>().text = sucaitext;
                    string destext = des.Replace("num", num.ToString());
                    go.transform.GetChild(2).GetComponent<UILabel>().text = destext;
                    go.transform.GetChild(3).name = uid;
                    UIEventListener.Get(go.transform.GetChild(3).gameObject).onClick = this.jinjie;
                    string placetext = "位置:";
                    foreach (string place in places)
                    {
                        switch (place)
                        {
                           
                            case "1":
                                placetext += "头部 ";
                                break;
                            case "2":
                                placetext += "左手 ";
                                break;
                            case "3":
                                placetext += "右手 ";
                                break;
                            case "4":
                                placetext += "胸部 ";
                                break;
                            case "5":
                                placetext += "左腿 ";
                                break;
                            case "6":
                                placetext += "右腿 ";
                                break;
                        }
                    }
                    go.transform.GetChild(4).GetComponent<UILabel>().text = placetext;
                }
            }
        }
        this.uilist["进阶根"].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Raises the part whose uid is the clicked button's name by one level, paying the recipe for
    /// its current level. maxlv is checked first, then every material. Any failure shows a tip and
    /// returns. Materials are taken off only after all checks have passed.
    /// </summary>
    public void jinjie(GameObject go)
    {
        foreach (JsonData je in this.factorylist)
        {
            string uid = je["uid"].ToString();
            // passnum is reset for each part entry, so it counts only the materials of the matched
            // part.
            int passnum = 0;
            if (uid == go.name)
            {
                int lv = int.Parse(je["lv"].ToString());
                string myfactoryid = je["id"].ToString();
                foreach (JsonData factoryinfo in this.factoryolist)
                {
                    string factoryid = factoryinfo["id"].ToString();
                    if (myfactoryid == factoryid)
                    {
                        int maxlv = int.Parse(factoryinfo["maxlv"].ToString());
                        if (lv >= maxlv)
                        {
                            this.tips("已升到最高", 0);
                            return;
                        }
                        // Example: a part at lv 1 pays lv1sucai/lv1sucainum and becomes lv 2.
                        string[] sucais = factoryinfo["lv" + lv + "sucai"].ToString().Split('&');
                        string[] sucainums = factoryinfo["lv" + lv + "sucainum"].ToString().Split('&');
                        for (int i = 0; i < sucais.Length; i++)
                        {
                            int sucainum = int.Parse(sucainums[i]);
                            int havenum = 0;
                            // Here stock is read straight from itemlist, with no itemolist lookup
                            // as in shengchan.
                            foreach (JsonData myitem in this.itemlist)
                            {
                                if (sucais[i] == myitem["id"].ToString())
                                {
                                    havenum = int.Parse(myitem["num"].ToString());
                                }
                            }

                            if (havenum < sucainum)
                            {
                                this.tips("材料不足", 0);
                                return;
                            }
                            passnum++;
                        }

                        if (passnum >= 1)
                        {
                            playmusic(equipmp3);
                            // The recipe is split again from the same keys, so the amounts taken
                            // off match the ones just checked.
                            string[] spendsucais = factoryinfo["lv" + lv + "sucai"].ToString().Split('&');
                            string[] spendsucainums = factoryinfo["lv" + lv + "sucainum"].ToString().Split('&');
                            for (int i = 0; i < spendsucais.Length; i++)
                            {
                                int sucainum = int.Parse(spendsucainums[i]);
                                foreach (JsonData myitem in this.itemlist)
                                {
                                    if (spendsucais[i] == myitem["id"].ToString())
                                    {
                                        int havenum = int.Parse(myitem["num"].ToString());
                                        havenum -= sucainum;
                                        myitem["num"] = havenum;
                                    }
                                }
                            }
                            lv++;
                            je["lv"] = lv;
                            // Redraws the upgrade rows so the new level and its next recipe show.
                            this.updatejinjie();
                        }
                    }
                }
            }
        }

        // This is reached when the loop ends without a return, which includes the case where no
        // uid matched. The early returns for max level or missing materials skip the save.
        if (canautosave)
        {
            this.saveitem("auto");
            this.savefactory("auto");
        }
    }

    #endregion

    #region wakuang

    /// <summary>
    /// Starts a normal mining run that costs 5 action points. A run starts only while the progress
    /// bar is at 0, and normalwakuangdoing sets it back to 0 when it finishes. A click during a run
    /// therefore only refreshes the labels. The repeating Invoke calls normalwakuangdoing every
    /// 0.05 s, starting now.
    /// </summary>
    public void normalwakuang()
    {
        
        if (this.mypro.act < 5)
        {
            this.tips("行动力不足", 0);
            return;
        }
        else if (this.uilist["普通挖矿"].GetComponent<UIProgressBar>().value == 0f)
        {
            this.mypro.act -= 5;
            base.InvokeRepeating("normalwakuangdoing", 0f, 0.05f);
            // Random.Range(0, 20) on ints gives 0 to 19. Event 15 therefore starts on one run in
            // 20, and the factory panel is hidden for it while mining continues.
            if (Random.Range(0, 20) == 0)
            {
                this.eventid = 15;
                this.initevent();
                this.uilist["工厂面板"].SetActive(false);
            }
            savecj("cj10", 1);
            if (canautosave)
            {
                this.savemypro("auto");
            }
        }

        // This is reached whenever act is enough, whether or not a run started.
        this.updatemyproshow();
    }

    /// <summary>
    /// Advances the bar by 0.04 per tick, so a run takes about 25 ticks, roughly 1.25 s at 0.05 s
    /// each. On completion the bar is reset before CancelInvoke, and that reset is also what lets
    /// normalwakuang start the next run.
    /// </summary>
    private void normalwakuangdoing()
    {
        this.uilist["普通挖矿"].GetComponent<UIProgressBar>().value += 0.04f;
        if (this.uilist["普通挖矿"].GetComponent<UIProgressBar>().value >= 1f)
        {
            this.uilist["普通挖矿"].GetComponent<UIProgressBar>().value = 0f;
            base.CancelInvoke("normalwakuangdoing");
            // Random.Range(2, 4) gives 2 or 3, and getlifenum("6") is added to it; for example 3 +
            // 1 = 4 ores.
            int orenum = Random.Range(2, 4) + this.getlifenum("6");
            int kaishinum = 0;
            int yaoshinum = 0;
            int huishinum = 0;
            int lingshinum = 0;
            for (int i = 0; i < orenum; i++)
            {
                // Each ore first picks type 0, 1 or 2 with equal chance. A 1-in-15 roll then
                // replaces that pick with type 3. Type 3 therefore has chance 1/15, and each other
                // type (14/15)/3.
                int oretype = Random.Range(0, 3);
                if (Random.Range(0, 15) == 0)
                {
                    oretype = 3;
                }

                // Types 0 to 3 are granted below as item ids 23, 24, 25 and 26.
                switch (oretype)
                {
                    case 0:
                        kaishinum++;
                        break;
                    case 1:
                        yaoshinum++;
                        break;
                    case 2:
                        huishinum++;
                        break;
                    case 3:
                        lingshinum++;
                        break;
                }
            }

            // Only types with a nonzero count are granted and named in the tip.
            string text = "获得";
            if (kaishinum > 0)
            {
                this.additem(23, kaishinum);
                text = text + "铠石" + kaishinum+" ";
            }
            if (yaoshinum > 0)
            {
                this.additem(24, yaoshinum);
                text = text + "耀石" + yaoshinum + " ";
            }
            if (huishinum > 0)
            {
                this.additem(25, huishinum);
                text = text + "辉石" + huishinum + " ";
            }
            if (lingshinum > 0)
            {
                this.additem(26, lingshinum);
                text = text + "灵石" + lingshinum + " ";
            }
            
            this.tips(text, 1);
            // Refreshes the counters so the production tab shows the new ore at once.
            this.updateshengchanitem();
            if (canautosave)
            {
                this.saveitem("auto");
                this.savefactory("auto");
            }
        }
    }

    /// <summary>
    /// Starts an advanced mining run. gaojiwaikuangnum above 0 blocks a start, and each start
    /// raises it, so only one run is allowed until something sets that counter back to 0. The
    /// PlayerPrefs keys choose the path. adv equal to 1 starts directly. gaojiwakuang equal to 0
    /// requires mypro.gaojiwaikuangzige and otherwise opens the hint panel. Any other gaojiwakuang
    /// value starts directly.
    /// </summary>
    public void gaojiwakuang()
    {
      
        if (this.mypro.gaojiwaikuangnum > 0)
        {
            this.tips("一天只能挖一次高级矿", 0);
        }
        else if (this.mypro.act < 5)
        {
            this.tips("行动力不足", 0);
        }
        else if (this.uilist["高级挖矿"].GetComponent<UIProgressBar>().value == 0f)
        {
            if (PlayerPrefs.GetInt("adv")==1)
            {
                this.mypro.act -= 5;
                this.mypro.gaojiwaikuangnum++;
                base.InvokeRepeating("gaojiwakuangdoing", 0f, 0.05f);
                this.updatemyproshow();
                if (canautosave)
                {
                    this.savemypro("auto");
                }
                savecj("cj10", 1);
            }else if (PlayerPrefs.GetInt("gaojiwakuang")==0)
            {
                // gaojiwakuangdoing clears this entitlement when the run finishes, so each grant
                // covers one run.
                if (this.mypro.gaojiwaikuangzige)
                {
                    this.mypro.act -= 5;
                    this.mypro.gaojiwaikuangnum++;
                    base.InvokeRepeating("gaojiwakuangdoing", 0f, 0.05f);
                    this.updatemyproshow();
                    if (canautosave)
                    {
                        this.savemypro("auto");
                    }
                    savecj("cj10", 1);
                }
                else
                {
                    this.uilist["高级挖矿提示面板"].SetActive(true);
                }
            }
            else
            {
                this.mypro.act -= 5;
                this.mypro.gaojiwaikuangnum++;
                base.InvokeRepeating("gaojiwakuangdoing", 0f, 0.05f);
                this.updatemyproshow();
                if (canautosave)
                {
                    this.savemypro("auto");
                }
                savecj("cj10", 1);
            }
           
        }
    }

    /// <summary>
    /// Only asks TGSDK to show the ad. The reward is given in OnAdClose, and the entitlement
    /// checked above is gaojiwaikuangzige.
    /// </summary>
    public void gaojiwakuanglookadv()
    {
        // CouldShowAd is checked first, so an ad that cannot play shows a tip instead of calling
        // ShowAd.
        if (Together.TGSDK.CouldShowAd("YOUR_MINING_SCENE_ID"))
        {
            Together.TGSDK.ShowAd("YOUR_MINING_SCENE_ID");
        }
        else
        {
            this.tips("广告播放失败", 0);
        }
    }

    /// <summary>
    /// Follows the same flow as normalwakuangdoing, with a slower bar and a larger yield. At 0.02
    /// per tick a run takes about 50 ticks, roughly 2.5 s.
    /// </summary>
    private void gaojiwakuangdoing()
    {
        this.uilist["高级挖矿"].GetComponent<UIProgressBar>().value += 0.02f;
        if (this.uilist["高级挖矿"].GetComponent<UIProgressBar>().value >= 1f)
        {
            this.uilist["高级挖矿"].GetComponent<UIProgressBar>().value = 0f;
            base.CancelInvoke("gaojiwakuangdoing");
            // Random.Range(5, 10) gives 5 to 9 ores before getlifenum("6") is added.
            int orenum = Random.Range(5, 10) + this.getlifenum("6");
            int kaishinum = 0;
            int yaoshinum = 0;
            int huishinum = 0;
            int lingshinum = 0;
            for (int i = 0; i < orenum; i++)
            {
                int oretype = Random.Range(0, 3);
                // The chance of the type-3 override is 1 in 8 here, against 1 in 15 in normal
                // mining.
                if (Random.Range(0, 8) == 0)
                {
                    oretype = 3;
                }

                switch (oretype)
                {
                    case 0:
                        kaishinum++;
                        break;
                    case 1:
                        yaoshinum++;
                        break;
                    case 2:
                        huishinum++;
                        break;
                    case 3:
                        lingshinum++;
                        break;
                }
            }

            string text = "获得";
            if (kaishinum > 0)
            {
                this.additem(23, kaishinum);
                text = text + "铠石" + kaishinum + " ";
            }

            if (yaoshinum > 0)
            {
                this.additem(24, yaoshinum);
                text = text + "耀石" + yaoshinum + " ";
            }

            if (huishinum > 0)
            {
                this.additem(25, huishinum);
                text = text + "辉石" + huishinum + " ";
            }

            if (lingshinum > 0)
            {
                this.additem(26, lingshinum);
                text = text + "灵石" + lingshinum + " ";
            }

            
            // Once the entitlement is cleared, the gaojiwakuang path that requires it needs a new
            // grant. mypro is saved below with this change and the raised counter.
            this.mypro.gaojiwaikuangzige = false;
            this.tips(text, 1);
            this.updateshengchanitem();
            if (canautosave)
            {
                this.savemypro("auto");
                this.saveitem("auto");
                this.savefactory("auto");
            }
        }
    }

    #endregion

    #region zhanji

    /// <summary>
    /// Shows the robot panel and fills its slots and stats.
    /// </summary>
    public void openzhanji()
    {
        playmusic(tapmap3);
        this.uilist["战机面板"].SetActive(true);
        this.updatezhanji();
    }

    /// <summary>
    /// Shows the robot panel and writes each slot from mypro.rebo. The slot object takes the stored
    /// uid as its name, and its first child is named with the 1-based slot number, which qianru
    /// reads back. zhanjiitem must hold at least as many entries as rebo. A uid of "0" marks an
    /// empty slot. Any other uid is looked up in factorylist and labelled with the definition's
    /// nick and the part's level.
    /// </summary>
    private void updatezhanji()
    {
        this.uilist["嵌入面板"].SetActive(false);
        this.uilist["机器人面板"].SetActive(true);
        for (int i = 0; i < this.mypro.rebo.Length; i++)
        {
            this.zhanjiitem[i].name = this.mypro.rebo[i];
            this.zhanjiitem[i].transform.GetChild(0).name = (i + 1).ToString();
            // A uid other than "0" that matches no owned part leaves the label's previous text in
            // place.
            if (this.mypro.rebo[i] == "0")
            {
                this.zhanjiitem[i].transform.GetChild(0).GetComponent<UILabel>().text = "未嵌入";
            }
            else
            {
                foreach (JsonData je in this.factorylist)
                {
                    if (this.mypro.rebo[i] == je["uid"].ToString())
                    {
                        string a = je["id"].ToString();
                        string lv = je["lv"].ToString();
                        foreach (JsonData factoryinfo in this.factoryolist)
                        {
                            if (factoryinfo["id"].ToString() == a)
                            {
                                string nick = factoryinfo["nick"].ToString();
                                this.zhanjiitem[i].transform.GetChild(0).GetComponent<UILabel>().text = nick + "lv" + lv;
                            }
                        }
                    }
                }
            }
        }

        // Only rebomode 0 and 1 have labels. Any other value leaves the label as it was.
        if (this.mypro.rebomode == 0)
        {
            this.uilist["机器人模式"].GetComponent<UILabel>().text = "模式:攻击";
        }
        else if (this.mypro.rebomode == 1)
        {
            this.uilist["机器人模式"].GetComponent<UILabel>().text = "模式:防御";
        }

        // Recomputes the stats from the parts now fitted.
        this.updatezhanjipro();
    }

    /// <summary>
    /// Opens the fit list for the clicked slot. The slot number also serves as a place code: a part
    /// is listed only if its place list contains that number, so slot 2 lists parts whose place
    /// includes "2". Parts already fitted in any slot are removed as well. Each remaining row's
    /// button carries the part uid for qianru2.
    /// </summary>
    public void qianru(GameObject go2)
    {
        this.nowqianru = int.Parse(go2.transform.GetChild(0).name);
        this.uilist["嵌入面板"].SetActive(true);
        this.uilist["机器人面板"].SetActive(false);
        NGUITools.DestroyChildren(this.uilist["嵌入根"].transform);
        foreach (JsonData je in this.factoryolist)
        {
            int factoryid = int.Parse(je["id"].ToString());
            string nick = je["nick"].ToString();
            string des = je["des"].ToString();
            int maxlv = int.Parse(je["maxlv"].ToString());
            string[] places = je["place"].ToString().Split('&');
            foreach (JsonData myfactory in this.factorylist)
            {
                string uid = myfactory["uid"].ToString();
                int myfactoryid = int.Parse(myfactory["id"].ToString());
                string lv = myfactory["lv"].ToString();
                if (factoryid == myfactoryid)
                {
                    GameObject go = Instantiate(this.qianrum, this.uilist["嵌入根"].transform);
                    go.transform.GetChild(0).GetComponent<UILabel>().text = nick+"lv"+lv;
                    int num = int.Parse(je["lv" + lv + "num"].ToString());
                    string destext = des.Replace("num", num.ToString());
                    go.transform.GetChild(2).GetComponent<UILabel>().text = destext;
                    go.transform.GetChild(3).name = uid;
                    UIEventListener.Get(go.transform.GetChild(3).gameObject).onClick = this.qianru2;
                    // The place codes are copied into a list so Contains can test the slot number
                    // below.
                    List<string> list = new List<string>();
                    foreach (string item in places)
                    {
                        list.Add(item);
                    }
                    string placetext = "位置:";
                    foreach (string place in places)
                    {
                        switch (place)
                        {
                         
                            case "1":
                                placetext += "头部 ";
                                break;
                            case "2":
                                placetext += "左手 ";
                                break;
                            case "3":
                                placetext += "右手 ";
                                break;
                            case "4":
                                placetext += "胸部 ";
                                break;
                            case "5":
                                placetext += "左腿 ";
                                break;
                            case "6":
                                placetext += "右腿 ";
                                break;
                        }
                    }

                    go.transform.GetChild(1).GetComponent<UILabel>().text = placetext;
                    // Rows are built first and destroyed when filtered out. DestroyImmediate
                    // removes them at once, so the following Reposition lays out only the rows
                    // that remain.
                    if (!list.Contains(go2.transform.GetChild(0).name))
                    {
                        DestroyImmediate(go);
                        this.uilist["嵌入根"].GetComponent<UITable>().Reposition();
                    }
                 
                    // Compares against every slot, not only the one being filled, so a part can
                    // sit in one slot at a time through this list.
                    foreach (string slotuid in this.mypro.rebo)
                    {
                        if (slotuid == uid)
                        {
                            DestroyImmediate(go);
                            this.uilist["嵌入根"].GetComponent<UITable>().Reposition();
                        }
                    }
                }
            }
        }

        if (canautosave)
        {
            this.savemypro("auto");
        }

        this.uilist["嵌入根"].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Writes the chosen part uid into slot nowqianru, turning the 1-based slot number set by
    /// qianru into a 0-based index. It then redraws the robot panel and stats. Any part already in
    /// that slot is replaced.
    /// </summary>
    private void qianru2(GameObject go)
    {
        playmusic(equipmp3);
        this.uilist["嵌入面板"].SetActive(false);
        this.uilist["机器人面板"].SetActive(true);
        this.mypro.rebo[this.nowqianru - 1] = go.name;
        this.updatezhanji();
    }

    /// <summary>
    /// Returns to the robot panel without changing rebo.
    /// </summary>
    public void closeqianru()
    {
        this.uilist["嵌入面板"].SetActive(false);
        this.uilist["机器人面板"].SetActive(true);
    }

    /// <summary>
    /// Toggles rebomode between 0 and 1 and updates the label. Any other value is left unchanged
    /// but still saved.
    /// </summary>
    public void changemode()
    {
        if (this.mypro.rebomode == 0)
        {
            this.mypro.rebomode = 1;
            this.uilist["机器人模式"].GetComponent<UILabel>().text = "模式:防御";
        }
        else if (this.mypro.rebomode == 1)
        {
            this.mypro.rebomode = 0;
            this.uilist["机器人模式"].GetComponent<UILabel>().text = "模式:攻击";
        }

        if (canautosave)
        {
            this.savemypro("auto");
        }
    }

    /// <summary>
    /// Recomputes the robot stats from mypro and the fitted parts. Attack starts as batk + eatk and
    /// then gains getcorenum("11") percent, floored: 200 with 15 gives 200 + floor(30.0) = 230.
    /// Defence and max hp are the base values plus edef and ehp. Every other stat resets to 0
    /// except baoshang, which starts at 150.
    /// </summary>
    private void updatezhanjipro()
    {
        this.zhanjipro.atk = this.mypro.batk + this.mypro.eatk;
        // The percent bonus is applied before the parts are added, so attack from parts is not
        // scaled by it.
        this.zhanjipro.atk += Mathf.FloorToInt(this.zhanjipro.atk * (this.getcorenum("11") / 100f));
        this.zhanjipro.def = this.mypro.bdef + this.mypro.edef;
        this.zhanjipro.bhp = this.mypro.bhp + this.mypro.ehp;
        this.zhanjipro.huifu = 0;
        this.zhanjipro.hudun = 0;
        this.zhanjipro.baoji = 0;
        this.zhanjipro.baoshang = 150;
        this.zhanjipro.all = 0;
        this.zhanjipro.ganrao = 0;
        this.zhanjipro.zhongshang = 0;
        this.zhanjipro.zhiliao = 0;
        this.zhanjipro.yuanzhu = 0;
        this.zhanjipro.quanti = 0;
        // Each rebo uid that names an owned part adds that part's lv<N>num to the stat picked by
        // its definition id, "1" through "13". Empty slots hold "0", match no uid and add nothing.
        // A definition id outside that range adds to no stat.
        foreach (string uid in this.mypro.rebo)
        {
            foreach (JsonData je in this.factorylist)
            {
                if (uid == je["uid"].ToString())
                {
                    string a = je["id"].ToString();
                    string lv = je["lv"].ToString();
                    foreach (JsonData factoryinfo in this.factoryolist)
                    {
                        if (a == factoryinfo["id"].ToString())
                        {
                            int num = int.Parse(factoryinfo["lv" + lv + "num"].ToString());
                            if (a == "1")
                            {
                                this.zhanjipro.atk += num;
                            }

                            if (a == "2")
                            {
                                this.zhanjipro.def += num;
                            }

                            if (a == "3")
                            {
                                this.zhanjipro.bhp += num;
                            }

                            if (a == "4")
                            {
                                this.zhanjipro.huifu += num;
                            }

                            if (a == "5")
                            {
                                this.zhanjipro.hudun += num;
                            }

                            if (a == "6")
                            {
                                this.zhanjipro.baoji += num;
                            }

                            if (a == "7")
                            {
                                this.zhanjipro.baoshang += num;
                            }

                            if (a == "8")
                            {
                                this.zhanjipro.all += num;
                            }

                            if (a == "9")
                            {
                                this.zhanjipro.ganrao += num;
                            }

                            if (a == "10")
                            {
                                this.zhanjipro.zhongshang += num;
                            }

                            if (a == "11")
                            {
                                this.zhanjipro.zhiliao += num;
                            }

                            if (a == "12")
                            {
                                this.zhanjipro.yuanzhu += num;
                            }

                            if (a == "13")
                            {
                                this.zhanjipro.quanti += num;
                            }
                        }
                    }
                }
            }
        }

        // The label shows zhanjipro.hp, which this method does not set, over the max hp just
        // recomputed.
        this.uilist["战机血量"].GetComponent<UILabel>().text = "血量:" + this.zhanjipro.hp + "/" + this.zhanjipro.bhp;
    }

    #endregion

    #region shop

    /// <summary>
    /// isbuy is set before initshop runs, so opening the shop always starts on the buy view.
    /// </summary>
    public void openshop()
    {
        playmusic(tapmap3);
        this.uilist["商店面板"].SetActive(true);
        this.isbuy = true;
        this.initshop();
    }

    /// <summary>
    /// Switches the open shop to buying and rebuilds it through initshop.
    /// </summary>
    public void openbuy()
    {
        playmusic(tapmap3);
        this.isbuy = true;
        this.initshop();
    }

    /// <summary>
    /// Switches the open shop to selling. isbuy must be false before initshop runs.
    /// </summary>
    public void opensell()
    {
        playmusic(tapmap3);
        this.isbuy = false;
        this.initshop();
    }

    #endregion
}
