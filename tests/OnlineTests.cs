/*
 * Covers gift codes, the leaderboard with nicknames, achievements with their titles, and
 * screenshot files written on a key press. Game is built with a table of codes its server accepts,
 * and the leaderboard tests also post to that server directly to seed other players. Steps that
 * wait on a reply are followed by a wait so the answer is handled before the assertions read
 * prompts, PlayerPrefs or the save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class GiftCodeTests
{
    [Fact]
    public void GiftCodeGivesItsPackOnce()
    {
        // The table maps each code the server accepts to a pack kind; tplb-1 gives a tplb pack.
        using (Game game = new Game(codes: new Dictionary<string, string> { { "tplb-1", "tplb" } }).newgame())
        {
            Assert.Contains("打开 礼包面板", game.run("openlibao"));
            Assert.Contains("提示: 礼包码为空", game.run("sendjihuoma"));
            // Counts are read first so the gain is checked as a difference, whatever a new game
            // starts with.
            int iron = game.items(2), stone = game.items(7);
            // wait 1 lets the reply arrive; the pack adds 20 of item 2 and 1 of item 7.
            Assert.Contains("提示: 获得铁片*20，回避石*1", game.run("type 礼包码 tplb-1", "sendjihuoma", "wait 1"));
            Assert.Equal(iron + 20, game.items(2));
            Assert.Equal(stone + 1, game.items(7));
            // The autosave holds each item row as a JSON string, so the new count must appear
            // there too.
            Assert.Contains("{\"id\":2,\"num\":" + (iron + 20) + "}", ES3.Load<List<string>>("itemlist", "auto"));
            // A used code is a wrong code: the server answers result 1 and nothing is given.
            Assert.Contains("提示: 无此码", game.run("sendjihuoma", "wait 1"));
            Assert.Equal(iron + 20, game.items(2));
        }
    }

    /// <summary>
    /// At nandu 2 a tplb pack is refused and nothing is given; sblb-1 sets PlayerPrefs sblb. At
    /// nandu 4 the field, still holding sblb-1, is sent again and the nandu refusal is expected.
    /// adv-1 sets PlayerPrefs adv.
    /// </summary>
    [Fact]
    public void GiftCodesFollowTheDifficulty()
    {
        Dictionary<string, string> codes = new Dictionary<string, string> { { "tplb-1", "tplb" }, { "sblb-1", "sblb" }, { "adv-1", "adv" } };
        using (Game game = new Game(codes: codes).newgame())
        {
            game.main.mydata.nandu = 2;
            int iron = game.items(2);
            Assert.Contains("提示: 非简单模式下无法使用素材礼包", game.run("openlibao", "type 礼包码 tplb-1", "sendjihuoma", "wait 1"));
            Assert.Equal(iron, game.items(2));
            Assert.Contains("提示: 开启单局双倍", game.run("type 礼包码 sblb-1", "sendjihuoma", "wait 1"));
            Assert.Equal(1, PlayerPrefs.GetInt("sblb"));
            game.main.mydata.nandu = 4;
            Assert.Contains("提示: 无尽模式无法使用双倍礼包", game.run("sendjihuoma", "wait 1"));
            Assert.Contains("提示: 广告已去除", game.run("type 礼包码 adv-1", "sendjihuoma", "wait 1"));
            Assert.Equal(1, PlayerPrefs.GetInt("adv"));
        }
    }
}

public class LeaderboardTests
{
    /// <summary>
    /// Posts straight to the test server's page, bypassing the game, to seed another player's nick
    /// and floor; floor is left out for a nick-only post. Blocking on Result keeps order with the
    /// steps after it, and a non-success status throws, failing the test.
    /// </summary>
    static void post(Game game, string page, string nick, string floor = null)
    {
        Dictionary<string, string> form = new Dictionary<string, string> { { "nick", nick } };
        if (floor != null)
        {
            form["floor"] = floor;
        }
        new HttpClient().PostAsync(game.server.url + page, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
    }

    [Fact]
    public void SleepingUploadsTheFloorToTheLeaderboard()
    {
        using (Game game = new Game())
        {
            // clear is set before the new game so the 无尽 difficulty can be chosen.
            PlayerPrefs.SetInt("clear", 1);
            game.run("clicknewgame", "chosenandu 无尽", "wait 10", "closejuben");
            // Seeds another player at floor 9, so the player's own entry must rank below it.
            post(game, "savefloor.php", "李四", "9");
            game.run("openphb", "wait 1");
            Assert.Equal(new[] { "1", "李四", "9" }, new[] { game.label("排行榜根/0"), game.label("排行榜根/0/1"), game.label("排行榜根/0/2") });
            Assert.Equal("未上传分数", game.label("我的排名/1"));
            // Story 52's option 1 uploads PlayerPrefs wujinfloor; with no nick yet it opens the
            // naming panel instead.
            PlayerPrefs.SetInt("wujinfloor", 7);
            game.run("createjuben 52", "wait 10");
            Assert.Contains("打开 取名面板", game.run("click 剧本选项根/1/0"));
            string output = game.run("type 昵称 张三", "surenick", "wait 1");
            Assert.Contains("提示: 取名成功", output);
            Assert.Contains("关闭 取名面板", output);
            game.run("openphb", "wait 1");
            Assert.Equal("张三", game.label("我的排名/1"));
            // Named but not uploaded, the rank row reads 50名以外.
            Assert.Equal("50名以外", game.label("我的排名/2"));
            // With a nick set, the same option uploads, ends the run and deletes the autosave.
            output = game.run("click 剧本选项根/1/0", "wait 1");
            Assert.Contains("关闭 剧本面板", output);
            Assert.Contains("打开 首页", output);
            Assert.False(ES3.FileExists("auto"));
            game.run("openphb", "wait 1");
            // Ranks go by floor, higher first: the seeded 9 keeps rank 1, the uploaded 7 is rank
            // 2, and the player's rank row shows 7.
            Assert.Equal(new[] { "2", "张三", "7" }, new[] { game.label("排行榜根/1"), game.label("排行榜根/1/1"), game.label("排行榜根/1/2") });
            Assert.Equal("李四", game.label("排行榜根/0/1"));
            Assert.Equal("7", game.label("我的排名/2"));
        }
    }

    /// <summary>
    /// A nick is registered on the server first so the taken-name check has something to match.
    /// Empty, 9-character and taken nicks are each refused without storing PlayerPrefs nick;
    /// exactly 8 characters is accepted.
    /// </summary>
    [Fact]
    public void NicknameMustBeShortAndFree()
    {
        using (Game game = new Game())
        {
            post(game, "savenick.php", "李四");
            Assert.Contains("提示: 输入昵称", game.run("surenick", "wait 1"));
            Assert.Contains("提示: 昵称不可大于8位", game.run("type 昵称 一二三四五六七八九", "surenick", "wait 1"));
            Assert.Contains("提示: 该昵称已存在", game.run("type 昵称 李四", "surenick", "wait 1"));
            Assert.Equal("", PlayerPrefs.GetString("nick"));
            Assert.Contains("提示: 取名成功", game.run("type 昵称 一二三四五六七八", "surenick", "wait 1"));
            Assert.Equal("一二三四五六七八", PlayerPrefs.GetString("nick"));
        }
    }
}

public class AchievementTests
{
    /// <summary>
    /// Seed 1 and 50000 money let one dig finish within 2 s and meet achievement 4, which a second
    /// dig does not announce again. PlayerPrefs cj&lt;id&gt; holds progress: cj4 is 1 and cj10
    /// counts the 2 digs.
    /// </summary>
    [Fact]
    public void RichDiggerEarnsAnAchievementOnce()
    {
        using (Game game = new Game().newgame())
        {
            UnityEngine.Random.InitState(1);
            game.main.mypro.money = 50000;
            string output = game.run("openfactory", "normalwakuang", "wait 2");
            Assert.Contains("提示: 达成成就:小富翁", output);
            Assert.DoesNotContain("达成成就", game.run("normalwakuang", "wait 2"));
            Assert.Equal(1, PlayerPrefs.GetInt("cj4"));
            Assert.Equal(2, PlayerPrefs.GetInt("cj10"));
            Assert.Contains("打开 成就面板", game.run("openchengjiu"));
            Assert.Equal("小富翁", game.label("成就根/3/0"));
            // Bars show progress over target, row 9 being 2/100 = 0.02; of 2800 points only 100
            // are earned.
            Assert.Equal(1f, game.bar("成就根/3/3"));
            Assert.Equal("挖矿100次", game.label("成就根/9/1"));
            Assert.Equal("成就点:200", game.label("成就根/9/2"));
            Assert.Equal(0.02f, game.bar("成就根/9/3"));
            Assert.Equal("成就之路:100/2800", game.label("成就总数"));
            Assert.Equal("新手上路", game.label("称号"));
            Assert.Contains("关闭 成就面板", game.run("closechengjiu"));
        }
    }

    /// <summary>
    /// Sets cj&lt;id&gt; to each achievement's target num from chengjiuolist, indexed by id-1,
    /// group by group. Groups add up, so each title is checked against a larger share of points,
    /// and after all 14 the total reads 2800/2800.
    /// </summary>
    [Fact]
    public void TitleFollowsTheShareOfPoints()
    {
        using (Game game = new Game())
        {
            int[][] reached = { new[] { 12, 5, 6 }, new[] { 3 }, new[] { 2, 10 }, new[] { 11, 13, 1 }, new[] { 4, 7, 8, 9, 14 } };
            string[] titles = { "新手上路Ⅱ", "游戏大师", "游戏大师Ⅱ", "大玩家", "未来战士" };
            for (int i = 0; i < titles.Length; i++)
            {
                foreach (int id in reached[i])
                {
                    PlayerPrefs.SetInt("cj" + id, int.Parse(game.main.chengjiuolist[id - 1]["num"].ToString()));
                }
                game.run("openchengjiu");
                Assert.Equal(titles[i], game.label("称号"));
            }
            Assert.Equal("成就之路:2800/2800", game.label("成就总数"));
        }
    }
}

public class ScreenshotTests
{
    /// <summary>
    /// Key A writes numbered screenshots, 4800 then 4801, in the working folder. The first is
    /// checked absent beforehand so a leftover file cannot pass the test, and both are deleted in
    /// finally even when an assertion fails.
    /// </summary>
    [Fact]
    public void KeyAWritesNumberedScreenshots()
    {
        string[] files = { "截图4800.png", "截图4801.png" };
        Assert.False(File.Exists(files[0]));
        using (Game game = new Game())
        {
            try
            {
                game.run("key A", "wait 1", "key A");
                Assert.True(File.Exists(files[0]));
                Assert.True(File.Exists(files[1]));
            }
            finally
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }
    }
}
