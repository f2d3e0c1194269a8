/*
 * Runs the shop, exploration, overnight rest and event-text screens of the partial main class,
 * working on the shared JSON catalogs (foodolist, itemolist, eventchoseolist), the owned lists
 * (foodlist, itemlist) and the player state in mypro. initshop builds one NGUI row per sellable or
 * buyable entry, and each row's button is named with the entry id so the buy and sell handlers can
 * parse it back. Exploring draws a weighted outcome in tansuoevent: goods, food, money, a random
 * event or an enemy. Events and the nightly summary both end in the nextdayxc coroutine, which
 * prints text lines page by page. When eventid is 0 that coroutine shows a close button; otherwise
 * it opens the event choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public partial class main : MonoBehaviour
{
	//初始化商店
	public void initshop()
	{
		// Clears every earlier row, so this method also serves as a full refresh after a sale.
		NGUITools.DestroyChildren(uilist["商店根"].transform);
		//食物最多20个,道具最多20个
		int foodtemp = 20;
		// Each counter only limits how many rows are created. Entries past the twentieth still
		// advance temp but get no row.
		int itemtemp = 20;
		// Counts eligible entries for the current list. It is reset to 0 before the item loop, so
		// food and items each get their own 20-row cap.
		int temp = 0;

		foreach (JsonData jd in foodolist)
		{
			int id = int.Parse(jd["id"].ToString());
			int issell = int.Parse(jd["cansell"].ToString());
			int isbuy2 = int.Parse(jd["canbuy"].ToString());

			// isbuy picks buy mode, which lists entries with canbuy == 1, or sell mode, which
			// lists entries with cansell == 1.
			if (isbuy)
			{
				if (isbuy2 == 1)
				{
					temp++;//添加一个就加1
					if (temp <= foodtemp)
					{
						string name = jd["nick"].ToString();
						GameObject sm = Instantiate(shopm, uilist["商店根"].transform);
						// Buy-mode rows are named after the nick, and updateshop finds rows again
						// by that name. Sell-mode rows keep their instantiated name, so they are
						// refreshed by calling initshop again.
						sm.name = name;
						//读取名字,读取价格,对应食物,生成物品到uitable里
						int price = int.Parse(jd["buy"].ToString());
						if (isbuy)
						{
							// Applies a percentage discount taken from getlifenum("12") and floors
							// it. Example: buy 100 with a value of 15 gives 100 - 15 = 85. buyfood
							// computes the same figure, so the shown price matches what is
							// charged.
							price -= Mathf.FloorToInt(price * (getlifenum("12") / 100.0f));
						}
						else
						{
							price = int.Parse(jd["sell"].ToString());
						}
						sm.transform.GetChild(0).GetComponent<UILabel>().text = name;
						// Child layout of a row: 0 holds the name, 1 the owned count, 2 the button
						// and 3 the price.
						sm.transform.GetChild(3).GetComponent<UILabel>().text = "售价:" + moneychange(price);

						//找他持有量
						//兼容显示是否有
						int havenum = 0;
						foreach (JsonData jd2 in foodlist)
						{
							int id2 = int.Parse(jd2["id"].ToString());
							if (id == id2)
							{
								// Looks up the quantity in the owned list. An entry that is not
								// owned keeps 0.
								havenum = int.Parse(jd2["num"].ToString());
								break;
							}
						}
						if (havenum == 0)
						{
							// Greys the count label when nothing is owned. updateshop restores the
							// template colour once the count becomes positive.
							sm.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
						}
						sm.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
						// The handlers read the catalog id back from this name with
						// int.Parse(go.name).
						sm.transform.GetChild(2).name = id.ToString();
						if (isbuy)
						{

							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = buyfood;
							// onClick buys once on each click. onPress starts or stops the
							// repeating buy while the button is held.
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onPress = lianxubuyfood;
						}
						else
						{
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = sellfood;
						}
					}

				}
			}
			else
			{
				if (issell == 1)
				{
					// Sell mode. The row lists the sell price and binds sellfood.
					temp++;//添加一个就加1
					if (temp <= foodtemp)
					{
						string name = jd["nick"].ToString();
						GameObject sm = Instantiate(shopm, uilist["商店根"].transform);
						//读取名字,读取价格,对应食物,生成物品到uitable里
						int price = int.Parse(jd["buy"].ToString());
						if (isbuy == false)
						{
							price = int.Parse(jd["sell"].ToString());
						}
						sm.transform.GetChild(0).GetComponent<UILabel>().text = name;
						sm.transform.GetChild(3).GetComponent<UILabel>().text = "售价:" + moneychange(price);

						//找他持有量
						//兼容显示是否有
						int havenum = 0;
						foreach (JsonData jd2 in foodlist)
						{
							int id2 = int.Parse(jd2["id"].ToString());
							if (id == id2)
							{
								havenum = int.Parse(jd2["num"].ToString());
								break;
							}
						}
						if (havenum == 0)
						{
							sm.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
						}
						sm.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
						sm.transform.GetChild(2).name = id.ToString();
						if (isbuy)
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "购买";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = buyfood;
						}
						else
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "出售";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = sellfood;
						}
					}
				}
			}
		}

		// Starts the item count again so that items get their own 20 rows.
		temp = 0;
		foreach (JsonData jd in itemolist)
		{
			int id = int.Parse(jd["id"].ToString());
			int issell = int.Parse(jd["cansell"].ToString());
			int isbuy2 = int.Parse(jd["canbuy"].ToString());

			if (isbuy)
			{
				if (isbuy2 == 1)
				{
					temp++;//添加一个就加1
					if (temp <= itemtemp)
					{
						string name = jd["nick"].ToString();
						GameObject sm = Instantiate(shopm, uilist["商店根"].transform);
						sm.name = name;
						//读取名字,读取价格,对应食物,生成物品到uitable里
						int price = int.Parse(jd["buy"].ToString());
						if (isbuy)
						{
							price -= Mathf.FloorToInt(price * (getlifenum("12") / 100.0f));
						}
						else
						{
							price = int.Parse(jd["sell"].ToString());
						}
						sm.transform.GetChild(0).GetComponent<UILabel>().text = name;
						sm.transform.GetChild(3).GetComponent<UILabel>().text = "售价:" + moneychange(price);

						//找他持有量
						//兼容显示是否有
						int havenum = 0;
						foreach (JsonData jd2 in itemlist)
						{
							int id2 = int.Parse(jd2["id"].ToString());
							if (id == id2)
							{
								havenum = int.Parse(jd2["num"].ToString());
								break;
							}
						}
						if (havenum == 0)
						{
							sm.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
						}
						sm.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
						sm.transform.GetChild(2).name = id.ToString();
						if (isbuy)
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "购买";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = buyitem;
							// Only buy-mode rows get the hold-to-repeat handler. Sell rows bind
							// only onClick.
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onPress = lianxubuysucai;
						}
						else
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "出售";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = sellitem;

						}
					}

				}
			}
			else
			{
				if (issell == 1)
				{
					temp++;
					if (temp <= itemtemp)
					{
						string name = jd["nick"].ToString();
						GameObject sm = Instantiate(shopm, uilist["商店根"].transform);
						//读取名字,读取价格,对应食物,生成物品到uitable里
						int price = int.Parse(jd["buy"].ToString());
						if (isbuy == false)
						{
							price = int.Parse(jd["sell"].ToString());
						}
						sm.transform.GetChild(0).GetComponent<UILabel>().text = name;
						sm.transform.GetChild(3).GetComponent<UILabel>().text = "售价:" + moneychange(price);

						//找他持有量
						//兼容显示是否有
						int havenum = 0;
						foreach (JsonData jd2 in itemlist)
						{
							int id2 = int.Parse(jd2["id"].ToString());
							if (id == id2)
							{
								havenum = int.Parse(jd2["num"].ToString());
								break;
							}
						}
						if (havenum == 0)
						{
							sm.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
						}
						sm.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
						sm.transform.GetChild(2).name = id.ToString();
						if (isbuy)
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "购买";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = buyitem;
						}
						else
						{
							sm.transform.GetChild(2).GetComponent<UILabel>().text = "出售";
							UIEventListener.Get(sm.transform.GetChild(2).gameObject).onClick = sellitem;

						}
					}
				}
			}

		}

		// Rows are created as children at their default position, so the UITable must lay them out
		// afterwards.
		uilist["商店根"].GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// Refreshes only the "已有" counts and colours in place, without rebuilding the rows. A row is
	/// matched when its name equals a catalog nick, which holds for rows created in buy mode.
	/// </summary>
	public void updateshop()
	{
		for (int i = 0; i < uilist["商店根"].transform.childCount; i++)
		{
			GameObject temp = uilist["商店根"].transform.GetChild(i).gameObject;

			foreach (JsonData jd in foodolist)
			{
				int id = int.Parse(jd["id"].ToString());
				if (jd["nick"].ToString() == temp.name)
				{
					//找他持有量
					//兼容显示是否有
					int havenum = 0;
					foreach (JsonData jd2 in foodlist)
					{
						int id2 = int.Parse(jd2["id"].ToString());
						if (id == id2)
						{
							havenum = int.Parse(jd2["num"].ToString());
							break;
						}
					}
					if (havenum == 0)
					{
						temp.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
					}
					else
					{
						// Resets the colour to the one on the shopm template, undoing an earlier
						// grey.
						temp.transform.GetChild(1).GetComponent<UILabel>().color = shopm.transform.GetChild(1).GetComponent<UILabel>().color;
					}
					temp.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
				}
			}

			foreach (JsonData jd in itemolist)
			{
				int id = int.Parse(jd["id"].ToString());
				if (jd["nick"].ToString() == temp.name)
				{
					//找他持有量
					//兼容显示是否有
					int havenum = 0;
					foreach (JsonData jd2 in itemlist)
					{
						int id2 = int.Parse(jd2["id"].ToString());
						if (id == id2)
						{
							havenum = int.Parse(jd2["num"].ToString());
							break;
						}
					}
					if (havenum == 0)
					{
						temp.transform.GetChild(1).GetComponent<UILabel>().color = new Color32(178, 178, 178, 255);
					}
					else
					{
						temp.transform.GetChild(1).GetComponent<UILabel>().color = shopm.transform.GetChild(1).GetComponent<UILabel>().color;
					}
					temp.transform.GetChild(1).GetComponent<UILabel>().text = "已有:" + havenum;
				}
			}
		}
	}

	/// <summary>
	/// onPress callback. Pressing starts the coroutine by its string name, which lets the release
	/// call stop that same coroutine with StopCoroutine(string).
	/// </summary>
	private void lianxubuysucai(GameObject go, bool status)
	{
		if (status)
		{
			StartCoroutine("lianxubuysucai2", go);
		}
		else
		{
			StopCoroutine("lianxubuysucai2");
		}
	}

	private void lianxubuyfood(GameObject go, bool status)
	{
		if (status)
		{
			StartCoroutine("lianxubuyfood2", go);
		}
		else
		{
			StopCoroutine("lianxubuyfood2");
		}
	}

	/// <summary>
	/// The hold must last 0.6 s before repeating starts. After that it buys every 0.05 s until
	/// release, so a 1.6 s hold adds about 20 buys on top of the click. Each pass goes through
	/// buyitem's money check, so once money runs out the loop keeps running but only shows the
	/// "金钱不足" tip.
	/// </summary>
	IEnumerator lianxubuysucai2(GameObject go)
	{
		yield return new WaitForSeconds(0.6f);
		while (true)
		{
			buyitem(go);
			yield return new WaitForSeconds(0.05f);
		}
	}
	IEnumerator lianxubuyfood2(GameObject go)
	{
		yield return new WaitForSeconds(0.6f);
		while (true)
		{
			buyfood(go);
			yield return new WaitForSeconds(0.05f);
		}
	}




	//解析售价,解析食物,扣钱,加食物
	private void buyfood(GameObject go)
	{
		// The id comes from the button name that initshop set.
		int id = int.Parse(go.name);
		foreach (JsonData jd in foodolist)
		{
			int id2 = int.Parse(jd["id"].ToString());
			if (id == id2)
			{

				int money = int.Parse(jd["buy"].ToString());
				money -= Mathf.FloorToInt(money * (getlifenum("12") / 100.0f));
				if (mypro.money >= money)
				{
					mypro.money -= money;
					// Food id 9 has a 20% chance of a bonus unit. Range(0,10) returns 0 to 9, and
					// only 0 and 1 pass the < 2 test.
					if (id == 9)
					{
						if(UnityEngine.Random.Range(0,10)<2)
						{
							addfood(id, 2);
							tips("再来一瓶！",1);
						}
						else
						{
							addfood(id, 1);
							tips("购买成功",1);
						}
					}
					else
					{
						addfood(id, 1);
						tips("购买成功",1);
					}
					// Only mypro is saved here. The food list is saved on the sell path and in
					// tansuoevent.
					if (canautosave)
					{
						savemypro("auto");
					}
					playmusic(buymp3);
					// Updates the counts in place, so buying does not rebuild the list.
					updateshop();
					updatemyproshow();
				}
				else
				{
					playmusic(tapmap3);
					tips("金钱不足",0);
				}

				break;
			}
		}
	}
	//解析售价,解析食物,加钱,减食物
	private void sellfood(GameObject go)
	{
		// Selling uses the catalog "sell" price with no discount. It only goes ahead when the
		// owned entry exists with num > 0.
		int id = int.Parse(go.name);
		foreach (JsonData jd in foodolist)
		{
			int id2 = int.Parse(jd["id"].ToString());
			if (id == id2)
			{
				//减
				int money = int.Parse(jd["sell"].ToString());
				foreach (JsonData jd2 in foodlist)
				{
					int nowid = int.Parse(jd2["id"].ToString());

					if (nowid == id)
					{
						//减
						int num = int.Parse(jd2["num"].ToString());
						if (num > 0)
						{
							mypro.money = mypro.money + money;
							// Writes the decremented count straight into the shared JSON entry
							// that foodlist holds.
							jd2["num"] = num - 1;
							playmusic(buymp3);
							if (canautosave)
							{
								savemypro("auto");
								savefood("auto");
							}
						}
						else
						{
							playmusic(tapmap3);
							tips("数量不足",0);
						}
						break;
					}
				}
			}
		}
		updatemyproshow();
		// Always rebuilds the whole shop, even when nothing was sold.
		initshop();
	}


	private void buyitem(GameObject go)
	{
		int id = int.Parse(go.name);
		foreach (JsonData jd in itemolist)
		{
			int id2 = int.Parse(jd["id"].ToString());
			if (id == id2)
			{
				int money = int.Parse(jd["buy"].ToString());
				money -= Mathf.FloorToInt(money * (getlifenum("12") / 100.0f));

				// Same discounted price as the one shown in initshop. The purchase is refused when
				// money is below it.
				if (mypro.money >= money)
				{
					mypro.money -= money;
					additem(id, 1);
					updateshop();
					updatemyproshow();
					tips("购买成功",1);
					playmusic(buymp3);
					if (canautosave)
					{
						savemypro("auto");
					}
				}
				else
				{
					playmusic(tapmap3);
					tips("金钱不足",0);
				}

				break;
			}
		}
	}
	//解析售价,解析食物,加钱,减食物
	private void sellitem(GameObject go)
	{
		// Mirror of sellfood for goods. It decrements num in itemlist and autosaves the goods list
		// as well.
		int id = int.Parse(go.name);
		foreach (JsonData jd in itemolist)
		{
			int id2 = int.Parse(jd["id"].ToString());
			if (id == id2)
			{
				//减
				int money = int.Parse(jd["sell"].ToString());
				foreach (JsonData jd2 in itemlist)
				{
					int nowid = int.Parse(jd2["id"].ToString());

					if (nowid == id)
					{
						//减
						int num = int.Parse(jd2["num"].ToString());
						if (num > 0)
						{
							mypro.money = mypro.money + money;
							jd2["num"] = num - 1;
							playmusic(buymp3);
							if (canautosave)
							{
								savemypro("auto");
								saveitem("auto");
							}
						}
						else
						{
							playmusic(tapmap3);
							tips("数量不足",0);
						}
						break;
					}
				}
			}
		}
		updatemyproshow();
		initshop();
	}
	//展现事件物品

	public void showeventitem()
	{
		// Moving one step costs 5 action points. With fewer than 5, nothing else happens.
		if (mypro.act >= 5)
		{
			mypro.act-=5;
		}
		else
		{
			tips("行动力不足", 0);
			return;
		}
		// On difficulty 4 and up, main buttons 0 and 3 are enabled only near the goal. The test
		// uses distance before this step's decrement.
		if (mydata.nandu >= 4)
		{
			if (mypro.distance <= 2)
			{
				mainbtnlist[0] = true;
				mainbtnlist[3] = true;
			}
			else
			{
				mainbtnlist[0] = false;
				mainbtnlist[3] = false;
			}
			updatemainbtn();
		}

		// The easy-mode gift fires once per run, on the step taken from distance 18 in chapter 1,
		// before the decrement.
		if (mydata.nandu == 1 && mypro.chapter == 1 && mypro.distance == 18)
		{
			addfood(2, 3);
			tips("简单模式赠送3只烤鸡", 0);
		}

		mypro.distance--;
		playmusic(tansuomp3);

		// Reaching distance 0 ends the chapter. Lower difficulties advance the story script, while
		// 4 and up start the chapter battle.
		if (mypro.distance <= 0)
		{
			if (mydata.nandu < 4)
			{
				mypro.jubenid++;
				juben.createjuben(mypro.jubenid);
			}
			else
			{
				Dictionary<int,int> wardic=new Dictionary<int, int>{
					{1,44},
					{2,45},
					{3,46},
					{4,48},
					{5,49},
					{6,50},
					{7,51},
					{8,52},
					{9,53},
					{10,55},
					{11,57},
					{12,59},
					{13,61},
					{14,63},
					{15,69},
					{16,71},
					{17,73},
					{18,77}
				};
				
				// The battle id is looked up by chapter, so mypro.chapter must be 1 to 18 on this
				// path. Any other key makes the dictionary throw KeyNotFoundException.
				initenemy(wardic[mypro.chapter]);
			}
        
		}
		else
		{
			//探索次数加3，幸运越高概率越大再加
			mypro.tansuo += 3;
			// Luck bonus: getlifenum("2") acts as a percent chance of one more search. Example: 25
			// gives 25 of the 100 values from Range(0,100).
			if (UnityEngine.Random.Range(0,100)<getlifenum("2"))
			{
				mypro.tansuo++;
			}
			//移动的同时会掉落一点钱
			mypro.money+=getlifenum("3");

			//前5天没有战斗
			if (mypro.day <= 5)
			{
				// The first five days have no events or enemies. The weights 60/30/10 go to goods,
				// food and money.
				int sblb = 60;
				int shangyaolb = 30;
				int moneylb = 10;
				int eventlb = 0;
				int enemylb = 0;

				tansuoevent(sblb,shangyaolb,moneylb,eventlb,enemylb);
			}
			else
			{
				int sblb = 40;
				int shangyaolb = 10;
				int moneylb = 10;
				int eventlb = 5;
				int enemylb = 35;

				tansuoevent(sblb,shangyaolb,moneylb,eventlb,enemylb);
			}

			if(mydata.nandu<4)
			{
				// The check runs after the decrement, so in chapter 6 this story script starts
				// when the distance has just become 20 on a lower difficulty.
				if (mypro.chapter == 6 && mypro.distance == 20)
				{
					mypro.jubenid = 17;
					juben.createjuben(mypro.jubenid);
				}
			}

				
		}
	}

	//探索物品
	public void tansuo()
	{
		//如果次数<=0,提示次数不足

		//探索次数-1
		if (mypro.tansuo <= 0)
		{
			// The searches left run out before any action points are checked. The sound also plays
			// before the action-point check.
			tips("已经没东西了", 0);
			return;
		}
		playmusic(tansuomp3);
		if (mypro.act >= 5)
		{
			mypro.act -= 5;
			mypro.tansuo--;
			int sblb = 40;
			int shangyaolb = 15;
			int moneylb = 10;
			int eventlb = 5;
			int enemylb = 30;
			// The early-day weights replace the default 40/15/10/5/30.
			if (mypro.day <= 5)
			{
				enemylb = 0;
				sblb = 50;
				shangyaolb = 25;
				moneylb = 20;
				eventlb = 0;
			}
			if(mypro.chapter<=1)
			{
				// Runs after the day check, so on day 5 of chapter 1 the weights are 50/30/20/0/0.
				shangyaolb = 30;
			}

			tansuoevent(sblb,shangyaolb,moneylb,eventlb,enemylb);
		}
		else
		{
			tips("行动力不足", 0);
		}
	}
	/// <summary>
	/// 掉落物品探索函数
	/// </summary>
	private void tansuoevent(int item, int food, int money, int events, int enemy)
	{
		// The weights are relative, not percentages. thisnum ranges from 0 to alllb - 1.
		int alllb = item + food + money + events + enemy;
		int thisnum = UnityEngine.Random.Range(0, alllb);

		// The bands use <=, so the first band gets one extra value. Example with 40/15/10/5/30:
		// 0–40 gives goods (41 values), 41–55 food, 56–65 money, 66–70 an event and 71–99 an enemy
		// (29 values).
		if (thisnum <= item)
		//掉落随机装备道具
		{
			//读取当前章节能读取的数据
			List<string> teemplist = new List<string>();
			foreach (JsonData jd in itemolist)
			{
				// The chapter field lists chapters separated by '&'. An item joins the pool when
				// its list contains the current chapter.
				string[] lianxu = jd["chapter"].ToString().Split('&');
				List<string> lianxu2 = new List<string>();
				foreach (string ss in lianxu)
				{
					lianxu2.Add(ss);
				}
				if (lianxu2.Contains(mypro.chapter.ToString()))
				{
					teemplist.Add(jd["id"].ToString());
				}
			}
			//读取随机数

			string temp = teemplist[UnityEngine.Random.Range(0, teemplist.Count)];
			// The base amount is 1 or 2, because the integer Range excludes the upper bound.
			int randomnum = UnityEngine.Random.Range(1, 3);
			//增加一个伸缩值,提升野外装备掉率
			int efnum = mypro.chapter;
			// The scale is the chapter number, but 13 for chapters 9–14 and 24 beyond chapter 14.
			if (mypro.chapter >= 9 && mypro.chapter <= 14)
			{
				efnum = 13;
			}
			else if (mypro.chapter > 14)
			{
				efnum = 24;
			}
			if (int.Parse(temp) <= 4)
			{
				// Ids up to 4 gain floor(efnum/3) and ids 5–6 gain floor(efnum/12). Example:
				// chapter 10 gives efnum 13, so id 3 gets 1–2 plus 4, and id 5 gets 1–2 plus 1.
				randomnum += Mathf.FloorToInt(efnum / 3.0f);
			}
			else if (int.Parse(temp) <= 6)
			{
				randomnum += Mathf.FloorToInt(efnum / 12.0f);
			}
			if (mypro.chapter <= 14 && mypro.chapter >= 13 && int.Parse(temp) > 6)
			{
				// In chapters 13–14, items with ids above 6 are fixed at 1, overriding the base
				// roll.
				randomnum = 1;
			}

			if (mypro.chapter == 18)
			{
				randomnum += 2;
			}

			//幸运buff
			if (PlayerPrefs.GetInt("sblb")==1)
			{
				// The PlayerPrefs flag doubles the amount before the luck bonus below is added, so
				// the bonus unit is never doubled.
				randomnum *= 2;
			}

			//机率额外获得1个
			bool isfb = false;
			// getlifenum("4") is the percent chance of one extra unit. The label then shows a
			// total that includes it.
			if (UnityEngine.Random.Range(0, 100) < getlifenum("4"))
			{
				randomnum++;
				isfb = true;
			}

			//增加物品
			additem(int.Parse(temp), randomnum);

			//找显示文字
			//重新循环一次olist
			string headstr = "";
			foreach (JsonData jd in itemolist)
			{
				if (jd["id"].ToString() == temp.ToString())
				{
					headstr = jd["nick"].ToString();
				}
			}
			if (isfb)
			{
				uilist["主页展现"].GetComponent<UILabel>().text = "获得【" + headstr + "】*" + randomnum+",额外获得1";
			}
			else
			{
				uilist["主页展现"].GetComponent<UILabel>().text = "获得【" + headstr + "】*" + randomnum;
			}
		}
		else if (thisnum <= item + food)
		{
			//掉落随机装备食物
			//1挤奶枪/4黄瓜/5香蕉
			int[] foodnum = { 1, 4, 5 };
			// Picks one of food ids 1, 4 and 5 with equal chance.
			int randomnum = foodnum[UnityEngine.Random.Range(0, foodnum.Length)];

			//如果这章节是第一章和第二章,有1/3的机率是江南
			if (randomnum == 1 && mypro.chapter <= 2)
			{
				// In chapters 1–2, id 1 becomes id 2 one time in three.
				if (UnityEngine.Random.Range(0, 3) == 0)
				{
					randomnum = 2;
				}
			}

			int randomnum2 = UnityEngine.Random.Range(1, 3);

			if (PlayerPrefs.GetInt("sblb") == 1)
			{
				randomnum2 *= 2;
			}

			addfood(randomnum, randomnum2);
			//找显示文字
			//重新循环一次olist
			string headstr = "";
			foreach (JsonData jd in foodolist)
			{
				if (jd["id"].ToString() == randomnum.ToString())
				{
					headstr = jd["nick"].ToString();
				}
			}
			uilist["主页展现"].GetComponent<UILabel>().text = "获得【" + headstr + "】*" + randomnum2;

		}
		else if (thisnum <= item + food + money)
		{
			//掉落随机金钱，每章获得更多金币
			int randomnum = UnityEngine.Random.Range(2, 5);
			// 2 to 4 coins times the chapter. Example: chapter 3 gives 6 to 12.
			randomnum *= mypro.chapter;
			mypro.money += randomnum;
			uilist["主页展现"].GetComponent<UILabel>().text = "获得" + moneychange(randomnum);
		}
		else if (thisnum <= item + food + money + events)
		{
			//触发随机事件
			print("事件");
			//把可以显示的事件,能显示的转化为泛型存储id
			//1取水/2牛头怪/3机关墓/4赌徒/5流浪绅士/6落难商人/7强盗/8雪坑/9流浪歌手/10草药/11废矿/12许愿池/13血肉滩涂/14回力
			//15贤者/16吃屎/17竖井/18蛮族/19挤奶机/20强迫症/21拉面/22狐哈哈
			List<int> tempListID = new List<int>();
			tempListID.Add(2);
			tempListID.Add(3);
			tempListID.Add(4);
			tempListID.Add(5);
			tempListID.Add(6);
			tempListID.Add(8);
			tempListID.Add(9);
			tempListID.Add(11);
			tempListID.Add(12);
			tempListID.Add(14);
			tempListID.Add(21);
			tempListID.Add(22);
			// The pool is built from 12 base ids and then adjusted by chapter. Example for chapter
			// 9: adding 7, removing 14, adding 1, 10 and 19, and adding 13 gives 16 ids.
			if (mypro.chapter >= 15)
			{
				tempListID.Add(20);
			}

			if (mypro.chapter >= 9)
			{
				tempListID.Add(7);
			}
			if (mypro.chapter >= 6)
			{
				// Remove only takes id 14 out and does nothing if it is absent.
				tempListID.Remove(14);
			}
			if (mypro.chapter >= 3)
			{
				tempListID.Add(1);
				tempListID.Add(10);
				tempListID.Add(19);
			}
			if (mypro.chapter >= 4)
			{
				tempListID.Add(13);
			}
			// initevent reads eventid, so it must be set before the call.
			eventid = tempListID[UnityEngine.Random.Range(0, tempListID.Count)];
			initevent();
		}
		else
		{
			print("敌人");
			//遇到敌人
			initenemy(0);
		}
		if (canautosave)
		{
			//保存整个玩家数据,保存整个道具信息
			savemypro("auto");
			saveitem("auto");
			savefood("auto");
		}
		// Replays the scale tween from its start so that each new result pops, even when the text
		// does not change.
		uilist["主页展现"].GetComponent<TweenScale>().ResetToBeginning();
		uilist["主页展现"].GetComponent<TweenScale>().PlayForward();
		//重新刷新一次界面
		updatemyproshow();
	}
	//展现事件
	private void initevent()
	{
		// Resets the shared panel. Old lines and choices are destroyed, and the close and
		// next-page buttons stay hidden until nextdayxc enables the right one.
		uilist["事件面板"].SetActive(true);
		NGUITools.DestroyChildren(uilist["事件根"].transform);
		NGUITools.DestroyChildren(uilist["事件选项根"].transform);
		uilist["事件关闭"].gameObject.SetActive(false);
		uilist["事件下一页"].gameObject.SetActive(false);
		string[] jblist = { };

		foreach (JsonData jd in eventchoseolist)
		{
			if (jd["id"].ToString() == eventid.ToString())
			{
				//输出选项
				string des = jd["des"].ToString();
				if (eventid == 6)
				{
					// The shown amount is 50–99 coins times the chapter, replacing the "50元" text
					// in this visit's copy; the loaded entry keeps "50元" for the next visit.
					diaoluomoney = UnityEngine.Random.Range(50, 100) * mypro.chapter;
					des = des.Replace("50元",moneychange(diaoluomoney));
				}
				// The '&' character separates the lines that nextdayxc prints one at a time.
				jblist = des.Split('&');
			}
		}
		// Started by name to match the StopAllCoroutines call inside the coroutine.
		StartCoroutine("nextdayxc", jblist);

	}

	//继续早上的操作
	//重新生成地点事件
	public void sleep()
	{
		nextday();
		playmusic(sleepmp3);
	}

	/// <summary>
	/// Advances one day: it applies food, healing and timers, builds the summary lines, saves, and
	/// then shows the summary or handles death.
	/// </summary>
	private void nextday()
	{
		//天数+1
		mypro.day++;
		//恢复生命加30
		int addhp = 30 + mypro.ehuixue;
		int lasfood = mypro.food;
		// Food is not clamped at 0, so it can keep going negative over several nights.
		mypro.food -= 3;
		mypro.hp += addhp;
		mypro.gaojiwaikuangnum = 0;

		//行动力恢复
		mypro.act = mypro.bact + mypro.eact;

		List<string> resultlist = new List<string>();
		resultlist.Add("天数+1,食物-3,血量+"+addhp+",行动力恢复");
		
		// Tested after the subtraction, so the warning fires when less than one more night's food
		// remains. Example: 5 drops to 2, and 2 - 3 < 0.
		if (mypro.food - 3 < 0)
		{
			tips("好饿！！！！！！！！",0);
		}

		// Starving costs 3 - lasfood lives. Example: lasfood 1 gives food -2 and costs 2 lives.
		// Since food can go negative, lasfood -2 costs 5.
		if (mypro.food<=0 && lasfood<=2)
		{
			resultlist.Add("因为饥饿导致生命-"+(3-lasfood)+",生命为0时,游戏失败");
			mypro.life -= (3-lasfood);
		}
		// Iterates backwards so that RemoveAt does not skip the next timer. Each finished timer
		// adds 300 HP and is appended to the first summary line.
		for (int i = mypro.timeslip.Count - 1; i >= 0; i--)
		{
			mypro.timeslip[i] -= 1;
			if (mypro.timeslip[i] <= 0)
			{
				resultlist[0]+="生命恢复300";
				mypro.hp += 300;
				mypro.timeslip.RemoveAt(i);
			}
		}  

        if (mypro.normalboxday>0)
        {
			mypro.normalboxday --;
			if(mypro.normalboxday==0)
            {
				// Setting -1 marks the box as opened, so the > 0 test stops it from counting or
				// paying out again.
				mypro.normalboxday=-1;
				// 4 or 5 ammo picks, each taken independently, so duplicates can occur.
				int randomnum =  UnityEngine.Random.Range(4,6);

				int[] tempint={2,3,4,5,6,8,10,11,13};
				for(int i=0;i<randomnum;i++)
                {
					int randomid = tempint[UnityEngine.Random.Range(0,tempint.Length)];
					resultlist.Add(getzidannick(randomid)+"+1");
					addzidan(randomid,1);
                }
				updatebox();

			}
        }

        if (mypro.highboxday>0)
        {
			mypro.highboxday --;
			if(mypro.highboxday==0)
            {
				mypro.highboxday=-1;
				mypro.highboxzige=false;
				// 3 or 4 picks from the higher pool.
				int randomnum =  UnityEngine.Random.Range(3,5);

				int[] tempint={7,9,12,14,15,16,17,18,19,20};
				for(int i=0;i<randomnum;i++)
                {
					int randomid = tempint[UnityEngine.Random.Range(0,tempint.Length)];
					resultlist.Add(getzidannick(randomid)+"+1");
					addzidan(randomid,1);
                }


				// This save runs whether or not autosave is enabled.
				savemypro("auto");
				updatebox();
			}	
        }

		//战机生命按恢复比例恢复
		zhanjipro.hp+=Mathf.FloorToInt(zhanjipro.bhp * zhanjipro.huifu / 100.0f);
		if (zhanjipro.hp > zhanjipro.bhp)
		{
			zhanjipro.hp = zhanjipro.bhp;
		}

		updatemyproshow();
		//首先重置是否要显示事件按钮
		eventid = 0;
		//显示事件面板
		uilist["事件面板"].SetActive(true);
		NGUITools.DestroyChildren(uilist["事件根"].transform);
		NGUITools.DestroyChildren(uilist["事件选项根"].transform);
		uilist["事件关闭"].gameObject.SetActive(false);
		uilist["事件下一页"].gameObject.SetActive(false);

		if (canautosave)
		{
			// Autosave is skipped on days 2 and 5.
			if (mypro.day != 2 && mypro.day != 5)
			{
				//保存整个玩家数据,保存整个道具信息
				savemypro("auto");
				savezidan("auto");
				savemybtn("auto");
				savezhanjihp("auto");
			}
		}

		if (mypro.life > 0)
		{
			string[] strlist = resultlist.ToArray();
			StartCoroutine("nextdayxc", strlist);
		}
		else
		{
			//死亡次数增加
			mydata.dienum++;

			mydata.nowdie++;
			savemydata();

			// The achievement check uses equality, so it fires only on the death that brings the
			// count to exactly 100.
			if(mydata.dienum==100)
            {
				savecj("cj1",1);
            }
			updatedata();

			// Death runs ending script 48 below difficulty 4 and 52 otherwise.
			if (mydata.nandu<4)
			{
				juben.createjuben(48);
			}
			else
			{
				juben.createjuben(52);
			}
			
		}
	}



	private void updatedata()
	{
		uilist["李四死亡次数"].GetComponent<UILabel>().text = "李四死亡次数:"+mydata.dienum;
	}
	//创建下一天的协程
	IEnumerator nextdayxc(string[] jblist)
	{
		for (int i = 0; i < jblist.Length; i++)
		{
			GameObject tempgo = Instantiate(jubenm, uilist["事件根"].transform);
			tempgo.GetComponent<UILabel>().text = jblist[i];
			if (jblist[i] == "收款")
			{
				tempgo.GetComponent<UILabel>().text = "";
			}
			else
			{
				if (jblist[i] == ""||jblist[i]==" ")
				{
					// Empty or single-space lines are given a fixed position and are not
					// repositioned in the table.
					tempgo.transform.localPosition=new Vector3(0,-156f,0);
				}
				else
				{
					uilist["事件根"].GetComponent<UITable>().Reposition();
				}
			}

			//如果读完了,打开选择界面
			if (i == jblist.Length - 1)
			{
				// Stops every coroutine on this component, including a hold-to-buy coroutine and
				// this one. Execution continues to the break, so the close button or the choices
				// are still shown.
				StopAllCoroutines();
				//读取完事件文字,开启选项
				if (eventid == 0)
				{
					uilist["事件关闭"].gameObject.SetActive(true);
					uilist["事件关闭"].gameObject.GetComponent<TweenAlpha>().PlayForward();
				}
				else
				{
					showeventchose();
				}
				break;
			}

			//其他的情况看当前程序
			if ((i + 1) % 9 == 0)
			{
				eventstop = false;
				uilist["事件下一页"].SetActive(true);
				uilist["事件下一页"].gameObject.GetComponent<TweenAlpha>().PlayForward();
				yield return new WaitUntil(() => eventstop);
			}
			else
			{
				yield return new WaitForSeconds(eventdelay);
			}

		}
	}
}
