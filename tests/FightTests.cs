using LitJson;
using UnityEngine;
using Xunit;

public class FightTests
{
    // Shoots turn after turn, as a player taps and lets go, until the fight is over.
    static string fight(Game game)
    {
        string log = "";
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
            game.main.mypro.bhp = game.main.mypro.hp = 100000;
            game.run("initenemy 31");
            string log = "";
            for (int i = 0; i < 40; i++)
            {
                log += game.run("attack", "shootup", "wait 3");
            }
            Assert.Contains("圣骑士命中率降低10%", log);
            Assert.Contains("圣骑士攻击未命中", log);
            Assert.DoesNotContain(game.main.mypro.status, s => s["nick"].ToString() == "烟雾");
        }
    }
}
