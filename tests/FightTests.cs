/*
 * Runs scripted fights against enemies chosen by id and reads the battle log that each command
 * returns. A turn is played by pressing attack, setting the aim cursor and releasing, so the
 * cursor's x decides between a miss, a hit and a critical. Fixed seeds make damage and enemy
 * skills repeat. Stats, bullets and status entries are set on game.main before a fight, and ES3
 * reads show what is saved and when. Helper loops are capped, so a fight that never ends still
 * lets the test finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

public class FightTests
{
    // Shoots turn after turn, as a player taps and lets go, until the fight is over.
    static string fight(Game game)
    {
        string log = "";
        // Stops after 60 turns or once 战斗关闭 shows, and the log keeps every turn.
        for (int i = 0; i < 60 && !game.shown("战斗关闭"); i++)
        {
            log += game.run("attack", "shootup", "wait 3");
        }
        return log;
    }

    [Fact]
    public void PoisonedEnemyFightsOnUntilItFalls()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(3);
            // A stack of 30 of bullet 3, loaded by setting zidannum to its id.
            game.main.zidanlist.Add(JsonMapper.ToObject("{\"id\":3,\"num\":30}"));
            game.main.mypro.zidannum = 3;
            game.run("initenemy 1");
            string log = FightTests.fight(game);
            Assert.Contains("野狗受到中毒伤害", log);
            Assert.Contains("野狗进行攻击", log);
            Assert.Contains("战斗胜利", log);
            Assert.True(game.main.mypro.hp > 0);
        }
    }

    [Fact]
    public void EnemySkillPoisonsThePlayerUntilTheFightIsLost()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.run("initenemy 11");
            string log = FightTests.fight(game);
            Assert.Contains("丧尸医生使用了中毒", log);
            Assert.Contains("受到中毒伤害", log);
            Assert.Contains("战斗失败", log);
            // Losing takes 2 from a new game's 30 life.
            Assert.Equal(28, game.main.mypro.life);
        }
    }

    [Fact]
    public void SmokeMakesTheEnemyHitMiss()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(5);
            game.main.zidanlist.Add(JsonMapper.ToObject("{\"id\":19,\"num\":60}"));
            game.main.mypro.zidannum = 19;
            // With this much hp the player survives all 40 turns, and the loop runs all 40 without
            // checking whether the fight ended.
            game.main.mypro.bhp = game.main.mypro.hp = 100000;
            game.run("initenemy 31");
            string log = "";
            for (int i = 0; i < 40; i++)
            {
                log += game.run("attack", "shootup", "wait 3");
            }
            Assert.Contains("圣骑士命中率降低10%", log);
            Assert.Contains("圣骑士攻击未命中", log);
            // After the 40 turns, the player's status list holds no 烟雾 entry.
            Assert.DoesNotContain(game.main.mypro.status, s => s["nick"].ToString() == "烟雾");
        }
    }

    // Presses attack and lets go with the aim cursor at x, then lets the turn play out.
    static string shoot(Game game, int x)
    {
        string log = game.run("attack");
        // The cursor is placed between the press and the release, so the shot uses this x.
        game.shell.scene.find("瞄准/0/1").transform.localPosition = new Vector3(x, 0, 0);
        return log + game.run("shootup", "wait 3");
    }

    static void bullet(Game game, int id, int num)
    {
        game.main.zidanlist.Add(JsonMapper.ToObject("{\"id\":" + id + ",\"num\":" + num + "}"));
        // Setting zidannum to the id loads the new stack.
        game.main.mypro.zidannum = id;
    }

    static string until(Game game, int x, string text)
    {
        string log = "";
        for (int i = 0; i < 30 && !log.Contains(text); i++)
        {
            // log is replaced each turn, so the result is only the turn whose message held the
            // text, for the caller to check further.
            log = FightTests.shoot(game, x);
        }
        Assert.Contains(text, log);
        return log;
    }

    [Fact]
    public void AimCursorMissesHitsOrCrits()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            FightTests.bullet(game, 2, 10);
            game.run("initenemy 1");
            // At 190 the shot misses. The count stays at 10 and the dog stays at 24/24.
            string log = FightTests.shoot(game, 190);
            Assert.Contains("眼睛一歪，子弹不在，未击中目标", log);
            Assert.Contains("野狗进行攻击,李四受到4点伤害", log);
            Assert.Equal("射击(10)", game.label("攻击"));
            Assert.Equal("血量:24/24", game.label("敌人信息根/0/0"));
            // At 185 it hits for 11, so 24 − 11 leaves 13, and one bullet is spent.
            log = FightTests.shoot(game, 185);
            Assert.Contains("野狗受到11点伤害", log);
            Assert.Equal("射击(9)", game.label("攻击"));
            Assert.Equal("血量:13/24", game.label("敌人信息根/0/0"));
            // At 28 the hit is critical, and its 14 exceeds the 13 left.
            log = FightTests.shoot(game, 28);
            Assert.Contains("会心！", log);
            Assert.Contains("野狗受到14点伤害", log);
            Assert.Contains("战斗胜利", log);
        }
    }

    [Fact]
    public void RobotAttacksWhenUnlockedAndTakesHitsInEscortMode()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.run("initenemy 1");
            // rebolock is set in a new game, so the robot stays out until it is cleared.
            Assert.DoesNotContain("战机", FightTests.shoot(game, 250));
            game.main.mypro.rebolock = false;
            // The robot's 9 takes 24 to 15. The player's own shot at 250 adds nothing.
            Assert.Contains("战机进行了攻击野狗受到9点伤害", FightTests.shoot(game, 250));
            Assert.Equal("血量:15/24", game.label("敌人信息根/0/0"));
            // With rebomode 1 the robot stops attacking and takes the enemy's 4 itself, falling
            // from 100 to 96, while the player's hp is unchanged.
            game.main.mypro.rebomode = 1;
            int hp = game.main.mypro.hp;
            string log = FightTests.shoot(game, 250);
            Assert.DoesNotContain("战机进行了攻击", log);
            Assert.Contains("野狗进行攻击,战机受到4点伤害,当前血量:96", log);
            Assert.Equal(hp, game.main.mypro.hp);
        }
    }

    [Fact]
    public void SwitchingBulletsAndAbsorbingSoul()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.zidanlist.Add(JsonMapper.ToObject("{\"id\":2,\"num\":10}"));
            game.run("initenemy 1");
            // Against the dog there are no absorb uses.
            Assert.Contains("提示: 次数不足", game.run("xishou"));
            game.run("changebullet");
            Assert.True(game.shown("切换面板"));
            // Row 0 is the loaded bullet, and row 1 is the added stack of 10.
            Assert.Equal("已装填", game.label("切换根/0/3"));
            Assert.Equal("数量:10", game.label("切换根/1/4"));
            game.run("closeqiehuan");
            Assert.True(game.shown("战斗主面板"));
            // Button 3 of row 1 loads that stack, closes the panel and saves zidannum 2.
            game.run("changebullet", "click 切换根/1/3");
            Assert.False(game.shown("切换面板"));
            Assert.Equal("射击(10)", game.label("攻击"));
            Assert.Equal(2, ES3.Load<main.Mypro>("mypro", "auto").zidannum);
            // With chapter 3, enemy 55 offers two absorbs. One is spent, the log quotes
            // mypro.soul, and the enemy still attacks that turn.
            game.main.mypro.chapter = 3;
            game.run("initenemy 55");
            Assert.Equal("吸收(2)", game.label("吸收"));
            string log = game.run("xishou", "wait 3");
            Assert.Equal("吸收(1)", game.label("吸收"));
            Assert.Contains("吸收了" + game.main.mypro.soul + "点灵能", log);
            Assert.Contains("法老王进行攻击", log);
        }
    }

    [Fact]
    public void FleeingFailsThenSucceedsButNotFromABoss()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(3);
            game.run("initenemy 44");
            // Enemy 44 shows a 0% chance and refuses flight.
            Assert.Equal("逃跑0%", game.label("逃跑"));
            Assert.Contains("提示: 不能逃跑", game.run("mytaopao"));
            game.run("initenemy 1");
            string log = game.run("mytaopao", "wait 3");
            // A failed flight hands the enemy its turn, and afterwards the label reads 70%.
            Assert.Contains("逃跑失败", log);
            Assert.Contains("野狗进行攻击", log);
            Assert.Equal("逃跑70%", game.label("逃跑"));
            log = game.run("mytaopao", "wait 3");
            Assert.Contains("逃跑成功", log);
            Assert.True(game.shown("战斗关闭"));
            // Fleeing costs no life.
            Assert.Equal(30, game.main.mypro.life);
        }
    }

    [Fact]
    public void WinsDropTheirLootAndClosingSaves()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            // With 1000 batk one hit is enough, so the miss at 190 and the kill at 100 take one
            // shot each.
            game.main.mypro.batk = 1000;
            game.run("initenemy 2");
            Assert.Contains("眼睛一歪", FightTests.shoot(game, 190));
            string log = FightTests.shoot(game, 100);
            Assert.True(game.main.mypro.money > 0);
            Assert.Contains("战斗胜利,获得" + game.main.moneychange(game.main.mypro.money), log);
            // The win's money stays only in memory until battleclose saves it.
            Assert.Equal(0, ES3.Load<main.Mypro>("mypro", "auto").money);
            game.run("battleclose");
            Assert.Equal(game.main.mypro.money, ES3.Load<main.Mypro>("mypro", "auto").money);
            // Each string holds the enemy id, the name in the win message and the save key of the
            // list the drop lands in. lists matches it by index.
            string[] drops = { "1 【粗布】 itemlist", "3 【树果】 foodlist", "11 【毒弹】 zidanlist" };
            List<JsonData>[] lists = { game.main.itemlist, game.main.foodlist, game.main.zidanlist };
            for (int i = 0; i < 3; i++)
            {
                string[] drop = drops[i].Split(' ');
                game.run("initenemy " + drop[0]);
                log = FightTests.shoot(game, 100);
                Assert.Contains("战斗胜利,获得" + drop[1] + "*" + lists[i].Last()["num"], log);
                game.run("battleclose");
                // Saved lists hold each entry as its JSON text, so the newest saved entry must
                // equal the last one in memory.
                Assert.Equal(lists[i].Last().ToJson(), ES3.Load<List<string>>(drop[2], "auto").Last());
            }
        }
    }

    [Fact]
    public void ClosingALostFightLeavesOneHpAndSaves()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.mypro.hp = 3;
            game.run("initenemy 1");
            // 3 hp cannot take the dog's 4, and the loss costs 2 life.
            Assert.Contains("战斗失败,生命-2", FightTests.shoot(game, 250));
            // Closing a lost fight leaves hp at 1 of 100 and saves it together with 28 life.
            game.run("battleclose");
            Assert.False(game.shown("战斗信息面板"));
            Assert.Equal("血量:1/100", game.label("血量"));
            Assert.Equal(1, ES3.Load<main.Mypro>("mypro", "auto").hp);
            Assert.Equal(28, ES3.Load<main.Mypro>("mypro", "auto").life);
        }
    }

    [Fact]
    public void DamageTakesDefenceCritsShieldsAndFreezing()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.mypro.batk = 100;
            // ebaoji -1 keeps every hit plain until it is raised to 100.
            game.main.mypro.ebaoji = -1;
            game.main.mypro.bhp = game.main.mypro.hp = 100000;
            game.run("initenemy 77");
            // Against 77, the same batk does 64 at x 100 and 89 at x 0.
            Assert.Contains("总部守卫受到64点伤害", FightTests.shoot(game, 100));
            Assert.Contains("总部守卫受到89点伤害", FightTests.shoot(game, 0));
            // ebaoji 100 with ebaoshang 50 turns the 64 at x 100 into a 164 critical.
            game.main.mypro.ebaoji = 100;
            game.main.mypro.ebaoshang = 50;
            Assert.Contains("总部守卫受到164点暴击伤害", FightTests.shoot(game, 100));
            game.main.mypro.ebaoji = -1;
            game.run("initenemy 31");
            // Shots at 250 leave 圣骑士 at its full 150 while waiting for 圣盾. Afterwards a shot at
            // 100 still leaves it at 150/150.
            FightTests.until(game, 250, "圣骑士使用了圣盾");
            FightTests.shoot(game, 100);
            Assert.Equal("血量:150/150", game.label("敌人信息根/0/0"));
            game.run("initenemy 60");
            // Under 黑暗圣盾, 35 still gets through.
            FightTests.until(game, 250, "暗影使用了黑暗圣盾");
            Assert.Contains("暗影受到35点伤害", FightTests.shoot(game, 100));
            // Bullet 2 lets the count show whether a frozen turn fires. It stays at 10, and 冰霜巨人
            // stays at 240/240.
            FightTests.bullet(game, 2, 10);
            game.run("initenemy 38");
            FightTests.until(game, 250, "冰霜巨人使用了冰冻");
            Assert.Contains("冰冻了，不能动", FightTests.shoot(game, 100));
            Assert.Equal("射击(10)", game.label("攻击"));
            Assert.Equal("血量:240/240", game.label("敌人信息根/0/0"));
        }
    }

    // The damage that a shot's message gives the enemy.
    static int hurt(string log, string nick)
    {
        // Takes the first number in nick受到…点伤害. When the log has no such line, int.Parse throws
        // and the test fails.
        return int.Parse(Regex.Match(log, nick + "受到(\\d+)点伤害").Groups[1].Value);
    }

    [Fact]
    public void EachTargetOfAShotTakesTheBuffOnceAndADeathEffectOnTheLeaderHolds()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(3);
            game.main.mypro.batk = 60;
            game.main.mypro.ebaoji = -1;
            game.main.mypro.bhp = game.main.mypro.hp = 100000;
            // Bullet 4's shot reaches both 悉达多 and 耶稣 of group 63, so one log carries two damage
            // lines.
            FightTests.bullet(game, 4, 10);
            game.run("initenemy 63");
            string log = FightTests.shoot(game, 100);
            // Adding 攻击强化 must keep this gap unchanged. A buff applied twice to one target would
            // widen it.
            int gap = FightTests.hurt(log, "悉达多") - FightTests.hurt(log, "耶稣");
            game.main.mypro.status.Add(JsonMapper.ToObject("{\"nick\":\"攻击强化\",\"num\":6}"));
            log = FightTests.shoot(game, 100);
            Assert.Equal(gap, FightTests.hurt(log, "悉达多") - FightTests.hurt(log, "耶稣"));
            game.main.mypro.batk = 100000;
            // With 100000 batk the first hit on 188 kills it, but 浴火重生 restores it to full. Only
            // the second shot wins.
            game.run("initenemy 188");
            string full = game.label("敌人信息根/0/0");
            log = FightTests.shoot(game, 100);
            Assert.Contains("浴火重生", log);
            Assert.DoesNotContain("战斗胜利", log);
            Assert.Equal(full, game.label("敌人信息根/0/0"));
            Assert.Contains("战斗胜利", FightTests.shoot(game, 100));
        }
    }

    [Fact]
    public void EnemyTurnParalysisFleeingAndImmunity()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.mypro.bhp = game.main.mypro.hp = 100000;
            // Bullet 5 paralyses 雪山狮子, which then skips its attack.
            FightTests.bullet(game, 5, 60);
            game.run("initenemy 33");
            string log = FightTests.until(game, 100, "雪山狮子麻痹了，不能动");
            Assert.DoesNotContain("雪山狮子进行攻击", log);
            game.run("initenemy 8");
            // With shots at 250, 小偷 gets away and the fight closes. With bullet 6 fired at 100,
            // its flight fails and the fight goes on.
            log = FightTests.until(game, 250, "小偷使用了逃跑");
            Assert.Contains("逃跑成功", log);
            Assert.True(game.shown("战斗关闭"));
            FightTests.bullet(game, 6, 30);
            game.run("initenemy 8");
            log = FightTests.until(game, 100, "小偷使用了逃跑");
            Assert.Contains("但逃跑失败", log);
            Assert.False(game.shown("战斗关闭"));
            // Bullet 15 makes 李四 immune, so 中毒 never enters the status list.
            FightTests.bullet(game, 15, 30);
            game.run("initenemy 11");
            log = FightTests.until(game, 100, "丧尸医生使用了中毒");
            Assert.Contains("丧尸医生使用了中毒,但李四免疫了", log);
            Assert.DoesNotContain(game.main.mypro.status, s => s["nick"].ToString() == "中毒");
        }
    }

    [Fact]
    public void FoughtEnemiesFillTheCompendiumWithScaledStats()
    {
        using (Game game = new Game())
        {
            // A fresh game started through the menu on 普通, rather than through newgame.
            game.run("clicknewgame", "chosenandu 普通", "wait 20", "nextjuben", "wait 5", "closejuben");
            game.run("initenemy 1", "initenemy 55", "initenemy 1");
            // Fighting 55 also records 54, and the second fight with 1 adds no duplicate.
            Assert.Equal(new List<int> { 1, 54, 55 }, ES3.Load<List<int>>("tujianlist", "auto"));
            game.run("opentujian");
            Assert.True(game.shown("图鉴面板"));
            Assert.Equal(3, game.shell.scene.find("图鉴根").transform.childCount);
            Assert.Equal("野狗", game.label("图鉴根/0/0"));
            // 野狗 shows 血量 36 here, against the 24 seen in fights after newgame.
            Assert.Equal("力量:13", game.label("图鉴根/0/1"));
            Assert.Equal("血量:36", game.label("图鉴根/0/3"));
            Assert.Equal("木乃伊祭司", game.label("图鉴根/1/0"));
            Assert.Equal("防御:22", game.label("图鉴根/1/2"));
        }
    }
}
