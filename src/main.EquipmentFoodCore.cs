/*
 * Builds and handles the equipment, food and core (ammo, life skill, battle skill) panels, pairing
 * definition tables (equipolist, itemolist, foodolist, zidanolist, shenghuoolist, battleolist)
 * with the player's saved lists (equiplist, itemlist, foodlist, zidanlist, shenghuolist,
 * battlelist), all held as LitJson data. Each update method fills NGUI labels on freshly created
 * cards or fixed nodes and writes an id into a child GameObject's name. The click handlers
 * (equiplvup, foodeat, charge, chosesoul, chosebattle) read that id back with int.Parse. Handlers
 * change mypro or the saved lists, save when canautosave is set, and then call the matching update
 * method to redraw. The shared UI state is the page numbers equippage and foodpage and the
 * selected skills shenghuoid and battleid.
 */
using System;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class main : MonoBehaviour
{
    /// <summary>
    /// 更新装备
    /// </summary>
    private void updateequip()
    {

        // Removes the previous page's cards before rebuilding. The material labels under 装备道具根 are
        // fixed nodes that are overwritten in place, not destroyed.
        NGUITools.DestroyChildren(uilist["装备面板根"].transform);

        // Held count of each material shown on this page, one entry per slot; slots with no
        // matching held entry stay 0.
        int[] needs = new int[4];

        // Each of the four slots fills one material label and, if a definition exists, creates one
        // equipment card.
        for (int i = 0; i < 4; i++)
        {
            // Equipment id for this slot, four per page: page 3, slot 0 gives 9.
            int ids = i + 1 + (equippage - 1) * 4;

            // Every material definition is tested against this slot's material id. llid depends
            // only on the slot and the page, so at most the entries with that one id match.
            foreach (JsonData o in itemolist)
            {
                int itemids = int.Parse(o["id"].ToString());
                int llid = ids;
                if (equippage > 1)
                {
                    // From page 2 on, the material row is taken from one page earlier than the
                    // equipment row: page 2 shows material ids 1-4 next to equipment ids 5-8.
                    llid = (i + 1) + ((equippage - 1) - 1) * 4;
                }
                // Pages 3 to 7 shift the material id down by two more, so page 3 shows material
                // ids 3-6 and page 7 shows 19-22.
                if (equippage == 3)
                    llid = llid - 2;
                if (equippage == 4)
                    llid = llid - 2;
                if (equippage == 5)
                    llid = llid - 2;
                if (equippage == 6)
                    llid = llid - 2;
                if (equippage == 7)
                    llid = llid - 2;

                // Only a definition whose id equals the shifted material id is shown in this slot.
                // If no definition matches, the label keeps the text it had from an earlier page.
                if (llid == itemids)
                {
                    string itemsnick = o["nick"].ToString();
                    int itemnums = 0;

                    // Takes the held count from the first saved item with the same id. With no
                    // saved entry, the label shows 0.
                    foreach (JsonData l in itemlist)
                    {
                        int itmelistids = int.Parse(l["id"].ToString());
                        if (itemids == itmelistids)
                        {
                            itemnums = int.Parse(l["num"].ToString());
                            needs[i] = itemnums;
                            break;
                        }
                    }

                    // Writes to the i-th child of the fixed material row, so that node needs at
                    // least four children, each carrying a UILabel.
                    uilist["装备道具根"].transform.GetChild(i).GetComponent<UILabel>().text = itemsnick + ":" + itemnums;
                }
            }

            // A card is created only when a definition with this equipment id exists, so a page
            // can show fewer than four cards.
            foreach (JsonData item in equipolist)
            {
                int equipids = int.Parse(item["id"].ToString());

                if (ids == equipids)
                {


                    string eqiupnick = item["nick"].ToString();
                    // pro and proadd give each stat's name and its per-level gain. sucai, sucainum
                    // and sucaiadd give each material's name, base count and per-level extra,
                    // paired by position.
                    string[] pros = item["pro"].ToString().Split('&');
                    string[] proaddl = item["proadd"].ToString().Split('&');
                    string[] sucais = item["sucai"].ToString().Split('&');
                    string[] sucaiaddl = item["sucaiadd"].ToString().Split('&');
                    string[] sucainums = item["sucainum"].ToString().Split('&');
                    int lvmax = int.Parse(item["lvmax"].ToString());
                    int lv = 0;
                    // Card children by index: 0 holds the name and level, 1 the stat text, 2 the
                    // upgrade button and 3 the material cost text.
                    GameObject eq = Instantiate(equipm, uilist["装备面板根"].transform);
                    eq.transform.GetChild(0).GetComponent<UILabel>().text = eqiupnick;

                    // Level comes from the first saved equipment entry with this id. With no
                    // entry, lv stays 0, which the next block treats as not owned.
                    foreach (JsonData l in equiplist)
                    {
                        int equelids = int.Parse(l["id"].ToString());
                        if (equipids == equelids)
                        {
                            lv = int.Parse(l["lv"].ToString());
                            break;
                        }
                    }
                    int llv = lv;
                    // Level 0 means not yet owned: the text is greyed and the stat preview uses
                    // level 1 so the player sees what the first level gives.
                    if (lv == 0)
                    {
                        llv = 1;
                        eq.transform.GetChild(0).GetComponent<UILabel>().color =
                            new Color32(178, 178, 178, 255);
                        eq.transform.GetChild(1).GetComponent<UILabel>().color =
                            new Color32(178, 178, 178, 255);
                    }

                    // At difficulty 4 or more, equiplvup lets some ids pass lvmax, so lv can
                    // exceed lvmax, and the card shows "lvmax" in that case as well.
                    if (lv >= lvmax)
                    {
                        eq.transform.GetChild(0).GetComponent<UILabel>().text += "lvmax";
                    }
                    else
                    {
                        eq.transform.GetChild(0).GetComponent<UILabel>().text += "lv" + lv;
                    }

                    eq.transform.GetChild(1).GetComponent<UILabel>().text = "";

                    // Each stat gain is multiplied by the preview level: a proadd entry of 3 shows
                    // +12 at lv 4, and +3 for an item not yet owned.
                    for (int cs = 0; cs < pros.Length; cs++)
                    {
                        // pro and proadd are parallel '&' lists; proadd must have at least as many
                        // entries as pro, or the index goes out of range.
                        eq.transform.GetChild(1).GetComponent<UILabel>().text += pros[cs] + "+" +
                            (int.Parse(proaddl[cs]) * llv) + "  ";
                    }


                    // Cost text is rebuilt from empty, one entry per material. sucainum and
                    // sucaiadd must have at least as many entries as sucai.
                    eq.transform.GetChild(3).GetComponent<UILabel>().text = "";
                    for (int i1 = 0; i1 < sucais.Length; i1++)
                    {
                        // Cost grows linearly with the current level: base 5, add 3, lv 2 needs 5
                        // + 3*2 = 11.
                        int needsucai = int.Parse(sucainums[i1]) + int.Parse(sucaiaddl[i1]) * lv;
                        int sucainum = 0;

                        foreach (JsonData j in itemolist)
                        {
                            // Materials are matched by display name, not id; if several entries
                            // share a name, the last held count found wins.
                            if (j["nick"].ToString() == sucais[i1].ToString())
                            {
                                int itmetoolids = int.Parse(j["id"].ToString());
                                foreach (JsonData k in itemlist)
                                {
                                    int iiddd = int.Parse(k["id"].ToString());
                                    if (itmetoolids == iiddd)
                                    {
                                        sucainum = int.Parse(k["num"].ToString());

                                    }
                                }
                            }
                        }

                        // These are NGUI colour tags. A short material is drawn in the same 178
                        // grey used for unowned cards, and an affordable one in white. The
                        // comparison is the same one equiplvup uses to allow an upgrade.
                        if (sucainum < needsucai)
                        {
                            eq.transform.GetChild(3).GetComponent<UILabel>().text += "[B2B2B2]" + sucais[i1] + ":" + needsucai + "   ";
                        }
                        else
                        {

                            eq.transform.GetChild(3).GetComponent<UILabel>().text += "[ffffff]" + sucais[i1] + ":" + needsucai + "   ";

                        }
                    }

                    // The button's name carries the equipment id, which equiplvup reads back with
                    // int.Parse.
                    eq.transform.GetChild(2).name = ids.ToString();
                    // Assigning onClick replaces any earlier handler, so each button calls
                    // equiplvup once with itself as the argument.
                    UIEventListener.Get(eq.transform.GetChild(2).gameObject).onClick = equiplvup;

                }



            }



        }

        // Lays out the newly created cards. Without this call they would stack at the table's
        // origin.
        uilist["装备面板根"].GetComponent<UITable>().Reposition();
    }


    /// <summary>
    /// 装备升级
    /// </summary>
    /// <param name="go"></param>
    public void equiplvup(GameObject go)
    {
        // Reads the equipment id that updateequip stored in the button's name. A name that is not
        // an integer makes int.Parse throw.
        int id = int.Parse(go.name);
        int loop = 0;


        // Finds the clicked equipment's definition. loop is only increased while checking
        // materials, so it stays 0 unless a definition is found and all of its materials pass.
        foreach (JsonData item in equipolist)
        {
            int equipids = int.Parse(item["id"].ToString());

            if (id == equipids)
            {


                // Uses the same material lists and the same cost formula as the card display, so
                // the card's white or grey costs match the outcome here.
                string[] sucais = item["sucai"].ToString().Split('&');
                string[] sucaiaddl = item["sucaiadd"].ToString().Split('&');
                string[] sucainums = item["sucainum"].ToString().Split('&');
                int lvmax = int.Parse(item["lvmax"].ToString());
                int lv = 0;


                // Reads the current level the same way updateequip does, with 0 for equipment that
                // is not owned.
                foreach (JsonData l in equiplist)
                {
                    int equelids = int.Parse(l["id"].ToString());
                    if (equipids == equelids)
                    {
                        lv = int.Parse(l["lv"].ToString());
                        break;
                    }
                }

                // At difficulty below 4 every item stops at lvmax; at 4 and above only the listed
                // ids are capped, so any other id can keep levelling past lvmax.
                if (mydata.nandu < 4)
                {
                    if (lv >= lvmax)
                    {
                        tips("已到达顶级", 0);
                        return;
                    }

                }
                else
                {
                    // The capped ids at difficulty 4 and above. Any id left out of this list skips
                    // the level check altogether.
                    if (id == 9 || id == 12 || id == 13 || id == 14 || id == 19 || id == 20 || id == 21 ||
                        id == 22 || id == 23 || id == 24 || id == 25)
                    {
                        if (lv >= lvmax)
                        {
                            tips("已到达顶级", 0);
                            return;
                        }
                    }

                }



                // Checks every material in turn: with base 2, add 1 and lv 4, 6 are needed, and
                // holding 5 shows 材料不足 and returns with nothing changed.
                for (int i1 = 0; i1 < sucais.Length; i1++)
                {
                    int needsucai = int.Parse(sucainums[i1]) + int.Parse(sucaiaddl[i1]) * lv;
                    int sucainum = 0;

                    // Finds the held count by material name, as the card display does. The inner
                    // loop has no break, so the last matching held entry is used.
                    foreach (JsonData j in itemolist)
                    {
                        if (j["nick"].ToString() == sucais[i1].ToString())
                        {
                            int itmetoolids = int.Parse(j["id"].ToString());
                            foreach (JsonData k in itemlist)
                            {
                                int iiddd = int.Parse(k["id"].ToString());
                                if (itmetoolids == iiddd)
                                {
                                    sucainum = int.Parse(k["num"].ToString());

                                }
                            }
                        }
                    }

                    if (sucainum < needsucai)
                    {
                        tips("材料不足", 0);
                        return;
                    }
                    else
                    {
                        // Counts materials that passed the check; any shortfall has already
                        // returned, so a positive count means all of them passed.
                        loop++;
                    }
                }
            }
        }
        // Stays 0 when the id matches no equipment entry or the entry has no materials, and then
        // nothing is levelled.
        if (loop >= 1)
        {
            // Materials are only checked here; no material count is reduced in this method.
            addequip(id);
            // Runs only after every material check has passed. The id is handed to addequip, the
            // level-up sound plays, and the page is redrawn so the card shows the new state.
            playmusic(equipmp3);
            updateequip();
        }
    }


    /// <summary>
    /// 装备下一页
    /// </summary>
    public void equipnext()
    {
        playmusic(nextmp3);
        // The page is raised before the bound check, so the clamp below undoes a step past the
        // last page.
        equippage++;
        // Seven equipment pages; the page is clamped back so it never rests past the last one.
        if (equippage > 7)
        {

            equippage = 7;
            tips("最后一页", 0);
            return;
        }
        // Redraws only for a valid page. The refused case returns above, so the current cards stay
        // as they are.
        updateequip();
    }

    /// <summary>
    /// 装备上一页
    /// </summary>
    public void equiplast()
    {
        // The paging sound plays first, even when the page cannot move back.
        playmusic(nextmp3);
        equippage--;
        // The page is clamped at 1; the paging sound has already played even when the move is
        // refused.
        if (equippage < 1)
        {
            equippage = 1;
            tips("第一页", 0);
            return;
        }

        // Redraws the equipment page after a successful step back.
        updateequip();
    }


    /// <summary>
    /// 打开食物面板
    /// </summary>
    public void openfood()
    {
        // Shows the panel first, then fills it for the current foodpage. The page number is kept
        // between openings, so the panel reopens on the last page viewed.
        uilist["食物面板"].SetActive(true);
        updatefood();
        playmusic(tapmap3);
    }


    /// <summary>
    /// 更新食物
    /// </summary>
    private void updatefood()
    {

        // Destroys every food card so each redraw starts from an empty table.
        NGUITools.DestroyChildren(uilist["食物面板根"].transform);
        for (int i = 0; i < 4; i++)
        {
            // Food id for this slot, four per page: page 2, slot 1 gives 6.
            int ids = i + 1 + (foodpage - 1) * 4;

            // A card is created only for food ids that exist in the definitions, four ids per
            // page.
            foreach (JsonData item in foodolist)
            {
                int foodids = int.Parse(item["id"].ToString());

                if (ids == foodids)
                {



                    string foodnick = item["nick"].ToString();

                    // des names each effect and num gives its amount, paired by position. num
                    // needs at least as many entries as des.
                    string[] fdes = item["des"].ToString().Split('&');
                    string[] fnum = item["num"].ToString().Split('&');



                    // Card children by index: 0 holds the name, 1 the effects, 2 the eat button
                    // and 3 the held count.
                    GameObject eq = Instantiate(foodm, uilist["食物面板根"].transform);
                    eq.transform.GetChild(0).GetComponent<UILabel>().text = foodnick;
                    int foodnums = 0;

                    // Held count comes from the first saved food entry with this id. With no entry
                    // the count is 0 and the card is greyed.
                    foreach (JsonData l in foodlist)
                    {
                        int foodlistids = int.Parse(l["id"].ToString());
                        if (foodids == foodlistids)
                        {
                            foodnums = int.Parse(l["num"].ToString());
                            break;
                        }
                    }

                    eq.transform.GetChild(1).GetComponent<UILabel>().text = "";
                    for (int cs = 0; cs < fdes.Length; cs++)
                    {

                        // int.Parse normalises the amount text, so "010" is shown as +10, and it
                        // throws if the text is not an integer.
                        eq.transform.GetChild(1).GetComponent<UILabel>().text += fdes[cs] + "+" +
                            int.Parse(fnum[cs]) + "  ";


                    }


                    // Foods with zero held are still listed, only greyed out.
                    if (foodnums == 0)
                    {
                        eq.transform.GetChild(0).GetComponent<UILabel>().color =
                        new Color32(178, 178, 178, 255);
                        eq.transform.GetChild(1).GetComponent<UILabel>().color =
                            new Color32(178, 178, 178, 255);
                        eq.transform.GetChild(3).GetComponent<UILabel>().color =
                            new Color32(178, 178, 178, 255);
                    }
                    eq.transform.GetChild(3).GetComponent<UILabel>().text = "数量:" + foodnums;

                    // The eat button's name carries the food id for foodeat to read back.
                    eq.transform.GetChild(2).name = ids.ToString();
                    UIEventListener.Get(eq.transform.GetChild(2).gameObject).onClick = foodeat;

                }



            }



        }

        // Lays out the rebuilt food cards.
        uilist["食物面板根"].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// 吃食物
    /// </summary>
    /// <param name="go"></param>
    public void foodeat(GameObject go)
    {
        // Food id written into the eat button's name by updatefood.
        int id = int.Parse(go.name);

        int foodnums = 0;

        // Outer loop over food definitions, inner loop over saved counts. Eating happens only
        // where both have the same id.
        foreach (JsonData item in foodolist)
        {
            int foodids = int.Parse(item["id"].ToString());

            if (id == foodids)
            {

                foreach (JsonData l in foodlist)
                {
                    int foodlistids = int.Parse(l["id"].ToString());

                    // des and num are parallel '&' lists naming each effect and its amount.
                    string[] fdess = item["des"].ToString().Split('&');
                    string[] fnums = item["num"].ToString().Split('&');

                    if (foodids == foodlistids)
                    {

                        // foodnums holds the count before eating, so after a successful meal it is
                        // at least 1 and the final check stays silent.
                        foodnums = int.Parse(l["num"].ToString());

                        // The count is reduced before any effect is applied.
                        if (foodnums >= 1)
                        {
                            // Writes the new count into the shared foodlist entry, which savefood
                            // stores when autosave is on.
                            l["num"] = foodnums - 1;

                            // Applies every listed effect in order. An effect name that matches no
                            // case does nothing.
                            for (int i = 0; i < fdess.Length; i++)
                            {

                                switch (fdess[i])
                                {

                                    case "血量":
                                        // Healing adds the life-skill bonus for "7" and is then
                                        // capped at equipped plus bonus max hp.
                                        mypro.hp += int.Parse(fnums[i]) + getlifenum("7");
                                        if (mypro.hp > mypro.ehp + mypro.bhp)
                                        {
                                            mypro.hp = mypro.ehp + mypro.bhp;
                                        }

                                        // The tip repeats the healing amount before the cap, so it
                                        // can show more than was actually restored.
                                        tips("血量恢复:" + (int.Parse(fnums[i]) + getlifenum("7")), 1);
                                        break;


                                    case "食物":
                                        // Remembers food before eating so the tip can show the
                                        // gain.
                                        int foc = mypro.food;
                                        // Food gain has no upper cap here, so the tip shows the
                                        // full amount added.
                                        mypro.food += int.Parse(fnums[i]) + getlifenum("5");

                                        tips("食物恢复:" + (mypro.food - foc), 1);
                                        break;



                                    case "生食物":
                                        int fos = mypro.food;
                                        mypro.food += int.Parse(fnums[i]) + getlifenum("5");
                                        // Raw food also heals by the life-skill value for "11",
                                        // with no hp cap in this branch.
                                        mypro.hp += getlifenum("11");
                                        // isluannick stays empty unless the roll hits, so the tip
                                        // then shows only the food gain.
                                        bool isluan = false;
                                        string isluannick = "";

                                        // 20% chance: Range(0, 100) returns 0-99 and values 0-19
                                        // trigger the one-life loss.
                                        if (UnityEngine.Random.Range(0, 100) < 20)
                                            isluan = true;

                                        if (isluan)
                                        {

                                            // The life loss applies in the same step as the food
                                            // and hp gains.
                                            mypro.life--;
                                            isluannick = "因吃生肉导致腹泻,生命-1";
                                        }

                                        tips("食物恢复:" + (mypro.food - fos) + isluannick, 1);
                                        break;



                                    case "行动力":
                                        // Action points rise only when below the max, and then are
                                        // clamped to it.
                                        if (mypro.act < mypro.eact + mypro.bact)
                                        {
                                            mypro.act += int.Parse(fnums[i]);
                                            if (mypro.act > mypro.eact + mypro.bact)
                                            {
                                                mypro.act = mypro.eact + mypro.bact;
                                            }
                                        }
                                        break;

                                    // Adds to the bonus attack with no cap and no tip. The defence
                                    // case below works the same way.
                                    case "射击":
                                        mypro.batk += int.Parse(fnums[i]);
                                        break;
                                    case "防御":
                                        mypro.bdef += int.Parse(fnums[i]);
                                        break;

                                    case "延时恢复":
                                        // Appends a 3 to mypro.timeslip; the tip ties it to
                                        // healing over three turns.
                                        mypro.timeslip.Add(3);
                                        tips("三回合恢复生命", 0);
                                        break;

                                    case "射击强化":
                                        // Sets the flag to 1 rather than adding, so eating this
                                        // again does not stack it.
                                        mypro.atksplip = 1;
                                        tips("射击强化10%", 0);
                                        break;
                                    case "防御强化":
                                        mypro.defsplip = 1;
                                        tips("防御强化10%", 0);
                                        break;

                                    case "升降":
                                        // Integer Range excludes the upper bound, so this picks
                                        // 1-4 evenly; the rise and the fall of 2 are rolled on
                                        // their own and can hit the same stat.
                                        int tcs = UnityEngine.Random.Range(1, 5);
                                        string upnick = "";
                                        switch (tcs)
                                        {
                                            case 1:
                                                mypro.bhp += int.Parse(fnums[i]);
                                                upnick = "最大血量上升" + int.Parse(fnums[i]);
                                                break;
                                            case 2:
                                                mypro.bact += int.Parse(fnums[i]);
                                                upnick = "最大行动力上升" + int.Parse(fnums[i]);
                                                break;
                                            case 3:
                                                mypro.bdef += int.Parse(fnums[i]);
                                                upnick = "防御上升" + int.Parse(fnums[i]);
                                                break;
                                            case 4:
                                                mypro.batk += int.Parse(fnums[i]);
                                                upnick = "射击上升" + int.Parse(fnums[i]);
                                                break;
                                        }

                                        // The second roll always takes 2 from the chosen stat,
                                        // whatever the food's amount.
                                        int tttcs = UnityEngine.Random.Range(1, 5);
                                        string donnick = "";
                                        switch (tttcs)
                                        {
                                            case 1:
                                                mypro.bhp -= 2;
                                                donnick = "最大血量下降" + 2;
                                                break;
                                            case 2:
                                                mypro.bact -= 2;
                                                donnick = "最大行动力下降" + 2;
                                                break;
                                            case 3:
                                                mypro.bdef -= 2;
                                                donnick = "防御下降" + 2;
                                                break;
                                            case 4:
                                                mypro.batk -= 2;
                                                donnick = "射击下降" + 2;
                                                break;
                                        }
                                        // Both results are joined into one tip.
                                        tips(upnick + donnick, 1);
                                        break;

                                    case "任意属性":
                                        // Rolls one of the four stats and only raises it, with no
                                        // matching fall.
                                        int ttcs = UnityEngine.Random.Range(1, 5);
                                        switch (ttcs)
                                        {
                                            case 1:
                                                mypro.bhp += int.Parse(fnums[i]);
                                                tips("最大血量上升" + int.Parse(fnums[i]), 1);
                                                break;
                                            case 2:
                                                mypro.bact += int.Parse(fnums[i]);
                                                tips("最大行动力上升" + int.Parse(fnums[i]), 1);
                                                break;
                                            case 3:
                                                mypro.bdef += int.Parse(fnums[i]);
                                                tips("防御上升" + int.Parse(fnums[i]), 1);
                                                break;
                                            case 4:
                                                mypro.batk += int.Parse(fnums[i]);
                                                tips("射击上升" + int.Parse(fnums[i]), 1);
                                                break;
                                        }

                                        break;
                                }


                            }

                            // Ids listed here play the eating sound; every other id plays the
                            // drinking sound.
                            switch (id)
                            {
                                case 1:
                                case 5:
                                case 8:
                                case 10:
                                case 11:
                                case 12:
                                case 13:
                                case 14:
                                    playmusic(foodmp3);
                                    break;
                                default:
                                    playmusic(drinkmp3);
                                    break;
                            }



                            // Saves both the food counts and the player stats, since eating
                            // changed both.
                            if (canautosave)
                            {
                                savefood("auto");
                                savemypro("auto");
                            }

                            // Redraws the food cards so the new count shows, and refreshes the
                            // player's stat display.
                            updatefood();
                            updatemyproshow();
                        }
                        else
                        {
                            // The saved count was 0, so nothing is eaten and no effect is applied.
                            tips("食物不足", 0);
                            return;
                        }



                    }
                }



            }

        }


        // Also reached after a food was eaten, so the tip only shows when the count found was 0 or
        // no held entry matched.
        if (foodnums <= 0)
        {
            tips("食物不足", 0);
            return;
        }
    }

    /// <summary>
    /// 食物下一页
    /// </summary>
    public void foodnext()
    {
        playmusic(nextmp3);
        // The page is raised before the bound check, so the clamp below undoes the step.
        foodpage++;
        // Four food pages; the page is clamped back to 4.
        if (foodpage > 4)
        {

            foodpage = 4;
            tips("最后一页", 0);
            return;
        }
        // Redraws only when the page actually changed.
        updatefood();
    }

    /// <summary>
    /// 食物上一页
    /// </summary>
    public void foodlast()
    {
        playmusic(nextmp3);
        // The page is lowered before the bound check and clamped at 1 below.
        foodpage--;
        if (foodpage < 1)
        {
            foodpage = 1;
            tips("第一页", 0);
            return;
        }

        // Redraws the food cards after a successful step back.
        updatefood();
    }



    public void opencore()
    {
        // Opens the core panel on the ammo tab and also refreshes updatebox. The life and battle
        // tabs are filled only when picked.
        uilist["核心面板"].SetActive(true);
        updatedanyao();
        updatebox();
        playmusic(tapmap3);
    }

    /// <summary>
    /// 更新子弹
    /// </summary>
    public void updatedanyao()
    {
        // The three sub-panels work as tabs. Each update method turns on its own panel and turns
        // off the other two.
        uilist["弹药面板"].SetActive(true);
        uilist["生活面板"].SetActive(false);
        uilist["战斗面板"].SetActive(false);

        // Ammo rows are rebuilt from empty on every call, including after loading ammo.
        NGUITools.DestroyChildren(uilist["子弹根"].transform);




        // Rows follow the order of zidanolist, not the order of the held list.
        foreach (JsonData item in zidanolist)
        {
            int ids = int.Parse(item["id"].ToString());
            string nick = item["nick"].ToString();
            string des = item["des"].ToString();
            float pro = float.Parse(item["pro"].ToString());
            int mingzhong = int.Parse(item["mingzhong"].ToString());
            int huixin = int.Parse(item["huixin"].ToString());

            // A row is drawn only for ammo that has a held entry, even when its count is 0.
            foreach (JsonData l in zidanlist)
            {
                int itemids = int.Parse(l["id"].ToString());
                int itemnum = int.Parse(l["num"].ToString());
                if (ids == itemids)
                {
                    GameObject eq = Instantiate(zidanm, uilist["子弹根"].transform);
                    eq.transform.GetChild(0).GetComponent<UILabel>().text = nick;
                    // pro is a percentage, so 150 is shown as a multiplier of 1.5.
                    eq.transform.GetChild(1).GetComponent<UILabel>().text = "攻击系数:" + (pro / 100);

                    eq.transform.GetChild(2).GetComponent<UILabel>().text = des;
                    // The load button's name carries the ammo id for charge.
                    eq.transform.GetChild(3).name = ids.ToString();
                    // The loaded ammo gets no click handler, so it cannot be loaded again.
                    if (ids == mypro.zidannum)
                    {
                        eq.transform.GetChild(3).GetComponent<UILabel>().text = "已装填";
                    }
                    else
                    {
                        eq.transform.GetChild(3).GetComponent<UILabel>().text = "装填";
                        UIEventListener.Get(eq.transform.GetChild(3).gameObject).onClick = charge;
                    }


                    eq.transform.GetChild(4).GetComponent<UILabel>().text = "数量:" + itemnum;
                    // Ammo with a held entry but a count of 0 stays listed, with only its count
                    // greyed.
                    if (itemnum == 0)
                    {
                        eq.transform.GetChild(4).GetComponent<UILabel>().color =
                        new Color32(178, 178, 178, 255);
                    }
                }
            }
        }

        // Lays out the rebuilt ammo rows.
        uilist["子弹根"].GetComponent<UITable>().Reposition();
    }


    /// <summary>
    /// 装填
    /// </summary>
    /// <param name="go"></param>
    private void charge(GameObject go)
    {
        playmusic(changegun);
        // Loading only records the id in mypro.zidannum; the held count is not read here.
        int id = int.Parse(go.name);
        mypro.zidannum = id;
        if (canautosave)
        {
            savemypro("auto");
        }
        // Redraws the ammo list so this row shows 已装填 and loses its handler, and refreshes the
        // battle-side ammo display.
        updatedanyao();
        updatebattledanyao();
    }

    /// <summary>
    /// 增加子弹
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    private void addzidan(int id, int num)
    {

        // Counts the saved entries that match. Every entry with this id gets num added, not only
        // the first.
        int loop = 0;
        foreach (JsonData item in zidanlist)
        {
            // Compares as text, so an id saved as a number or as a string matches as long as its
            // digits are the same.
            if (item["id"].ToString() == id.ToString())
            {
                int nums = int.Parse(item["num"].ToString());
                nums += num;
                item["num"] = nums;

                loop++;
            }

        }

        // Creates a new entry only when none matched, starting it at num.
        if (loop <= 0)
        {
            JsonData jsonData = new JsonData();
            jsonData["id"] = id;
            jsonData["num"] = num;
            zidanlist.Add(jsonData);
        }

        if (canautosave)
        {
            // Saves the ammo list right away when autosave is on.
            savezidan("auto");
        }
    }


    private void chosesoul(GameObject go)
    {
        playmusic(tapmap3);
        // Reads the skill id that updateshenghuo wrote into child 0's name, then redraws with the
        // new selection.
        shenghuoid = int.Parse(go.transform.GetChild(0).name);
        updateshenghuo();
    }

    public void updateshenghuo()
    {
        // Switches the core panel to the life-skill tab.
        uilist["弹药面板"].SetActive(false);
        uilist["生活面板"].SetActive(true);
        uilist["战斗面板"].SetActive(false);

        // Each fixed node in shenghuom is paired with a definition whose nick equals the node's
        // GameObject name.
        foreach (GameObject i in shenghuom)
        {
            foreach (JsonData item in shenghuoolist)
            {
                string soulnick = item["nick"].ToString();
                int ids = int.Parse(item["id"].ToString());
                if (i.name == soulnick)
                {
                    int soulnum = 0;
                    int lv = 0;
                    int lvmax = int.Parse(item["maxlv"].ToString());
                    int costbase = int.Parse(item["cost"].ToString());
                    int costadd = int.Parse(item["costadd"].ToString());
                    int numbase = int.Parse(item["num"].ToString());
                    int numadd = int.Parse(item["numadd"].ToString());

                    // No break here, so if several saved entries share the id, the last one gives
                    // the level and points.
                    foreach (JsonData l in shenghuolist)
                    {
                        int lisids = int.Parse(l["id"].ToString());
                        if (ids == lisids)
                        {
                            lv = int.Parse(l["lv"].ToString());
                            soulnum = int.Parse(l["soul"].ToString());
                        }

                    }

                    // Points needed for the next level; at max level the last level's cost is used
                    // so the bar still has a denominator, e.g. base 10, add 5, max 3 gives 20.
                    int costxs = costbase + lv * costadd;
                    if (lv >= lvmax)
                    {
                        costxs = costbase + (lv - 1) * costadd;
                    }

                    // Shows the current and maximum level; the bar below shows progress toward the
                    // next level.
                    i.transform.GetChild(0).GetComponent<UILabel>().text = soulnick + "lv" + lv + "/" + lvmax;
                    // If the cost works out to 0, the float division yields infinity or NaN.
                    i.transform.GetChild(1).GetComponent<UISlider>().value = ((float)soulnum / costxs);



                    // Only the selected skill fills the shared name and description labels.
                    if (shenghuoid == ids)
                    {
                        // The description shows the value for the current level, using level index
                        // lv-1 and 0 for an unlearned skill: num 5, numadd 2, lv 3 gives 9.
                        int llvv = lv;
                        if (llvv > 0)
                        {
                            llvv--;
                        }
                        uilist["生活名称"].GetComponent<UILabel>().text = soulnick + "lv" + lv + "/" + lvmax;
                        string desl = item["des"].ToString();
                        // Every "num" in the description text is replaced with the computed value.
                        string desls = desl.Replace("num", (numbase + numadd * llvv).ToString());
                        uilist["生活描述"].GetComponent<UILabel>().text = desls;



                    }

                    // Writes the skill id into the child's name; chosesoul and the highlight check
                    // below read it back.
                    i.transform.GetChild(0).name = ids.ToString();

                }



            }

            // Parses the child name as an id, so every node must match a skill name or already
            // hold a number.
            if (shenghuoid == int.Parse(i.transform.GetChild(0).name))
            {
                // Turns on the highlight sprite only for the node whose stored id equals the
                // selection.
                i.transform.GetChild(2).GetComponent<UI2DSprite>().enabled = true;
            }
            else
            {
                i.transform.GetChild(2).GetComponent<UI2DSprite>().enabled = false;
            }
        }
    }
    /// <summary>
    /// Spends one core point on the selected life skill, checks prerequisites, and raises its level
    /// when the stored points reach the cost.
    /// </summary>
    public void shenghuoadd()
    {

        playmusic(tapmap3);
        // Works on the selected skill's definition and returns once it is handled.
        foreach (JsonData item in shenghuoolist)
        {
            int ids = int.Parse(item["id"].ToString());

            if (shenghuoid == ids)
            {
                int soulnum = 0;
                int lv = 0;
                int lvmax = int.Parse(item["maxlv"].ToString());
                int costbase = int.Parse(item["cost"].ToString());
                int costadd = int.Parse(item["costadd"].ToString());
                int numbase = int.Parse(item["num"].ToString());
                int numadd = int.Parse(item["numadd"].ToString());

                string[] parents = item["parent"].ToString().Split('&');



                // No break, so the last matching saved entry gives the current level and points.
                foreach (JsonData l in shenghuolist)
                {
                    int lisids = int.Parse(l["id"].ToString());
                    if (ids == lisids)
                    {
                        lv = int.Parse(l["lv"].ToString());
                        soulnum = int.Parse(l["soul"].ToString());
                    }

                }

                // Points needed at the current level: base 10, add 5 and lv 2 need 20.
                int costxs = costbase + lv * costadd;
                // The checks run in order: max level, then core points, then parents. mypro.soul
                // is reduced only after all of them pass, so a refused press costs nothing.
                if (lv >= lvmax)
                {
                    tips("已达到最高", 0);
                    return;
                }


                if (mypro.soul < 1)
                {
                    tips("核心不足", 0);
                    return;
                }

                bool isold = false;

                // Each parent that has a saved entry must be at its own max level; a parent with
                // no saved entry does not block by itself.
                for (int i = 0; i < parents.Length; i++)
                {
                    // Each parent entry must be integer text, or int.Parse throws.
                    int parid = int.Parse(parents[i].ToString());


                    // parlvmax stays 0 if the parent id has no definition, so any saved level of
                    // it passes.
                    int parlvmax = 0;
                    foreach (JsonData par in shenghuoolist)
                    {
                        if (int.Parse(par["id"].ToString()) == parid)
                        {
                            parlvmax = int.Parse(par["maxlv"].ToString());
                        }


                    }

                    // isold is set as soon as any parent has a saved entry. A parent below its max
                    // refuses the press.
                    foreach (JsonData woc in shenghuolist)
                    {
                        int soulid = int.Parse(woc["id"].ToString());
                        int soullv = int.Parse(woc["lv"].ToString());

                        if (parid == soulid)
                        {
                            isold = true;
                            if (soullv < parlvmax)
                            {
                                tips("前置核心不足", 0);
                                return;
                            }
                        }

                    }
                }









                // If no parent has any saved entry, only skill id 1 may be learned; it is the root
                // of the tree.
                if (!isold)
                {

                    if (ids != 1)
                    {
                        tips("前置核心不足", 0);
                        return;
                    }
                }

                // One core point is spent per press.
                mypro.soul--;


                // Each press adds one point, or two when the life-skill value for "10" is
                // positive.
                soulnum++;



                //增加
                if (getlifenum("10") > 0)
                {
                    soulnum++;
                    tips("额外增加了1", 1);
                }



                // With a cost of 20 at lv 2 and max 5, reaching 20 gives lv 3 with 0 points. At lv
                // 4 the skill jumps to lv 5 instead.
                if (soulnum >= costxs)
                {
                    // The last level keeps its points instead of resetting them to 0.
                    if ((lv + 1) >= lvmax)
                    {
                        lv = lvmax;
                    }
                    else
                    {
                        lv++;
                        soulnum = 0;
                    }

                }

                bool isglod = false;
                // Writes the new level and points into every saved entry for the selected skill.
                foreach (JsonData l in shenghuolist)
                {
                    int ic = int.Parse(l["id"].ToString());
                    if (shenghuoid == ic)
                    {
                        l["lv"] = lv;
                        l["soul"] = soulnum;
                        isglod = true;
                    }
                }

                // A first spend records the level and points worked out above.
                if (!isglod)
                {
                    JsonData jsonData = new JsonData();
                    jsonData["id"] = shenghuoid;
                    jsonData["lv"] = lv;
                    jsonData["soul"] = soulnum;
                    shenghuolist.Add(jsonData);
                }


                // Saves both the skill list and the player stats, since a core point was spent.
                if (canautosave)
                {
                    saveshenghuo("auto");
                    savemypro("auto");
                }

                // Redraws the life tab so the bar and description show the new state.
                updateshenghuo();
                updatemyproshow();

                // Stops after the first matching definition, so no other definition is processed.
                return;
            }
        }
    }

    public void chosebattle(GameObject go)
    {

        playmusic(tapmap3);
        // Reads the battle skill id stored in child 0's name by updatebattles, then redraws.
        battleid = int.Parse(go.transform.GetChild(0).name);
        updatebattles();
    }

    public void updatebattles()
    {
        // Switches the core panel to the battle-skill tab.
        uilist["弹药面板"].SetActive(false);
        uilist["生活面板"].SetActive(false);
        uilist["战斗面板"].SetActive(true);

        // Each fixed node in battlem is paired with a definition whose nick equals the node's
        // GameObject name.
        foreach (GameObject i in battlem)
        {
            foreach (JsonData item in battleolist)
            {
                string battnick = item["nick"].ToString();
                int ids = int.Parse(item["id"].ToString());
                if (i.name == battnick)
                {
                    int soulnum = 0;
                    int lv = 0;
                    int lvmax = int.Parse(item["maxlv"].ToString());
                    int costbase = int.Parse(item["cost"].ToString());
                    int costadd = int.Parse(item["costadd"].ToString());
                    int numbase = int.Parse(item["num"].ToString());
                    int numadd = int.Parse(item["numadd"].ToString());

                    // As in the life tree, the last matching saved entry gives the level and
                    // points.
                    foreach (JsonData l in battlelist)
                    {
                        int lisids = int.Parse(l["id"].ToString());
                        if (ids == lisids)
                        {
                            lv = int.Parse(l["lv"].ToString());
                            soulnum = int.Parse(l["soul"].ToString());
                        }

                    }

                    // Same cost and bar rule as the life tree.
                    int costxs = costbase + lv * costadd;
                    if (lv >= lvmax)
                    {
                        costxs = costbase + (lv - 1) * costadd;
                    }

                    i.transform.GetChild(0).GetComponent<UILabel>().text = battnick + "lv" + lv + "/" + lvmax;
                    // Progress bar value, points over the cost, as on the life tab.
                    i.transform.GetChild(1).GetComponent<UISlider>().value = ((float)soulnum / costxs);



                    if (battleid == ids)
                    {
                        // Same description value rule as the life tree: index lv-1, floored at 0.
                        int llvv = lv;
                        if (llvv > 0)
                        {
                            llvv--;
                        }
                        uilist["战斗名称"].GetComponent<UILabel>().text = battnick + "lv" + lv + "/" + lvmax;
                        string desl = item["des"].ToString();
                        // Every "num" in the description is replaced with the value for the
                        // current level.
                        string desls = desl.Replace("num", (numbase + numadd * llvv).ToString());
                        uilist["战斗描述"].GetComponent<UILabel>().text = desls;



                    }

                    // Stores the skill id in the child's name for chosebattle and the highlight
                    // check.
                    i.transform.GetChild(0).name = ids.ToString();

                }



            }

            // The child name must already be numeric here, so every node in battlem needs a
            // matching definition.
            if (battleid == int.Parse(i.transform.GetChild(0).name))
            {
                i.transform.GetChild(2).GetComponent<UI2DSprite>().enabled = true;
            }
            else
            {
                i.transform.GetChild(2).GetComponent<UI2DSprite>().enabled = false;
            }
        }
    }


}
