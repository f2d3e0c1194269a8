/*
 * Resolves one player shot in a turn-based battle through the single method comshoot. The method
 * reads and changes shared state on the partial class: the player record mypro, the enemy list
 * enemyprolist, the ammo table zidanlist and the battle message grid under uilist["战斗消息根"]. A call
 * first handles an outright miss. It then applies damage-over-time statuses on the player and any
 * status that forfeits the shot, each of which ends the call after scheduling a follow-up by name
 * with Invoke. Otherwise it spends one round of ammo, builds the attack value, picks targets from
 * the ammo id in mypro.zidannum, and works out defense, damage, shields and ammo side effects for
 * each target. Every path ends by scheduling reboatk, enemyattack, battlelose or battlesuccess
 * rather than calling them directly.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public partial class main : MonoBehaviour
{
    /// <summary>
    /// type selects the shot outcome: 0 misses outright, 2 raises the damage multiplier and forces
    /// the crit sound, and any other value is resolved as a normal shot.
    /// </summary>
    public void comshoot(int type)
    {
        // Clears the previous shot's messages so the grid only shows lines from this call. Each
        // later message is instantiated from enemymsgm under this root, and the UIGrid is
        // repositioned to lay the messages out.
        NGUITools.DestroyChildren(uilist["战斗消息根"].transform);
        // Multiplier applied to the final shot damage at hurt2; it stays 1 unless type is 2.
        float zidanbaoshang = 1;
        // type 0 is a plain miss: no statuses, ammo or targets are touched, and the turn passes on
        // through reboatk after 0.1 seconds.
        if (type == 0)
        {
            Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "眼睛一歪，子弹不在，未击中目标";
            Invoke("reboatk", 0.1f);
            uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            return;
        }
        else if (type == 2)
        {
            Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "会心！";
            // With ammo id 12 the base multiplier is 1.5, otherwise it is 1.25. ehuixin is then
            // added as a percent, so ammo 12 with ehuixin 20 gives 1.5 + 0.2 = 1.7.
            if (mypro.zidannum == 12)
            {
                zidanbaoshang = 1.5f;
            }
            else
            {
                zidanbaoshang = 1.25f;
            }
            zidanbaoshang += mypro.ehuixin / 100f;
        }
        // The status checks run as separate passes over mypro.status, so their order is fixed by
        // the code and not by the list, and a nick present twice applies twice. The damage passes
        // end the call only when myhurt returns true, and in that case battlelose runs one second
        // later.
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "中毒")
            {
                // Damage is a tenth of bhp plus ehp, rounded down: 300 + 95 = 395 gives 39.
                int hurt = Mathf.FloorToInt((mypro.bhp + mypro.ehp) / 10f);
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到中毒伤害" + hurt;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                if (myhurt(hurt))
                {
                    Invoke("battlelose", 1);
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "沙暴")
            {
                // Uses the same four attack terms that build atk below, divided by 10. 冰雹 below
                // uses the same sum divided by 8, so a sum of 100 costs 10 here and 12 there.
                int hurt = Mathf.FloorToInt((mypro.batk + mypro.eatk + mypro.satk + mypro.slipatk) / 10f);
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到沙暴伤害" + hurt;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                if (myhurt(hurt))
                {
                    Invoke("battlelose", 1);
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "冰雹")
            {
                // The division happens before rounding down, so a sum of 100 gives floor(12.5) =
                // 12.
                int hurt = Mathf.FloorToInt((mypro.batk + mypro.eatk + mypro.satk + mypro.slipatk) / 8f);
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到冰雹伤害" + hurt;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                if (myhurt(hurt))
                {
                    Invoke("battlelose", 1);
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "猛毒")
            {
                print("中毒");
                // Uses the same base as 中毒 but divides by 8, so 395 gives floor(49.375) = 49.
                int hurt = Mathf.FloorToInt((mypro.bhp + mypro.ehp) / 8f);
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到猛毒伤害" + hurt;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                if (myhurt(hurt))
                {
                    Invoke("battlelose", 1);
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "燃烧")
            {
                // ceng is the stack count on the player's own 燃烧 entry, and it must parse as an
                // int.
                int ceng = int.Parse(data["ceng"].ToString());
                // The tenth of total defense is rounded down before it is multiplied by the
                // stacks: defense 25 with 3 stacks gives floor(2.5) * 3 = 6, not 7.
                int hurt = Mathf.FloorToInt((mypro.bdef + mypro.sdef + mypro.edef) / 10f) * ceng;
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到燃烧伤害" + hurt;
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                if (myhurt(hurt))
                {
                    Invoke("battlelose", 1);
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "眩晕")
            {
                // Random.Range with int arguments excludes the upper bound, so this draws 1 to 100
                // and the check passes half the time.
                if (Random.Range(1, 101) <= 50)
                {
                    var eh = Instantiate(enemymsgm, uilist["战斗消息根"].transform);
                    // The self-hit uses the player's own attack without slipatk, scaled by
                    // getzidanxi, minus the player's defense without slipdef. For example, 120 *
                    // 1.5 - 100 = 80 is taken by the player.
                    int hurt = Mathf.FloorToInt((mypro.batk + mypro.eatk + mypro.satk) * getzidanxi()) - (mypro.bdef + mypro.edef + mypro.sdef);
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    // Clamped at 0 so that myhurt never gets a negative amount here; the ammo 10
                    // branch below passes a negative amount to restore health.
                    if (hurt < 0)
                    {
                        hurt = 0;
                    }
                    eh.GetComponent<UILabel>().text = "眩晕了,攻击了自己,受到" + hurt + "点伤害";
                    // Either way the shot is used up: the player only hurts itself this turn.
                    if (myhurt(hurt))
                    {
                        Invoke("battlelose", 1);
                        return;
                    }
                    else
                    {
                        Invoke("reboatk", 0.6f);
                        return;
                    }
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "麻痹")
            {
                // Range(0, 2) yields 0 or 1, so 麻痹 forfeits the shot half the time.
                if (Random.Range(0, 2) == 0)
                {
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "麻痹了，不能动";
                    Invoke("reboatk", 0.6f);
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            // Each pass lowers mypro.sdef by 10 for every 溶解 entry, and this method does not
            // restore it. The lower value also feeds the defense totals used later in this call.
            if (data["nick"].ToString() == "溶解")
            {
                mypro.sdef -= 10;
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "电晕")
            {
                // Range(0, 3) yields 0, 1 or 2, so the check passes two times in three.
                if (Random.Range(0, 3) <= 1)
                {
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "电晕了，不能动";
                    Invoke("reboatk", 0.6f);
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    return;
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            // 冰冻, and 硬直 below, forfeit the shot with no roll whenever the status is present.
            if (data["nick"].ToString() == "冰冻")
            {
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "冰冻了，不能动";
                Invoke("reboatk", 0.6f);
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                return;
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "硬直")
            {
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "硬直了，不能动";
                Invoke("reboatk", 0.6f);
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                return;
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "时停")
            {
                // Unlike the other forfeits, 时停 hands the turn straight to enemyattack after one
                // second instead of reboatk.
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到了时停效果,行动不能";
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                Invoke("enemyattack", 1f);
                return;
            }
        }
        // Both totals include the slip terms. equipmentDefense is reused later by 阴阳 and by the
        // counterattack of enemy id 53.
        int atk = mypro.batk + mypro.eatk + mypro.satk + mypro.slipatk;
        int equipmentDefense = mypro.bdef + mypro.edef + mypro.sdef + mypro.slipdef;
        // Spends one round from the zidanlist entry whose id matches the loaded ammo, and shows
        // the remaining count on the attack button. Ammo id 1 is never decremented, and the ids
        // are compared as strings.
        foreach (JsonData item in zidanlist)
        {
            if (item["id"].ToString() == mypro.zidannum.ToString())
            {
                if (mypro.zidannum != 1)
                {
                    int num = int.Parse(item["num"].ToString()) - 1;
                    item["num"] = num;
                    uilist["攻击"].GetComponent<UILabel>().text = "射击(" + num + ")";
                }
            }
        }
        foreach (JsonData data in mypro.status)
        {
            // 阴阳 swaps the attack value for the player's total defense; the 攻击强化 bonus below is
            // still added on top of it.
            if (data["nick"].ToString() == "阴阳")
            {
                atk = equipmentDefense;
            }
        }
        foreach (JsonData data in mypro.status)
        {
            if (data["nick"].ToString() == "攻击强化")
            {
                // The bonus is a share of batk only: 10% by default, plus getcorenum("7") percent
                // when that core is levelled. batk 200 with getcorenum 5 adds floor(200 * 0.15) =
                // 30.
                if (getcorelv("7") > 0)
                {
                    atk += Mathf.FloorToInt(mypro.batk * (0.1f + getcorenum("7") / 100f));
                }
                else
                {
                    atk += Mathf.FloorToInt(mypro.batk * 0.1f);
                }
            }
        }
        // Example: atk 180, getzidanxi 1.2 and zidanbaoshang 1.5 give floor(324) = 324.
        int hurt2 = Mathf.FloorToInt((atk) * getzidanxi() * zidanbaoshang);
        // act is added after the multipliers, so it is a flat bonus that the ammo and type 2
        // factors do not scale.
        if (getequiplv("20") > 0)
        {
            hurt2 += mypro.act;
        }
        // enemylist holds the targets for this shot. zidankaixiao records which targeting group
        // the ammo belongs to, and only the value 3 is read later, to skip the attack loop. An
        // ammo id in none of the groups leaves enemylist empty, so no enemy is hit.
        List<Enemypro> enemylist = new List<Enemypro>();
        int zidankaixiao = 0;
        if (mypro.zidannum == 1 || mypro.zidannum == 2 || mypro.zidannum == 3 || mypro.zidannum == 5 || mypro.zidannum == 6 || mypro.zidannum == 7 || mypro.zidannum == 8 || mypro.zidannum == 10 || mypro.zidannum == 11 || mypro.zidannum == 12 || mypro.zidannum == 14 || mypro.zidannum == 17 || mypro.zidannum == 18 || mypro.zidannum == 19)
        {
            zidankaixiao = 0;
            // Every group indexes enemyprolist directly, so at least one enemy must be present. If
            // the front enemy is down, the shot goes to the last one instead.
            if (enemyprolist[0].hp <= 0)
            {

                enemylist.Add(enemyprolist[enemyprolist.Count - 1]);
            }
            else
            {
                enemylist.Add(enemyprolist[0]);
                if (enemyprolist.Count > 1)
                {
                    // When there is more than one enemy, getcorenum("4") is the percent chance
                    // that the last enemy is added as a second target. With one enemy this is
                    // never rolled.
                    if (Random.Range(0, 100) < getcorenum("4"))
                    {
                        enemylist.Add(enemyprolist[enemyprolist.Count - 1]);
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "触发弹弹";
                    }
                }
            }
        }
        if (mypro.zidannum == 13)
        {
            zidankaixiao = 1;
            // Ammo 13 mirrors the default group: it aims at the last enemy and falls back to the
            // front one when the last is down.
            if (enemyprolist[enemyprolist.Count - 1].hp <= 0)
            {
                enemylist.Add(enemyprolist[0]);
            }
            else
            {
                enemylist.Add(enemyprolist[enemyprolist.Count - 1]);
            }
        }
        if (mypro.zidannum == 4 || mypro.zidannum == 9)
        {
            zidankaixiao = 2;
            // Ammo 4 and 9 hit both ends of the line, and a single enemy is hit once. Nothing here
            // checks whether either target is already down.
            if (enemyprolist.Count > 1)
            {
                enemylist.Add(enemyprolist[0]);
                enemylist.Add(enemyprolist[enemyprolist.Count - 1]);
            }
            else
            {
                enemylist.Add(enemyprolist[0]);
            }
        }
        if (mypro.zidannum == 15 || mypro.zidannum == 16 || mypro.zidannum == 20)
        {
            // These ammo ids act on the player only. The attack loop below is skipped for
            // zidankaixiao 3, so neither damage nor the win check runs, and the call ends at
            // reboatk.
            zidankaixiao = 3;
            if (mypro.zidannum == 15)
            {
                int num = 0;
                bool has = false;
                // An existing 免疫 entry gets 3 more turns, so 2 remaining becomes 5. The shown
                // count is taken from the last matching entry.
                foreach (JsonData data in mypro.status)
                {
                    if (data["nick"].ToString() == "免疫")
                    {
                        data["num"] = 3 + int.Parse(data["num"].ToString());
                        num = int.Parse(data["num"].ToString());
                        has = true;
                    }
                }
                // Walks backwards so that RemoveAt does not shift an unvisited 中毒 or 猛毒 entry past
                // the index.
                for (int i = mypro.status.Count - 1; i >= 0; i--)
                {
                    if (mypro.status[i]["nick"].ToString() == "中毒")
                    {
                        mypro.status.RemoveAt(i);
                    }
                    else if (mypro.status[i]["nick"].ToString() == "猛毒")
                    {
                        mypro.status.RemoveAt(i);
                    }
                }
                // A new entry with 3 turns is added only when no 免疫 entry existed. It is added
                // after the removals, so they cannot affect it.
                if (!has)
                {
                    JsonData data = new JsonData();
                    data["nick"] = "免疫";
                    data["num"] = 3;
                    num = 3;
                    mypro.status.Add(data);
                }
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "治疗中毒,当前免疫回合：" + num;
            }
            if (mypro.zidannum == 16)
            {
                int num = 0;
                bool has = false;
                foreach (JsonData data in mypro.status)
                {
                    // Follows the same pattern as ammo 15, using 亢奋: an existing entry gains 3
                    // turns, otherwise a fresh entry with 3 is added after the 麻痹 entries are
                    // removed.
                    if (data["nick"].ToString() == "亢奋")
                    {
                        data["num"] = 3 + int.Parse(data["num"].ToString());
                        num = int.Parse(data["num"].ToString());
                        has = true;
                    }
                }
                // Iterates backwards so that RemoveAt does not skip the next paralysis entry.
                for (int i = mypro.status.Count - 1; i >= 0; i--)
                {
                    if (mypro.status[i]["nick"].ToString() == "麻痹")
                    {
                        mypro.status.RemoveAt(i);
                    }
                }
                if (!has)
                {
                    JsonData data = new JsonData();
                    data["nick"] = "亢奋";
                    data["num"] = 3;
                    num = 3;
                    mypro.status.Add(data);
                }
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "治疗麻痹,当前免疫回合：" + num;
            }
            if (mypro.zidannum == 20)
            {
                bool has = false;
                // 攻击强化 is added with 6 turns only if it is absent. Unlike 免疫 and 亢奋, an existing
                // entry is not extended.
                foreach (JsonData data in mypro.status)
                {
                    if (data["nick"].ToString() == "攻击强化")
                    {
                        has = true;
                    }
                }
                if (!has)
                {
                    JsonData data = new JsonData();
                    data["nick"] = "攻击强化";
                    data["num"] = 6;
                    mypro.status.Add(data);
                }
                // The shown percent, 10 plus getcorenum("7"), matches the per-target bonus applied
                // to hurt3 in the attack loop.
                Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "感觉力量充满了全身，攻击强化" + (10 + getcorenum("7")) + "%";
            }
        }
        uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
        if (zidankaixiao != 3)
        {
            for (int i = 0; i < enemylist.Count; i++)
            {
                Enemypro enemya = enemylist[i];
                // A dodge ends the whole call, not just this target. Later targets, the win check
                // and any side effects are skipped, and the turn passes to reboatk. huibi is a
                // percent, so 25 dodges a quarter of the time.
                if (Random.Range(0, 100) < enemya.huibi)
                {
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "躲开了攻击";
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    Invoke("reboatk", 0.6f);
                    return;
                }
                // Enemy defense counts bdef and sdef only. The reductions below shrink it in
                // place, and the same value is reused by the assist attack further down.
                int defense = enemya.bdef + enemya.sdef;
                if (mypro.zidannum == 8)
                {
                    // Ammo 8 removes 30% of defense, rounding down the removed part: 45 loses
                    // floor(13.5) = 13 and keeps 32.
                    defense -= Mathf.FloorToInt(defense * 0.3f);
                }
                if (mypro.zidannum == 11)
                {
                    // Enemy id 195 is exempt from the debuffs that ammo 3, 11, 14, 17, 18 and 19
                    // place.
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        bool has = false;
                        int jiangdi = 0;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "爆破")
                            {
                                // Each hit adds a 爆破 stack, capped at 5. The reduction is the
                                // stacks times (5 + getequipnum("22")) percent, so 3 stacks with
                                // getequipnum 2 give 21%.
                                data["ceng"] = int.Parse(data["ceng"].ToString()) + 1;
                                if (int.Parse(data["ceng"].ToString()) > 5)
                                {
                                    data["ceng"] = 5;
                                }
                                jiangdi = int.Parse(data["ceng"].ToString()) * (5 + getequipnum("22"));
                                has = true;
                            }
                        }
                        // A new 爆破 entry starts at 1 stack with num 999. It is added before the
                        // loop below, so this very hit already uses the reduced defense.
                        if (!has)
                        {
                            JsonData data = new JsonData();
                            data["nick"] = "爆破";
                            data["num"] = 999;
                            data["ceng"] = 1;
                            jiangdi = 5 + getequipnum("22");
                            enemya.status.Add(data);
                        }
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "防御下降了" + jiangdi + "%";
                    }
                }
                // Defense 50 with a 21% reduction loses floor(10.5) = 10 and keeps 40. The stack
                // rule is the same as in the ammo 18 explosion further down.
                foreach (JsonData data in enemya.status)
                {
                    if (data["nick"].ToString() == "爆破")
                    {
                        int jiangdi = int.Parse(data["ceng"].ToString()) * (5 + getequipnum("22"));
                        defense -= Mathf.FloorToInt(defense * (jiangdi / 100f));
                    }
                }
                // Each target starts from the same hurt2, so this buff and the crit below apply
                // once per target and do not compound.
                int hurt3 = hurt2;
                // This multiplies hurt3 on top of the batk-based addition already made to atk from
                // the same status. hurt3 180 with getcorenum("7") 5 gains floor(0.15 * 180) = 27.
                foreach (JsonData data in mypro.status)
                {
                    if (data["nick"].ToString() == "攻击强化")
                    {
                        hurt3 += Mathf.FloorToInt((10 + getcorenum("7")) / 100f * hurt3);
                    }
                }
                int enemybaoji = mypro.ebaoji;
                bool baoji = false;
                // Range(0,100) < ebaoji is an ebaoji percent chance, so ebaoji 0 never crits. This
                // roll is separate from the type 2 critical.
                if (Random.Range(0, 100) < enemybaoji)
                {
                    baoji = true;
                    // The crit factor is 1.5 plus ebaoshang percent: 207 with ebaoshang 20 becomes
                    // floor(351.9) = 351.
                    hurt3 = Mathf.FloorToInt(hurt3 * (1.5f + mypro.ebaoshang / 100f));
                }
                // Defense is subtracted after every multiplier above, so the result may be
                // negative until it is clamped to 0 further down.
                int realhurt = hurt3 - defense;
                if (getcorenum("8") > 0)
                {
                    // With core 8, the player's first round deals 1.75 times damage, and this
                    // applies to each target hit in that round.
                    if (round == 1)
                    {
                        realhurt = Mathf.FloorToInt(realhurt * 1.75f);
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "第一枪！";
                    }
                }
                // The crit sound plays for either the per-target roll or a type 2 shot. The 暴击
                // label text below depends only on the per-target roll.
                if (baoji == true || type == 2)
                {
                    playmusic(baojimp3);
                }
                else
                {
                    playmusic(atkmp3);
                }
                if (mypro.zidannum == 7)
                {
                    // Range(1, 4) yields 1 to 3 hits. This multiplies the damage that defense has
                    // already reduced, so 40 can become 40, 80 or 120.
                    int number = Random.Range(1, 4);
                    realhurt *= number;
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "命中" + number + "次";
                }
                if (mypro.zidannum == 9)
                {
                    defense -= Mathf.FloorToInt(defense * 0.2f);
                    bool has = false;
                    foreach (JsonData data in mypro.status)
                    {
                        if (data["nick"].ToString() == "硬直")
                        {
                            has = true;
                        }
                    }
                    // Ammo 9 puts 硬直 on the player for 2 turns unless it is already present. The
                    // 硬直 check near the top of this method then forfeits a shot whenever that
                    // entry is present.
                    if (!has)
                    {
                        JsonData data = new JsonData();
                        data["nick"] = "硬直";
                        data["num"] = 2;
                        mypro.status.Add(data);
                    }
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "强大的冲击力导致自身硬直一回合";
                }
                // For enemy id 61, a coin flip hits a decoy. The break leaves the target loop, so
                // this target and any remaining targets take no damage, but the win check and
                // reboatk still run.
                if (enemya.id == 61)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "命中了虚假的阿拉克涅";
                        uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                        break;
                    }
                }
                if (realhurt < 0)
                {
                    realhurt = 0;
                }
                // 圣盾 blocks all damage from this hit, while each 黑暗圣盾 entry halves it, rounding
                // down. The full block is applied after the halving.
                bool haveground = true;
                foreach (JsonData data in enemya.status)
                {
                    if (data["nick"].ToString() == "圣盾")
                    {
                        haveground = false;
                    }
                }
                // The message label is created before the amount is final, and its text is set
                // below once the shields have been applied.
                var eh = Instantiate(enemymsgm, uilist["战斗消息根"].transform);
                foreach (JsonData data in enemya.status)
                {
                    if (data["nick"].ToString() == "黑暗圣盾")
                    {
                        realhurt = Mathf.FloorToInt(realhurt / 2f);
                    }
                }
                if (!haveground)
                {
                    realhurt = 0;
                    eh.GetComponent<UILabel>().text = enemya.nick + "受到圣盾保护,不受物理伤害";
                }
                // With 弹道诱导, the amount already computed against the original target is reported
                // and applied to enemyprolist[1] instead. This needs at least two enemies.
                foreach (JsonData data in mypro.status)
                {
                    if (data["nick"].ToString() == "弹道诱导")
                    {
                        enemya = enemyprolist[1];
                    }
                }
                if (baoji)
                {
                    eh.GetComponent<UILabel>().text = enemya.nick + "受到" + realhurt + "点暴击伤害";
                }
                else
                {
                    eh.GetComponent<UILabel>().text = enemya.nick + "受到" + realhurt + "点伤害";
                }
                // Enemy id 17 gets a one-turn round entry that records this hit's damage in life.
                // The entry is added before enemyhurt applies the damage.
                if (enemya.id == 17)
                {
                    var data = new JsonData();
                    data["nick"] = "round";
                    data["life"] = realhurt;
                    data["num"] = 1;
                    enemya.status.Add(data);
                }
                // The side effects below run even if this hit brought the target to 0 hp. Only the
                // counter from id 53 checks hp.
                enemyhurt(realhurt, enemya, 0);
                if (enemya.id == 30)
                {
                    // Range(1, 3) yields 1 or 2, and that many items are given through addfood(1,
                    // get).
                    int get = Random.Range(1, 3);
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "受到了惊吓,掉落了" + get + "个树果";
                    addfood(1, get);
                }
                // This looks at the front enemy, whichever target was hit. Once enemy id 55 in
                // front has no hp left, the player's hp is set to 0 and the battle is lost.
                if (enemyprolist[0].id == 55 && enemyprolist[0].hp <= 0)
                {
                    mypro.hp = 0;
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = "受到法老王的诅咒，同归于尽了";
                    Invoke("battlelose", 1);
                    return;
                }
                if (mypro.zidannum == 3)
                {
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        // 70% chance. An existing 中毒 gains 5 turns, otherwise a new entry starts
                        // at 5.
                        if (Random.Range(1, 101) <= 70)
                        {
                            bool has = false;
                            foreach (JsonData data in enemya.status)
                            {
                                if (data["nick"].ToString() == "中毒")
                                {
                                    data["num"] = int.Parse(data["num"].ToString()) + 5;
                                    has = true;
                                }
                            }
                            if (!has)
                            {
                                JsonData data = new JsonData();
                                data["nick"] = "中毒";
                                data["num"] = 5;
                                enemya.status.Add(data);
                            }
                            Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "中毒了";
                        }
                    }
                }
                if (mypro.zidannum == 5)
                {
                    // These ids are immune. Other enemies get a 50% chance of 麻痹, which adds 5
                    // turns to an existing entry or creates one with 5.
                    if (enemya.id == 195 || enemya.id == 71 || enemya.id == 72 || enemya.id == 73 || enemya.id == 74 || enemya.id == 75 || enemya.id == 76 || enemya.id == 77 || enemya.id == 78)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫麻痹效果";
                    }
                    else
                    {
                        if (Random.Range(1, 101) <= 50)
                        {
                            bool has = false;
                            foreach (JsonData data in enemya.status)
                            {
                                if (data["nick"].ToString() == "麻痹")
                                {
                                    data["num"] = int.Parse(data["num"].ToString()) + 5;
                                    has = true;
                                }
                            }
                            if (!has)
                            {
                                JsonData data = new JsonData();
                                data["nick"] = "麻痹";
                                data["num"] = 5;
                                enemya.status.Add(data);
                            }
                            Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "麻痹了";
                        }
                    }
                }
                if (mypro.zidannum == 6)
                {
                    // Ammo 6 has no immunity check: each hit adds 3 turns to the target's 逃跑 entry
                    // or creates it with 3.
                    bool has = false;
                    foreach (JsonData data in enemya.status)
                    {
                        if (data["nick"].ToString() == "逃跑")
                        {
                            data["num"] = int.Parse(data["num"].ToString()) + 3;
                            has = true;
                        }
                    }
                    if (!has)
                    {
                        JsonData data = new JsonData();
                        data["nick"] = "逃跑";
                        data["num"] = 3;
                        enemya.status.Add(data);
                    }
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "被安装了信号器，不能逃跑";
                }
                if (mypro.zidannum == 10)
                {
                    // The drain is 10% plus getcorenum("6") percent of the final damage after
                    // shields, so 200 with 5 restores 30, and a blocked hit restores nothing. It
                    // is passed to myhurt as a negative amount, and the result of that call is
                    // ignored.
                    int feixue = Mathf.FloorToInt((realhurt) * (0.1f + getcorenum("6") / 100f));
                    myhurt(-feixue);
                    UILabel label = eh.GetComponent<UILabel>();
                    label.text = label.text + ",恢复" + feixue + "点血量";
                    updatemyproshow();
                }
                if (mypro.zidannum == 14)
                {
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        bool has = false;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "气灭")
                            {
                                has = true;
                            }
                        }
                        if (!has)
                        {
                            // 气灭 is added once with num 999 and does not stack. The message states
                            // 18% whatever the state.
                            JsonData data = new JsonData();
                            data["nick"] = "气灭";
                            data["num"] = 999;
                            enemya.status.Add(data);
                        }
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "攻击力降低" + 18 + "%";
                    }
                }
                if (mypro.zidannum == 17)
                {
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        bool has = false;
                        int ceng = 0;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "燃烧")
                            {
                                // 燃烧 stacks grow by 1 per hit up to 4. A new entry starts at 1
                                // with num 999.
                                data["ceng"] = int.Parse(data["ceng"].ToString()) + 1;
                                if (int.Parse(data["ceng"].ToString()) > 4)
                                {
                                    data["ceng"] = 4;
                                }
                                ceng = int.Parse(data["ceng"].ToString());
                                has = true;
                            }
                        }
                        if (!has)
                        {
                            JsonData data = new JsonData();
                            data["nick"] = "燃烧";
                            data["num"] = 999;
                            data["ceng"] = 1;
                            ceng = 1;
                            enemya.status.Add(data);
                        }
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "被点燃了" + ceng + "层";
                    }
                }
                if (mypro.zidannum == 18)
                {
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        bool has = false;
                        int ceng = 0;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "指示物")
                            {
                                data["ceng"] = int.Parse(data["ceng"].ToString()) + 1;
                                // 指示物 stacks cap at 3. Reaching 3 sets off an explosion that hits
                                // every enemy, the current target included.
                                if (int.Parse(data["ceng"].ToString()) >= 3)
                                {
                                    data["ceng"] = 3;
                                }
                                ceng = int.Parse(data["ceng"].ToString());
                                has = true;
                            }
                        }
                        if (!has)
                        {
                            JsonData data = new JsonData();
                            data["nick"] = "指示物";
                            data["num"] = 999;
                            data["ceng"] = 1;
                            ceng = 1;
                            enemya.status.Add(data);
                        }
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "被施加了" + ceng + "个指示物";
                        if (ceng >= 3)
                        {
                            for (int a = 0; a < enemyprolist.Count; a++)
                            {
                                Enemypro enemypro = enemyprolist[a];
                                var eh2 = Instantiate(enemymsgm, uilist["战斗消息根"].transform);
                                int defense2 = enemypro.bdef + enemypro.sdef;
                                foreach (JsonData data in enemypro.status)
                                {
                                    if (data["nick"].ToString() == "爆破")
                                    {
                                        int jiangdi = int.Parse(data["ceng"].ToString()) * (5 + getequipnum("22"));
                                        defense2 -= Mathf.FloorToInt(defense2 * (jiangdi / 100f));
                                    }
                                }
                                // Explosion damage starts from atk, which is the value before the
                                // ammo multiplier, the type 2 factor, act and the per-target
                                // buffs. Defense is reduced only by 爆破, no dodge roll is made, and
                                // both shields apply as for a normal hit.
                                int realhurt2 = atk - defense2;
                                if (realhurt2 < 0)
                                {
                                    realhurt2 = 0;
                                }
                                bool haveground2 = true;
                                foreach (JsonData data in enemypro.status)
                                {
                                    if (data["nick"].ToString() == "圣盾")
                                    {
                                        haveground2 = false;
                                    }
                                }
                                foreach (JsonData data in enemypro.status)
                                {
                                    if (data["nick"].ToString() == "黑暗圣盾")
                                    {
                                        realhurt2 = Mathf.FloorToInt(realhurt2 / 2f);
                                    }
                                }
                                if (!haveground2)
                                {
                                    realhurt2 = 0;
                                }
                                enemyhurt(realhurt2, enemypro, 0);
                                eh2.GetComponent<UILabel>().text = "指示物爆炸" + enemypro.nick + "受到" + realhurt2 + "点伤害";
                                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                                // Every enemy's 指示物 stacks are reset to 0, so the next hit on any
                                // of them counts up from 1 again.
                                foreach (JsonData data in enemypro.status)
                                {
                                    if (data["nick"].ToString() == "指示物")
                                    {
                                        data["ceng"] = 0;
                                    }
                                }
                                // The win check runs after each enemy the explosion hits.
                                // StopCoroutine stops a coroutine started by the name enemyatk.
                                if (iswin())
                                {
                                    Invoke("battlesuccess", 1);
                                    StopCoroutine("enemyatk");
                                }
                            }
                        }
                    }
                }
                if (mypro.zidannum == 19)
                {
                    if (enemya.id == 195)
                    {
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "免疫负面效果";
                    }
                    else
                    {
                        bool has = false;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "烟雾")
                            {
                                has = true;
                            }
                        }
                        if (!has)
                        {
                            JsonData data = new JsonData();
                            data["nick"] = "烟雾";
                            data["num"] = 999;
                            enemya.status.Add(data);
                        }
                        // 烟雾 is added once with num 999. The shown reduction is 10 plus
                        // getcorenum("13") percent.
                        Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "命中率降低" + (10 + getcorenum("13")) + "%";
                    }
                }
                // Enemy id 53 strikes back only if it survived. The counter deals its batk minus
                // the player's equipmentDefense, clamped at 0, and can end the battle through
                // myhurt.
                if (enemya.id == 53 && enemya.hp > 0)
                {
                    int realhurt2 = enemya.batk - equipmentDefense;
                    if (realhurt2 < 0)
                    {
                        realhurt2 = 0;
                    }
                    Instantiate(enemymsgm, uilist["战斗消息根"].transform).GetComponent<UILabel>().text = enemya.nick + "进行反击,受到" + realhurt2 + "点伤害";
                    uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                    if (myhurt(realhurt2))
                    {
                        Invoke("battlelose", 1);
                        return;
                    }
                }
                // yuanzhu is the percent chance of an assist attack on the same target after the
                // player's hit.
                if (zhanjipro.yuanzhu > 0)
                {
                    if (Random.Range(0, 100) < zhanjipro.yuanzhu)
                    {
                        var eh2 = Instantiate(enemymsgm, uilist["战斗消息根"].transform);
                        eh2.GetComponent<UILabel>().text = "战机进行了援助攻击";
                        // As with the main shot, a dodge here ends the whole call and skips the
                        // remaining targets and the win check.
                        if (Random.Range(0, 100) < enemya.huibi)
                        {
                            UILabel label = eh2.GetComponent<UILabel>();
                            label.text = label.text + "," + enemya.nick + "躲开了攻击";
                            uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
                            Invoke("reboatk", 0.6f);
                            return;
                        }
                        // The assist uses the target's defense after the ammo 8 and 爆破 reductions
                        // above, but none of the player's multipliers.
                        int yuanzhuhurt = zhanjipro.atk - defense;
                        if (yuanzhuhurt < 0)
                        {
                            yuanzhuhurt = 0;
                        }
                        bool yuanzhubaoji = false;
                        if (Random.Range(0, 100) < zhanjipro.baoji)
                        {
                            yuanzhubaoji = true;
                            // The assist crit multiplies by baoshang percent alone, so baoshang
                            // 150 turns 40 into 60, and a value under 100 lowers the damage.
                            yuanzhuhurt = Mathf.FloorToInt(yuanzhuhurt * (zhanjipro.baoshang / 100f));
                        }
                        bool yuanzhuground = true;
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "圣盾")
                            {
                                yuanzhuground = false;
                            }
                        }
                        foreach (JsonData data in enemya.status)
                        {
                            if (data["nick"].ToString() == "黑暗圣盾")
                            {
                                yuanzhuhurt = Mathf.FloorToInt(yuanzhuhurt / 2f);
                            }
                        }
                        if (!yuanzhuground)
                        {
                            yuanzhuhurt = 0;
                        }
                        enemyhurt(yuanzhuhurt, enemya, 0);
                        if (yuanzhubaoji)
                        {
                            UILabel label = eh2.GetComponent<UILabel>();
                            label.text = label.text + enemya.nick + "受到" + yuanzhuhurt + "点暴击伤害";
                        }
                        else
                        {
                            UILabel label = eh2.GetComponent<UILabel>();
                            label.text = label.text + enemya.nick + "受到" + yuanzhuhurt + "点伤害";
                        }
                    }
                }
                uilist["战斗消息根"].GetComponent<UIGrid>().Reposition();
            }
            // Reached after every target is handled, including when a decoy hit broke the loop. A
            // win schedules battlesuccess and skips reboatk.
            if (iswin())
            {
                Invoke("battlesuccess", 1);
                return;
            }
        }
        // Reached when no one has won, or when support ammo skipped the attack loop. The player's
        // turn then continues through reboatk after 0.1 seconds.
        Invoke("reboatk", 0.1f);
    }
}
