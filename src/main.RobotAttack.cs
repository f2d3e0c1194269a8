/*
 * Runs the combat robot's turn in a battle. Unless the robot is down, busy or locked, it picks one
 * or two enemies from the ends of enemyprolist. For each target it rolls dodge, crit and damage,
 * applies the result through enemyhurt and writes a line into the battle message grid. Every third
 * round with quanti above zero, a second volley hits both ends of the list under the same damage
 * rules. Each exit hands control back through a delayed Invoke, usually of enemyattack, which
 * starts the enemyatk coroutine by name; a win instead schedules battlesuccess and stops that
 * coroutine.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public partial class main : MonoBehaviour
{
    /// <summary>
    /// Called once per robot turn. Every return path ends in a timed Invoke, so the delays of 0.1s,
    /// 0.6s, 0.7s and 1s set the pacing between the robot's and the enemies' actions.
    /// </summary>
    private void reboatk()
    {
        // A robot with hp at or below zero, a nonzero rebomode or rebolock set skips its turn with
        // no message and hands over after only 0.1s.
        if (this.zhanjipro.hp <= 0 || this.mypro.rebomode != 0 || this.mypro.rebolock)
        {
            base.Invoke("enemyattack", 0.1f);
            return;
        }
        // Only the robot's own status list is scanned. The first of the two blocking statuses
        // found posts its message and ends the turn, so a second one adds nothing.
        foreach (JsonData myStatus in this.mypro.status)
        {
            if (myStatus["nick"].ToString() == "机械封锁")
            {
                Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "战机被封锁了,无法行动";
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                base.Invoke("enemyattack", 0.6f);
                return;
            }
            if (myStatus["nick"].ToString() == "时停")
            {
                Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "战机受到了时停效果,行动不能";
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                base.Invoke("enemyattack", 0.6f);
                return;
            }
        }
        // The attack sound plays only once the robot really acts.
        this.playmusic(this.atkmp3);
        int unusedRoll = Random.Range(0, 100);
        int baoji = this.zhanjipro.baoji;
        List<Enemypro> targets = new List<Enemypro>();
        // Random.Range with ints returns 0 to 99, so all is the percent chance of hitting both
        // ends of the list, and 100 or more always does. With one enemy only index 0 is added;
        // with two, both are hit. Entries between the first and last are never chosen.
        if (Random.Range(0, 100) < this.zhanjipro.all)
        {
            if (this.enemyprolist.Count <= 1)
            {
                targets.Add(this.enemyprolist[0]);
            }
            else
            {
                targets.Add(this.enemyprolist[0]);
                targets.Add(this.enemyprolist[this.enemyprolist.Count - 1]);
            }
        }
        else if (this.enemyprolist[0].hp <= 0)
        {
            // Without a spread hit, the single target is index 0 while it lives, otherwise the
            // last entry whatever its hp.
            targets.Add(this.enemyprolist[this.enemyprolist.Count - 1]);
        }
        else
        {
            targets.Add(this.enemyprolist[0]);
        }
        for (int i = 0; i < targets.Count; i++)
        {
            Enemypro enemypro = targets[i];
            // Defence is the sum of bdef and sdef, cut by each breach status in turn.
            int defence = enemypro.bdef + enemypro.sdef;
            foreach (JsonData breachStatus in enemypro.status)
            {
                if (breachStatus["nick"].ToString() == "爆破")
                {
                    // Worked example: ceng 2 and getequipnum("22") returning 1 give 2 * 6 = 12
                    // percent, so defence 50 loses floor(6.0) = 6 and becomes 44. Several breach
                    // entries compound, each cutting the already reduced value.
                    int breachPercent = int.Parse(breachStatus["ceng"].ToString()) * (5 + this.getequipnum("22"));
                    defence -= Mathf.FloorToInt(defence * (breachPercent / 100f));
                }
            }
            // One message line is made per target before the dodge roll, so a dodge still shows
            // the attack text followed by the dodge suffix.
            GameObject message = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
            message.GetComponent<UILabel>().text = "战机进行了攻击";
            // huibi is the enemy's dodge percent under the same 0 to 99 roll, and a dodge skips
            // enemyhurt entirely.
            if (Random.Range(0, 100) < enemypro.huibi)
            {
                UILabel dodgeLabel = message.GetComponent<UILabel>();
                dodgeLabel.text = dodgeLabel.text + "," + enemypro.nick + "躲开了攻击";
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            }
            else
            {
                // Damage is floored at zero before any multiplier. Continuing the example, atk 100
                // against 44 gives 56, and zhongshang 20 makes floor(56 * 1.2) = 67. A crit with
                // baoshang 150 then gives floor(67 * 1.5) = 100, so baoshang is the crit
                // multiplier in percent.
                int damage = this.zhanjipro.atk - defence;
                if (damage < 0)
                {
                    damage = 0;
                }
                if (this.zhanjipro.zhongshang > 0)
                {
                    damage = Mathf.FloorToInt(damage * (1f + this.zhanjipro.zhongshang / 100f));
                }
                bool isCrit = false;
                // Like dodge, this uses <, so baoji is the exact crit percent.
                if (Random.Range(0, 100) < this.zhanjipro.baoji)
                {
                    isCrit = true;
                    damage = Mathf.FloorToInt(damage * (this.zhanjipro.baoshang / 100f));
                }
                // Shield checks run after the crit. Each dark shield entry halves the damage again
                // with flooring, and any holy shield entry forces zero regardless of list order.
                bool canHurt = true;
                foreach (JsonData shieldStatus in enemypro.status)
                {
                    if (shieldStatus["nick"].ToString() == "圣盾")
                    {
                        canHurt = false;
                    }
                }
                foreach (JsonData darkShieldStatus in enemypro.status)
                {
                    if (darkShieldStatus["nick"].ToString() == "黑暗圣盾")
                    {
                        damage = Mathf.FloorToInt(damage / 2f);
                    }
                }
                if (!canHurt)
                {
                    damage = 0;
                }
                // enemyhurt receives the final value, and the message below shows that same
                // number, so a holy-shielded hit reads as zero damage.
                this.enemyhurt(damage, enemypro, 0);
                if (isCrit)
                {
                    UILabel critLabel = message.GetComponent<UILabel>();
                    critLabel.text = string.Concat(new object[]
                    {
                        critLabel.text,
                        enemypro.nick,
                        "受到",
                        damage,
                        "点暴击伤害"
                    });
                }
                else
                {
                    UILabel hitLabel = message.GetComponent<UILabel>();
                    hitLabel.text = string.Concat(new object[]
                    {
                        hitLabel.text,
                        enemypro.nick,
                        "受到",
                        damage,
                        "点伤害"
                    });
                }
            }
            this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        }
        // The missile volley fires when round is a multiple of 3, round 0 included, and quanti is
        // above zero; quanti is used only as this gate. It reuses the both-ends target rule
        // without the all roll or the hp check on index 0, and repeats the breach, dodge, damage,
        // crit and shield steps with fresh rolls.
        if (this.round % 3 == 0 && this.zhanjipro.quanti > 0)
        {
            targets = new List<Enemypro>();
            if (this.enemyprolist.Count <= 1)
            {
                targets.Add(this.enemyprolist[0]);
            }
            else
            {
                targets.Add(this.enemyprolist[0]);
                targets.Add(this.enemyprolist[this.enemyprolist.Count - 1]);
            }
            for (int j = 0; j < targets.Count; j++)
            {
                Enemypro missileTarget = targets[j];
                int missileDefence = missileTarget.bdef + missileTarget.sdef;
                foreach (JsonData missileBreachStatus in missileTarget.status)
                {
                    if (missileBreachStatus["nick"].ToString() == "爆破")
                    {
                        // The same breach formula as the normal attack, so the ceng and equipment
                        // count example applies here too.
                        int missileBreachPercent = int.Parse(missileBreachStatus["ceng"].ToString()) * (5 + this.getequipnum("22"));
                        missileDefence -= Mathf.FloorToInt(missileDefence * (missileBreachPercent / 100f));
                    }
                }
                GameObject missileMessage = Instantiate(this.enemymsgm, this.uilist["战斗消息根"].transform);
                missileMessage.GetComponent<UILabel>().text = "战机发射了巡航导弹";
                if (Random.Range(0, 100) < missileTarget.huibi)
                {
                    UILabel missileDodgeLabel = missileMessage.GetComponent<UILabel>();
                    missileDodgeLabel.text = missileDodgeLabel.text + "," + missileTarget.nick + "躲开了攻击";
                    this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                }
                else
                {
                    int missileDamage = this.zhanjipro.atk - missileDefence;
                    if (missileDamage < 0)
                    {
                        missileDamage = 0;
                    }
                    if (this.zhanjipro.zhongshang > 0)
                    {
                        missileDamage = Mathf.FloorToInt(missileDamage * (1f + this.zhanjipro.zhongshang / 100f));
                    }
                    bool missileCrit = false;
                    if (Random.Range(0, 100) < this.zhanjipro.baoji)
                    {
                        missileCrit = true;
                        missileDamage = Mathf.FloorToInt(missileDamage * (this.zhanjipro.baoshang / 100f));
                    }
                    bool missileCanHurt = true;
                    foreach (JsonData missileShieldStatus in missileTarget.status)
                    {
                        if (missileShieldStatus["nick"].ToString() == "圣盾")
                        {
                            missileCanHurt = false;
                        }
                    }
                    foreach (JsonData missileDarkShieldStatus in missileTarget.status)
                    {
                        if (missileDarkShieldStatus["nick"].ToString() == "黑暗圣盾")
                        {
                            missileDamage = Mathf.FloorToInt(missileDamage / 2f);
                        }
                    }
                    if (!missileCanHurt)
                    {
                        missileDamage = 0;
                    }
                    // Each missile hit is applied and reported separately, so one target can take
                    // two damage lines in a single turn.
                    this.enemyhurt(missileDamage, missileTarget, 0);
                    if (missileCrit)
                    {
                        UILabel missileCritLabel = missileMessage.GetComponent<UILabel>();
                        missileCritLabel.text = string.Concat(new object[]
                        {
                            missileCritLabel.text,
                            missileTarget.nick,
                            "受到",
                            missileDamage,
                            "点暴击伤害"
                        });
                    }
                    else
                    {
                        UILabel missileHitLabel = missileMessage.GetComponent<UILabel>();
                        missileHitLabel.text = string.Concat(new object[]
                        {
                            missileHitLabel.text,
                            missileTarget.nick,
                            "受到",
                            missileDamage,
                            "点伤害"
                        });
                    }
                }
                this.uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            }
        }
        // iswin is checked only after both volleys, so a kill by the normal attack still lets the
        // missile volley run on the same turn.
        if (this.iswin())
        {
            base.Invoke("battlesuccess", 1f);
            // StopCoroutine with a string stops coroutines started with that same string, which is
            // how enemyattack starts enemyatk.
            base.StopCoroutine("enemyatk");
            return;
        }
        // Invoke and StartCoroutine look methods up by name, so renaming enemyattack, enemyatk or
        // battlesuccess breaks the turn chain without a compile error.
        base.Invoke("enemyattack", 0.7f);
    }

    /// <summary>
    /// Starting enemyatk by string keeps it stoppable by name from the win branch of reboatk.
    /// </summary>
    private void enemyattack()
    {
        base.StartCoroutine("enemyatk");
    }
}
