/*
 * Drives the casino panel through scripted commands: betting at a table, marking a card to swap,
 * opening both hands, and checking the ranking, the payout, the saved money and the dealer's own
 * swap. After the deal, the hand helper overwrites both piles, so the random deal never decides a
 * result. Money is stored in hundredths. A 10元 table takes 1000 and a win adds twice that.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CasinoTests
{
    // Sets a pile's five cards, each written as its suit digit then its number in hex: "0c" is 黑桃K.
    static void hand(Game game, string pile, string cards)
    {
        // Expects exactly five codes separated by single spaces; with fewer, list[i] throws.
        string[] list = cards.Split(' ');
        for (int i = 0; i < 5; i++)
        {
            pai card = game.shell.scene.find(pile + "/" + i).GetComponent<pai>();
            // The first character minus '0' gives the type and the rest is read as hex, so "2a"
            // sets Type 2 and Num 10.
            card.Type = list[i][0] - '0';
            card.Num = System.Convert.ToInt32(list[i].Substring(1), 16);
        }
    }

    [Fact]
    public void BetSwapCardsAndWinDoubleTheStake()
    {
        using (Game game = new Game().newgame())
        {
            Assert.Contains("打开 赌场面板", game.run("openduchang"));
            Assert.Equal("选择金额", game.label("赌场消息"));
            Assert.Contains("提示: 金钱不足", game.run("yiyuanchang"));
            game.main.mypro.money = 1600;
            // 1600 less the 1000 stake leaves the 600 read back from the save.
            Assert.Contains("提示: 金钱-10元", game.run("shiyuanchang"));
            Assert.Equal(600, ES3.Load<main.Mypro>("mypro", "auto").money);
            Assert.False(game.shown("一元"));
            Assert.False(game.shown("赌场关闭"));
            Assert.Equal(5, game.shell.scene.find("我的牌堆").transform.childCount);
            GameObject kept = game.shell.scene.find("我的牌堆/0");
            GameObject dropped = game.shell.scene.find("我的牌堆/1");
            // Clicking card 1 marks it, and changecard replaces only the marked card. The pile
            // still holds five, and card 0 stays the same object.
            game.run("click 我的牌堆/1/0", "changecard");
            Assert.Equal(5, game.shell.scene.find("我的牌堆").transform.childCount);
            Assert.Same(kept, game.shell.scene.find("我的牌堆/0"));
            Assert.DoesNotContain(dropped, new[] { 0, 1, 2, 3, 4 }.Select(i => game.shell.scene.find("我的牌堆/" + i)));
            Assert.Equal("请点击开牌", game.label("赌场消息"));
            // Once the swap is done, the cards stop responding to clicks.
            Assert.Contains("不响应", game.run("click 我的牌堆/0/0"));
            // Mine are all type 0, which is a Flush. The dealer has numbers 3 to 7 across types,
            // which is a Straight, and the Flush beats it.
            CasinoTests.hand(game, "我的牌堆", "00 02 04 06 08");
            CasinoTests.hand(game, "敌方牌堆", "03 14 25 36 07");
            game.run("opencard");
            Assert.Equal("我方：Flush\n庄家：Straight", game.label("赌场结果"));
            Assert.Equal("我方赢,获得20元", game.label("赌场消息"));
            // Card 0 was set to type 0, number 3, and its face reads 黑桃4.
            Assert.Equal("黑桃4", game.label("敌方牌堆/0"));
            // 600 plus twice the 1000 stake.
            Assert.Equal(2600, ES3.Load<main.Mypro>("mypro", "auto").money);
            Assert.True(game.shown("赌场关闭"));
            Assert.Contains("关闭 赌场面板", game.run("closeduchang"));
        }
    }

    [Fact]
    public void HandsRankFromZilchToStraightFlush()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.money = 500;
            // The 5元 table takes the whole 500, so only wins move money afterwards. Every round
            // then reuses this one bet.
            game.run("openduchang", "wuyuanchang", "changecard");
            string[][] rounds =
            {
                new[] { "02 12 22 05 15", "03 13 23 07 18", "我方：Fullhouse\n庄家：Three of a kind", "我方赢,获得10元" },
                new[] { "04 14 24 34 09", "02 12 22 05 15", "我方：Four of a Kind\n庄家：Fullhouse", "我方赢,获得10元" },
                new[] { "02 12 05 15 09", "03 13 23 07 18", "我方：Two Pairs\n庄家：Three of a kind", "庄家赢" },
                new[] { "11 12 13 14 15", "04 14 24 34 09", "我方：Straight Flush\n庄家：Four of a Kind", "我方赢,获得10元" },
                new[] { "01 13 25 37 0a", "02 12 04 16 08", "我方：Zilch\n庄家：One Pair", "庄家赢" },
                new[] { "00 19 2a 3b 0c", "04 14 24 34 09", "我方：Straight\n庄家：Four of a Kind", "庄家赢" },
                new[] { "0c 1c 04 16 08", "02 12 05 17 09", "我方：One Pair\n庄家：One Pair", "平局,重新发牌" },
            };
            // Each round overwrites both hands and opens again, and a win pays 10元. The row 00 19
            // 2a 3b 0c counts 0 with 9 to 12 as a Straight. The last row ties two One Pairs even
            // though the pair numbers differ.
            foreach (string[] round in rounds)
            {
                CasinoTests.hand(game, "我的牌堆", round[0]);
                CasinoTests.hand(game, "敌方牌堆", round[1]);
                game.run("opencard");
                Assert.Equal(round[2], game.label("赌场结果"));
                Assert.Equal(round[3], game.label("赌场消息"));
            }
            // 0 after the bet plus three wins of 1000.
            Assert.Equal(3000, game.main.mypro.money);
            // A tie offers a new deal, and dealing again charges nothing.
            Assert.True(game.shown("发牌"));
            game.run("fapai");
            Assert.Equal(3000, game.main.mypro.money);
            Assert.True(game.shown("换牌"));
        }
    }

    [Fact]
    public void DealerSwapsTheCardsOutsideItsThreeOrTwoPairs()
    {
        using (Game game = new Game().newgame())
        {
            game.main.mypro.money = 1000;
            // In the first hand, number 3 sits at 0, 2 and 4, a three of a kind. In the second, 3
            // sits at 0 and 2 and 7 at 1 and 4, two pairs. The second string lists the places the
            // dealer should keep.
            string[][] hands = { new[] { "03 17 13 25 23", "0 2 4" }, new[] { "03 17 13 25 27", "0 1 2 4" } };
            foreach (string[] dealt in hands)
            {
                // Each pass reopens the panel and pays 500 again, which the 1000 covers twice.
                game.run("openduchang", "wuyuanchang");
                CasinoTests.hand(game, "敌方牌堆", dealt[0]);
                GameObject[] kept = dealt[1].Split(' ').Select(i => game.shell.scene.find("敌方牌堆/" + i)).ToArray();
                game.run("changecard");
                Assert.Equal(5, game.shell.scene.find("敌方牌堆").transform.childCount);
                // The kept cards move to the front in their old order, and new cards fill the
                // rest.
                Assert.Equal(kept, kept.Select((card, i) => game.shell.scene.find("敌方牌堆/" + i)));
                game.run("opencard", "closeduchang");
            }
        }
    }
}
