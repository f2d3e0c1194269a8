/*
 * Checks the home screen and the start of a new game, carrying game.data from one Game into a
 * second to see what a later launch finds.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void HomeShowsContinueOnlyWithAnAutosave()
    {
        string data;
        using (Game game = new Game())
        {
            data = game.data;
            Assert.True(game.shown("首页"));
            Assert.False(game.shown("继续游戏"));
            Assert.Equal("李四死亡次数:0", game.label("李四死亡次数"));
            Assert.Equal("音效:开", game.label("yinxiao"));
            game.newgame();
        }
        // The second Game gets the first one's data and finds the autosave newgame wrote, so 继续游戏
        // shows.
        using (Game again = new Game(data))
        {
            Assert.True(again.shown("继续游戏"));
            Assert.False(again.shown("主页"));
        }
    }

    [Fact]
    public void NewGameOpensStoryOneAndAsksBeforeDroppingASave()
    {
        using (Game game = new Game())
        {
            string output = game.run("clicknewgame");
            Assert.Contains("打开 难度", output);
            // Without PlayerPrefs clear set, 无尽 stays hidden.
            Assert.False(game.shown("无尽"));
            game.run("chosenandu 简单", "wait 20");
            Assert.True(game.shown("剧本面板"));
            Assert.Equal("2050年,一场流星雨之后,异兽出现了。", game.label("剧本面板根/0"));
            Assert.Equal("血量:100/100", game.label("血量"));
            Assert.Equal("难度:简单", game.label("难度显示"));
            game.run("nextjuben", "wait 5", "closejuben", "gomain");
            // With a save present, a new game asks first; clickjianchi goes on to the difficulty
            // panel and deletes the autosave.
            output = game.run("clicknewgame");
            Assert.Contains("打开 新游戏提示", output);
            output = game.run("clickjianchi");
            Assert.Contains("打开 难度", output);
            Assert.False(ES3.FileExists("auto"));
        }
    }
}
