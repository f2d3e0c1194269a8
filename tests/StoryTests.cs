/*
 * Plays stories by id and checks what closing them or picking an option does to panels, main's
 * state and the saves, along with continue, sleep, hunger death and going home. Helpers open a
 * story and wait out its lines, read option rows or child counts, and build one string from every
 * saved list. endless() starts a game on the 无尽 difficulty for the tests of that mode.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Child count under a path, used for the lines built so far.
    /// </summary>
    static int count(Game game, string path)
    {
        return game.shell.scene.find(path).transform.childCount;
    }

    // Opens a story from the table and lets it run to its last line.
    static string open(Game game, int id)
    {
        return game.run("createjuben " + id, "wait 5");
    }

    /// <summary>
    /// Keeps only labels whose key has exactly two path parts, giving one option text per row in
    /// order; empty when the story offers no options.
    /// </summary>
    static List<string> rows(Game game)
    {
        return game.shell.labels(game.shell.scene.find("剧本选项根")).Where(l => l.Key.Split('/').Length == 2).Select(l => l.Value).ToList();
    }

    [Fact]
    public void StoryLinesComeOverTimeAndPageAfterNine()
    {
        using (Game game = new Game())
        {
            game.run("clicknewgame", "chosenandu 简单", "wait 0.9");
            Assert.Equal(1, count(game, "剧本面板根"));
            Assert.Contains("剧本面板根/1: 城市一夜之间变成了废墟。", game.run("wait 0.2"));
            game.run("wait 12");
            // A page holds 9 lines; a full page offers the next page, not close.
            Assert.Equal(9, count(game, "剧本面板根"));
            Assert.True(game.shown("剧本下一页"));
            Assert.False(game.shown("剧本关闭"));
            game.run("nextjuben", "wait 1.1");
            Assert.Equal("第一章:废弃小镇", game.label("剧本面板根/1"));
            Assert.False(game.shown("剧本下一页"));
            Assert.True(game.shown("剧本关闭"));
            Assert.Contains("关闭 剧本面板", game.run("closejuben"));
            // Closing story 1 leaves explore count 20 in the autosave and also writes a backup
            // save.
            Assert.True(game.shown("mainbtn/6"));
            Assert.False(game.shown("mainbtn/7"));
            Assert.Equal(20, ES3.Load<main.Mypro>("mypro", "auto").tansuo);
            Assert.True(ES3.FileExists("backup"));
            // With speed on, story 2 shows 2 lines after 0.25 s; closing 0.2 s later hides the
            // panel with 3 lines built.
            Assert.Contains("加速: 加速:开", game.run("jiasujuqing"));
            game.run("createjuben 2", "wait 0.25");
            Assert.Equal(2, count(game, "剧本面板根"));
            game.run("wait 0.2", "closejuben");
            Assert.Equal(3, count(game, "剧本面板根"));
            Assert.False(game.shown("剧本面板"));
        }
    }

    [Fact]
    public void ClosingAStoryActsOnItsType()
    {
        using (Game game = new Game().newgame())
        {
            StoryTests.open(game, 4);
            Assert.Contains("打开 战斗信息面板", game.run("closejuben"));
            Assert.Equal("野狗王", game.label("敌人信息根/0/1"));
            StoryTests.open(game, 14);
            game.run("closejuben");
            Assert.True(game.shown("剧本面板"));
            Assert.Equal("走出地下城,空气里都是辐射的味道。", game.label("剧本面板根/0"));
            Assert.Equal(16, game.main.mypro.jubenid);
            game.main.zhanjipro.hp = 5;
            StoryTests.open(game, 33);
            game.run("closejuben");
            Assert.True(game.shown("mainbtn/7"));
            Assert.True(game.shown("mainbtn/8"));
            Assert.Equal(2000, ES3.Load<int>("zhanjihp", "auto"));
            Assert.Equal(15, ES3.Load<main.Mypro>("mypro", "auto").chapter);
            Assert.Equal("目的地:机械都市", game.label("目的地"));
        }
        // Each ending gets a fresh save through continue, since the ending deletes the autosave;
        // both return home, set PlayerPrefs clear and hide 继续游戏.
        foreach (int ending in new[] { 43, 46 })
        {
            string data;
            using (Game first = new Game().newgame())
            {
                data = first.data;
            }
            using (Game game = new Game(data))
            {
                game.run("clickcontinue");
                StoryTests.open(game, ending);
                string output = game.run("closejuben");
                Assert.Contains("打开 首页", output);
                Assert.Contains("关闭 主页", output);
                Assert.False(ES3.FileExists("auto"));
                Assert.Equal(1, PlayerPrefs.GetInt("clear"));
                Assert.False(game.shown("继续游戏"));
            }
        }
    }

    /// <summary>
    /// Story 13's options give item 7 or 8 with different next lines, option 1 leaving jubenid 15.
    /// Opening story 30 restores hp from 10 to 100 before its two options; story 42's options lead
    /// to different lines.
    /// </summary>
    [Fact]
    public void StoryChoicesLeadOn()
    {
        using (Game game = new Game().newgame())
        {
            StoryTests.open(game, 13);
            Assert.Contains("提示: 获得【回避石】*1", game.run("click 剧本选项根/0/0"));
            Assert.Equal(1, game.items(7));
            Assert.Equal("“我就是个送外卖的。”", game.label("剧本面板根/0"));
            StoryTests.open(game, 13);
            Assert.Contains("提示: 获得【幸运石】*1", game.run("click 剧本选项根/1/0"));
            Assert.Equal(1, game.items(8));
            Assert.Equal(15, game.main.mypro.jubenid);
            game.main.mypro.hp = 10;
            StoryTests.open(game, 30);
            Assert.Equal("血量:100/100", game.label("血量"));
            Assert.Equal(new[] { "给", "不给" }, rows(game));
            game.run("click 剧本选项根/0/0", "wait 2");
            Assert.Equal("老人点点头,带着遗体消失在风雪里。", game.label("剧本面板根/0"));
            StoryTests.open(game, 30);
            game.run("click 剧本选项根/1/0");
            Assert.Equal("“不行,谁知道你是什么人。”", game.label("剧本面板根/0"));
            StoryTests.open(game, 42);
            Assert.Equal(new[] { "正面进攻", "偷偷潜入" }, rows(game));
            game.run("click 剧本选项根/0/0");
            Assert.Equal("李四开着战机撞开了大门!", game.label("剧本面板根/0"));
            StoryTests.open(game, 42);
            game.run("click 剧本选项根/1/0");
            Assert.Equal("李四从通风管道爬了进去。", game.label("剧本面板根/0"));
        }
    }

    /// <summary>
    /// Story 23 offers the places not yet visited; the last two appear one at a time only after the
    /// first four are gone, and once all are visited it offers nothing. Picking one closes the
    /// panel and sets the destination; the first pick saves chapter 9 and the last jubenid 28.
    /// </summary>
    [Fact]
    public void PlacesAreOfferedUntilVisitedAndTheLastTwoAfterTheOthers()
    {
        using (Game game = new Game().newgame())
        {
            StoryTests.open(game, 23);
            Assert.Equal(new[] { "卢浮宫", "圣彼得大教堂", "大英博物馆", "大昭寺" }, rows(game));
            Assert.Contains("关闭 剧本面板", game.run("click 剧本选项根/0/0"));
            Assert.Equal("目的地:卢浮宫", game.label("目的地"));
            Assert.Equal(9, ES3.Load<main.Mypro>("mypro", "auto").chapter);
            foreach (string[] offer in new[] { new[] { "圣彼得大教堂", "大英博物馆", "大昭寺" }, new[] { "大英博物馆", "大昭寺" }, new[] { "大昭寺" }, new[] { "撒哈拉沙漠" }, new[] { "北极冰狱" } })
            {
                StoryTests.open(game, 23);
                Assert.Equal(offer, rows(game));
                game.run("click 剧本选项根/0/0");
            }
            Assert.Equal("目的地:北极冰狱", game.label("目的地"));
            Assert.Equal(28, ES3.Load<main.Mypro>("mypro", "auto").jubenid);
            StoryTests.open(game, 23);
            Assert.Empty(rows(game));
        }
    }

    /// <summary>
    /// saveall writes money 500 to auto, yet revive, story 48 option 0, leaves 0 on screen and in
    /// auto, so the restored values come from a save other than auto.
    /// </summary>
    [Fact]
    public void ReviveRestoresTheBackupAndDeathDeletesTheSave()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.money = 500;
            game.main.saveall("auto");
            StoryTests.open(game, 48);
            Assert.Equal(new[] { "复活", "死亡" }, rows(game));
            Assert.Contains("关闭 剧本面板", game.run("click 剧本选项根/0/0"));
            Assert.Equal("0元", game.label("金钱"));
            Assert.Equal(0, ES3.Load<main.Mypro>("mypro", "auto").money);
            // Story 49's option 1 ends the run: home, no continue, autosave deleted.
            StoryTests.open(game, 49);
            Assert.Contains("打开 首页", game.run("click 剧本选项根/1/0"));
            Assert.False(game.shown("继续游戏"));
            Assert.False(ES3.FileExists("auto"));
        }
    }

    /// <summary>
    /// Sets PlayerPrefs clear so 无尽 can be chosen, starts that difficulty and closes its opening
    /// story; the caller owns and disposes the Game.
    /// </summary>
    static Game endless()
    {
        Game game = new Game();
        PlayerPrefs.SetInt("clear", 1);
        game.run("clicknewgame", "chosenandu 无尽", "wait 5", "closejuben");
        return game;
    }

    /// <summary>
    /// Story 52's option 0 wakes on the main panel with money lost, 777 to 0. Option 1 first asks
    /// for a nick and keeps the save; once named, it uploads PlayerPrefs wujinfloor, here 7,
    /// returns home and deletes the save, and the leaderboard shows the entry.
    /// </summary>
    [Fact]
    public void EndlessDeathWakesOrUploadsTheFloor()
    {
        using (Game game = StoryTests.endless())
        {
            game.main.mypro.money = 777;
            StoryTests.open(game, 52);
            game.run("click 剧本选项根/0/0");
            Assert.Equal(0, game.main.mypro.money);
            Assert.True(game.shown("主页"));
            StoryTests.open(game, 52);
            Assert.Contains("打开 取名面板", game.run("click 剧本选项根/1/0", "wait 1"));
            Assert.True(ES3.FileExists("auto"));
            game.run("type 昵称 李四", "surenick", "wait 1");
            PlayerPrefs.SetInt("wujinfloor", 7);
            Assert.Contains("打开 首页", game.run("click 剧本选项根/1/0", "wait 1"));
            Assert.False(ES3.FileExists("auto"));
            game.run("openphb", "wait 1");
            Assert.Equal("李四", game.label("排行榜根/0/1"));
            Assert.Equal("7", game.label("排行榜根/0/2"));
        }
    }

    /// <summary>
    /// The nick is set up front so option 1 goes straight to the upload; with juben.url pointing
    /// where nothing answers, the upload fails and both the story panel and the save stay.
    /// </summary>
    [Fact]
    public void FailedUploadKeepsTheSave()
    {
        using (Game game = StoryTests.endless())
        {
            PlayerPrefs.SetString("nick", "李四");
            game.shell.scene.juben.url = "http://127.0.0.1:1/";
            StoryTests.open(game, 52);
            Assert.Contains("提示: 上传失败", game.run("click 剧本选项根/1/0", "wait 1"));
            Assert.True(game.shown("剧本面板"));
            Assert.True(ES3.FileExists("auto"));
        }
    }

    /// <summary>
    /// Serialises each list's rows as JSON, lists joined by '|' and rows by ',', then appends
    /// tujianlist, so one string comparison checks every saved list in order.
    /// </summary>
    static string stocks(main m)
    {
        return string.Join("|", new[] { m.itemlist, m.foodlist, m.equiplist, m.shenghuolist, m.battlelist, m.factorylist, m.zidanlist }.Select(l => string.Join(",", l.Select(j => j.ToJson())))) + string.Join(",", m.tujianlist);
    }

    /// <summary>
    /// Rows are added to every list, then story 5 is opened and closed so the state is saved; the
    /// second Game continues from that data.
    /// </summary>
    [Fact]
    public void ContinueRestoresEverySavedList()
    {
        string data, saved;
        using (Game game = new Game().newgame())
        {
            data = game.data;
            main m = game.main;
            m.mypro.money = 1234;
            m.mypro.day = 3;
            m.itemlist.Add(JsonMapper.ToObject("{\"id\":2,\"num\":5}"));
            m.foodlist.Add(JsonMapper.ToObject("{\"id\":1,\"num\":2}"));
            m.equiplist.Add(JsonMapper.ToObject("{\"id\":1,\"lv\":2}"));
            m.shenghuolist.Add(JsonMapper.ToObject("{\"id\":1,\"lv\":1}"));
            m.battlelist.Add(JsonMapper.ToObject("{\"id\":1,\"lv\":1}"));
            m.factorylist.Add(JsonMapper.ToObject("{\"id\":1,\"lv\":1,\"uid\":\"9\"}"));
            m.zidanlist.Add(JsonMapper.ToObject("{\"id\":3,\"num\":30}"));
            m.tujianlist.Add(44);
            StoryTests.open(game, 5);
            game.run("closejuben");
            saved = stocks(m);
        }
        using (Game game = new Game(data))
        {
            Assert.Contains("打开 主页", game.run("clickcontinue"));
            // Money stored as 1234 reads 12元3角4分.
            Assert.Equal("12元3角4分", game.label("金钱"));
            Assert.Equal("天数:3", game.label("天数"));
            // Max hp 120 comes from equipment 1 at lv2, whose +20 the equipment test also shows.
            Assert.Equal("血量:100/120", game.label("血量"));
            Assert.Equal("可探索次数:20", game.label("探索"));
            Assert.Equal("目的地:荒野公路", game.label("目的地"));
            Assert.Equal("距离:25米", game.label("距离"));
            Assert.Equal("难度:简单", game.label("难度显示"));
            Assert.True(game.shown("mainbtn/6"));
            Assert.False(game.shown("mainbtn/7"));
            Assert.Equal(saved, stocks(game.main));
        }
    }

    /// <summary>
    /// Sleep costs 3 food, 30 to 27, gives 30 hp, 50 to 80, refills act and takes a day off each
    /// box counter: the normal box goes from 2 to 1 and the high box finishes, leaving 2 to 5 ammo
    /// rows.
    /// </summary>
    [Fact]
    public void SleepPassesADayAndFinishesTheBoxes()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.mypro.hp = 50;
            game.main.mypro.act = 10;
            game.main.mypro.normalboxday = 2;
            game.main.mypro.highboxday = 1;
            string output = game.run("sleep", "wait 3");
            Assert.Contains("事件根/0: 天数+1,食物-3,血量+30,行动力恢复", output);
            Assert.Equal("天数:1", game.label("天数"));
            Assert.Equal("食物:27/30", game.label("食物"));
            Assert.Equal("血量:80/100", game.label("血量"));
            Assert.Equal("行动力:30/30", game.label("行动力"));
            Assert.Equal("制作中(1)", game.label("普通箱"));
            Assert.Equal("高级箱", game.label("高级箱"));
            Assert.InRange(game.main.zidanlist.Count, 2, 5);
            Assert.Equal(1, ES3.Load<main.Mypro>("mypro", "auto").day);
            // The ammo total is noted so the normal box finishing can be checked as 4 or 5 more
            // rounds; the saved day is still expected to be 1.
            int ammo = game.main.zidanlist.Sum(j => int.Parse(j["num"].ToString()));
            game.run("closeevent", "sleep", "wait 3");
            Assert.Equal("普通箱", game.label("普通箱"));
            Assert.InRange(game.main.zidanlist.Sum(j => int.Parse(j["num"].ToString())), ammo + 4, ammo + 5);
            Assert.Equal(1, ES3.Load<main.Mypro>("mypro", "auto").day);
            // Closing the second event opens a story panel, whose first line the test pins.
            Assert.Contains("打开 剧本面板", game.run("closeevent"));
            Assert.Equal("睡觉会消耗3点食物,恢复血量和行动力。", game.label("剧本面板根/0"));
        }
    }

    /// <summary>
    /// With food 1, sleep empties food and hunger costs 2 life, 30 to 28. With life 3 the next
    /// hungry sleep opens the death story and adds 1 to dienum in the 全局资料 file, which the
    /// death-count label shows.
    /// </summary>
    [Fact]
    public void HungerCostsLifeUntilDeathOpensTheDeathStory()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.food = 1;
            string output = game.run("sleep", "wait 3");
            Assert.Contains("提示: 好饿！！！！！！！！", output);
            Assert.Contains("因为饥饿导致生命-2,生命为0时,游戏失败", output);
            Assert.Equal("生命力:28/30", game.label("生命力"));
            Assert.Equal("食物:0/30", game.label("食物"));
            game.main.mypro.life = 3;
            output = game.run("sleep", "wait 3");
            Assert.Contains("打开 剧本面板", output);
            Assert.Equal("李四饿得走不动了……", game.label("剧本面板根/0"));
            Assert.Equal("李四死亡次数:1", game.label("李四死亡次数"));
            Assert.Equal(1, ES3.Load<main.Mydata>("mydata", "全局资料").dienum);
        }
        // A 无尽 game's death opens a different first line.
        using (Game game = StoryTests.endless())
        {
            game.main.mypro.food = 0;
            game.main.mypro.life = 1;
            game.run("sleep", "wait 3");
            Assert.Equal("李四倒下了……", game.label("剧本面板根/0"));
        }
    }

    /// <summary>
    /// Going home mid-dig stops the dig: the progress bar keeps its part-filled value through 2
    /// more seconds, and continue is offered.
    /// </summary>
    [Fact]
    public void GoingHomeStopsDiggingAndOffersContinue()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(2);
            game.run("openfactory", "normalwakuang", "wait 0.2");
            UIProgressBar bar = game.shell.scene.find("普通挖矿").GetComponent<UIProgressBar>();
            string output = game.run("gomain");
            Assert.Contains("打开 首页", output);
            Assert.Contains("关闭 主页", output);
            Assert.True(game.shown("继续游戏"));
            float value = bar.value;
            game.run("wait 2");
            Assert.True(value > 0f);
            Assert.Equal(value, bar.value);
        }
    }
}
