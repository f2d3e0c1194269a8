using UnityEngine;
using Xunit;

public class AdTests
{
    [Fact]
    public void WatchedAdsGiveTheHighBoxAndTheHighDig()
    {
        using (Game game = new Game().newgame())
        {
            string output = game.run("opencore", "highboxadv");
            Assert.Contains("提示: 开始为期5天的制作", output);
            Assert.Equal("制作中(5)", game.label("高级箱"));
            int act = game.main.mypro.act;
            game.run("openfactory", "gaojiwakuang");
            Assert.True(game.shown("高级挖矿提示面板"));
            game.run("gaojiwakuanglookadv", "wait 3");
            Assert.False(game.shown("高级挖矿提示面板"));
            Assert.Equal(act - 5, game.main.mypro.act);
            Assert.Equal(1, game.main.mypro.gaojiwaikuangnum);
            // A tapped ad gives the same, through the SDK's click callback.
            Assert.Contains("提示: 开始为期5天的制作", game.run("OnAdClick YOUR_HIGHBOX_SCENE_ID"));
            Assert.Equal(1, PlayerPrefs.GetInt("highboxzige"));
            game.run("OnAdClick YOUR_MINING_SCENE_ID", "wait 3");
            Assert.Equal(act - 10, game.main.mypro.act);
            Assert.Equal(2, game.main.mypro.gaojiwaikuangnum);
            // The tapped ad then closes, watched to the end: that same ad gives no second dig.
            game.run("gaojiwakuanglookadv", "wait 3");
            Assert.Equal(act - 10, game.main.mypro.act);
            Assert.Equal(2, game.main.mypro.gaojiwaikuangnum);
        }
    }
}
