/*
 * Plays the game's world loop through a Game harness and checks both the visible labels and the
 * data saved through ES3. Each test builds a Game, reseeds Unity's Random so that drops, events
 * and dig results repeat on every run, sends command strings through run, and reads the text it
 * returns, label text, panel visibility and bar fill. Together the tests cover moving, searching,
 * chapter and endless endings, the factory, and both kinds of digging.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void MovingOnCostsActAndAMeterAndDrops()
    {
        using (Game game = new Game().newgame())
        {
            // Fixing the seed pins the drop to two of item 1; another seed would change the
            // expected loot strings.
            Random.InitState(1);
            game.run("showeventitem");
            Assert.Equal("行动力:25/30", game.label("行动力"));
            Assert.Equal("距离:39m", game.label("距离"));
            Assert.Equal("可探索次数:23", game.label("探索"));
            Assert.Equal("获得【粗布】*2", game.label("主页展现"));
            Assert.Equal(2, Game.count(game.main.itemlist, 1));
            Assert.Equal(39, ES3.Load<main.Mypro>("mypro", "auto").distance);
            // A step charges 5 action points (30 becomes 25), so 4 is just short, and the refused
            // step must leave the distance at 39m.
            game.main.mypro.act = 4;
            Assert.Contains("提示: 行动力不足", game.run("showeventitem"));
            Assert.Equal("距离:39m", game.label("距离"));
        }
    }

    [Fact]
    public void ChapterEndOpensTheNextStory()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.main.mypro.distance = 18;
            // From distance 18 this step gives the gift, and it adds 3 of food 2.
            Assert.Contains("提示: 简单模式赠送3只烤鸡", game.run("showeventitem"));
            Assert.Equal(3, Game.count(game.main.foodlist, 2));
            game.main.mypro.jubenid = 3;
            game.main.mypro.distance = 1;
            // Distance 1 puts the next story one step away, and the wait gives the story panel
            // time to fill its first line.
            game.run("showeventitem", "wait 5");
            Assert.True(game.shown("剧本面板"));
            Assert.Equal("小镇的出口被一只巨大的野狗堵住了。", game.label("剧本面板根/0"));
        }
    }

    [Fact]
    public void EndlessFloorEndsInItsBossFight()
    {
        // Uses a plain Game without newgame so that the endless option is still unlocked by the
        // clear flag set before clicking new game.
        using (Game game = new Game())
        {
            PlayerPrefs.SetInt("clear", 1);
            game.run("clicknewgame");
            Assert.True(game.shown("无尽"));
            game.run("chosenandu 无尽", "wait 5");
            Assert.Equal("欢迎来到无尽模式。", game.label("剧本面板根/0"));
            game.run("closejuben", "showeventitem");
            Assert.Equal("目的地:第1层", game.label("目的地"));
            Assert.Equal("距离:34m", game.label("距离"));
            Assert.False(game.shown("按钮0"));
            // Button 0 is hidden at 34m; at distance 2 one step reaches the floor's end and shows
            // the buttons, and the step after that starts the boss fight.
            game.main.mypro.distance = 2;
            game.run("showeventitem");
            Assert.True(game.shown("按钮0"));
            Assert.True(game.shown("按钮3"));
            game.run("showeventitem");
            Assert.True(game.shown("战斗信息面板"));
            Assert.Equal("野狗王", game.label("敌人信息根/0/1"));
        }
    }

    [Fact]
    public void SearchCostsActAndASearchAndDrops()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            game.run("tansuo");
            Assert.Equal("行动力:25/30", game.label("行动力"));
            Assert.Equal("可探索次数:19", game.label("探索"));
            Assert.Equal("获得【粗布】*1", game.label("主页展现"));
            // Game.saved reads the persisted list, so this shows the drop was saved and not only
            // held in memory.
            Assert.Equal(1, Game.count(Game.saved("itemlist"), 1));
            Assert.Equal(19, ES3.Load<main.Mypro>("mypro", "auto").tansuo);
            game.main.mypro.act = 4;
            Assert.Contains("提示: 行动力不足", game.run("tansuo"));
            // With act back at 25 the action check passes, so the zero search count alone causes
            // this refusal, and the label must stay at 19.
            game.main.mypro.tansuo = 0;
            Assert.Contains("提示: 已经没东西了", game.run("tansuo"));
            Assert.Equal("可探索次数:19", game.label("探索"));
        }
    }

    [Fact]
    public void SearchMeetsEventsAndFightsOnlyAfterDayFive()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.day = 5;
            // Both days use the same seed, so the only difference between the two searches is the
            // day crossing five.
            Random.InitState(0);
            game.run("tansuo", "wait 2");
            Assert.False(game.shown("事件面板"));
            Assert.Equal("获得【香蕉】*2", game.label("主页展现"));
            game.main.mypro.day = 6;
            Random.InitState(0);
            game.run("tansuo", "wait 2");
            Assert.True(game.shown("事件面板"));
            Assert.Equal("回收站老板:", game.label("事件根/0"));
            game.run("click 事件选项根/1/0");
            // After choosing an event option, seed 2 makes the next search start a fight.
            Random.InitState(2);
            game.run("tansuo");
            Assert.True(game.shown("战斗信息面板"));
        }
    }

    [Fact]
    public void FactoryMakesAPartOnlyFromEnoughOres()
    {
        using (Game game = new Game().newgame())
        {
            game.main.additem(23, 4);
            game.main.additem(24, 2);
            game.run("openfactory");
            Assert.Equal("机炮", game.label("生产根/0/0"));
            Assert.Equal("铠石3 耀石3 ", game.label("生产根/0/1"));
            Assert.Equal("铠石:4", game.label("shengchanitem/0"));
            // A part costs 3 of item 23 and 3 of item 24; with only 2 of item 24 nothing is built
            // and factorylist stays empty.
            Assert.Contains("提示: 材料不足", game.run("click 生产根/0/3"));
            Assert.Empty(game.main.factorylist);
            game.main.additem(24, 1);
            // Building now takes 3 of each, leaving 4-3=1 and 3-3=0, and saves one part as JSON
            // with id 1 at level 1.
            game.run("click 生产根/0/3");
            Assert.Equal("铠石:1", game.label("shengchanitem/0"));
            Assert.Equal("耀石:0", game.label("shengchanitem/1"));
            JsonData part = JsonMapper.ToObject(ES3.Load<List<string>>("factorylist", "auto").Single());
            Assert.Equal("1", part["id"].ToString());
            Assert.Equal("1", part["lv"].ToString());
        }
    }

    [Fact]
    public void FactoryLevelsCostTheirLevelsMaterialsUpToTheMax()
    {
        using (Game game = new Game().newgame())
        {
            game.main.additem(23, 20);
            game.main.additem(24, 20);
            game.main.additem(25, 20);
            game.main.additem(26, 1);
            // Building first costs 3 each, leaving 17 of items 23 and 24 before any level is
            // bought.
            game.run("openfactory", "click 生产根/0/3", "updatejinjie");
            Assert.True(game.shown("进阶面板"));
            Assert.Equal("机炮lv1", game.label("进阶根/0/0"));
            game.run("click 进阶根/0/3", "click 进阶根/0/3");
            // The next level's cost shows after two upgrades, which took item 23 from 17 down to
            // 9.
            Assert.Equal("耀石8 辉石8 ", game.label("进阶根/0/1"));
            Assert.Equal("铠石:9", game.label("shengchanitem/0"));
            game.run("click 进阶根/0/3");
            Assert.Equal("机炮lv4", game.label("进阶根/0/0"));
            Assert.Equal("耀石:1", game.label("shengchanitem/1"));
            // Level 4 has left 12 of item 25, yet this upgrade fails until a second item 26 is
            // added.
            Assert.Contains("提示: 材料不足", game.run("click 进阶根/0/3"));
            Assert.Equal(12, Game.count(game.main.itemlist, 25));
            game.main.additem(26, 1);
            // The last level takes 10 of item 25 (12 to 2); at level 5 the cost label reads as the
            // max level and further clicks are refused.
            game.run("click 进阶根/0/3");
            Assert.Equal("最高级", game.label("进阶根/0/1"));
            Assert.Equal("战机攻击+120", game.label("进阶根/0/2"));
            Assert.Equal("辉石:2", game.label("shengchanitem/2"));
            Assert.Contains("提示: 已升到最高", game.run("click 进阶根/0/3"));
            Assert.Equal(2, Game.count(game.main.itemlist, 25));
            Assert.Contains("\"lv\":5", ES3.Load<List<string>>("factorylist", "auto").Single());
        }
    }

    [Fact]
    public void NormalDigFillsTheBarThenAddsOres()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            // The action cost is paid when the dig starts, and after half a second the bar is part
            // full with no ore added yet.
            game.run("openfactory", "normalwakuang", "wait 0.5");
            Assert.Equal("行动力:25/30", game.label("行动力"));
            Assert.InRange(game.bar("普通挖矿"), 0.3f, 0.6f);
            Assert.Equal(0, Game.count(game.main.itemlist, 24));
            // A second call during the dig costs no action points; after the wait the bar resets
            // to 0 and the ore is both shown and saved.
            string output = game.run("normalwakuang", "wait 1");
            Assert.Equal("行动力:25/30", game.label("行动力"));
            Assert.Equal(0f, game.bar("普通挖矿"));
            Assert.Contains("提示: 获得耀石2 ", output);
            Assert.Equal("耀石:2", game.label("shengchanitem/1"));
            Assert.Equal(2, Game.count(Game.saved("itemlist"), 24));
            game.main.mypro.act = 4;
            Assert.Contains("提示: 行动力不足", game.run("normalwakuang"));
        }
    }

    [Fact]
    public void HighDigNeedsTheAdOrItsWaiverAndComesOnceADay()
    {
        using (Game game = new Game().newgame())
        {
            Random.InitState(1);
            // Without the ad flag this call only opens the notice panel and charges nothing.
            game.run("openfactory", "gaojiwakuang");
            Assert.True(game.shown("高级挖矿提示面板"));
            Assert.Equal("行动力:30/30", game.label("行动力"));
            // Setting adv lets the dig go ahead once the panel is closed.
            PlayerPrefs.SetInt("adv", 1);
            game.run("click 高级挖矿提示面板/关闭", "gaojiwakuang", "wait 1");
            Assert.Equal("行动力:25/30", game.label("行动力"));
            Assert.InRange(game.bar("高级挖矿"), 0.3f, 0.6f);
            string output = game.run("wait 2");
            Assert.Contains("提示: 获得铠石2 耀石1 辉石1 灵石2 ", output);
            Assert.Equal("灵石:2", game.label("shengchanitem/3"));
            Assert.Contains("提示: 一天只能挖一次高级矿", game.run("gaojiwakuang"));
            // Clearing the daily counter removes the once-a-day limit, so the low action points
            // alone block the dig and the bar stays at 0.
            game.main.mypro.gaojiwaikuangnum = 0;
            game.main.mypro.act = 4;
            Assert.Contains("提示: 行动力不足", game.run("gaojiwakuang"));
            Assert.Equal(0f, game.bar("高级挖矿"));
        }
    }
}
