/*
 * Builds and runs the choice buttons of the current event panel. showeventchose finds the event's
 * choice kind in eventchoseolist by eventid and calls createeventchose once per button. Each
 * button stores a type, id and count on its choseitem and routes clicks to eventclickchose.
 * eventclickchose branches on that type to charge costs, change inventory or stats, start fights
 * or open other events, and usually ends with closeevent. updatechoseitem rebuilds the random shop
 * offers in place. nextevent and closeevent clear or hide the panel, and closeevent can also start
 * a story step on days 2 and 5.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

public partial class main : MonoBehaviour
{
    /// <summary>
    /// Picks the choice set for the current eventid and creates its buttons under 事件选项根. The
    /// matching "chose" string selects one switch case. Each case pairs an action button with a 离开
    /// button, and a few cases add more.
    /// </summary>
    void showeventchose()
    {
        // Stays empty when no entry in eventchoseolist matches eventid. Then no case matches, no
        // buttons are made, and only the grid reposition runs.
        string events = "";
        // Scans the whole list without breaking, so if ids repeat, the last match wins.
        foreach (JsonData item in eventchoseolist)
        {
            if (item["id"].ToString() == eventid.ToString())
            {
                events = item["chose"].ToString();
            }
        }
        switch (events)
        {
            case "影妹纪念物":
                createeventchose("影妹之证* 5", "影妹纪念物");
                createeventchose("离开", "离开");
                break;
            case "随机道具":
                // Makes two random shop offers. Each one is a material or a food, chosen 50/50,
                // with a count of 1 to 3. The two offers can be identical.
                for (int i = 0; i < 2; i++)
                {
                    int type = UnityEngine.Random.Range(0, 2);
                    int num = UnityEngine.Random.Range(1, 4);
                    string texts = "";
                    if (type == 0)
                    {
                        // Random.Range with ints excludes the upper bound, so material ids run
                        // from 1 to 14.
                        int rd = UnityEngine.Random.Range(1, 15);
                        int mon = 0;
                        foreach (JsonData item in itemolist)
                        {
                            if (item["id"].ToString() == rd.ToString())
                            {
                                // The price is 60% of the template's buy price times the count,
                                // rounded down. For example, buy 7 and count 2 give 14 × 0.6 =
                                // 8.4, which becomes 8. eventclickchose recomputes the price the
                                // same way at purchase, so the two formulas must stay in step.
                                mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * num) * 0.6f);
                                // If no template has this id, texts stays empty and the button
                                // shows a blank label but can still be clicked.
                                texts = item["nick"].ToString() + "*" + num + moneychange(mon);
                            }
                        }
                        // The id is passed as a string because choseitem.id is compared against
                        // JSON ids through ToString.
                        createeventchose(texts, "素材", rd.ToString(), num);
                    }
                    else
                    {
                        // Food ids run from 1 to 12 because the upper bound is excluded.
                        int rd = UnityEngine.Random.Range(1, 13);
                        int mon = 0;
                        foreach (JsonData item in foodolist)
                        {
                            if (item["id"].ToString() == rd.ToString())
                            {
                                mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * num) * 0.6f);
                                texts = item["nick"].ToString() + "*" + num + moneychange(mon);
                            }
                        }
                        createeventchose(texts, "食物", rd.ToString(), num);
                    }
                }
                createeventchose("离开", "离开");
                // The 广告 button is added only in this first build. updatechoseitem rebuilds the
                // list without it.
                createeventchose("看广告刷新", "广告");
                break;
            case "投资":
                createeventchose("投资", "投资");
                createeventchose("离开", "离开");
                break;
            case "未发现区域":
                createeventchose("进入", "未发现区域");
                createeventchose("离开", "离开");
                break;
            case "素材交换":
                // Offers a one-for-one trade of a random material with id 1 to 10. The count sent
                // to the button is fixed at 1.
                int itemid = UnityEngine.Random.Range(1, 11);
                int needitemnum = 1;
                string itemname = "";
                foreach (JsonData item in itemolist)
                {
                    if (item["id"].ToString() == itemid.ToString())
                    {
                        itemname = "交换" + "【" + item["nick"].ToString() + "】*1";
                    }
                }
                // If no template matches itemid, itemname stays empty and the button label is
                // blank.
                createeventchose(itemname, "素材交换", itemid.ToString(), needitemnum);
                createeventchose("离开", "离开");
                break;
            case "掉钱":
                createeventchose("捡起来", "掉钱");
                createeventchose("离开", "离开");
                break;
            case "搞一搞":
                createeventchose("按一按", "按一按");
                createeventchose("离开", "离开");
                break;
            case "采摘":
                createeventchose("采摘", "采摘");
                createeventchose("离开", "离开");
                break;
            case "包子":
                createeventchose("吃一个", "包子");
                createeventchose("离开", "离开");
                break;
            case "子弹交换":
                // Offers a bullet trade. The bullet id runs from 2 to 20 and the required count is
                // 1 or 2. That count is both what the player pays and what the player gets back in
                // eventclickchose.
                int zidanid = UnityEngine.Random.Range(2, 21);
                int zidanneedNum = UnityEngine.Random.Range(1, 3);
                string zidanname = "";
                foreach (JsonData item in zidanolist)
                {
                    if (item["id"].ToString() == zidanid.ToString())
                    {
                        zidanname = "交换" + "【" + item["nick"].ToString() + "】*" + zidanneedNum;
                    }
                }
                createeventchose(zidanname, "子弹交换", zidanid.ToString(), zidanneedNum);
                createeventchose("离开", "离开");
                break;
            case "赌博":
                createeventchose("玩一把", "玩一把");
                createeventchose("离开", "离开");
                break;
            case "铁箱子":
                createeventchose("打开它", "铁箱子");
                createeventchose("离开", "离开");
                break;
            case "铸铁":
                createeventchose("钢块*1 火药*1", "铸铁");
                createeventchose("离开", "离开");
                break;
            case "胡萝卜":
                createeventchose("买一斤", "胡萝卜");
                createeventchose("离开", "离开");
                break;
            case "山洞1":
                createeventchose("左走", "山洞1左");
                createeventchose("右走", "山洞1右");
                createeventchose("离开", "离开");
                break;
            case "山洞2":
                createeventchose("左走", "山洞2左");
                createeventchose("右走", "山洞2右");
                createeventchose("离开", "离开");
                break;
            case "山洞3":
                createeventchose("左走", "山洞3左");
                createeventchose("右走", "山洞3右");
                createeventchose("离开", "离开");
                break;
            case "山洞4":
                createeventchose("异兽之证*10", "山洞4");
                createeventchose("离开", "离开");
                break;
            case "啤酒":
                createeventchose("啤酒*20", "啤酒");
                createeventchose("离开", "离开");
                break;
            case "纳米核心":
                createeventchose("超人之证*10", "纳米核心");
                createeventchose("离开", "离开");
                break;
            case "愿意":
                createeventchose("愿意", "愿意");
                createeventchose("离开", "离开");
                break;
            case "灵魂":
                createeventchose("灵魂*20", "灵魂");
                createeventchose("离开", "离开");
                break;
        }

        // The new buttons are only children of the grid object, so Reposition is needed to lay
        // them out. Without it they overlap at the template position.
        uilist["事件选项根"].GetComponent<UIGrid>().Reposition();
    }
    /// <summary>
    /// Instantiates the chosem template under 事件选项根 and fills its choseitem component. The defaults
    /// (empty type, id "0", count 0) suit buttons whose handler branch reads none of these fields.
    /// </summary>
    void createeventchose(string txt, string type = "", string id = "0", int num = 0)
    {
        GameObject choseitemgo = GameObject.Instantiate(chosem, uilist["事件选项根"].transform);
        choseitemgo.GetComponent<choseitem>().type = type;
        choseitemgo.GetComponent<choseitem>().id = id;
        choseitemgo.GetComponent<choseitem>().num = num;

        choseitemgo.GetComponent<UILabel>().text = txt;

        // The click listener sits on the first child, not the root. The template must therefore
        // have at least one child, and the handler climbs back to choseitem with
        // GetComponentInParent.
        UIEventListener.Get(choseitemgo.transform.GetChild(0).gameObject).onClick = eventclickchose;
    }
    /// <summary>
    /// Runs when any event choice is clicked. It branches on the choseitem type of the clicked
    /// button. Each branch checks its own cost, applies the result and normally calls closeevent.
    /// After the chain, autosave runs for every branch that did not return early.
    /// </summary>
    void eventclickchose(GameObject go)
    {
        playmusic(tapmap3);

        // Each branch reads the type again from the parent choseitem of the clicked child. A type
        // with no branch still plays the sound and reaches the autosave step.
        if (go.GetComponentInParent<choseitem>().type == "离开")
        {
            closeevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "影妹纪念物")
        {
            // Counts the owned item with id 21. If it is missing from itemlist, num stays 0 and
            // the check below fails.
            int num = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == "21")
                {
                    num = int.Parse(item["num"].ToString());
                }
            }
            // The trade takes 5 of item 21 for 1 of food 11. This branch does not call closeevent,
            // so the panel stays open and the player can trade again.
            if (num >= 5)
            {
                additem(21, -5);
                addfood(11, 1);
                tips("获得红色药丸*1" + "," + "剩余影妹之证* " + (num - 5));
            }
            else
            {
                tips("影妹之证不足" + "," + "拥有*" + num);
            }


        }
        else if (go.GetComponentInParent<choseitem>().type == "素材")
        {
            // Recomputes the offer price from the template with the same 60% formula used to build
            // the label. The label and the charge therefore match as long as both formulas are
            // unchanged.
            int mon = 0;
            foreach (JsonData item in itemolist)
            {
                if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                {
                    mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * go.GetComponentInParent<choseitem>().num) * 0.6f);
                    // Money is checked and deducted inside the id match. If the id has no
                    // template, nothing is charged and nothing is given.
                    if (mypro.money >= mon)
                    {
                        mypro.money -= mon;
                        additem(int.Parse(go.GetComponentInParent<choseitem>().id), go.GetComponentInParent<choseitem>().num);
                        updatemyproshow();
                        tips("购买成功");

                        closeevent();
                    }
                    else
                    {
                        tips("金钱不足");

                        // The early return keeps the panel open and skips the autosave at the end.
                        return;
                    }
                }
            }



        }
        else if (go.GetComponentInParent<choseitem>().type == "食物")
        {
            int mon = 0;
            foreach (JsonData item in foodolist)
            {
                if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                {
                    // Uses the same 60% price formula as the food offer label. For example, buy 10
                    // and count 3 cost floor(30 × 0.6) = 18.
                    mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * go.GetComponentInParent<choseitem>().num) * 0.6f);
                    if (mypro.money >= mon)
                    {
                        mypro.money -= mon;
                        addfood(int.Parse(go.GetComponentInParent<choseitem>().id), go.GetComponentInParent<choseitem>().num);
                        updatemyproshow();
                        tips("购买成功");

                        closeevent();
                    }
                    else
                    {
                        tips("金钱不足");

                        return;
                    }
                }
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "广告")
        {
            // If PlayerPrefs "adv" is 1, the offers refresh with no ad. Otherwise, a watched ad
            // refreshes them in OnAdClose.
            if (PlayerPrefs.GetInt("adv") == 1)
            {
                updatechoseitem();
            }
            else
            {
                if (Together.TGSDK.CouldShowAd("YOUR_CHOOSEITEM_SCENE_ID"))
                {
                    Together.TGSDK.ShowAd("YOUR_CHOOSEITEM_SCENE_ID");
                }
                else
                {
                    tips("广告播放失败");
                }
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "投资")
        {
            // Each investment costs 50 and raises the counter touzi by one before the roll, so the
            // first try already has a chance.
            if (mypro.money >= 50)
            {
                mypro.money -= 50;
                mypro.touzi = mypro.touzi + 1;
                int isgt = mypro.touzi * 2;
                // Random.Range(1, 80) returns 1 to 79, so success chance is touzi × 2 out of 79.
                // For example, touzi 3 gives 6/79. From touzi 40 on, 80 is at least 79, so success
                // is certain.
                if (UnityEngine.Random.Range(1, 80) <= isgt)
                {
                    tips("终于翻身啦！！这是还您的50元");
                    // The payout is 5000, and touzi returns to 0, so the odds climb again from the
                    // bottom.
                    mypro.money += 5000;
                    mypro.touzi = 0;
                    closeevent();
                }
                else
                {
                    tips("谢了您内！");
                    closeevent();
                }

                updatemyproshow();
            }
            else
            {
                tips("金钱不足");

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "未发现区域")
        {
            // One chance in five starts a fight with enemy 0. Otherwise the player gains 2 to 4
            // exploration uses, because the upper bound 5 is excluded.
            if (UnityEngine.Random.Range(0, 5) == 0)
            {
                initenemy(0);
                closeevent();
            }
            else
            {
                int rd = UnityEngine.Random.Range(2, 5);
                mypro.tansuo = mypro.tansuo + rd;
                tips("可探索次数+" + rd);
                updatemyproshow();
                closeevent();
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "素材交换")
        {
            // Reads how many of the offered material the player owns. At least one is needed to
            // trade.
            int havenum = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                {
                    havenum = int.Parse(item["num"].ToString());
                }
            }
            if (havenum >= 1)
            {
                // The reward is a new random material id from 1 to 10, independent of the one
                // offered on the button.
                int itemid = UnityEngine.Random.Range(1, 11);
                string itemname = "";
                foreach (JsonData item in itemolist)
                {
                    if (item["id"].ToString() == itemid.ToString())
                    {
                        itemname = item["nick"].ToString();
                    }
                }

                foreach (JsonData item in itemlist)
                {
                    if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                    {
                        // Subtracts one directly in the itemlist JSON instead of through additem.
                        item["num"] = int.Parse(item["num"].ToString()) - 1;
                    }
                }
                additem(itemid, 1);

                tips("获得" + "【" + itemname + "】" + "*1");
                closeevent();
            }
            else
            {
                tips("素材不足");

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "子弹交换")
        {
            int havenum = 0;
            foreach (JsonData item in zidanlist)
            {
                if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                {
                    havenum = int.Parse(item["num"].ToString());
                }
            }
            // The player must own at least the required count of the offered bullet. The reward is
            // a random bullet id from 2 to 20 in that same count.
            if (havenum >= go.GetComponentInParent<choseitem>().num)
            {
                int itemid = UnityEngine.Random.Range(2, 21);
                string itemname = "";
                foreach (JsonData item in zidanolist)
                {
                    if (item["id"].ToString() == itemid.ToString())
                    {
                        itemname = item["nick"].ToString();
                    }
                }

                foreach (JsonData item in zidanlist)
                {
                    if (item["id"].ToString() == go.GetComponentInParent<choseitem>().id)
                    {
                        // Deducts the paid bullets directly in zidanlist before addzidan adds the
                        // reward.
                        item["num"] = int.Parse(item["num"].ToString()) - go.GetComponentInParent<choseitem>().num;
                    }
                }
                addzidan(itemid, go.GetComponentInParent<choseitem>().num);
                tips("获得" + "【" + itemname + "】" + "*" + go.GetComponentInParent<choseitem>().num);

                closeevent();
            }
            else
            {
                tips("子弹不足");
                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "掉钱")
        {
            // There is a 50% chance of gaining diaoluomoney, and otherwise a fight with enemy 39.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                mypro.money += diaoluomoney;
                updatemyproshow();
                tips(moneychange(diaoluomoney));
                closeevent();
            }
            else
            {
                initenemy(39);
                closeevent();
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "按一按")
        {
            // Costs 200 money and doubles act. Repeated presses double it again each time.
            if (mypro.money >= 200)
            {
                mypro.money -= 200;
                mypro.act *= 2;
                updatemyproshow();
                closeevent();
            }
            else
            {
                tips("金钱不足");

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "采摘")
        {
            // One chance in seven starts a fight with enemy 41. Otherwise food 1 is added three
            // times over.
            if (UnityEngine.Random.Range(0, 7) == 0)
            {
                initenemy(41);
                closeevent();
            }
            else
            {
                addfood(1, 3);
                tips("树果+3", 1);

                closeevent();
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "包子")
        {
            // Money is checked first, but the 20 is charged only on the good outcome. The 1-in-5
            // fight with enemy 40 costs nothing.
            if (mypro.money >= 20)
            {
                if (UnityEngine.Random.Range(0, 5) == 0)
                {
                    initenemy(40);
                    closeevent();
                }
                else
                {
                    mypro.food += 3;
                    mypro.hp += 100;
                    tips("食物+3,血量+100");
                    mypro.money -= 20;
                    updatemyproshow();

                    closeevent();
                }

            }
            else
            {
                // This failure path has no return, so the autosave at the end still runs.
                tips("金钱不足");

            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "玩一把")
        {
            // Opens the gambling screen and leaves the event panel open.
            openduchang();
        }
        else if (go.GetComponentInParent<choseitem>().type == "铁箱子")
        {
            // One chance in four starts a fight with enemy 81. Otherwise one of three reward kinds
            // is picked evenly.
            if (UnityEngine.Random.Range(0, 4) == 0)
            {
                initenemy(81);
                closeevent();
            }
            else
            {
                int ints1 = UnityEngine.Random.Range(0, 3);
                int ints2 = 0;
                string strname = "";
                if (ints1 == 0)
                {
                    int[] itemints = new int[] { 1, 2, 3, 4, 5, 6 };
                    // Range(3, 5) gives a count of 3 or 4. The material is picked uniformly from
                    // the fixed id array.
                    ints2 = UnityEngine.Random.Range(3, 5);
                    int itemid = itemints[UnityEngine.Random.Range(0, itemints.Length)];
                    additem(itemid, ints2);
                    foreach (JsonData item in itemolist)
                    {
                        if (itemid.ToString() == item["id"].ToString())
                        {
                            strname = item["nick"].ToString();
                        }
                    }
                    tips("获得" + "【" + strname + "】" + "*" + ints2);
                    closeevent();
                }
                else if (ints1 == 1)
                {
                    // The food reward draws from its own id array, which skips 6 and 8. The count
                    // is again 3 or 4.
                    int[] itemints = new int[] { 1, 2, 3, 4, 5, 7, 9, 10 };
                    ints2 = UnityEngine.Random.Range(3, 5);
                    int itemid = itemints[UnityEngine.Random.Range(0, itemints.Length)];
                    addfood(itemid, ints2);
                    foreach (JsonData item in foodolist)
                    {
                        if (itemid.ToString() == item["id"].ToString())
                        {
                            strname = item["nick"].ToString();
                        }
                    }
                    tips("获得" + "【" + strname + "】" + "*" + ints2);
                    closeevent();
                }
                else
                {
                    // The money reward is 10 to 199, because the upper bound 200 is excluded.
                    ints2 = UnityEngine.Random.Range(10, 200);
                    mypro.money = mypro.money + ints2;
                    updatemyproshow();
                    tips(moneychange(ints2));
                    closeevent();
                }
            }

        }
        else if (go.GetComponentInParent<choseitem>().type == "铸铁")
        {
            // Checks item 5 first and then item 6. Each must have a count of at least 1, and both
            // are spent only after both checks pass.
            int ints = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == "5")
                {
                    ints = int.Parse(item["num"].ToString());
                }
            }
            if (ints > 0)
            {
                ints = 0;
                foreach (JsonData item in itemlist)
                {
                    if (item["id"].ToString() == "6")
                    {
                        ints = int.Parse(item["num"].ToString());
                    }
                }
                if (ints > 0)
                {
                    additem(5, -1);
                    additem(6, -1);
                    // The counter zhutie rises on every attempt and is the pity counter for item
                    // 14.
                    mypro.zhutie = mypro.zhutie + 1;
                    int isgt = mypro.zhutie * 2;
                    // Random.Range(1, 20) returns 1 to 19, so success chance is zhutie × 2 out of
                    // 19. For example, zhutie 4 gives 8/19. At zhutie 10 the threshold 20 covers
                    // every roll, so success is certain.
                    if (UnityEngine.Random.Range(1, 20) <= isgt)
                    {
                        tips("来了来了，终于来了，这块绝世好钢就给老板您了");
                        additem(14, 1);
                        mypro.zhutie = 0;
                        closeevent();

                    }
                    else
                    {
                        tips("又失败了。。");
                        closeevent();
                    }
                }
                else
                {
                    tips("钢块不足");

                    return;
                }
            }
            else
            {
                tips("火药不足");

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "胡萝卜")
        {
            if (mypro.money >= 100)
            {
                // Costs 100 and raises equipment 3 by one level. If equipment 3 is not yet owned,
                // it is added at level 1.
                mypro.money -= 100;
                bool isin = false;
                int havelv = 0;
                foreach (JsonData item in equiplist)
                {
                    if (item["id"].ToString() == "3")
                    {
                        havelv = int.Parse(item["lv"].ToString());
                        item["lv"] = havelv + 1;
                        isin = true;
                    }
                }
                if (isin == false)
                {
                    JsonData newdata = new JsonData();
                    newdata["lv"] = 1;
                    newdata["id"] = 3;
                    equiplist.Add(newdata);
                }

                // Applies the stat bonuses of equipment 3 from its template. "sucai", "pro" and
                // "proadd" are '&'-separated lists, and pro and proadd are read as parallel arrays
                // by index.
                foreach (JsonData item in equipolist)
                {
                    if (int.Parse(item["id"].ToString()) == 3)
                    {
                        string[] stritem = item["sucai"].ToString().Split('&');
                        string[] stritempro = item["pro"].ToString().Split('&');
                        string[] stritemproadd = item["proadd"].ToString().Split('&');
                        for (int i = 0; i < stritem.Length; i++)
                        {
                            foreach (JsonData itemitem in itemolist)
                            {
                                // The bonus is applied once for each material name that matches an
                                // item template and also has an entry in itemlist. For example,
                                // with sucai "A&B", pro "血量&生命" and proadd "50&1", owning both
                                // materials adds 100 hp and 2 life.
                                if (itemitem["nick"].ToString() == stritem[i].ToString())
                                {
                                    int itemid = int.Parse(itemitem["id"].ToString());
                                    foreach (JsonData myitem in itemlist)
                                    {
                                        int myitemid = int.Parse(myitem["id"].ToString());
                                        if (itemid == myitemid)
                                        {
                                            for (int b = 0; b < stritempro.Length; b++)
                                            {
                                                if (stritempro[b] == "血量")
                                                {
                                                    mypro.hp += int.Parse(stritemproadd[b]);
                                                    updatemyproshow();
                                                }
                                                if (stritempro[b] == "生命")
                                                {
                                                    mypro.life += int.Parse(stritemproadd[b]);
                                                    updatemyproshow();
                                                }
                                            }
                                            tips("升级成功", 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Saves equipment, items and stats here, because the shared autosave at the end
                // does not include equipment.
                if (canautosave)
                {
                    saveequip("auto");
                    saveitem("auto");
                    savemypro("auto");
                }
                tips("野驴吃饱了，等级+1");

                updatemyproshow();
                closeevent();
            }
            else
            {
                tips("金钱不足");

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞1左")
        {
            // Range(0, 4) picks one of four outcomes evenly: 1 to 49 money, 2 of item 1, 2 of item
            // 2, or 2 of food 1.
            int rd = UnityEngine.Random.Range(0, 4);
            switch (rd)
            {
                case 0:
                    int mon = UnityEngine.Random.Range(1, 50);
                    mypro.money += mon;
                    updatemyproshow();
                    tips("获得" + moneychange(mon), 1);
                    break;
                case 1:
                    additem(1, 2);
                    tips("粗布+2", 1);
                    break;
                case 2:
                    additem(2, 2);
                    tips("铁片+2", 1);
                    break;
                case 3:
                    addfood(1, 2);
                    tips("树果+2", 1);
                    break;
            }
            closeevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞1右")
        {
            // closeevent runs before eventid changes, so the panel is hidden and reset before
            // initevent is called with event 16.
            closeevent();
            eventid = 16;
            initevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞2左")
        {
            int rd = UnityEngine.Random.Range(0, 4);
            switch (rd)
            {
                case 0:
                    int mon = UnityEngine.Random.Range(1, 50);
                    mypro.money += mon;
                    updatemyproshow();
                    tips("获得" + moneychange(mon), 1);
                    break;
                case 1:
                    additem(1, 2);
                    tips("粗布+2", 1);
                    break;
                case 2:
                    additem(2, 2);
                    tips("铁片+2", 1);
                    break;
                case 3:
                    addfood(1, 2);
                    tips("树果+2", 1);
                    break;
            }
            closeevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞2右")
        {
            // Follows the same order as the first cave, but moves on to event 17.
            closeevent();
            eventid = 17;
            initevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞3左")
        {
            // In the third cave the left path leads on to event 18, and the right path gives the
            // random reward.
            closeevent();
            eventid = 18;
            initevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞3右")
        {
            int rd = UnityEngine.Random.Range(0, 4);
            switch (rd)
            {
                case 0:
                    int mon = UnityEngine.Random.Range(1, 50);
                    mypro.money += mon;
                    updatemyproshow();
                    tips("获得" + moneychange(mon), 1);
                    break;
                case 1:
                    additem(1, 2);
                    tips("粗布+2", 1);
                    break;
                case 2:
                    additem(2, 2);
                    tips("铁片+2", 1);
                    break;
                case 3:
                    addfood(1, 2);
                    tips("树果+2", 1);
                    break;
            }
            closeevent();
        }
        else if (go.GetComponentInParent<choseitem>().type == "山洞4")
        {
            int num = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == "22")
                {
                    num = int.Parse(item["num"].ToString());
                }
            }
            // Takes 10 of item 22 for 1 of food 12. On success the panel stays open, as with the
            // other token trades.
            if (num >= 10)
            {
                additem(22, -10);
                addfood(12, 1);
                tips("获得蓝色药丸*1" + "," + "剩余异兽之证*" + (num - 10));
            }
            else
            {
                tips("异兽之证" + "," + "拥有*" + num);

                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "啤酒")
        {
            int num = 0;
            // Reads the count of food 7 from foodlist rather than itemlist.
            foreach (JsonData item in foodlist)
            {
                if (item["id"].ToString() == "7")
                {
                    num = int.Parse(item["num"].ToString());
                }
            }
            if (num >= 20)
            {
                foreach (JsonData item in foodlist)
                {
                    if (item["id"].ToString() == "7")
                    {
                        // Writes the remaining count directly into the food entry, then grants
                        // item 8.
                        item["num"] = (num - 20);
                    }
                }
                additem(8, 1);
                tips("获得幸运石*1" + "," + "剩余啤酒*" + (num - 20));
                closeevent();
            }
            else
            {
                tips("啤酒" + "拥有*" + num);
                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "纳米核心")
        {
            int num = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == "27")
                {
                    num = int.Parse(item["num"].ToString());
                }
            }
            // Takes 10 of item 27 for 1 of food 13. This branch does not close the panel.
            if (num >= 10)
            {
                additem(27, -10);
                addfood(13, 1);
                tips("获得纳米核心*1" + "," + "剩余超人之证*" + (num - 10));
            }
            else
            {
                tips("超人之证不足" + "," + "拥有*" + num);
            }


        }
        else if (go.GetComponentInParent<choseitem>().type == "愿意")
        {
            // Needs at least 4 life, so at least 1 is left after paying 3. It restores hp to bhp +
            // ehp.
            if (mypro.life >= 4)
            {
                mypro.life -= 3;
                mypro.hp = mypro.bhp + mypro.ehp;
                updatemyproshow();
                // Hides the panel directly instead of through closeevent, so no sound plays, the
                // tweens are not reset and the story-day check does not run.
                uilist["事件面板"].SetActive(false);
            }
            else
            {
                tips("生命不足");
                return;
            }
        }
        else if (go.GetComponentInParent<choseitem>().type == "灵魂")
        {
            int num = 0;
            foreach (JsonData item in itemlist)
            {
                if (item["id"].ToString() == "16")
                {
                    num = int.Parse(item["num"].ToString());
                }
            }
            // Takes 20 of item 16 for 1 of item 7. The panel stays open afterward.
            if (num >= 20)
            {
                additem(16, -20);
                additem(7, 1);
                tips("获得回避石*1" + "," + "剩余灵魂之核*" + (num - 20));
            }
            else
            {
                tips("灵魂之核不足" + "," + "拥有*" + num);
            }
        }

        // Reached by every branch except those that returned early, including failed trades that
        // only showed a tip. Equipment is not saved here.
        if (canautosave)
        {
            savemypro("auto");
            savezidan("auto");
            saveitem("auto");
            savefood("auto");
        }
    }

    /// <summary>
    /// Replaces the current choices with two new random offers and a 離開 button, using the same
    /// rules as the 随机道具 case in showeventchose. The 广告 button is not re-added.
    /// </summary>
    void updatechoseitem()
    {

        // The old buttons must be removed first, or the new offers would pile up next to them in
        // the grid.
        NGUITools.DestroyChildren(uilist["事件选项根"].transform);



        // Repeats the offer generation from showeventchose, so changes to ids, counts or price
        // must be made in both places.
        for (int i = 0; i < 2; i++)
        {
            int type = UnityEngine.Random.Range(0, 2);
            int num = UnityEngine.Random.Range(1, 4);
            string texts = "";
            if (type == 0)
            {
                int rd = UnityEngine.Random.Range(1, 15);
                int mon = 0;
                foreach (JsonData item in itemolist)
                {
                    if (item["id"].ToString() == rd.ToString())
                    {
                        mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * num) * 0.6f);
                        texts = item["nick"].ToString() + "*" + num + moneychange(mon);
                    }
                }
                createeventchose(texts, "素材", rd.ToString(), num);
            }
            else
            {
                int rd = UnityEngine.Random.Range(1, 13);
                int mon = 0;
                foreach (JsonData item in foodolist)
                {
                    if (item["id"].ToString() == rd.ToString())
                    {
                        mon = Mathf.FloorToInt((int.Parse(item["buy"].ToString()) * num) * 0.6f);
                        texts = item["nick"].ToString() + "*" + num + moneychange(mon);
                    }
                }
                createeventchose(texts, "食物", rd.ToString(), num);
            }
        }
        createeventchose("离开", "离开");


        // Lays out the rebuilt children, as at the end of showeventchose.
        uilist["事件选项根"].GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Clears the contents under 事件根, hides the 事件下一页 button and sets eventstop to true.
    /// </summary>
    public void nextevent()
    {
        playmusic(nextmp3);

        NGUITools.DestroyChildren(uilist["事件根"].transform);
        uilist["事件下一页"].gameObject.SetActive(false);

        eventstop = true;
    }
    /// <summary>
    /// Closes the event panel and resets the fade tweens on the close and next-page controls so
    /// they replay from the start next time.
    /// </summary>
    public void closeevent()
    {
        playmusic(tapmap3);
        uilist["事件面板"].SetActive(false);
        uilist["事件关闭"].GetComponent<TweenAlpha>().ResetToBeginning();
        uilist["事件下一页"].GetComponent<TweenAlpha>().ResetToBeginning();

        // Only difficulties below 4 start a story step on close. Day 2 sets jubenid to 2 and day 5
        // sets it to 3, and the matching juben.createjuben call follows. This check runs on every
        // closeevent call made on those days.
        if (mydata.nandu < 4)
        {
            if (mypro.day == 2)
            {
                mypro.jubenid = 2;
                juben.createjuben(2);
            }
            else if (mypro.day == 5)
            {
                mypro.jubenid = 3;
                juben.createjuben(3);
            }
        }
    }
}
