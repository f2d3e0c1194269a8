/*
 * Runs the enemy side of a turn-based battle and the steps that close a battle: enemy status
 * damage, enemy skills and attacks on the player or on zhanjipro, hit-point bookkeeping for both
 * sides, the end-of-round status countdown, victory rewards, defeat, fleeing, bullet switching,
 * soul absorbing and the box timer. enemyatk is a coroutine that walks enemyprolist, calls
 * normalatk for each enemy that can act and finishes with turnend, which ticks statuses, advances
 * round and sets cantouch so the player's buttons respond again. The public handlers return at
 * once while cantouch is false and clear it when they pass the turn on. Outcomes are mostly
 * scheduled with Invoke by method name, so they run a moment after the message that announces
 * them. Every message is an enemymsgm clone under the 战斗消息根 grid, which is repositioned after each
 * addition.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class main : MonoBehaviour
{
    /// <summary>
    /// The enemies' turn: each living enemy in order takes the damage of its statuses, may use its
    /// skill (30%), then attacks; after the last one the round ends.
    /// </summary>
    private IEnumerator enemyatk()
    {
        // Enemies act in list order; an enemy at 0 hp or below is skipped, so enemies killed
        // earlier in this turn do not act.
        for (int i = 0; i < this.enemyprolist.Count; i++)
        {
            if (this.enemyprolist[i].hp <= 0)
            {
                continue;
            }
            // nowenemypro is also read by taopao, so it must point at the acting enemy before any
            // skill is used.
            this.nowenemypro = this.enemyprolist[i];
            // 中毒 takes a tenth of bhp; 燃烧 and 冻伤 a tenth of bdef per layer, as on the player.
            foreach (JsonData data in this.nowenemypro.status.ToArray())
            {
                string nick = data["nick"].ToString();
                // -1 marks a status that deals no damage; a computed 0 still gets a message and a
                // call to enemyhurt. Example: bhp 250 gives 中毒 25; bdef 45 with ceng 3 gives 燃烧 4
                // * 3 = 12.
                int hurt = -1;
                if (nick == "中毒")
                {
                    hurt = Mathf.FloorToInt(this.nowenemypro.bhp / 10f);
                }
                if (nick == "燃烧" || nick == "冻伤")
                {
                    hurt = Mathf.FloorToInt(this.nowenemypro.bdef / 10f) * int.Parse(data["ceng"].ToString());
                }
                if (hurt >= 0)
                {
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = this.nowenemypro.nick + "受到" + nick + "伤害" + hurt;
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    this.enemyhurt(hurt, this.nowenemypro, 0);
                }
            }
            // Status damage alone can end the battle, so victory is checked before this enemy
            // attacks and the coroutine ends without reaching turnend.
            if (this.iswin())
            {
                Invoke("battlesuccess", 1f);
                yield break;
            }
            // The entry is read again from the list because enemyhurt wrote the reduced hp back
            // there, and an enemy killed by its own statuses must not attack.
            Enemypro enemypro = this.enemyprolist[i];
            if (enemypro.hp <= 0)
            {
                continue;
            }
            // 气灭 lowers the attack by 18% of batk while it lasts.
            enemypro.satk = 0;
            bool mabi = false;
            foreach (JsonData data in enemypro.status)
            {
                if (data["nick"].ToString() == "气灭")
                {
                    enemypro.satk = -Mathf.FloorToInt(enemypro.batk * 0.18f);
                }
                // Each 麻痹 entry rolls 0 or 1, so one entry loses the turn half of the time.
                if (data["nick"].ToString() == "麻痹" && UnityEngine.Random.Range(0, 2) == 0)
                {
                    mabi = true;
                }
            }
            // The changed satk is stored back in the list and in nowenemypro so normalatk and
            // later readers use the same value.
            this.enemyprolist[i] = enemypro;
            this.nowenemypro = enemypro;
            if (mabi)
            {
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemypro.nick + "麻痹了，不能动";
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                // A paralysed enemy neither uses its skill nor attacks; the half-second pause
                // keeps its message readable before the next enemy.
                yield return new WaitForSeconds(0.5f);
                continue;
            }
            // Random.Range(0, 100) yields 0 to 99, so values below 30 give a 30% chance; "无" means
            // the enemy has no skill.
            if (enemypro.skill != "无" && UnityEngine.Random.Range(0, 100) < 30)
            {
                var eh = Instantiate(enemymsgm, uilist["战斗消息根"].transform);
                eh.GetComponent<UILabel>().text = enemypro.nick + "使用了" + enemypro.skill;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                // A fleeing enemy leaves the turn to taopao, which schedules either turnend or
                // battlelose, so this coroutine stops here.
                if (enemypro.skill == "逃跑")
                {
                    this.taopao();
                    yield break;
                }
                // These three skills are put on the enemy's own status list; every other skill is
                // put on the player's list.
                bool self = enemypro.skill == "圣盾" || enemypro.skill == "黑暗圣盾" || enemypro.skill == "石化";
                // statuslist is the actual list that receives the status, so additions below go
                // straight onto the enemy or the player.
                List<JsonData> statuslist = self ? enemypro.status : this.mypro.status;
                bool blocked = false;
                // 免疫 (bullet 15) keeps off poison, 亢奋 (bullet 16) paralysis.
                foreach (JsonData data in this.mypro.status)
                {
                    if (data["nick"].ToString() == "免疫" && (enemypro.skill == "中毒" || enemypro.skill == "猛毒"))
                    {
                        blocked = true;
                    }
                    if (data["nick"].ToString() == "亢奋" && enemypro.skill == "麻痹")
                    {
                        blocked = true;
                    }
                }
                if (blocked)
                {
                    // The block is only reported by extending the skill message; no status is
                    // added or refreshed.
                    eh.GetComponent<UILabel>().text += ",但李四免疫了";
                }
                else
                {
                    // An existing status of the same name is refreshed rather than duplicated; a
                    // new one starts with ceng 0.
                    JsonData status = statuslist.Find(data => data["nick"].ToString() == enemypro.skill);
                    if (status == null)
                    {
                        status = new JsonData();
                        status["nick"] = enemypro.skill;
                        status["ceng"] = 0;
                        statuslist.Add(status);
                    }
                    // Self skills last 2 ticks and player-targeted ones 3, counted down in
                    // turnend.
                    status["num"] = self ? 2 : 3;
                    if (enemypro.skill == "燃烧")
                    {
                        // 燃烧 stacks one layer per use, and its damage scales with ceng.
                        status["ceng"] = int.Parse(status["ceng"].ToString()) + 1;
                    }
                }
            }
            // Using a skill does not replace the attack; normalatk still runs afterwards.
            this.normalatk(enemypro);
            yield return new WaitForSeconds(0.5f);
        }
        // Reached only when no enemy ended the battle or fled; turnend hands control back to the
        // player.
        this.turnend();
    }

    /// <summary>
    /// Resolves one enemy's normal attack: crit and damage are rolled first, then zhanjipro takes
    /// the hit if it is active, otherwise a miss roll and the player's damage, then the equipment
    /// effects "23" and "19".
    /// </summary>
    private void normalatk(Enemypro item)
    {
        // The miss chance is a percentage built from the player's ehuibi, zhanjipro.ganrao in
        // round 1 only, and 10 + getcorenum("13") for each 烟雾 on the attacker.
        int missChance = 0;
        missChance += this.mypro.ehuibi;
        if (this.round == 1)
        {
            missChance += this.zhanjipro.ganrao;
        }
        foreach (JsonData status in item.status)
        {
            string nick = status["nick"].ToString();
            if (nick == "烟雾")
            {
                missChance += 10 + this.getcorenum("13");
            }
        }
        int attack = item.batk + item.satk;
        // Player defense adds base, equipment and temporary parts; enemy 62 halves it with
        // flooring, so 31 becomes 15.
        int defense = this.mypro.bdef + this.mypro.edef + this.mypro.sdef;
        if (item.id == 62)
        {
            defense = Mathf.FloorToInt(defense / 2f);
        }
        bool isCrit = false;
        // Enemy 66 has its crit chance set to 30 before the roll, and its crits double the attack
        // instead of adding half.
        if (item.id == 66)
        {
            item.baoji = 30;
        }
        // Random.Range(0, 101) yields 0 to 100, so baoji 30 passes on 31 of the 101 values.
        if (UnityEngine.Random.Range(0, 101) <= item.baoji)
        {
            if (item.id == 66)
            {
                attack *= 2;
            }
            else
            {
                // Normal crit adds half the attack, floored: attack 50 becomes 75.
                attack += Mathf.FloorToInt(attack * 0.5f);
            }
            isCrit = true;
        }
        // Example: attack 50 against defense 30 deals 20; with a normal crit 75 - 30 = 45; damage
        // is clamped at 0.
        int damage = attack - defense;
        if (damage < 0)
        {
            damage = 0;
        }
        // While zhanjipro has hp, rebomode is 1 and rebolock is off, zhanjipro takes the hit
        // instead of the player, and no miss roll is made.
        if (this.zhanjipro.hp > 0 && this.mypro.rebomode == 1 && !this.mypro.rebolock)
        {
            // zhanjipro uses only its own def, recomputed from the raw attack, and then hudun cuts
            // a percentage: damage 50 with hudun 40 becomes 30.
            damage = attack - this.zhanjipro.def;
            if (damage < 0)
            {
                damage = 0;
            }
            damage = Mathf.FloorToInt((1f - this.zhanjipro.hudun / 100f) * damage);
            // zhanjipro hp may go below 0 here; battleclose later raises it back to 0.
            this.zhanjipro.hp -= damage;
            GameObject msg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
            if (isCrit)
            {
                this.playmusic(this.baojimp3);
                msg.GetComponent<UILabel>().text = string.Concat(new object[]
                {
                    item.nick,
                    "进行攻击,战机受到",
                    damage,
                    "暴击点伤害"
                });
            }
            else
            {
                this.playmusic(this.aidamp3);
                msg.GetComponent<UILabel>().text = string.Concat(new object[]
                {
                    item.nick,
                    "进行攻击,战机受到",
                    damage,
                    "点伤害"
                });
            }
            UILabel label = msg.GetComponent<UILabel>();
            label.text = label.text + ",当前血量:" + this.zhanjipro.hp;
            if (this.zhanjipro.hp <= 0)
            {
                msg.GetComponent<UILabel>().text += "战机损毁，行动不能";
            }
            // zhiliao converts a percentage of the damage zhanjipro took into healing for the
            // player: 30 damage at zhiliao 50 heals 15.
            if (this.zhanjipro.zhiliao > 0)
            {
                int heal = Mathf.FloorToInt((float)damage * this.zhanjipro.zhiliao / 100f);
                this.mypro.hp += heal;
                UILabel healLabel = msg.GetComponent<UILabel>();
                healLabel.text = string.Concat(new object[]
                {
                    healLabel.text,
                    "战机受到的伤害转为治疗,玩家恢复",
                    heal,
                    "点血量"
                });
                this.updatemyproshow();
            }
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            // The zhanjipro branch ends the attack, so the player takes no damage and equipment
            // "23" and "19" do not trigger.
            return;
        }
        // Random.Range(1, 101) yields 1 to 100, so missChance 25 misses a quarter of the time and
        // 100 or more misses every time.
        if (UnityEngine.Random.Range(1, 101) <= missChance)
        {
            Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                item.nick + "攻击未命中";
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            return;
        }
        GameObject hitMsg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
        if (isCrit)
        {
            this.playmusic(this.baojimp3);
            hitMsg.GetComponent<UILabel>().text = string.Concat(new object[]
            {
                item.nick,
                "进行攻击,李四受到",
                damage,
                "暴击点伤害"
            });
        }
        else
        {
            this.playmusic(this.aidamp3);
            hitMsg.GetComponent<UILabel>().text = string.Concat(new object[]
            {
                item.nick,
                "进行攻击,李四受到",
                damage,
                "点伤害"
            });
        }
        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        // myhurt returns true on defeat; then the loss is scheduled and the enemy turn coroutine
        // is asked to stop so no other enemy acts.
        if (this.myhurt(damage))
        {
            base.Invoke("battlelose", 1f);
            base.StopCoroutine("enemyatk");
        }
        else if (this.getequiplv("23") > 0 && UnityEngine.Random.Range(0, 2) == 0)
        {
            JsonData frostbite = new JsonData();
            frostbite["nick"] = "冻伤";
            frostbite["num"] = 999;
            frostbite["ceng"] = 1;
            bool hasFrostbite = false;
            GameObject frostMsg = Instantiate(this.enemymsgm,
                this.uilist["战斗消息根"].transform);
            foreach (JsonData status in item.status)
            {
                if (status["nick"].ToString() == "冻伤")
                {
                    hasFrostbite = true;
                    int layers = int.Parse(status["ceng"].ToString());
                    status["ceng"] = layers + 1;
                    frostMsg.GetComponent<UILabel>().text = item.nick + "冻伤层数+1";
                }
            }
            if (!hasFrostbite)
            {
                item.status.Add(frostbite);
                frostMsg.GetComponent<UILabel>().text = item.nick + "被冻伤了";
            }
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        }
        // The counterattack is checked after each hit that reached the player, with a chance of
        // getequiplv("19") percent.
        if (this.getequiplv("19") > 0)
        {
            bool canCounter = true;
            // Counter attack uses the player's attack total, but 阴阳 replaces it with the player's
            // defense total computed above, including the halving for enemy 62.
            int counterAtk = this.mypro.batk + this.mypro.eatk + this.mypro.satk;
            foreach (JsonData status in this.mypro.status)
            {
                if (status["nick"].ToString() == "阴阳")
                {
                    counterAtk = defense;
                }
            }
            foreach (JsonData status in this.mypro.status)
            {
                if (status["nick"].ToString() == "攻击强化")
                {
                    // 攻击强化 adds 10% of batk, plus getcorenum("7") percent when getcorelv("7") is
                    // above 0: batk 100 with 5 adds 15.
                    if (this.getcorelv("7") > 0)
                    {
                        counterAtk += Mathf.FloorToInt(this.mypro.batk * (0.1f + this.getcorenum("7") / 100f));
                    }
                    else
                    {
                        counterAtk += Mathf.FloorToInt(this.mypro.batk * 0.1f);
                    }
                }
            }
            // 冰冻 or 时停 on the player cancels the counterattack, while the chance roll is still
            // skipped in that case.
            foreach (JsonData status in this.mypro.status)
            {
                if (status["nick"].ToString() == "冰冻")
                {
                    canCounter = false;
                }
            }
            foreach (JsonData status in this.mypro.status)
            {
                if (status["nick"].ToString() == "时停")
                {
                    canCounter = false;
                }
            }
            if (canCounter && UnityEngine.Random.Range(0, 100) < this.getequiplv("19"))
            {
                GameObject counterMsg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
                // 爆破 cuts the enemy's defense by ceng * (5 + getequipnum("22")) percent: defense
                // 40, 2 layers and 0 extra gives 10%, so 36.
                int enemyDef = item.bdef + item.sdef;
                foreach (JsonData status in item.status)
                {
                    if (status["nick"].ToString() == "爆破")
                    {
                        int reduction = int.Parse(status["ceng"].ToString()) * (5 + this.getequipnum("22"));
                        enemyDef -= Mathf.FloorToInt(enemyDef * (reduction / 100f));
                    }
                }
                int counterDamage = counterAtk - enemyDef;
                if (counterDamage < 0)
                {
                    counterDamage = 0;
                }
                // The enemy's huibi is its dodge percentage against the counter.
                if (UnityEngine.Random.Range(0, 100) < item.huibi)
                {
                    counterMsg.GetComponent<UILabel>().text = "触发反击,但没有击中";
                }
                else
                {
                    this.playmusic(this.atkmp3);
                    this.enemyhurt(counterDamage, item, 0);
                    counterMsg.GetComponent<UILabel>().text = string.Concat(new object[]
                    {
                        "触发反击,",
                        item.nick,
                        "受到",
                        counterDamage,
                        "点伤害"
                    });
                }
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                // A counter can kill the last enemy, so victory is scheduled here and the enemy
                // turn is stopped.
                if (this.iswin())
                {
                    base.Invoke("battlesuccess", 1f);
                    base.StopCoroutine("enemyatk");
                }
            }
        }
    }

    /// <summary>
    /// Opens the bullet switch panel and builds one row per bullet type that appears in both the
    /// template list zidanolist and the owned list zidanlist.
    /// </summary>
    public void changebullet()
    {
        if (!this.cantouch)
        {
            return;
        }
        this.uilist["战斗主面板"].SetActive(false);
        this.uilist["切换面板"].SetActive(true);
        NGUITools.DestroyChildren(this.uilist["切换根"].transform);
        this.playmusic(this.changegun);
        foreach (JsonData bulletInfo in this.zidanolist)
        {
            int id = int.Parse(bulletInfo["id"].ToString());
            string nick = bulletInfo["nick"].ToString();
            string des = bulletInfo["des"].ToString();
            float pro = float.Parse(bulletInfo["pro"].ToString());
            int.Parse(bulletInfo["mingzhong"].ToString());
            int.Parse(bulletInfo["huixin"].ToString());
            foreach (JsonData owned in this.zidanlist)
            {
                int ownedId = int.Parse(owned["id"].ToString());
                int count = int.Parse(owned["num"].ToString());
                if (id == 1)
                {
                    // Bullet 1 is always shown with a count of 99 whatever is stored for it.
                    count = 99;
                }
                if (id == ownedId)
                {
                    GameObject bulletRow = Instantiate(this.zidanm, this.uilist["切换根"].transform);
                    bulletRow.transform.GetChild(0).GetComponent<UILabel>().text = nick;
                    // The template pro is a percentage; 150 is shown as 1.5.
                    bulletRow.transform.GetChild(1).GetComponent<UILabel>().text = "攻击系数:" + pro / 100f;
                    bulletRow.transform.GetChild(2).GetComponent<UILabel>().text = des;
                    // The load button object is named after the bullet id, and only bullets other
                    // than the loaded one get the charge click handler.
                    bulletRow.transform.GetChild(3).name = id.ToString();
                    if (id == this.mypro.zidannum)
                    {
                        bulletRow.transform.GetChild(3).GetComponent<UILabel>().text = "已装填";
                    }
                    else
                    {
                        bulletRow.transform.GetChild(3).GetComponent<UILabel>().text = "装填";
                        UIEventListener.Get(bulletRow.transform.GetChild(3).gameObject).onClick = this.charge;
                    }
                    bulletRow.transform.GetChild(4).GetComponent<UILabel>().text = "数量:" + count;
                    if (count == 0)
                    {
                        // Rows with no bullets left are greyed, but their load button is still
                        // wired.
                        bulletRow.transform.GetChild(4).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
                    }
                }
            }
        }
        this.uilist["切换根"].GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// Closes the switch panel and shows the loaded bullet's count on the fire button; a loaded id
    /// absent from zidanlist shows 0.
    /// </summary>
    private void updatebattledanyao()
    {
        int count = 0;
        foreach (JsonData owned in this.zidanlist)
        {
            if (owned["id"].ToString() == this.mypro.zidannum.ToString())
            {
                count = int.Parse(owned["num"].ToString());
            }
        }
        this.uilist["切换面板"].SetActive(false);
        this.uilist["战斗主面板"].SetActive(true);
        this.uilist["攻击"].GetComponent<UILabel>().text = "射击(" + count + ")";
    }

    /// <summary>
    /// Returns the loaded bullet's damage factor: template pro plus a core bonus for certain bullet
    /// ids, divided by 100. Example: bullet 2 with pro 120 and getcorenum("1") = 10 gives 1.3; an
    /// unknown id gives 0.
    /// </summary>
    private float getzidanxi()
    {
        float result = 0f;
        foreach (JsonData bulletInfo in this.zidanolist)
        {
            if (bulletInfo["id"].ToString() == this.mypro.zidannum.ToString())
            {
                int pro = int.Parse(bulletInfo["pro"].ToString());
                if (this.mypro.zidannum == 2 || this.mypro.zidannum == 18 || this.mypro.zidannum == 13)
                {
                    pro += this.getcorenum("1");
                }
                if (this.mypro.zidannum == 8 || this.mypro.zidannum == 9 || this.mypro.zidannum == 11)
                {
                    pro += this.getcorenum("2");
                }
                if (this.mypro.zidannum == 4 || this.mypro.zidannum == 7)
                {
                    pro += this.getcorenum("5");
                }
                if (this.mypro.zidannum == 17 || this.mypro.zidannum == 19)
                {
                    pro += this.getcorenum("12");
                }
                return pro / 100f;
            }
        }
        return result;
    }

    /// <summary>
    /// Applies damage to the player and returns true when hp reaches 0 or below, which also costs 2
    /// life; the caller decides how the battle ends.
    /// </summary>
    private bool myhurt(int num)
    {
        this.mypro.hp -= num;
        if (this.mypro.hp <= 0)
        {
            Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                "战斗失败,生命-2,生命值为0时,游戏失败";
            this.mypro.life -= 2;
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            this.updatemyproshow();
            return true;
        }
        this.updatemyproshow();
        return false;
    }

    /// <summary>
    /// Damages every entry in enemyprolist whose id matches the given enemy, clamps a fallen one at
    /// 0 hp and applies death effects that act on the enemy at index 0.
    /// </summary>
    private void enemyhurt(int num, Enemypro enemy, int who = 0)
    {
        for (int i = 0; i < this.enemyprolist.Count; i++)
        {
            if (this.enemyprolist[i].id == enemy.id)
            {
                Enemypro enemypro = this.enemyprolist[i];
                enemypro.hp -= num;
                // Enemy i's copy is written back before the death effects below, which may change
                // the leader at index 0, so a leader's own death does not undo them.
                this.enemyprolist[i] = enemypro;
                if (enemypro.hp <= 0)
                {
                    enemypro.hp = 0;
                    this.enemyprolist[i] = enemypro;
                    Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                        enemypro.nick + "倒下了";
                    this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    if (this.enemyprolist[i].id == 63)
                    {
                        Enemypro leader = this.enemyprolist[0];
                        // Death of enemy 63 raises the leader's batk by a fifth, floored: 50
                        // becomes 60.
                        leader.batk += Mathf.FloorToInt(leader.batk * 0.2f);
                        this.enemyprolist[0] = leader;
                        Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform)
                            .GetComponent<UILabel>().text = "悉达多涅槃时，觉悟了攻击上升";
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                        this.updatebattlemsg();
                    }
                    if (this.enemyprolist[i].id == 64)
                    {
                        Enemypro leader = this.enemyprolist[0];
                        leader.bdef += Mathf.FloorToInt(leader.bdef * 0.2f);
                        this.enemyprolist[0] = leader;
                        Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform)
                            .GetComponent<UILabel>().text = "耶稣临死时，觉悟了防御上升";
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                        this.updatebattlemsg();
                    }
                    if (this.enemyprolist[i].id == 188)
                    {
                        // The 复活 marker is read from the fallen enemy's statuses, while the refill
                        // and the new marker go to the entry at index 0; with enemy 188 as leader
                        // this revives it once.
                        bool revived = false;
                        foreach (JsonData status in this.enemyprolist[i].status)
                        {
                            if (status["nick"].ToString() == "复活")
                            {
                                revived = true;
                            }
                        }
                        if (!revived)
                        {
                            Enemypro leader = this.enemyprolist[0];
                            leader.hp = leader.bhp;
                            this.enemyprolist[0] = leader;
                            JsonData reviveStatus = new JsonData();
                            reviveStatus["nick"] = "复活";
                            reviveStatus["num"] = 999;
                            leader.status.Add(reviveStatus);
                            Instantiate(this.enemymsgm,
                                this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "浴火重生";
                            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                            this.updatebattlemsg();
                        }
                    }
                }
            }
        }
        this.updatebattlemsg();
    }

    private void turnend()
    {
        // Counts down the player's statuses from the end so RemoveAt does not shift entries still
        // to be visited.
        for (int i = this.mypro.status.Count - 1; i >= 0; i--)
        {
            int remaining = int.Parse(this.mypro.status[i]["num"].ToString());
            remaining--;
            print(remaining);
            this.mypro.status[i]["num"] = remaining;
            if (remaining <= 0)
            {
                string nick = this.mypro.status[i]["nick"].ToString();
                // An expiring 毁灭之音 loses the battle; the early return leaves enemy statuses
                // unticked, round unchanged and cantouch false.
                if (nick == "毁灭之音")
                {
                    base.Invoke("battlelose", 1f);
                    Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                        "毁灭之音开始敲响";
                    this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    return;
                }
                this.mypro.status.RemoveAt(i);
            }
        }
        for (int j = 0; j < this.enemyprolist.Count; j++)
        {
            // Enemy statuses are counted down the same way and removed at 0 or below, so a status
            // set with num 3 lasts three rounds.
            for (int k = this.enemyprolist[j].status.Count - 1; k >= 0; k--)
            {
                int remaining = int.Parse(this.enemyprolist[j].status[k]["num"].ToString());
                remaining--;
                this.enemyprolist[j].status[k]["num"] = remaining;
                // Enemy 127 is restored to full hp on every tick while it carries 石化, including
                // the tick on which it expires.
                if (this.enemyprolist[j].id == 127 && this.enemyprolist[j].status[k]["nick"].ToString() == "石化")
                {
                    Enemypro enemypro = this.enemyprolist[j];
                    enemypro.hp = enemypro.bhp;
                    this.enemyprolist[j] = enemypro;
                    Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform)
                        .GetComponent<UILabel>().text = "石像鬼从石像中恢复了全部生命";
                    this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    this.updatebattlemsg();
                }
                if (remaining <= 0)
                {
                    this.enemyprolist[j].status.RemoveAt(k);
                }
            }
        }
        this.round++;
        // With enemy 69 leading, the battle is lost once round passes 10.
        if (this.enemyprolist[0].id == 69 && this.round > 10)
        {
            base.Invoke("battlelose", 1f);
            Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                "超过10回合，战斗失败";
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            return;
        }
        // Re-enables the player's buttons; every handler here checks cantouch first.
        this.cantouch = true;
    }

    /// <summary>
    /// True when every enemy is at 0 hp or below, and also for an empty list.
    /// </summary>
    private bool iswin()
    {
        bool allDown = true;
        foreach (Enemypro enemypro in this.enemyprolist)
        {
            if (enemypro.hp > 0)
            {
                allDown = false;
            }
        }
        return allDown;
    }

    private void battlesuccess()
    {
        // battlesuccess can be scheduled from more than one place in the same turn; isbattle is
        // cleared on the first call so rewards are paid once.
        if (!isbattle)
        {
            return;
        }
        this.isbattle = false;
        this.playmusic(this.vatorymp3);
        int nextJuben = -1;
        foreach (JsonData enemyInfo in this.enemyolist)
        {
            string id = enemyInfo["id"].ToString();
            // Each enemy in the battle with this template id gives its own drop, so two copies of
            // one enemy pay out twice.
            foreach (Enemypro enemypro in this.enemyprolist)
            {
                if (id == enemypro.id.ToString())
                {
                    string dropType = enemyInfo["diaoluotype"].ToString();
                    string[] drops = enemyInfo["diaoluo"].ToString().Split('&');
                    // diaoluo holds "min&max"; the int Random.Range excludes max, so "2&5" gives
                    // 2, 3 or 4.
                    int amount = UnityEngine.Random.Range(int.Parse(drops[0]), int.Parse(drops[1]));
                    string diao = enemyInfo["diaonick"].ToString();
                    // nextJuben ends up as the juben of the last matched enemy and decides what
                    // happens after the rewards.
                    nextJuben = int.Parse(enemyInfo["juben"].ToString());
                    if (dropType == "money")
                    {
                        this.mypro.money += amount;
                        Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                            "战斗胜利,获得" + this.moneychange(amount);
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                        this.updatemyproshow();
                    }
                    else if (dropType == "sucai")
                    {
                        string itemName = "";
                        foreach (JsonData itemInfo in this.itemolist)
                        {
                            if (diao == itemInfo["id"].ToString())
                            {
                                itemName = itemInfo["nick"].ToString();
                            }
                        }
                        bool bonus = false;
                        // Materials and food get one extra item with a chance of getlifenum("8")
                        // percent; bullets and money do not.
                        if (UnityEngine.Random.Range(0, 100) < this.getlifenum("8"))
                        {
                            amount++;
                            bonus = true;
                        }
                        this.additem(int.Parse(diao), amount);
                        GameObject itemMsg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
                        itemMsg.GetComponent<UILabel>().text = "战斗胜利,获得【" + itemName + "】*" + amount;
                        if (bonus)
                        {
                            itemMsg.GetComponent<UILabel>().text += ",额外获得1";
                        }
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    }
                    else if (dropType == "food")
                    {
                        string foodName = "";
                        foreach (JsonData foodInfo in this.foodolist)
                        {
                            if (diao == foodInfo["id"].ToString())
                            {
                                foodName = foodInfo["nick"].ToString();
                            }
                        }
                        bool bonus = false;
                        if (UnityEngine.Random.Range(0, 100) < this.getlifenum("8"))
                        {
                            amount++;
                            bonus = true;
                        }
                        this.addfood(int.Parse(diao), amount);
                        GameObject foodMsg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
                        foodMsg.GetComponent<UILabel>().text = "战斗胜利,获得【" + foodName + "】*" + amount;
                        if (bonus)
                        {
                            foodMsg.GetComponent<UILabel>().text += ",额外获得1";
                        }
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    }
                    else if (dropType == "zidan")
                    {
                        string bulletName = "";
                        foreach (JsonData bulletInfo in this.zidanolist)
                        {
                            if (diao == bulletInfo["id"].ToString())
                            {
                                bulletName = bulletInfo["nick"].ToString();
                            }
                        }
                        this.addzidan(int.Parse(diao), amount);
                        Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                            "战斗胜利,获得【" + bulletName + "】*" + amount;
                        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    }
                    // Achievements are saved by enemy id groups; each matched enemy saves again.
                    if (id == "8" || id == "101" || id == "42")
                    {
                        this.savecj("cj7", 1);
                    }
                    if (id == "21" || id == "22" || id == "23" || id == "24" || id == "25" || id == "140")
                    {
                        this.savecj("cj8", 1);
                    }
                    if (id == "9" || id == "10" || id == "11" || id == "12")
                    {
                        this.savecj("cj9", 1);
                    }
                    List<int> bossIds = new List<int> { 48, 50, 74, 71, 75, 77, 181, 182, 183, 184,
                        187, 189, 190, 191, 192 };
                    if (bossIds.Contains(int.Parse(id)))
                    {
                        this.savecj("cj11", 1);
                    }
                    if (id == "214")
                    {
                        this.savecj("cj12", 1);
                    }
                    List<int> eliteIds = new List<int> { 46, 47, 51, 52, 76, 88, 103, 119, 126, 127,
                        129, 133, 134, 139, 147, 150, 151, 154, 161, 172, 173, 176, 185, 186, 188,
                        195, 196 };
                    if (eliteIds.Contains(int.Parse(id)))
                    {
                        this.savecj("cj13", 1);
                    }
                    if (id == "50")
                    {
                        this.savecj("cj14", 1);
                    }
                }
            }
        }
        // Temporary battle modifiers are cleared and only the close button stays usable.
        this.mypro.atksplip = 0;
        this.mypro.defsplip = 0;
        this.mypro.sdef = 0;
        this.mypro.satk = 0;
        this.updatemyproshow();
        this.uilist["战斗关闭"].gameObject.SetActive(true);
        this.uilist["逃跑"].gameObject.SetActive(false);
        this.uilist["攻击"].gameObject.SetActive(false);
        this.uilist["切换"].gameObject.SetActive(false);
        this.uilist["吸收"].gameObject.SetActive(false);
        // At nandu 4 or higher a victory with a positive juben advances the chapter instead of
        // starting a script; chapter 19 wraps to 1 and counts a new wujinround.
        if (this.mydata.nandu >= 4)
        {
            if (nextJuben > 0)
            {
                this.mypro.chapter++;
                PlayerPrefs.SetInt("wujinfloor", PlayerPrefs.GetInt("wujinfloor") + 1);
                if (this.mypro.chapter >= 19)
                {
                    this.mypro.chapter = 1;
                    PlayerPrefs.SetInt("wujinround", PlayerPrefs.GetInt("wujinround") + 1);
                }
                getins.mypro.tansuo = 20;
                this.mainbtnlist[0] = true;
                this.mainbtnlist[3] = true;
                this.updatemainbtn();
                // Past chapter 14 the buttons at 7 and 8 are enabled and rebolock is released,
                // which lets zhanjipro take hits in normalatk.
                if (this.mypro.chapter > 14)
                {
                    this.mainbtnlist[7] = true;
                    this.mainbtnlist[8] = true;
                    getins.mypro.rebolock = false;
                }
                this.updatechapter();
                // Progress is saved and backed up right after the chapter change.
                this.saveall("auto");
                this.backup();
                this.updatechapter();
                return;
            }
        }
        else if (nextJuben > 0)
        {
            // Below nandu 4 a positive juben starts that script; -1 or 0 starts nothing.
            this.juben.createjuben(nextJuben);
        }
    }

    /// <summary>
    /// Ends a lost battle, or one the enemy fled from: temporary modifiers are cleared, buttons are
    /// swapped and isbattle is cleared.
    /// </summary>
    private void battlelose()
    {
        this.mypro.atksplip = 0;
        this.mypro.defsplip = 0;
        this.mypro.sdef = 0;
        this.mypro.satk = 0;
        this.updatemyproshow();
        this.uilist["战斗关闭"].gameObject.SetActive(true);
        this.uilist["逃跑"].gameObject.SetActive(false);
        this.uilist["攻击"].gameObject.SetActive(false);
        this.uilist["切换"].gameObject.SetActive(false);
        this.uilist["吸收"].gameObject.SetActive(false);
        this.isbattle = false;
        foreach (JsonData enemyInfo in this.enemyolist)
        {
            string id = enemyInfo["id"].ToString();
            Enemypro enemypro = this.enemyprolist[0];
            // Only a leader whose template has a juben other than -1 starts a follow-up script, 49
            // below nandu 4 and 52 otherwise.
            if (enemypro.id.ToString() == id && int.Parse(enemyInfo["juben"].ToString()) != -1)
            {
                if (this.mydata.nandu < 4)
                {
                    this.juben.createjuben(49);
                }
                else
                {
                    this.juben.createjuben(52);
                }
            }
        }
    }

    /// <summary>
    /// Handles an enemy's 逃跑 skill. An enemy already carrying a 逃跑 status fails, and turnend is
    /// scheduled because enemyatk stops before its own call; otherwise the enemy gets away and the
    /// battle closes through battlelose, with no rewards.
    /// </summary>
    private void taopao()
    {
        bool failed = false;
        foreach (JsonData status in this.nowenemypro.status)
        {
            if (status["nick"].ToString() == "逃跑")
            {
                Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text =
                    "但逃跑失败";
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                failed = true;
                base.Invoke("turnend", 1f);
                return;
            }
        }
        if (!failed)
        {
            this.playmusic(this.taopaomp3);
            Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "逃跑成功";
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            base.Invoke("battlelose", 1f);
        }
    }

    /// <summary>
    /// The player's flee button. The leader's escape value is the base success percentage, and -1
    /// or less forbids fleeing.
    /// </summary>
    public void mytaopao()
    {
        if (!this.cantouch)
        {
            return;
        }
        if (this.enemyprolist[0].escape <= -1)
        {
            this.tips("不能逃跑", 0);
            return;
        }
        this.playmusic(this.taopaomp3);
        NGUITools.DestroyChildren(this.uilist["战斗消息根"].transform);
        GameObject escapeMsg = Instantiate(this.enemymsgm,
            this.uilist["战斗消息根"].transform);
        // Each 眩晕, 麻痹, 电晕 or 冰冻 entry rolls 1 to 100, failing on 50 or less, so each is an
        // independent half chance; a failure passes the turn to enemyattack.
        foreach (JsonData status in this.mypro.status)
        {
            if (status["nick"].ToString() == "眩晕" && UnityEngine.Random.Range(1, 101) <= 50)
            {
                escapeMsg.GetComponent<UILabel>().text = "眩晕了，逃跑失败";
                base.Invoke("enemyattack", 0.7f);
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                this.cantouch = false;
                return;
            }
        }
        foreach (JsonData status in this.mypro.status)
        {
            if (status["nick"].ToString() == "麻痹" && UnityEngine.Random.Range(1, 101) <= 50)
            {
                escapeMsg.GetComponent<UILabel>().text = "麻痹了，逃跑失败";
                base.Invoke("enemyattack", 0.7f);
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                this.cantouch = false;
                return;
            }
        }
        foreach (JsonData status in this.mypro.status)
        {
            if (status["nick"].ToString() == "电晕" && UnityEngine.Random.Range(1, 101) <= 50)
            {
                escapeMsg.GetComponent<UILabel>().text = "电晕了，逃跑失败";
                base.Invoke("enemyattack", 0.7f);
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                this.cantouch = false;
                return;
            }
        }
        foreach (JsonData status in this.mypro.status)
        {
            if (status["nick"].ToString() == "冰冻" && UnityEngine.Random.Range(1, 101) <= 50)
            {
                escapeMsg.GetComponent<UILabel>().text = "冻住了，逃跑失败";
                base.Invoke("enemyattack", 0.7f);
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                this.cantouch = false;
                return;
            }
        }
        // Success needs a roll of 0 to 99 below escape + etaopao, so 40 succeeds 40% of the time.
        if (UnityEngine.Random.Range(0, 100) < this.enemyprolist[0].escape + this.mypro.etaopao)
        {
            escapeMsg.GetComponent<UILabel>().text =
                "逃跑成功";
            base.StartCoroutine("escapesuccess");
        }
        else
        {
            escapeMsg.GetComponent<UILabel>().text = "逃跑失败";
            Enemypro enemypro = this.enemyprolist[0];
            // Each failure raises the leader's escape by 10 + getcorenum("10"), capped at 100: 30
            // becomes 40 with no core bonus.
            enemypro.escape += 10 + this.getcorenum("10");
            if (enemypro.escape > 100)
            {
                enemypro.escape = 100;
            }
            this.enemyprolist[0] = enemypro;
            this.uilist["逃跑"].GetComponent<UILabel>().text = "逃跑" + (this.enemyprolist[0].escape + this.mypro.etaopao) + "%";
            base.Invoke("enemyattack", 0.7f);
        }
        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        // Input stays blocked until enemyattack's turn has run.
        this.cantouch = false;
    }

    /// <summary>
    /// Shows the battle-closing buttons after a successful flee; unlike battlelose it clears only
    /// atksplip and defsplip.
    /// </summary>
    private IEnumerator escapesuccess()
    {
        this.mypro.atksplip = 0;
        this.mypro.defsplip = 0;
        this.updatemyproshow();
        this.uilist["战斗关闭"].gameObject.SetActive(true);
        this.uilist["逃跑"].gameObject.SetActive(false);
        this.uilist["攻击"].gameObject.SetActive(false);
        this.uilist["切换"].gameObject.SetActive(false);
        this.uilist["吸收"].gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Closes the battle panel; the player is left with at least 1 hp and zhanjipro with no less
    /// than 0, then data is saved when canautosave is set.
    /// </summary>
    public void battleclose()
    {
        this.playmusic(this.tapmap3);
        this.isbattle = false;
        this.uilist["战斗信息面板"].SetActive(false);
        if (this.mypro.hp <= 0)
        {
            this.mypro.hp = 1;
        }
        if (this.zhanjipro.hp <= 0)
        {
            this.zhanjipro.hp = 0;
        }
        if (this.canautosave)
        {
            this.savemypro("auto");
            this.savezidan("auto");
            this.saveitem("auto");
            this.savefood("auto");
            this.savezhanjihp("auto");
        }
        this.updatemyproshow();
    }

    /// <summary>
    /// Uses one absorb charge instead of attacking: gains 1 to 3 soul (the int Random.Range
    /// excludes 4), picks the message by the amount, then schedules reboatk.
    /// </summary>
    public void xishou()
    {
        if (!this.cantouch)
        {
            return;
        }
        if (this.xishounum <= 0)
        {
            this.tips("次数不足", 0);
            return;
        }
        this.cantouch = false;
        this.playmusic(this.tapmap3);
        NGUITools.DestroyChildren(this.uilist["战斗消息根"].transform);
        this.xishounum--;
        this.updatexishou();
        int gained = UnityEngine.Random.Range(1, 4);
        this.mypro.soul += gained;
        this.updatemyproshow();
        GameObject absorbMsg = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
        if (gained == 1)
        {
            absorbMsg.GetComponent<UILabel>().text = "吸收了" + gained + "点灵能";
        }
        else if (gained == 2)
        {
            absorbMsg.GetComponent<UILabel>().text = "成功,吸收了" + gained + "点灵能";
        }
        else
        {
            absorbMsg.GetComponent<UILabel>().text = "大成功,吸收了" + gained + "点灵能";
        }
        this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        base.Invoke("reboatk", 0.7f);
    }

    private void updatexishou()
    {
        this.uilist["吸收"].GetComponent<UILabel>().text = "吸收(" + this.xishounum + ")";
    }

    /// <summary>
    /// normalboxday and highboxday hold -1 when idle, otherwise the days left, which are shown on
    /// the buttons.
    /// </summary>
    private void updatebox()
    {
        if (this.mypro.normalboxday == -1)
        {
            this.uilist["普通箱"].GetComponent<UILabel>().text = "普通箱";
        }
        else
        {
            this.uilist["普通箱"].GetComponent<UILabel>().text = "制作中(" + this.mypro.normalboxday + ")";
        }
        if (this.mypro.highboxday == -1)
        {
            this.uilist["高级箱"].GetComponent<UILabel>().text = "高级箱";
            return;
        }
        this.uilist["高级箱"].GetComponent<UILabel>().text = "制作中(" + this.mypro.highboxday + ")";
    }

    /// <summary>
    /// Starts a 3-day normal box when none is in progress; otherwise it only reports that one is
    /// being made.
    /// </summary>
    public void opennormalbox()
    {
        this.playmusic(this.zhuangbeimp3);
        if (this.mypro.normalboxday == -1)
        {
            this.mypro.normalboxday = 3;
            this.tips("开始为期3天的制作", 0);
            this.updatebox();
            return;
        }
        this.tips("制作中...", 0);
    }
}
