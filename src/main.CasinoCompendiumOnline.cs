/*
 * Handles several of main's panels: the timed high-box make, a five-card draw game against a
 * dealer, the enemy compendium, gift codes and the leaderboard fetched from the server at url,
 * achievements, and the return to the home page. Each handler switches uilist panels on or off,
 * rebuilds lists by destroying a root's children and instantiating prefab copies, then repositions
 * them with the UIGrid or UITable. The card game keeps its state in mycardlist, enemycardlist,
 * duchangmoney and pos. It expects its buttons in order: openduchang, a bet, changecard, then
 * opencard, with fapai again after a tie. Server replies are JSON, and a "result" of "0" means
 * success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public partial class main : MonoBehaviour
{
    public void openhighbox()
    {
        playmusic(zhuangbeimp3);
        // A highboxday of -1 means no box is being made. Any of three grants starts a make by
        // setting highboxday to 5: the highboxzige pref, the adv pref that an "adv" gift code sets
        // in SendPost, or mypro.highboxzige. Without a grant the 高级箱提示 panel opens; while a make
        // is running, the press only shows a tip.
        if (mypro.highboxday == -1)
        {
            if (PlayerPrefs.GetInt("highboxzige") == 1)
            {
                mypro.highboxday = 5;
                tips("开始为期5天的制作", 0);
                updatebox();
            }else if (PlayerPrefs.GetInt("adv") == 1)
            {
                mypro.highboxday = 5;
                tips("开始为期5天的制作", 0);
                updatebox();
            }else if (mypro.highboxzige == true)
            {
                mypro.highboxday = 5;
                tips("开始为期5天的制作", 0);
                updatebox();
            }

            else
            {
                uilist["高级箱提示"].SetActive(true);
            }
        }
        else
        {
            tips("制作中...", 0);
        }
    }

    public void highboxadv()
    {
        playmusic(tapmap3);
        // The ad is shown only when CouldShowAd answers true for the scene id; otherwise a failure
        // tip appears and nothing else changes.
        if (Together.TGSDK.CouldShowAd("YOUR_HIGHBOX_SCENE_ID") == true)
        {

            Together.TGSDK.ShowAd("YOUR_HIGHBOX_SCENE_ID");
        }
        else
        {
            tips("广告播放失败", 0);
        }
    }

    public void openduchang()
    {
        // Resets the table for a new round: both hands' card objects are destroyed, only the three
        // bet buttons and close stay usable, and the message asks for an amount.
        uilist["事件面板"].SetActive(false);
        uilist["赌场面板"].SetActive(true);
        uilist["赌场关闭"].SetActive(true);
        NGUITools.DestroyChildren(uilist["我的牌堆"].transform);
        NGUITools.DestroyChildren(uilist["敌方牌堆"].transform);
        uilist["换牌"].SetActive(false);
        uilist["赌场消息"].GetComponent<UILabel>().text = "选择金额";
        uilist["一元"].SetActive(true);
        uilist["五元"].SetActive(true);
        uilist["十元"].SetActive(true);
        uilist["开牌"].SetActive(false);
        uilist["发牌"].SetActive(false);
        uilist["赌场结果"].GetComponent<UILabel>().text = "";
        // Fresh empty lists drop any cards from an earlier round; changecard and opencard read
        // these lists rather than the grids.
        mycardlist = new List<GameObject>();
        enemycardlist = new List<GameObject>();
    }

    public void closeduchang()
    {
        uilist["赌场面板"].SetActive(false);
    }

    public void yiyuanchang()
    {
        // Each bet method checks the balance, stores the stake in duchangmoney, deducts it and
        // deals. With money at 150, only this 100 stake is accepted, and money drops to 50.
        if (mypro.money >= 100)
        {
            duchangmoney = 100;
            mypro.money -= 100;
            tips("金钱-1元", 0);
            fapai();
            updatemyproshow();
        }
        else
        {
            tips("金钱不足", 0);
        }
    }

    public void wuyuanchang()
    {
        // Same flow with a stake of 500. A balance of exactly 500 is enough because the test is
        // >=; the display is refreshed before dealing instead of after.
        if (mypro.money >= 500)
        {
            duchangmoney = 500;
            mypro.money -= 500;
            updatemyproshow();
            tips("金钱-5元", 0);
            fapai();
        }
        else
        {
            tips("金钱不足", 0);
        }
    }

    public void shiyuanchang()
    {
        if (mypro.money >= 1000)
        {
            duchangmoney = 1000;
            mypro.money -= 1000;
            updatemyproshow();
            tips("金钱-10元", 0);
            fapai();
        }
        else
        {
            tips("金钱不足", 0);
        }
    }

    public void fapai()
    {
        // The save happens before any card is dealt, so it already includes the stake the bet
        // method deducted.
        if (canautosave) { savemypro("auto"); }

        playmusic(xipaimp3);
        // Dealing always starts from empty hands, so a redeal after a tie replaces both hands.
        // duchangmoney is left as it was, so the tie keeps the same stake without charging it
        // again.
        NGUITools.DestroyChildren(uilist["我的牌堆"].transform);
        NGUITools.DestroyChildren(uilist["敌方牌堆"].transform);
        mycardlist = new List<GameObject>();
        enemycardlist = new List<GameObject>();
        uilist["发牌"].SetActive(false);
        // While a hand is in play, the bet buttons and close are hidden, leaving 换牌 and then 开牌 as
        // the only way forward.
        uilist["赌场关闭"].SetActive(false);
        uilist["一元"].SetActive(false);
        uilist["五元"].SetActive(false);
        uilist["十元"].SetActive(false);
        uilist["换牌"].SetActive(true);
        uilist["开牌"].SetActive(false);
        uilist["赌场结果"].GetComponent<UILabel>().text = "";
        uilist["赌场消息"].GetComponent<UILabel>().text = "选择您要丢弃的牌,再点击换牌";

        // Each card gets Type 0 to 3 and Num 0 to 12, because Random.Range with int bounds
        // excludes the upper bound.
        for (int i = 0; i < 5; i++)
        {
            GameObject p = Instantiate(paim, uilist["我的牌堆"].transform);

            p.GetComponent<pai>().Type = Random.Range(0, 4);
            p.GetComponent<pai>().Num = Random.Range(0, 13);

            // The caption is the suit name for Type followed by the rank: Num 0 to 9 shows as 1 to
            // 10, and 10, 11 and 12 show as J, Q and K. For example, Type 1 with Num 11 reads
            // "红桃Q".
            switch (p.GetComponent<pai>().Type)
            {
                case 0:
                    p.GetComponent<UILabel>().text = "黑桃";
                    break;
                case 1:
                    p.GetComponent<UILabel>().text = "红桃";
                    break;
                case 2:
                    p.GetComponent<UILabel>().text = "方块";
                    break;
                case 3:
                    p.GetComponent<UILabel>().text = "梅花";
                    break;
            }

            if (p.GetComponent<pai>().Num <= 9)
            {
                p.GetComponent<UILabel>().text += (p.GetComponent<pai>().Num + 1);
            }
            else
            {
                switch (p.GetComponent<pai>().Num)
                {
                    case 10:
                        p.GetComponent<UILabel>().text += "J";
                        break;
                    case 11:
                        p.GetComponent<UILabel>().text += "Q";
                        break;
                    case 12:
                        p.GetComponent<UILabel>().text += "K";
                        break;
                }
            }
            // Only the player's cards get a click listener, on child 0; a click toggles the card
            // for discarding.
            UIEventListener.Get(p.transform.GetChild(0).gameObject).onClick = changpai;
            mycardlist.Add(p);
        }

        for (int i = 0; i < 5; i++)
        {
            // Dealer cards are created with an empty caption and stay unreadable until opencard
            // writes them.
            GameObject p = Instantiate(paim, uilist["敌方牌堆"].transform);

            p.GetComponent<pai>().Type = Random.Range(0, 4);
            p.GetComponent<pai>().Num = Random.Range(0, 13);
            p.GetComponent<UILabel>().text = "";
            enemycardlist.Add(p);
        }

        uilist["我的牌堆"].GetComponent<UIGrid>().Reposition();
        uilist["敌方牌堆"].GetComponent<UIGrid>().Reposition();
    }

    void changpai(GameObject go)
    {
        // go is the card's child 0, and the toggle state lives in the parent card's pai.change. A
        // marked card is raised to local y 70 and an unmarked one returns to 0, keeping its x and
        // z.
        if (go.transform.parent.GetComponent<pai>().change == true)
        {
            go.transform.parent.GetComponent<pai>().change = false;
            go.transform.parent.localPosition = new Vector3(go.transform.parent.localPosition.x, 0, go.transform.parent.localPosition.z);

        }
        else
        {
            go.transform.parent.GetComponent<pai>().change = true;
            go.transform.parent.localPosition = new Vector3(go.transform.parent.localPosition.x, 70, go.transform.parent.localPosition.z);
        }
    }

    public void changecard()
    {
        playmusic(tapmap3);
        int changenum = 0;
        // A swap happens once per round: 换牌 hides itself and 开牌 appears, whether or not any card
        // was marked.
        uilist["开牌"].SetActive(true);
        uilist["换牌"].SetActive(false);
        uilist["赌场消息"].GetComponent<UILabel>().text = "请点击开牌";
        // Walks the hand from the end, so removing index i never shifts the cards still to be
        // visited. Every card's listener is disabled, and each marked card is destroyed and
        // counted.
        for (int i = (mycardlist.Count - 1); i >= 0; i--)
        {
            mycardlist[i].transform.GetChild(0).GetComponent<UIEventListener>().enabled = false;

            if (mycardlist[i].GetComponent<pai>().change == true)
            {
                for (int j = (uilist["我的牌堆"].transform.childCount - 1); j >= 0; j--)
                {
                    if (mycardlist[i] == uilist["我的牌堆"].transform.GetChild(j).gameObject)
                    {
                        // DestroyImmediate removes the object at once, rather than at the end of
                        // the frame as Destroy would, so the grid's Reposition below no longer
                        // sees it.
                        DestroyImmediate(uilist["我的牌堆"].transform.GetChild(j).gameObject);
                    }
                }

                mycardlist.Remove(mycardlist[i]);
                changenum++;
            }
        }

        // Draws as many new cards as were discarded, so 2 marked cards give 2 new ones. They are
        // appended to the end of the hand with their listeners already disabled.
        for (int i = 0; i < changenum; i++)
        {
            GameObject p = Instantiate(paim, uilist["我的牌堆"].transform);

            p.GetComponent<pai>().Type = Random.Range(0, 4);
            p.GetComponent<pai>().Num = Random.Range(0, 13);

            switch (p.GetComponent<pai>().Type)
            {
                case 0:
                    p.GetComponent<UILabel>().text = "黑桃";
                    break;
                case 1:
                    p.GetComponent<UILabel>().text = "红桃";
                    break;
                case 2:
                    p.GetComponent<UILabel>().text = "方块";
                    break;
                case 3:
                    p.GetComponent<UILabel>().text = "梅花";
                    break;
            }

            if (p.GetComponent<pai>().Num <= 9)
            {
                p.GetComponent<UILabel>().text += (p.GetComponent<pai>().Num + 1);
            }
            else
            {
                switch (p.GetComponent<pai>().Num)
                {
                    case 10:
                        p.GetComponent<UILabel>().text += "J";
                        break;
                    case 11:
                        p.GetComponent<UILabel>().text += "Q";
                        break;
                    case 12:
                        p.GetComponent<UILabel>().text += "K";
                        break;
                }
            }

            mycardlist.Add(p);
            p.transform.GetChild(0).GetComponent<UIEventListener>().enabled = false;
        }

        // The dealer decides from its own hand. checkcard also fills pos with the positions of
        // cards that match no other, and the branches below read pos right after this call.
        string type = checkcard(enemycardlist);

        // With three of a kind, pos holds the two odd cards. They are removed from the highest
        // index down, so lower indexes stay valid, then replaced by the same number of face-down
        // cards.
        if (type == "Three of a kind")
        {
            for (int i = (enemycardlist.Count - 1); i >= 0; i--)
            {
                foreach (int a in pos)
                {
                    if (a == i)
                    {
                        for (int j = (uilist["敌方牌堆"].transform.childCount - 1); j >= 0; j--)
                        {
                            if (enemycardlist[i] == uilist["敌方牌堆"].transform.GetChild(j).gameObject)
                            {
                                DestroyImmediate(uilist["敌方牌堆"].transform.GetChild(j).gameObject);
                            }
                        }

                        enemycardlist.Remove(enemycardlist[i]);
                    }
                }
            }

            for (int i = 0; i < pos.Count; i++)
            {
                GameObject p = Instantiate(paim, uilist["敌方牌堆"].transform);

                p.GetComponent<pai>().Type = Random.Range(0, 4);
                p.GetComponent<pai>().Num = Random.Range(0, 13);
                p.GetComponent<UILabel>().text = "";
                enemycardlist.Add(p);
                p.transform.GetChild(0).GetComponent<UIEventListener>().enabled = false;
            }
        }

        // With two pairs, pos holds a single position, the unmatched fifth card, and only that
        // card is replaced.
        if (type == "Two Pairs")
        {
            for (int i = (enemycardlist.Count - 1); i >= 0; i--)
            {

                if (pos[0] == i)
                {
                    for (int j = (uilist["敌方牌堆"].transform.childCount - 1); j >= 0; j--)
                    {
                        if (enemycardlist[i] == uilist["敌方牌堆"].transform.GetChild(j).gameObject)
                        {
                            DestroyImmediate(uilist["敌方牌堆"].transform.GetChild(j).gameObject);
                        }
                    }

                    enemycardlist.Remove(enemycardlist[i]);
                }

            }

            GameObject p = Instantiate(paim, uilist["敌方牌堆"].transform);

            p.GetComponent<pai>().Type = Random.Range(0, 4);
            p.GetComponent<pai>().Num = Random.Range(0, 13);
            p.GetComponent<UILabel>().text = "";
            enemycardlist.Add(p);
            p.transform.GetChild(0).GetComponent<UIEventListener>().enabled = false;

        }

        // With nothing, all five dealer cards are replaced. For any other hand, One Pair included,
        // the dealer keeps its cards.
        if(type == "Zilch")
        {
            for (int i = (enemycardlist.Count - 1); i >= 0; i--)
            {
                    for (int j = (uilist["敌方牌堆"].transform.childCount - 1); j >= 0; j--)
                    {
                        if (enemycardlist[i] == uilist["敌方牌堆"].transform.GetChild(j).gameObject)
                        {
                            DestroyImmediate(uilist["敌方牌堆"].transform.GetChild(j).gameObject);
                        }
                    }

                    enemycardlist.Remove(enemycardlist[i]);
            }


            for (int i = 0; i <5; i++)
            {
                GameObject p = Instantiate(paim, uilist["敌方牌堆"].transform);

                p.GetComponent<pai>().Type = Random.Range(0, 4);
                p.GetComponent<pai>().Num = Random.Range(0, 13);
                p.GetComponent<UILabel>().text = "";
                enemycardlist.Add(p);
                p.transform.GetChild(0).GetComponent<UIEventListener>().enabled = false;
            }

        }


        checkcard(enemycardlist);
        uilist["我的牌堆"].GetComponent<UIGrid>().Reposition();
        uilist["敌方牌堆"].GetComponent<UIGrid>().Reposition();
    }

    public void opencard()
    {
        playmusic(tapmap3);
        uilist["开牌"].SetActive(false);
        // The result line shows both hand names before the scores are worked out. Each checkcard
        // call, including those below, recomputes pos.
        uilist["赌场结果"].GetComponent<UILabel>().text = "我方：" + checkcard(mycardlist) + "\n庄家：" + checkcard(enemycardlist);
        int mycardscore = 0;

        int enemycardscore = 0;
        string handname = checkcard(mycardlist);
        // Hand names map to scores from 1 (Zilch) up to 10 (Royal Flush), and the comparison uses
        // only these scores. Two hands of the same kind therefore tie regardless of rank, so a
        // pair of 2s ties a pair of Ks.
        switch (handname)
        {
            case "Royal Flush":
                mycardscore = 10;
                break;
            case "Straight Flush":
                mycardscore = 9;
                break;
            case "Four of a Kind":
                mycardscore = 8;
                break;
            case "Fullhouse":
                mycardscore = 7;
                break;
            case "Flush":
                mycardscore = 6;
                break;
            case "Straight":
                mycardscore = 5;
                break;
            case "Three of a kind":
                mycardscore = 4;
                break;
            case "Two Pairs":
                mycardscore = 3;
                break;
            case "One Pair":
                mycardscore = 2;
                break;
            case "Zilch":
                mycardscore = 1;
                break;
        }

        handname = checkcard(enemycardlist);
        switch (handname)
        {
            case "Royal Flush":
                enemycardscore = 10;
                break;
            case "Straight Flush":
                enemycardscore = 9;
                break;
            case "Four of a Kind":
                enemycardscore = 8;
                break;
            case "Fullhouse":
                enemycardscore = 7;
                break;
            case "Flush":
                enemycardscore = 6;
                break;
            case "Straight":
                enemycardscore = 5;
                break;
            case "Three of a kind":
                enemycardscore = 4;
                break;
            case "Two Pairs":
                enemycardscore = 3;
                break;
            case "One Pair":
                enemycardscore = 2;
                break;
            case "Zilch":
                enemycardscore = 1;
                break;
        }


        // A win pays twice the stake: a 100 bet deducted earlier returns 200, a net gain of 100. A
        // tie reopens 发牌 for a redeal at the same stake, and a loss pays nothing; close is offered
        // only after a win or a loss.
        if (mycardscore > enemycardscore)
        {
            uilist["赌场消息"].GetComponent<UILabel>().text = "我方赢,获得" + moneychange(duchangmoney * 2);
            uilist["赌场关闭"].SetActive(true);
            mypro.money += (duchangmoney * 2);
            updatemyproshow();
        }else if(mycardscore==enemycardscore)
        {
            uilist["赌场消息"].GetComponent<UILabel>().text = "平局,重新发牌";
            uilist["发牌"].SetActive(true);
        }
        else
        {
            uilist["赌场消息"].GetComponent<UILabel>().text = "庄家赢";
            uilist["赌场关闭"].SetActive(true);
        }

        // The dealer's cards are turned face up using the same caption rule as when dealing.
        foreach(GameObject go in enemycardlist)
        {
            switch (go.GetComponent<pai>().Type)
            {
                case 0:
                    go.GetComponent<UILabel>().text = "黑桃";
                    break;
                case 1:
                    go.GetComponent<UILabel>().text = "红桃";
                    break;
                case 2:
                    go.GetComponent<UILabel>().text = "方块";
                    break;
                case 3:
                    go.GetComponent<UILabel>().text = "梅花";
                    break;
            }

            if (go.GetComponent<pai>().Num <= 9)
            {
                go.GetComponent<UILabel>().text += (go.GetComponent<pai>().Num + 1);
            }
            else
            {
                switch (go.GetComponent<pai>().Num)
                {
                    case 10:
                        go.GetComponent<UILabel>().text += "J";
                        break;
                    case 11:
                        go.GetComponent<UILabel>().text += "Q";
                        break;
                    case 12:
                        go.GetComponent<UILabel>().text += "K";
                        break;
                }
            }
        }
        // Autosaves again once the round's money change has been applied.
        if (canautosave) { savemypro("auto"); }
    }

    private string checkcard(List<GameObject> list)
    {
        // Suits and ranks are copied into separate lists, so sorting num below leaves the hand's
        // own order untouched. The royal test indexes num[0] to num[4], so the hand must hold five
        // cards.
        List<int> type = new List<int>();
        List<int> num = new List<int>();
        //不与其他牌重复的单张位置
        pos = new List<int>();


        foreach (GameObject p in list)
        {
            type.Add(p.GetComponent<pai>().Type);
            num.Add(p.GetComponent<pai>().Num);
            
        }

        // Flush holds when every suit equals the one before it.
        bool Flush = true;//同花
        for (int i = 1; i < type.Count; i++)
        {
            if (type[i] != type[i - 1])
            {
                Flush = false;
                break;
            }
        }

        bool Straight = true;//顺子
        // A bubble sort puts num in ascending order; ranks 12, 0, 11, 9, 10 become 0, 9, 10, 11,
        // 12.
        for (int i = 0; i < (num.Count - 1); i++)
        {
            for (int j = 0; j < (num.Count - i - 1); j++)
            {
                if (num[j] > num[j + 1])
                {
                    int temp = num[j];
                    num[j] = num[j + 1];
                    num[j + 1] = temp;
                }
            }
        }

        // Ace, ten, jack, queen, king: a Royal Flush in one suit, else an ace-high Straight.
        if (num[0] == 0 && num[1] == 9 && num[2] == 10 && num[3] == 11 && num[4] == 12)
        {
            return Flush == true ? "Royal Flush" : "Straight";
        }

        // Any other straight needs each sorted rank to be one more than the one before, so the ace
        // counts only as low here, as in 0, 1, 2, 3, 4 shown as 1 to 5.
        for (int i = 1; i < num.Count; i++)
        {
            if (num[i] != num[i - 1] + 1)
            {
                Straight = false;
                break;
            }
        }

        // A straight flush returns before any pairs are counted.
        if (Flush == true)
        {
            if (Straight == true)
            {
                return "Straight Flush";
            }
        }

        // After sorting, each of the four neighbour comparisons adds to same or diff, so the two
        // always sum to four. rep collects the rank of each equal neighbour pair.
        List<int> rep = new List<int>();
        int same = 0;
        int diff = 0;
        //检测重复的牌
        for (int i = 1; i < num.Count; i++)
        {
            if (num[i] == num[i - 1])
            {
                same++;
                rep.Add(num[i]);
            }
            else
            {
                diff++;
            }
        }
        // pos holds the hand positions of the cards that match no other card; the dealer swaps
        // these in changecard.
        for (int i = 0; i < list.Count; i++)
        {
            // A rank whose first and last index in num are the same appears only once, so position
            // i joins pos. Hand ranks 4, 7, 4, 9, 4 give pos 1 and 3.
            if (num.IndexOf(list[i].GetComponent<pai>().Num) == num.LastIndexOf(list[i].GetComponent<pai>().Num))
            {
                pos.Add(i);
            }
        }
        // same 3 with diff 1 means four equal cards, or three plus two. 5,5,5,5,9 gives rep 5,5,5
        // and is Four of a Kind; 3,3,3,7,7 gives rep 3,3,7 and is a Fullhouse.
        if (diff == 1 && same == 3)
        {
            for (int i = 1; i < rep.Count; i++)
            {
                if (rep[i] != rep[i - 1])
                {
                    return "Fullhouse";
                }
            }
            return "Four of a Kind";
        }
        // Flush is tested before Straight, and both after the four-card and full-house case,
        // matching the score order in opencard.
        if (Flush == true)
        {
            return "Flush";
        }
        if (Straight == true)
        {
            return "Straight";
        }
        // same 2 with diff 2 means two pairs or three of a kind. 2,2,4,4,9 gives rep 2,4 and is
        // Two Pairs; 6,6,6,8,9 gives rep 6,6 and is Three of a kind.
        if (diff == 2 && same == 2)
        {
            for (int i = 1; i < rep.Count; i++)
            {
                if (rep[i] != rep[i - 1])
                {
                    return "Two Pairs";
                }
            }
            return "Three of a kind";
        }
        // One equal neighbour makes one pair; with no equal neighbours and no straight or flush,
        // the hand is Zilch.
        if (same == 1 && diff == 3)
        {
            return "One Pair";
        }

        return "Zilch";

    }

    public void opentujian()
    {
        playmusic(tapmap3);
        uilist["图鉴面板"].SetActive(true);

        updatetujian();
    }

    void updatetujian()
    {
        // The list is rebuilt each time, with one entry per id in tujianlist, in that list's
        // order.
        NGUITools.DestroyChildren(uilist["图鉴根"].transform);
        foreach (int a in tujianlist)
        {
            GameObject go = Instantiate(tujianm, uilist["图鉴根"].transform);
            // Every enemyolist row is scanned for each id, and only the row with the matching id
            // fills the entry. An id missing from the table leaves the entry as an unfilled prefab
            // copy.
            foreach (JsonData j in enemyolist)
            {
                int atk = int.Parse(j["atk"].ToString());
                int def = int.Parse(j["def"].ToString());
                int hp = int.Parse(j["hp"].ToString());
               
                if (a.ToString() == j["id"].ToString())
                {
                    // The shown stats are the table's atk, def and hp, first replaced by what
                    // changenanduvalue2 returns, then increased by the values changenanduvalue
                    // returns.
                    JsonData pro = changenanduvalue2(atk, def, hp);
                    atk = int.Parse(pro["atk"].ToString());
                    def = int.Parse(pro["def"].ToString());
                    hp = int.Parse(pro["hp"].ToString());
                    JsonData prozy = changenanduvalue();
                    atk += int.Parse(prozy["atk"].ToString());
                    def += int.Parse(prozy["def"].ToString());
                    hp += int.Parse(prozy["hp"].ToString());

                    string nick = j["nick"].ToString();
                    string atks = atk.ToString();
                    string defs = def.ToString();
                    string hps = hp.ToString();
                    go.transform.GetChild(0).GetComponent<UILabel>().text = nick;
                    go.transform.GetChild(1).GetComponent<UILabel>().text = "力量:" + atks;
                    go.transform.GetChild(2).GetComponent<UILabel>().text = "防御:" + defs;
                    go.transform.GetChild(3).GetComponent<UILabel>().text = "血量:" + hps;

                }
            }
        }


        
        uilist["图鉴根"].GetComponent<UITable>().Reposition();
    }

    public void openlibao()
    {
        uilist["礼包面板"].SetActive(true);
    }

    public void sendjihuoma()
    {
        string t = uilist["礼包码"].GetComponent<UILabel>().text;
        // An empty code field stops here with a tip, and nothing is sent.
        if (t == "")
        {
            tips("礼包码为空", 0);
            return;
        }

        else
        {
            // The part before the first '-' decides whether a code may be sent. "sblb" is refused
            // at nandu 4 and above, and any prefix other than "adv" or "sblb" is refused at nandu
            // 2 and above; a "tplb" code at nandu 2 is refused before any request.
            string[] ts = t.Split('-');
            if (ts[0] == "sblb" && mydata.nandu >= 4)
            {
                tips("无尽模式无法使用双倍礼包", 0);
                return;
            }else if(ts[0]!="adv" && ts[0] != "sblb" && mydata.nandu >= 2)
            {
                tips("非简单模式下无法使用素材礼包", 0);
                return;
            }
              
           
            // The whole typed code, prefix included, is posted as the form field "ma".
            WWWForm form = new WWWForm();
            form.AddField("ma", t);

            // The coroutine is started by its method name, so this string must keep matching
            // SendPost's name.
            StartCoroutine("SendPost", form);
        }

      
    }

    protected IEnumerator SendPost(WWWForm f)
    {
        // With no url, a tip is shown and no request is made.
        if (!string.IsNullOrEmpty(url))
        {

            WWW returnResult = new WWW(url + "jihuoma.php", f);

            // Waits until the request finishes. A transport error, and then an empty body, are
            // reported as tips before any JSON is parsed.
            yield return returnResult;

            if (returnResult.error != null)
            {
                tips("访问失败：" + returnResult.error, 0);
            }
            else if (string.IsNullOrEmpty(returnResult.text))
            {

                tips("返回值为空", 0);
            }
            else
            {
                JsonData j = JsonMapper.ToObject(returnResult.text);
                print(j["result"].ToString());
                print(j["type"].ToString());
                // Only a "result" of "0" grants anything, and "type" picks the reward. Item and
                // food rewards are added and saved with "auto", while "adv" and "sblb" set
                // PlayerPrefs flags; openhighbox reads the "adv" flag.
                if (j["result"].ToString() == "0")
                {
                    if (j["type"].ToString() == "adv")
                    {
                        PlayerPrefs.SetInt("adv", 1);
                        tips("广告已去除", 0);
                    }

                    if (j["type"].ToString() == "tplb")
                    {
                        additem(2, 20);
                        additem(7, 1);
                        tips("获得铁片*20，回避石*1", 0);
                        saveitem("auto");
                    }

                    if (j["type"].ToString() == "cblb")
                    {
                        additem(1, 20);
                        additem(8, 1);
                        saveitem("auto");
                        tips("获得粗布*20，幸运石*1", 0);
                    }

                    if (j["type"].ToString() == "qhlb")
                    {
                        additem(3, 5);
                        additem(4, 5);
                        saveitem("auto");
                        tips("获得木材*5，皮革*5", 0);
                    }

                    if (j["type"].ToString() == "kjlb")
                    {
                        addfood(1, 6);
                        addfood(2, 4);
                        savefood("auto");
                        tips("获得烤鸡*4，树果*6", 0);
                    }
                    if (j["type"].ToString() == "sblb")
                    {
                        PlayerPrefs.SetInt("sblb", 1);
                        tips("开启单局双倍", 0);
                    }
                }
                else
                {
                    tips("无此码", 0);
                }
            }
        }
        else
        {
            tips("URL不能为空", 0);
        }
    }

    public void openphb()
    {
        uilist["排行榜面板"].SetActive(true);
        // Old rows are removed before the request, so the list stays empty until ophb fills it,
        // and stays empty if the request fails.
        NGUITools.DestroyChildren(uilist["排行榜根"].transform);

        WWWForm form = new WWWForm();
        StartCoroutine("ophb", form);
    }

    protected IEnumerator ophb(WWWForm f)
    {
        if (!string.IsNullOrEmpty(url))
        {

            WWW returnResult = new WWW(url + "phb.php", f);

            yield return returnResult;

            if (returnResult.error != null)
            {
                tips("访问失败：" + returnResult.error, 0);
            }
            else if (string.IsNullOrEmpty(returnResult.text))
            {

                tips("返回值为空", 0);
            }
            else
            {
                print(returnResult.text);
                JsonData j = JsonMapper.ToObject(returnResult.text);
                if (j["result"].ToString() == "0")
                {
                    // The "rank" array is turned into a List by writing it to JSON and reading it
                    // back, so its rows can be swapped while sorting.
                    List<JsonData> jlist = JsonMapper.ToObject<List<JsonData>>(JsonMapper.ToJson(j["rank"]));

                    // A bubble sort by "floor", largest first: a row moves forward whenever its
                    // floor is greater than the one before it.
                    for (int i = 0; i < jlist.Count; i++)
                    {
                        for (int k = 1; k < (jlist.Count - i); k++)
                        {
                            if (int.Parse(jlist[k - 1]["floor"].ToString()) < int.Parse(jlist[k]["floor"].ToString()))
                            {
                                JsonData temp = jlist[k - 1];
                                jlist[k - 1] = jlist[k];
                                jlist[k] = temp;
                            }
                        }
                    }

                    int num = 0;
                    string pm = "0";
                    // At most 50 rows are shown. pm stays "0" unless a shown row's nick equals the
                    // saved "nick" pref, in which case it takes that row's floor.
                    if (jlist.Count > 50)
                        num = 50;
                    else
                        num = jlist.Count;

                  

                    for (int i=0;i<num;i++)
                    {
                        GameObject go = Instantiate(phbm, uilist["排行榜根"].transform);
                        go.GetComponent<UILabel>().text = (i + 1).ToString();
                        go.transform.GetChild(1).GetComponent<UILabel>().text = jlist[i]["nick"].ToString();
                        go.transform.GetChild(2).GetComponent<UILabel>().text = jlist[i]["floor"].ToString();
                        if(jlist[i]["nick"].ToString() == PlayerPrefs.GetString("nick"))
                        {
                            pm = jlist[i]["floor"].ToString();
                        }
                        
                    }
                    // myphb shows "未上传分数" when no nick is saved. Otherwise it shows the nick with
                    // its floor, or "50名以外" when the nick was not among the shown rows.
                    if (PlayerPrefs.GetString("nick") == "")
                    {
                        myphb.transform.GetChild(1).GetComponent<UILabel>().text = "未上传分数";
                        myphb.transform.GetChild(2).GetComponent<UILabel>().text = "";
                    }
                    else
                    {
                        myphb.transform.GetChild(1).GetComponent<UILabel>().text = PlayerPrefs.GetString("nick");
                        if (pm == "0")
                        {
                            myphb.transform.GetChild(2).GetComponent<UILabel>().text = "50名以外";
                        }
                        else
                        {
                            myphb.transform.GetChild(2).GetComponent<UILabel>().text = pm;
                        }
                       
                    }

                    uilist["排行榜根"].GetComponent<UITable>().Reposition();

                }
                else
                {
                    tips("获取错误", 0);
                }
            }
        }
        else
        {
            tips("URL不能为空", 0);
        }
    }

    public void openchengjiu()
    {
        uilist["成就面板"].SetActive(true);
        updatechengjiu();
    }

    void updatechengjiu()
    {
        NGUITools.DestroyChildren(uilist["成就根"].transform);
        int jindu = 0;
        int zongshu = 0;
        foreach (JsonData jd in chengjiuolist)
        {
            GameObject go = Instantiate(chengjium,uilist["成就根"].transform);
            string nick = jd["nick"].ToString();
            string des = jd["des"].ToString();
            int num = int.Parse(jd["num"].ToString());
            // Each description's "num" text is replaced by the target. The slider shows the saved
            // "cj"+id count over the target, so 3 of 10 gives 0.3.
            des = des.Replace("num", num.ToString());
            int prize = int.Parse(jd["prize"].ToString());

            int id = int.Parse(jd["id"].ToString());

            go.transform.GetChild(0).GetComponent<UILabel>().text = nick;
            go.transform.GetChild(1).GetComponent<UILabel>().text = des;
            go.transform.GetChild(2).GetComponent<UILabel>().text = "成就点:"+prize;

            int curr = PlayerPrefs.GetInt("cj" + id);
            go.transform.GetChild(3).GetComponent<UISlider>().value = curr / (num * 1.0f);

            zongshu += prize;
            print(jd["prize"].ToString());
            // Every prize counts toward zongshu, but toward jindu only once the saved count
            // reaches the target.
            if (curr >= num)
            {
                jindu += prize;
            }
        }

        uilist["成就总数"].GetComponent<UILabel>().text = "成就之路:"+ jindu + "/"+ zongshu;

        // The title comes from jindu over zongshu in bands of 0.2: 30 of 100 is 0.3 and gives
        // "新手上路Ⅱ", and only exactly 1 gives "未来战士". With zongshu 0 the ratio is NaN, no band
        // matches, and the title stays as it was.
        float pro = jindu / (zongshu * 1.0f);
        uilist["成就进度条"].GetComponent<UISlider>().value = pro;
        if (pro <= 0.2f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "新手上路";
        }else if(pro<=0.4f && pro > 0.2f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "新手上路Ⅱ";
        }
        else if (pro <= 0.6f && pro > 0.4f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "游戏大师";
        }
        else if (pro <= 0.8f && pro > 0.6f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "游戏大师Ⅱ";
        }
        else if (pro < 1f && pro > 0.8f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "大玩家";
        }
        else if(pro == 1f)
        {
            uilist["称号"].GetComponent<UILabel>().text = "未来战士";
        }

        uilist["成就根"].GetComponent<UITable>().Reposition();
    }

    public void closechengjiu()
    {
        uilist["成就面板"].SetActive(false);
    }

    public void closeqiehuan()
    {
        playmusic(tapmap3);
        uilist["战斗主面板"].SetActive(true);
        uilist["切换面板"].SetActive(false);
    }

    public void gomain()
    {

        // Mining scheduled with Invoke is cancelled by method name before leaving 主页, so neither
        // routine keeps firing on 首页. These strings must match the method names.
        CancelInvoke("normalwakuangdoing");
        CancelInvoke("gaojiwakuangdoing");

        playmusic(tapmap3);
        uilist["首页"].SetActive(true);
        uilist["主页"].SetActive(false);
        updatehome();
    }

   
    /// <summary>
    /// A linear scan comparing ids as text that returns "" when no row has the id. getfoodnick and
    /// getzidannick do the same over their own tables.
    /// </summary>
    string getitemnick(int id)
    {
        foreach (JsonData j in itemolist)
        {
            if (j["id"].ToString() == id.ToString())
            {
                return j["nick"].ToString();
            }
        }

        return "";
    }

    string getfoodnick(int id)
    {
        foreach (JsonData j in foodolist)
        {
            if (j["id"].ToString() == id.ToString())
            {
                return j["nick"].ToString();
            }
        }

        return "";
    }

    string getzidannick(int id)
    {
        foreach (JsonData j in zidanolist)
        {
            if (j["id"].ToString() == id.ToString())
            {
                return j["nick"].ToString();
            }
        }

        return "";
    }

    /// <summary>
    /// Returns the player's level for the equipment id, or 0 when it is absent; when an id repeats,
    /// the last row wins.
    /// </summary>
    int getequiplv(string id)
    {
        int lv = 0;
        foreach (JsonData myequip in equiplist)
        {
            if (myequip["id"].ToString() == id)
            {
                lv = int.Parse(myequip["lv"].ToString());
            }
        }

        return lv;


    }

    /// <summary>
    /// Returns the level times the table's proadd for that id, so level 3 with proadd 4 gives 12.
    /// If either is missing, the result is 0.
    /// </summary>
    int getequipnum(string id)
    {
        int lv = 0;
        int proadd = 0;
        foreach (JsonData myequip in equiplist)
        {
            if (myequip["id"].ToString() == id)
            {
                lv = int.Parse(myequip["lv"].ToString());
            }
        }

        foreach (JsonData equipinfo in equipolist)
        {
            if (equipinfo["id"].ToString() == id)
            {
                proadd = int.Parse(equipinfo["proadd"].ToString());
            }
        }

        return lv * proadd;


    }

    /// <summary>
    /// The same lookup as getequiplv, over battlelist.
    /// </summary>
    int getcorelv(string id)
    {
        int lv = 0;
        foreach (JsonData mybattle in battlelist)
        {
            if (mybattle["id"].ToString() == id)
            {
                lv = int.Parse(mybattle["lv"].ToString());
            }
        }

        return lv;


    }

   

}
