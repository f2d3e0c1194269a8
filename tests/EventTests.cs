using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    static int count(Game game, int id)
    {
        return game.main.itemlist.Where(j => j["id"].ToString() == id.ToString()).Sum(j => int.Parse(j["num"].ToString()));
    }

    // Digs until a dig breaks into the cave (one in twenty), sleeping when tired.
    static void dig(Game game)
    {
        for (int i = 0; i < 200 && !game.shown("事件面板"); i++)
        {
            if (game.main.mypro.act < 5)
            {
                game.run("sleep", "wait 3", "closeevent");
            }
            game.run("normalwakuang", "wait 2");
        }
    }

    [Fact]
    public void CaveLeftPathGivesIronPlates()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(7);
            game.run("openfactory");
            string tip = "";
            for (int visit = 0; visit < 40 && !tip.Contains("铁片+2"); visit++)
            {
                EventTests.dig(game);
                int iron = count(game, 2);
                tip = game.run("wait 3", "click 事件选项根/0/0");
                if (tip.Contains("铁片+2"))
                {
                    Assert.Equal(iron + 2, count(game, 2));
                }
                game.run("closeevent");
            }
            Assert.Contains("铁片+2", tip);
        }
    }
}
