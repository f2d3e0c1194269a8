/*
 * Builds the enemies for a battle from the enemyolist records, opens the battle UI, and runs the
 * timing bar that decides each shot. initenemy fills the shared enemyprolist with one chosen enemy
 * and its "party" partner, with difficulty adjustments applied to both. It logs new enemies in
 * tujianlist, resets the player's battle status, then calls startbattle, which builds one info row
 * per enemy. attack checks ammo and starts the aiming sequence: updateshoot sizes the hit and crit
 * zones and repeats shootmove to sweep a marker, and shootup stops it and passes 2, 1 or 0 to
 * comshoot. The cantouch and anxia flags gate input across these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Security.Cryptography;

public partial class main : MonoBehaviour
{
    /// <param name="id">为0表示随机，否则为固定</param>
    public void initenemy(int id = 0)
    {
        // enemyprolist is replaced on every call, so enemies from a previous battle are dropped.
        enemyprolist = new List<Enemypro>();
        List<int> idlist = new List<int>();
        // With id 0, an enemy qualifies when its "chapter" field, split on '&', has an entry equal
        // to the current chapter; for example "2&3" qualifies in chapter 3. At least one record
        // must qualify, because idlist is indexed right after this block.
        if (id == 0)
        {
            foreach (JsonData jsonData in enemyolist)
            {
                id = int.Parse(jsonData["id"].ToString());
                // The break stops at the first matching chapter, so each record adds its id once.
                foreach (string ccc in jsonData["chapter"].ToString().Split('&')) if (ccc == mypro.chapter.ToString())
                    {
                        idlist.Add(id);
                        break;
                    }
            }
        }
        else
        {
            idlist.Add(id);
        }
        // Random.Range with int bounds excludes the upper bound, so any index of idlist can be
        // drawn; a fixed id gives a one-entry list.
        int mainid = idlist[Random.Range(0, idlist.Count)];
        // "-1" means no partner; it is replaced by the chosen record's "party" value.
        string pro = "-1";
        foreach (JsonData jsonData in enemyolist)
        {
            id = int.Parse(jsonData["id"].ToString());
            if (mainid == id)
            {
                Enemypro enemypro = new Enemypro();
                enemypro.nick = jsonData["nick"].ToString();
                enemypro.id = int.Parse(jsonData["id"].ToString());
                enemypro.bhp = int.Parse(jsonData["hp"].ToString());
                enemypro.hp = int.Parse(jsonData["hp"].ToString());
                enemypro.batk = int.Parse(jsonData["atk"].ToString());
                enemypro.bdef = int.Parse(jsonData["def"].ToString());
                enemypro.escape = int.Parse(jsonData["escape"].ToString());
                // On difficulty 1, the enemy with id 8 gets 20 extra escape points.
                if (mydata.nandu == 1 && enemypro.id == 8)
                {
                    enemypro.escape += 20;
                }
                enemypro.skill = jsonData["skill"].ToString();
                enemypro.des = jsonData["des"].ToString();
                enemypro.diaoluotype = jsonData["diaoluotype"].ToString();
                enemypro.diaoluo = jsonData["diaoluo"].ToString();
                enemypro.diaonick = int.Parse(jsonData["diaonick"].ToString());
                // These stats come from fixed defaults, not from data. huibi starts at 0, while
                // zhuibi takes the record's "huibi" value.
                enemypro.baoshang = 200;
                enemypro.efanshang = 20;
                enemypro.efanshang = 20;
                enemypro.exixue = 10;
                enemypro.satk = 0;
                enemypro.sdef = 0;
                enemypro.baoji = 0;
                enemypro.status = new List<JsonData>();
                enemypro.huibi = 0;
                enemypro.zhuibi = int.Parse(jsonData["huibi"].ToString());
                pro = jsonData["party"].ToString();
                //难度修正
                JsonData xzjson =changenanduvalue2(enemypro.batk,enemypro.bdef,enemypro.bhp);
                enemypro.batk = int.Parse(xzjson["atk"].ToString());
                enemypro.bdef= int.Parse(xzjson["def"].ToString());
                enemypro.bhp = int.Parse(xzjson["hp"].ToString());
                enemypro.hp = int.Parse(xzjson["hp"].ToString());

                JsonData addjson = changenanduvalue();
                enemypro.batk += int.Parse(addjson["atk"].ToString());
                enemypro.bdef += int.Parse(addjson["def"].ToString());
                enemypro.bhp += int.Parse(addjson["hp"].ToString());
                enemypro.hp += int.Parse(addjson["hp"].ToString());
                enemyprolist.Add(enemypro);
            }
        }
        // The partner record goes through the same build and difficulty steps as the main enemy.
        if (pro != "-1")
        {
            foreach (JsonData jsonData in enemyolist)
            {
                string northisid = jsonData["id"].ToString();
                if (pro == northisid)
                {
                    Enemypro enemypro = new Enemypro();
                    enemypro.nick = jsonData["nick"].ToString();
                    enemypro.id = int.Parse(jsonData["id"].ToString());
                    enemypro.bhp = int.Parse(jsonData["hp"].ToString());
                    enemypro.hp = int.Parse(jsonData["hp"].ToString());
                    enemypro.batk = int.Parse(jsonData["atk"].ToString());
                    enemypro.bdef = int.Parse(jsonData["def"].ToString());
                    enemypro.escape = int.Parse(jsonData["escape"].ToString());
                    if (mydata.nandu == 1 && enemypro.id == 8)
                    {
                        enemypro.escape += 20;
                    }
                    enemypro.skill = jsonData["skill"].ToString();
                    enemypro.des = jsonData["des"].ToString();
                    enemypro.diaoluotype = jsonData["diaoluotype"].ToString();
                    enemypro.diaoluo = jsonData["diaoluo"].ToString();
                    enemypro.diaonick = int.Parse(jsonData["diaonick"].ToString());
                    enemypro.baoshang = 200;
                    enemypro.efanshang = 20;
                    enemypro.efanshang = 20;
                    enemypro.exixue = 10;
                    enemypro.satk = 0;
                    enemypro.sdef = 0;
                    enemypro.baoji = 0;
                    enemypro.huibi = 0;
                    enemypro.zhuibi = int.Parse(jsonData["huibi"].ToString());
                    enemypro.status = new List<JsonData>();
                    //难度修正
                    JsonData xzjson = changenanduvalue2(enemypro.batk, enemypro.bdef, enemypro.bhp);
                    enemypro.batk = int.Parse(xzjson["atk"].ToString());
                    enemypro.bdef = int.Parse(xzjson["def"].ToString());
                    enemypro.bhp = int.Parse(xzjson["hp"].ToString());
                    enemypro.hp = int.Parse(xzjson["hp"].ToString());

                    JsonData addjson = changenanduvalue();
                    enemypro.batk += int.Parse(addjson["atk"].ToString());
                    enemypro.bdef += int.Parse(addjson["def"].ToString());
                    enemypro.bhp += int.Parse(addjson["hp"].ToString());
                    enemypro.hp += int.Parse(addjson["hp"].ToString());
                    // Enemies are ordered by id. With main id 5, partner 7 gives [5, 7], and
                    // partner 3 gives [3, 5]. This order matters because index 0 drives the escape
                    // chance and zhuibi, and the last index supplies huibi for ammo type 13.
                    if (int.Parse(pro) > mainid)
                    {
                        enemyprolist.Add(enemypro);
                    }
                    else
                    {
                        enemyprolist.Insert(0,enemypro);
                    }
                }
            }
        }
        //增加图鉴
        for (int i = 0; i < enemyprolist.Count; i++)
        {
            bool isin = false;
            foreach (int tjid in tujianlist)
            {
                int isid = enemyprolist[i].id;
                if (tjid == isid) isin = true;
            }
            if (!isin)
            {
                tujianlist.Add(enemyprolist[i].id);
                if(canautosave)  savetujian("auto");
            }
        }

        //去除状态
        mypro.status = new List<JsonData>();
        mypro.satk = 0;
        mypro.sdef = 0;
        // The count is (getlifenum("1") + 1) times the number of enemies; for example, 2 gives 3 ×
        // 2 = 6. The count is forced to 0 before chapter 3.
        xishounum= getlifenum("1")+1;
        xishounum *= enemyprolist.Count;
        if (mypro.chapter < 3) xishounum = 0;
        updatezhanjipro();
        // round and isbattle are set before startbattle builds the UI.
        round = 1;
        isbattle = true;
        startbattle();
    }
    void startbattle()
    {
        uilist["战斗关闭"].gameObject.SetActive(false);
        uilist["逃跑"].gameObject.SetActive(true);
        uilist["攻击"].gameObject.SetActive(true);
        uilist["吸收"].gameObject.SetActive(true);
        uilist["切换"].gameObject.SetActive(true);
        uilist["战斗信息面板"].SetActive(true);
        uilist["战斗主面板"].SetActive(true);
        uilist["切换面板"].SetActive(false);
        uilist["瞄准"].SetActive(false);
        NGUITools.DestroyChildren(uilist["战斗消息根"].transform);
        NGUITools.DestroyChildren(uilist["敌人信息根"].transform);

        // Rows are created in enemyprolist order, so child i of the info root matches
        // enemyprolist[i]; updatebattlemsg depends on this.
        foreach(Enemypro enemypro in enemyprolist)
        {
            GameObject msgnew = Object.Instantiate(enmeym, uilist["敌人信息根"].transform);
            msgnew.GetComponent<UILabel>().text = enemypro.des;
            msgnew.transform.GetChild(1).GetComponent<UILabel>().text = enemypro.nick;
        }
        uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        uilist["敌人信息根"].GetComponent<UIGrid>().Reposition();
        updatebattlemsg();
        updatebattledanyao();
        updatexishou();
        cantouch = true;
    }
    void updatebattlemsg()
    {
        for (int i=0;i< enemyprolist.Count; i++)
        {
            uilist["敌人信息根"].transform.GetChild(i).GetChild(0).GetComponent<UILabel>().text = "血量:"+enemyprolist[i].hp+"/"+ enemyprolist[i].bhp;
        }
        // Only the first enemy sets the escape chance. A value of -1 or lower shows 0%. Otherwise
        // the chance is etaopao plus escape, capped at 100; for example, 30 + 80 shows 100%.
        if (enemyprolist[0].escape <= -1)
        {
            uilist["逃跑"].GetComponent<UILabel>().text = "逃跑0%";
        }
        else
        {
            int np = mypro.etaopao + enemyprolist[0].escape;
            if (np > 100) np = 100;
            uilist["逃跑"].GetComponent<UILabel>().text = "逃跑" + (np)+"%";
        }
    }
    
    public void attack()
    {
        // The loaded ammo count comes from zidanlist. If no entry matches zidannum, num stays 0
        // and the shortage tip appears.
        int num = 0;
        foreach (JsonData jsonData in zidanlist)
        {
            if (jsonData["id"].ToString() == mypro.zidannum.ToString())
            {
                num=int.Parse(jsonData["num"].ToString());
            }
        }
        if (num <= 0)
        {
            tips("弹药不足",0);
            return;
        }
        // The ammo check runs first, so the tip shows even while input is locked.
        if (!cantouch) return;
        // anxia marks an aim in progress, which lets shootup resolve only one shot per aim.
        anxia = true;
        cantouch = false;
        uilist["瞄准"].SetActive(true);
        updateshoot();
    }

    void updateshoot()
    {
        // Hit (mz) and crit (hx) values are summed over the zidanolist entries whose id matches
        // the loaded ammo.
        int mz = 0;
        int hx = 0;
        foreach (JsonData jsonData in zidanolist)
        {
            if (jsonData["id"].ToString() == mypro.zidannum.ToString())
            {
                mz += int.Parse(jsonData["mingzhong"].ToString());
                hx += int.Parse(jsonData["huixin"].ToString());
            }
        }
        // Ammo type 13 subtracts the last enemy's huibi; other ammo subtracts the first enemy's
        // zhuibi. The result is floored at 0.
        if (mypro.zidannum == 13)
        {
            mz -= enemyprolist[enemyprolist.Count - 1].huibi;
        }
        else
        {
            mz -= enemyprolist[0].zhuibi;
        }
        if (mz < 0) mz = 0;
        Transform zhunxin = uilist["瞄准"].transform.GetChild(0);
        // The marker starts at a random x in [-278, 278) and moves right first; the name "正"
        // records the direction.
        Vector2 newp = new Vector2(Random.Range(-278, 278), zhunxin.GetChild(1).localPosition.y);
        zhunxin.GetChild(1).localPosition = newp;
        zhunxin.GetChild(1).name = "正";

        // The bar is 554 wide and holds 0–100 percent. A hit value of 50 gives 277. Crit is also
        // divided by 1.8, so hx 90 gives floor(0.5 × 554) = 277.
        zhunxin.GetChild(2).GetComponent<UIWidget>().width = Mathf.FloorToInt(mz*1f / 100 * 554);
        zhunxin.GetChild(3).GetComponent<UIWidget>().width = Mathf.FloorToInt(hx * 1f / 100/1.8f * 554);
        InvokeRepeating("shootmove", 0, 0.002f);
        cantouch = false;
    }
    void shootmove()
    {
        Transform zhunxin = uilist["瞄准"].transform.GetChild(0);
        // Each call moves the marker 2 units in the direction stored in its name.
        if (zhunxin.GetChild(1).name == "正")
        {
            zhunxin.GetChild(1).localPosition = new Vector2(zhunxin.GetChild(1).localPosition.x+2, zhunxin.GetChild(1).localPosition.y);
        }
        else
        {
            zhunxin.GetChild(1).localPosition = new Vector2(zhunxin.GetChild(1).localPosition.x - 2, zhunxin.GetChild(1).localPosition.y);
        }
        // At the right edge the marker is clamped to 278 and turns back.
        if (zhunxin.GetChild(1).localPosition.x > 278)
        {
            zhunxin.GetChild(1).name = "负";
            zhunxin.GetChild(1).localPosition = new Vector2(278,zhunxin.GetChild(1).localPosition.y);
        }
        // Passing -278 on the way back fires the shot automatically.
        if (zhunxin.GetChild(1).localPosition.x < -278)
        {
            shootup();
            anxia = false;
        }
    }
    public void shootup()
    {
        // The first release or auto-fire clears anxia, so any later call does nothing.
        if (!anxia) return;
        anxia = false;
        CancelInvoke("shootmove");
        uilist["瞄准"].SetActive(false);
        Transform zhunxin = uilist["瞄准"].transform.GetChild(0);
        // Zone edges are the center x plus or minus half the widget width. The width is an int, so
        // the halving rounds down; for example, 277 / 2 = 138.
        float left = zhunxin.GetChild(2).localPosition.x - zhunxin.GetChild(2).GetComponent<UIWidget>().width / 2;
        float right = zhunxin.GetChild(2).localPosition.x + zhunxin.GetChild(2).GetComponent<UIWidget>().width / 2;

        float left2 = zhunxin.GetChild(3).localPosition.x - zhunxin.GetChild(3).GetComponent<UIWidget>().width / 2;
        float right2 = zhunxin.GetChild(3).localPosition.x + zhunxin.GetChild(3).GetComponent<UIWidget>().width / 2;

        float left3 = zhunxin.GetChild(1).localPosition.x - zhunxin.GetChild(1).GetComponent<UIWidget>().width / 2;
        float right3 = zhunxin.GetChild(1).localPosition.x + zhunxin.GetChild(1).GetComponent<UIWidget>().width / 2;

        // The crit zone is checked first, so a marker touching both zones scores 2. The hit zone
        // scores 1, and anything else scores 0. The marker counts as inside a zone when its left
        // or right edge lies within it.
        if (left3 >= left2 && left3 <= right2)
        {
            comshoot(2);
        }else if (right3 >= left2 && right3 <= right2)
        {
            comshoot(2);
        }else if (left3 >= left && left3 <= right)
        {
            comshoot(1);
        }else if (right3 >= left && right3 <= right)
        {
            comshoot(1);
        }
        else
        {
            comshoot(0);
        }
    }
}
