/*
 * Drives the equipment, food, core, robot and shop panels of a started game through text commands,
 * then checks on-screen labels, the live lists on game.main and the saved copies. Each test seeds
 * main's lists with JSON rows before opening a panel, so the panel is built from them. The helpers
 * read a number back either from a live list or from Game.saved, so a test can show a change was
 * both applied and written. Random.InitState is set before steps whose exact results the
 * assertions pin.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class GearTests
{
    /// <summary>
    /// Turns single quotes into double quotes before parsing, so JSON rows can be written inline
    /// without escaping; any quote inside a value is turned too.
    /// </summary>
    static JsonData row(string json)
    {
        return JsonMapper.ToObject(json.Replace('\'', '"'));
    }

    /// <summary>
    /// Takes the key of the first row whose id matches, comparing both as strings so numeric and
    /// string ids match alike; FirstOrDefault gives 0 for a missing id, so 0 cannot tell an absent
    /// row from an empty one.
    /// </summary>
    static int num(List<JsonData> list, int id, string key = "num")
    {
        return list.Where(j => j["id"].ToString() == id.ToString()).Select(j => int.Parse(j[key].ToString())).FirstOrDefault();
    }

    /// <summary>
    /// Same lookup on the list Game.saved returns for the named file, so assertions see what was
    /// written rather than what main holds.
    /// </summary>
    static int saved(string file, int id, string key)
    {
        return GearTests.num(Game.saved(file), id, key);
    }

    /// <summary>
    /// Material costs rise with level: lv1 takes 3 of item 1 and 2 of item 2, lv2 takes 5 and 3,
    /// and lv3 would need 7 and 4.
    /// </summary>
    [Fact]
    public void EquipmentLevelsUpSpendingMaterialsByLevel()
    {
        using (Game game = new Game().newgame())
        {
            // Stock of 11 and 10 covers the first two levels (3+5 and 2+3) but not the third,
            // which needs 7 of item 1 with only 3 left.
            game.main.itemlist.Add(row("{'id':1,'num':11}"));
            game.main.itemlist.Add(row("{'id':2,'num':10}"));
            game.run("openequip");
            Assert.Equal("[ffffff]粗布:3   [ffffff]铁片:2   ", game.label("装备面板根/0/3"));
            // Current hp starts below max so the level's +10 shows on both values: 50/100 becomes
            // 60/110.
            game.main.mypro.hp = 50;
            Assert.Contains("提示: 升级成功", game.run("click 装备面板根/0/2"));
            Assert.Equal("布甲lv1", game.label("装备面板根/0/0"));
            // 11 - 3 = 8 left after the first level.
            Assert.Equal("粗布:8", game.label("装备道具根/0"));
            Assert.Equal("血量:60/110", game.label("血量"));
            game.run("click 装备面板根/0/2");
            Assert.Equal("布甲lv2", game.label("装备面板根/0/0"));
            Assert.Equal("血量+20  防御+2  ", game.label("装备面板根/0/1"));
            // Grey marks the material that falls short: 3 of item 1 against 7, while 5 of item 2
            // covers its 4.
            Assert.Equal("[B2B2B2]粗布:7   [ffffff]铁片:4   ", game.label("装备面板根/0/3"));
            Assert.Contains("提示: 材料不足", game.run("click 装备面板根/0/2"));
            // A refused upgrade spends nothing: item 1 stays at 3, the saved level is 2, and item
            // 2 is saved at 10 - 2 - 3 = 5.
            Assert.Equal(3, GearTests.num(game.main.itemlist, 1));
            Assert.Equal(2, GearTests.saved("equiplist", 1, "lv"));
            Assert.Equal(5, GearTests.saved("itemlist", 2, "num"));
        }
    }

    /// <summary>
    /// Equipment 8 at lv5 already shows as max and refuses to level under the default nandu, but
    /// under nandu 4 it goes past 5; equipment 9 at lv10 stays capped either way.
    /// </summary>
    [Fact]
    public void EquipmentPagesAndMaxLevelExceptUncappedOnesInEndless()
    {
        using (Game game = new Game().newgame())
        {
            game.main.equiplist.Add(row("{'id':8,'lv':5}"));
            game.main.equiplist.Add(row("{'id':9,'lv':10}"));
            // Stock of 100 each, so only the level cap, never materials, can block these upgrades.
            foreach (int id in new[] { 2, 4, 5, 6 })
            {
                game.main.itemlist.Add(row("{'id':" + id + ",'num':100}"));
            }
            // Stepping back from the first page is refused with a prompt; the following equipnext
            // reaches the page whose row 3 holds equipment 8.
            Assert.Contains("提示: 第一页", game.run("openequip", "equiplast", "equipnext"));
            Assert.Equal("护身符lvmax", game.label("装备面板根/3/0"));
            // Refused at the cap, so item 4 keeps its 100.
            Assert.Contains("提示: 已到达顶级", game.run("click 装备面板根/3/2"));
            Assert.Equal(100, GearTests.num(game.main.itemlist, 4));
            game.main.mydata.nandu = 4;
            // Under nandu 4 the same click raises lv 5 to 6 and spends 20 of item 4, 100 to 80.
            game.run("click 装备面板根/3/2");
            Assert.Equal(6, GearTests.num(game.main.equiplist, 8, "lv"));
            Assert.Equal(80, GearTests.num(game.main.itemlist, 4));
            // Row 0 of the next page is equipment 9, still refused at lv10.
            Assert.Contains("提示: 已到达顶级", game.run("equipnext", "click 装备面板根/0/2"));
            Assert.Equal(10, GearTests.num(game.main.equiplist, 9, "lv"));
            // Four more steps reach the last page, whose row 0 equipment is not owned and shows
            // lv0; one step more is refused.
            game.run("equipnext", "equipnext", "equipnext", "equipnext");
            Assert.Equal("超人战甲lv0", game.label("装备面板根/0/0"));
            Assert.Contains("提示: 最后一页", game.run("equipnext"));
        }
    }

    /// <summary>
    /// Life skills 5, 7 and 11 at lv1 raise what food gives above its listed value: food 1 lists +2
    /// food and +10 hp yet restores 3 and 20.
    /// </summary>
    [Fact]
    public void FoodPagesAndEachEffectWithItsLifeSkillBonus()
    {
        using (Game game = new Game().newgame())
        {
            foreach (int id in new[] { 5, 7, 11 })
            {
                game.main.shenghuolist.Add(row("{'id':" + id + ",'lv':1,'soul':0}"));
            }
            // One of each of the 16 foods fills four pages of four rows, so every effect fires
            // once.
            foreach (int id in Enumerable.Range(1, 16))
            {
                game.main.foodlist.Add(row("{'id':" + id + ",'num':1}"));
            }
            // Stats start below their caps so each restore shows: hp 50, food 10, act 25.
            game.main.mypro.hp = 50;
            game.main.mypro.food = 10;
            game.main.mypro.act = 25;
            // Fixed seed keeps any random part of the eating results the same from run to run.
            Random.InitState(18);
            Assert.Contains("提示: 第一页", game.run("openfood", "foodlast"));
            Assert.Equal("食物+2  血量+10  ", game.label("食物面板根/0/1"));
            string output = game.run("click 食物面板根/0/2");
            Assert.Contains("提示: 食物恢复:3", output);
            Assert.Contains("提示: 血量恢复:20", output);
            // The only unit is eaten, so a second click is refused and the row shows 0.
            Assert.Contains("提示: 食物不足", game.run("click 食物面板根/0/2"));
            Assert.Equal("数量:0", game.label("食物面板根/0/3"));
            // Row 2 restores act to its cap, 25 to 30.
            game.run("click 食物面板根/2/2");
            Assert.Equal("行动力:30/30", game.label("行动力"));
            output = game.run("foodnext", "click 食物面板根/3/2");
            // Page 2 row 3 has a side effect costing 1 life, 30 to 29; hp reads 75/100 after it,
            // up from 70 after the first food.
            Assert.Contains("提示: 食物恢复:6因吃生肉导致腹泻,生命-1", output);
            Assert.Equal("血量:75/100", game.label("血量"));
            Assert.Equal("生命力:29/30", game.label("生命力"));
            output = game.run("foodnext", "click 食物面板根/1/2", "click 食物面板根/2/2", "click 食物面板根/3/2");
            Assert.Contains("提示: 最大血量上升5最大行动力下降2", output);
            // Page 4's last food queues a three-round life restore, kept in timeslip as [3].
            output = game.run("foodnext", "click 食物面板根/0/2", "click 食物面板根/1/2", "click 食物面板根/2/2", "click 食物面板根/3/2");
            Assert.Contains("提示: 最大行动力上升20", output);
            Assert.Contains("提示: 三回合恢复生命", output);
            Assert.Equal(new List<int> { 3 }, game.main.mypro.timeslip);
            // 16 foods make exactly four pages, so one more step is refused.
            Assert.Contains("提示: 最后一页", game.run("foodnext"));
            Assert.Equal(0, GearTests.saved("foodlist", 16, "num"));
            // Net results: food is at its cap of 30, and max act is 30 + 20 - 2 = 48.
            Assert.Equal("食物:30/30", game.label("食物"));
            Assert.Equal("行动力:30/48", game.label("行动力"));
            Assert.Equal("射击:16", game.label("射击"));
            Assert.Equal("防御:11", game.label("防御"));
            // Three steps back from page 4 reach page 1, whose row 1 brings hp to 105/105, the cap
            // raised by 5 earlier.
            game.run("foodlast", "foodlast", "foodlast", "click 食物面板根/1/2");
            Assert.Equal("血量:105/105", game.label("血量"));
        }
    }

    /// <summary>
    /// Ammo row 0 starts loaded; choosing row 1, the seeded 30 rounds of ammo 3, moves the loaded
    /// mark and saves zidannum 3. A box starts timed crafting once; while it runs, opening it again
    /// only reports progress.
    /// </summary>
    [Fact]
    public void CorePanelChargesAmmoAndStartsBoxes()
    {
        using (Game game = new Game().newgame())
        {
            game.main.zidanlist.Add(row("{'id':3,'num':30}"));
            game.run("opencore");
            Assert.Equal("已装填", game.label("子弹根/0/3"));
            Assert.Equal("毒弹", game.label("子弹根/1/0"));
            Assert.Equal("数量:30", game.label("子弹根/1/4"));
            game.run("click 子弹根/1/3");
            Assert.Equal("装填", game.label("子弹根/0/3"));
            Assert.Equal("已装填", game.label("子弹根/1/3"));
            Assert.Equal(3, ES3.Load<main.Mypro>("mypro", "auto").zidannum);
            Assert.Contains("提示: 开始为期3天的制作", game.run("opennormalbox"));
            Assert.Equal("制作中(3)", game.label("普通箱"));
            Assert.Contains("提示: 制作中...", game.run("opennormalbox"));
            // The high box only shows its prompt panel until PlayerPrefs adv is 1; then it starts
            // a 5-day run, against the normal box's 3.
            Assert.Contains("打开 高级箱提示", game.run("openhighbox"));
            PlayerPrefs.SetInt("adv", 1);
            Assert.Contains("提示: 开始为期5天的制作", game.run("openhighbox"));
            Assert.Equal("制作中(5)", game.label("高级箱"));
            Assert.Contains("提示: 制作中...", game.run("openhighbox"));
        }
    }

    /// <summary>
    /// A life skill needs cores in mypro.soul and its parent at max: row 1 is first refused for
    /// lack of cores, then, with 10 cores, for its parent row 0 until that shows lv3/3.
    /// </summary>
    [Fact]
    public void LifeSkillsNeedCoresAndTheirParentsMaxed()
    {
        using (Game game = new Game().newgame())
        {
            game.run("opencore", "click shenghuom/1");
            Assert.Equal("幸运lv0/5", game.label("生活名称"));
            Assert.Equal("前进时10%几率多一次探索", game.label("生活描述"));
            Assert.Contains("提示: 核心不足", game.run("shenghuoadd"));
            game.main.mypro.soul = 10;
            Assert.Contains("提示: 前置核心不足", game.run("shenghuoadd"));
            game.run("click shenghuom/0");
            // Adds until row 0 shows lv3/3, capped at 10 tries so a changed cost fails the
            // assertions instead of looping forever.
            for (int i = 0; i < 10 && game.label("生活名称") != "吸收lv3/3"; i++)
            {
                game.run("shenghuoadd");
            }
            Assert.Equal("战斗中吸收次数+3", game.label("生活描述"));
            // The first level of row 1 costs one core, checked against what is left once row 0 is
            // maxed.
            int soul = game.main.mypro.soul;
            Assert.Contains("提示: 已达到最高", game.run("shenghuoadd"));
            game.run("click shenghuom/1", "shenghuoadd");
            Assert.Equal("核心:" + (soul - 1), game.label("灵能"));
            // Row 3's parent is not maxed, so it stays blocked.
            Assert.Contains("提示: 前置核心不足", game.run("click shenghuom/3", "shenghuoadd"));
            // Row i saves under id i+1: id 1 at lv3, and id 2 with the one core it took recorded
            // in soul.
            Assert.Equal(3, GearTests.saved("shenghuolist", 1, "lv"));
            Assert.Equal(1, GearTests.saved("shenghuolist", 2, "soul"));
        }
    }

    /// <summary>
    /// Battle rows level by spending cores: two adds for lv1 and three for lv2 of row 0 use all 5
    /// cores. Life skill 10 then credits one extra core on an add, so 2 cores reach lv3.
    /// </summary>
    [Fact]
    public void CoreSkillsLevelByCostAndInspirationDoublesACore()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.soul = 5;
            Assert.Contains("提示: 前置核心不足", game.run("opencore", "click battlem/2", "battleadd"));
            game.run("click battlem/0", "battleadd", "battleadd");
            Assert.Equal("穿甲精通lv1/5", game.label("战斗名称"));
            game.run("battleadd", "battleadd", "battleadd");
            Assert.Equal("穿甲精通lv2/5", game.label("战斗名称"));
            Assert.Equal("穿甲弹、追踪弹、指示弹攻击系数+10%", game.label("战斗描述"));
            Assert.Contains("提示: 核心不足", game.run("battleadd"));
            game.main.mypro.soul = 2;
            game.main.shenghuolist.Add(row("{'id':10,'lv':1,'soul':0}"));
            Assert.Contains("提示: 额外增加了1", game.run("battleadd", "battleadd"));
            Assert.Equal("穿甲精通lv3/5", game.label("战斗名称"));
            Assert.Equal(3, GearTests.saved("battlelist", 1, "lv"));
            // Row 1, seeded at lv5, is at max and row 2 still lacks its parent, so neither spends
            // the remaining core.
            game.main.battlelist.Add(row("{'id':2,'lv':5,'soul':0}"));
            game.main.mypro.soul = 1;
            Assert.Contains("提示: 已达到最高", game.run("click battlem/1", "battleadd"));
            Assert.Contains("提示: 前置核心不足", game.run("click battlem/2", "battleadd"));
        }
    }

    /// <summary>
    /// Slot rows under zhanjiitem take factory parts by uid. Opening a slot hides the robot panel
    /// and lists only parts that fit it; slots 0 and 2 get none here, slot 1 takes p1 and slot 3
    /// takes p3.
    /// </summary>
    [Fact]
    public void RobotFitsFactoryPartsInTheirSlots()
    {
        using (Game game = new Game().newgame())
        {
            game.main.factorylist.Add(row("{'lv':2,'id':1,'uid':'p1'}"));
            game.main.factorylist.Add(row("{'lv':1,'id':3,'uid':'p3'}"));
            game.run("openzhanji");
            Assert.Equal("血量:100/100", game.label("战机血量"));
            game.run("qianru zhanjiitem/0");
            Assert.False(game.shown("机器人面板"));
            Assert.Equal(0, game.shell.scene.find("嵌入根").transform.childCount);
            // Closing the list brings the robot panel back.
            game.run("closeqianru");
            Assert.True(game.shown("机器人面板"));
            game.run("qianru zhanjiitem/1");
            Assert.Equal("位置:左手 右手 ", game.label("嵌入根/0/1"));
            Assert.Equal("战机攻击+40", game.label("嵌入根/0/2"));
            game.run("click 嵌入根/0/3");
            Assert.Equal("机炮lv2", game.label("zhanjiitem/1/0"));
            // 50 means the listed +40 is added to a base of 10.
            Assert.Equal(50, game.main.zhanjipro.atk);
            game.run("qianru zhanjiitem/2");
            Assert.Equal(0, game.shell.scene.find("嵌入根").transform.childCount);
            game.run("closeqianru", "qianru zhanjiitem/3", "click 嵌入根/0/3");
            // Fitting p3 raises max hp to 400 while current hp stays 100.
            Assert.Equal("血量:100/400", game.label("战机血量"));
            game.run("changemode");
            Assert.Equal("模式:防御", game.label("机器人模式"));
            // The save keeps the mode as rebomode 1 after one toggle, and rebo holds each slot's
            // uid with "0" for an empty slot.
            main.Mypro saved = ES3.Load<main.Mypro>("mypro", "auto");
            Assert.Equal(1, saved.rebomode);
            Assert.Equal(new[] { "0", "p1", "0", "p3", "0", "0" }, saved.rebo);
            game.run("changemode");
            Assert.Equal("模式:攻击", game.label("机器人模式"));
        }
    }

    /// <summary>
    /// Money is kept in the smallest unit, so 70 shows as 7角. Buying 树果 (10) and 粗布 (20) from 100
    /// leaves 70, too little for 能量饮料. Selling rows 0 and 16 pays 8 together, and selling empty row
    /// 0 again is refused without paying.
    /// </summary>
    [Fact]
    public void ShopBuysAndSellsFoodAndMaterials()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.money = 100;
            game.run("openshop");
            Assert.Equal("售价:1角", game.label("商店根/树果/3"));
            Assert.Contains("提示: 购买成功", game.run("click 商店根/树果/2", "click 商店根/粗布/2"));
            Assert.Equal("已有:1", game.label("商店根/树果/1"));
            Assert.Equal("7角", game.label("金钱"));
            Assert.Contains("提示: 金钱不足", game.run("click 商店根/能量饮料/2"));
            Assert.Equal(70, ES3.Load<main.Mypro>("mypro", "auto").money);
            Assert.Equal(1, GearTests.saved("itemlist", 1, "num"));
            // opensell rebuilds 商店根 as rows by index; row 0 is food 1, whose saved stock is now 0.
            game.run("opensell", "click 商店根/0/2", "click 商店根/16/2");
            Assert.Equal("已有:0", game.label("商店根/0/1"));
            Assert.Equal(78, game.main.mypro.money);
            Assert.Equal(0, GearTests.saved("foodlist", 1, "num"));
            Assert.Contains("提示: 数量不足", game.run("click 商店根/0/2"));
            Assert.Equal(78, game.main.mypro.money);
        }
    }

    /// <summary>
    /// A held press buys only after a delay: at 0.5 s nothing is spent. Within 2 s more, five buys
    /// at 10 take 50 of 55 and the sixth is refused. Releasing stops the repeat, so money reset to
    /// 100 stays untouched.
    /// </summary>
    [Fact]
    public void HoldingBuyRepeatsUntilTheMoneyRunsOut()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.money = 55;
            game.run("openshop", "press 商店根/树果/2", "wait 0.5");
            Assert.Equal(55, game.main.mypro.money);
            Assert.Contains("提示: 金钱不足", game.run("wait 2"));
            Assert.Equal("已有:5", game.label("商店根/树果/1"));
            game.main.mypro.money = 100;
            game.run("release 商店根/树果/2", "wait 2");
            Assert.Equal(100, game.main.mypro.money);
        }
    }

    /// <summary>
    /// Life skill 12 at lv2 lowers shop prices, 烤鸡 showing 56, so 烤鸡 and 钢块 together take 130 of
    /// 200; the sale of row 1 afterwards is expected to add 20.
    /// </summary>
    [Fact]
    public void BargainingTakesItsPercentOffBuyingOnly()
    {
        using (Game game = new Game().newgame())
        {
            game.main.shenghuolist.Add(row("{'id':12,'lv':2,'soul':0}"));
            game.main.foodlist.Add(row("{'id':2,'num':1}"));
            game.main.mypro.money = 200;
            game.run("openshop");
            Assert.Equal("售价:5角6分", game.label("商店根/烤鸡/3"));
            game.run("click 商店根/烤鸡/2", "click 商店根/钢块/2");
            Assert.Equal(70, game.main.mypro.money);
            game.run("opensell", "click 商店根/1/2");
            Assert.Equal(90, game.main.mypro.money);
        }
    }
}
