/*
 * Triggers random events from two sources, digging in the factory and searching on day 6, and
 * checks what each choice pays or demands. Random.InitState sets the seed, so the same event and
 * figures come up on every run. Choices are clicked by their place under 事件选项根, so option 0 and
 * option 1 are the first and second buttons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    // Digs until a dig breaks into the cave (one in twenty), sleeping when tired.
    static void dig(Game game)
    {
        // The 200 cap keeps a run from looping forever if the panel never appears.
        for (int i = 0; i < 200 && !game.shown("事件面板"); i++)
        {
            // Sleeps once act drops below 5. The panel is closed after sleeping, so the check on
            // 事件面板 is not met by it.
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
            // Not every cave visit pays iron, so it revisits up to 40 times until option 0 does.
            for (int visit = 0; visit < 40 && !tip.Contains("铁片+2"); visit++)
            {
                EventTests.dig(game);
                // Item 2 is counted before the click so the +2 can be checked.
                int iron = game.items(2);
                tip = game.run("wait 3", "click 事件选项根/0/0");
                if (tip.Contains("铁片+2"))
                {
                    Assert.Equal(iron + 2, game.items(2));
                }
                game.run("closeevent");
            }
            Assert.Contains("铁片+2", tip);
        }
    }

    // A search on day 6 whose seed leads straight to the event that starts with the line.
    static void meet(Game game, int seed, string line)
    {
        // Day and seed together set which event a search meets.
        game.main.mypro.day = 6;
        Random.InitState(seed);
        game.run("tansuo", "wait 2");
        Assert.Equal(line, game.label("事件根/0"));
    }

    [Fact]
    public void EventChoicesPayOrRefuse()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.act = 200;
            meet(game, 356, "流浪绅士拦住了你:");
            // A new game's money is too little for the gentleman's demand, and option 1 turns him
            // away.
            Assert.Contains("提示: 金钱不足", game.run("click 事件选项根/0/0"));
            game.run("click 事件选项根/1/0");
            meet(game, 111, "落难商人的钱包掉在地上,");
            Assert.Equal("里面有6角7分。", game.label("事件根/1"));
            // Taking the wallet sets the money to its 6角7分.
            game.run("click 事件选项根/0/0");
            Assert.Equal("6角7分", game.label("金钱"));
            meet(game, 312, "落难商人的钱包掉在地上,");
            Assert.Equal("里面有9角2分。", game.label("事件根/1"));
            game.run("click 事件选项根/1/0");
            // Paying now leaves 1角7分, so the gentleman takes 5角, and touzi is saved as 1.
            meet(game, 356, "流浪绅士拦住了你:");
            Assert.Contains("提示: 谢了您内！", game.run("click 事件选项根/0/0"));
            Assert.Equal("1角7分", game.label("金钱"));
            Assert.Equal(1, ES3.Load<main.Mypro>("mypro", "auto").touzi);
            meet(game, 289, "废矿里住着一个铁匠:");
            // The smith asks for item 5, then item 6. Even when the attempt fails, both are used
            // up, and zhutie counts the try.
            Assert.Contains("提示: 火药不足", game.run("click 事件选项根/0/0"));
            game.main.additem(5, 1);
            Assert.Contains("提示: 钢块不足", game.run("click 事件选项根/0/0"));
            game.main.additem(6, 1);
            Assert.Contains("提示: 又失败了。。", game.run("click 事件选项根/0/0"));
            Assert.Equal(0, game.items(5) + game.items(6));
            Assert.Equal(1, ES3.Load<main.Mypro>("mypro", "auto").zhutie);
            meet(game, 222, "狐哈哈在卖影妹纪念品:");
            // Five of item 21 buy one red pill, food id 11, leaving none. The panel stays open
            // until option 1 closes it.
            Assert.Contains("提示: 影妹之证不足,拥有*0", game.run("click 事件选项根/0/0"));
            game.main.additem(21, 5);
            Assert.Contains("提示: 获得红色药丸*1,剩余影妹之证* 0", game.run("click 事件选项根/0/0"));
            Assert.Contains(game.main.foodlist, j => j["id"].ToString() == "11");
            Assert.True(game.shown("事件面板"));
            game.run("click 事件选项根/1/0");
            Assert.False(game.shown("事件面板"));
            meet(game, 44, "许愿池里传来一个声音:");
            // Life 3 is refused. At 30, the wish costs 3 life and sets hp to 100.
            game.main.mypro.life = 3;
            Assert.Contains("提示: 生命不足", game.run("click 事件选项根/0/0"));
            game.main.mypro.life = 30;
            game.main.mypro.hp = 10;
            game.run("click 事件选项根/0/0");
            Assert.Equal("生命力:27/30", game.label("生命力"));
            Assert.Equal(100, game.main.mypro.hp);
            Assert.False(game.shown("事件面板"));
        }
    }
}
