/*
 * Keeps one player's bag of up to sixteen items together with the state of an abyss run (hero,
 * monster, stage, money and timers), and runs the abyss fight step by step. Items sit in the item
 * list by order id (list index + 1), while each item's pId is its board position from 1 to 16; the
 * lookup helpers translate between the two, and each add or remove raises the boardHasChanged flag
 * for that position. A run is set up by LoadAbyssHeroSlot or LoadStoryOfficialSlot, restored from
 * save text by LoadSlotData, and written out through DataStr, DataXML or FullDataStr.
 * UpdateAbyssFight advances timers built from Time.deltaTime, runs the AI eating and equipping
 * steps once per second, and trades attacks between hero and monster once monsterWaitCD has
 * reached zero or below.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class DataBag {
	/// <summary>
	/// Saved as the sixth abyssBasic field; when LoadSlotData reads a save without that field, it
	/// sets this to 9999.
	/// </summary>
	public float currentAbyssRoundTime;
	/// <summary>
	/// 1-based stage number. Most stage properties index MapDataLib.abyss.stageList with this value
	/// minus one, so they need it to be at least 1; only CurrentAbyssStage and GetShopItemId clamp
	/// it first.
	/// </summary>
	public int currentAbyssStageId;
	/// <summary>
	/// Board position (pId) the player has selected, 0 when nothing is selected. AIEat and
	/// AIChangeCloth compare it with the pId of an item they take out of the bag, and queue system
	/// order 31 when the two match.
	/// </summary>
	public int currentChoosedPositionId;
	public int currentExpGot;
	public int currentMonsterId;
	/// <summary>
	/// Seconds gathered toward the next check in CheckHPCritical. Like the other timers in this
	/// class, it subtracts one period when it fires instead of resetting to zero, so leftover time
	/// carries into the next period.
	/// </summary>
	float hpCriticalCheckCD;
	public int money;
	/// <summary>
	/// Timer for the once-per-second AIEat and AIChangeCloth step inside UpdateAbyssFight.
	/// </summary>
	float AICD;
	/// <summary>
	/// Timer for the environmentDelta period in CheckEnvironment. DataStr saves it as the eighth
	/// abyssBasic field, so a reloaded run picks up in the middle of a period.
	/// </summary>
	float environmentCD;
	/// <summary>
	/// Timer for the once-per-second flood or drought HP change in CheckLandWaterChangeHP.
	/// </summary>
	float landWaterChangeHPCD;
	/// <summary>
	/// A value of zero or below means the monster is in the fight. IsMonsterAlive, the attack
	/// exchange, monster AI, land-water damage and whether DataStr writes the monster entry all
	/// test it.
	/// </summary>
	public float monsterWaitCD;
	public DataAbyssHero hero;
	public DataAbyssHero monster;
	public DataAbyssHero nextMonster;
	/// <summary>
	/// Bag contents by order id (index + 1). The add paths refuse or skip new items once 16 are
	/// held, which matches the sixteen board positions.
	/// </summary>
	public List<DataItem> item = new List<DataItem>();
	/// <summary>
	/// One change flag per board position, indexed pId - 1. Each add, remove, fade or arrow use
	/// sets the flag for the item's position; only Init clears them.
	/// </summary>
	public bool[] boardHasChanged = new bool[16];
	/// <summary>
	/// Bag level is 1-based and is used as bagLevel - 1 to index the MapDataLib.mdBag tables, so it
	/// has to stay between 1 and the table length.
	/// </summary>
	public int bagLevel = 1;
	int bagExp = 0;
	int bagEnergy = 300;
	/// <summary>
	/// Number of shop refreshes so far. Each one raises ShopRefreshPrice by one more stage-sized
	/// step.
	/// </summary>
	public int shopRefreshTimes = 0;

	/// <summary>
	/// LoadSlotData sets this to 1 when loading fails; Init puts it back to 0.
	/// </summary>
	public int errorId = 0;

	/// <summary>
	/// Length in seconds of one environment period. CheckEnvironment also drains this same amount
	/// from the rain pool target at the end of every period.
	/// </summary>
	const float environmentDelta = 10f;
	public int ShopRefreshPrice {
		get {
			// Price grows linearly with both stage and refresh count. For example, stage 3 after 2
			// refreshes gives 100 * 3 * 3 = 900, and the first refresh on stage 1 costs 100.
			int result = (100) * (currentAbyssStageId) * (1 + shopRefreshTimes);
			// A hero with FreeShopRefresh pays nothing, whatever the stage or refresh count.
			if(hero.FreeShopRefresh) {
				result = 0;
			}
			return result;
		}
	}
	public int ItemLevelSum {
		get {
			int result = 0;
			// Adds up lv over every held item; an empty bag gives 0.
			for(int i=1;i<=item.Count;i++) {
				result = result + item[i -1].lv;
			}
			return result;
		}
	}
	public int BagExp {
		get { return bagExp; }
		set {
			// Assigning a total can raise the level several times in one set. For example, with
			// expNeed[0] = 100 and expNeed[1] = 120, setting 250 spends 100 and then 120, which
			// leaves level 3 with 30 exp.
			bagExp = value;
			while(bagExp >= MapDataLib.mdBag.expNeed[bagLevel - 1]) {
				bagExp = bagExp - MapDataLib.mdBag.expNeed[bagLevel - 1];
				bagLevel = bagLevel + 1;
				// Each level gained adds its own floating "+1" text and queues system order 2, so
				// a set that gains two levels produces two of each.
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bagLv"] + "+1",
				                                                  39,
				                                                  new Color(0.7f,0.2f,0.2f),
				                                                  GameStatus.bagLvUpReportPosition,
				                                                  string.Empty,
				                                                  0.5f));
				GameSlot.AddSystemOrderFunction(2);
				// The cap applies after the increment, so when the level is already MaxLevel the
				// loop keeps subtracting expNeed[MaxLevel - 1] and firing the text and order while
				// the level stays at 30.
				if (bagLevel > MaxLevel) {
					bagLevel = MaxLevel;
				}
			}
		}
	}
	public int BagEnergy {
		get { return bagEnergy; }
		set {
			// Only the upper bound is enforced: energy is capped at the current level's maxEnergy,
			// and values below zero are stored unchanged.
			bagEnergy = value;
			if(bagEnergy > MapDataLib.mdBag.maxEnergy[bagLevel - 1]) {
				bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
			}
		}
	}
	public int CurrentChoosedOrderId {
		// Returns 0 when the selected position holds no item or nothing is selected.
		get { return GetItemOrderId(currentChoosedPositionId); }
	}
	public DataItem CurrentItem {
		// Needs a selected position that holds an item; with order id 0 the index becomes -1 and
		// the list indexer throws.
		get { return item[CurrentChoosedOrderId - 1]; }
	}
	public int NormalItemMaxLevel {
		// Ten item levels per bag level; for example, bag level 4 allows items up to level 40.
		get { return bagLevel * 10; }
	}
	public int EvolveMaxLevel {
		get {
			// Up to stage 30 the cap is a flat 300. After that it is ten per stage, limited by the
			// item table's maximum; stage 45 gives min(MaxItemLv, 450).
			if(currentAbyssStageId <= 30) {
				return 300;
			}
			return Mathf.Min(MapDataItemLib.MaxItemLv,currentAbyssStageId * 10);
		}
	}
	public int EvolveItemMaxLevel {
		get {
			// Below MaxLevel the bag level decides the item cap; only a bag at level 30 switches
			// to the stage-based EvolveMaxLevel.
			if(bagLevel < MaxLevel) {
				return NormalItemMaxLevel;
			}
			return EvolveMaxLevel;
		}
	}
	public int CurrentAddExp {
		get {
			// Experience from the current monster depends on its level gap to the hero. For
			// example, monster 20 against hero 12 gives a gap of 8 and 1 + ceil(1.6) = 3. An even
			// or weaker monster gives 1, and one 10 or more levels below the hero gives 0.
			int lvGap = monster.lv - hero.lv;
			int result = 0;
			if(lvGap <= -10) {
				result = 0;
			} else if(lvGap <= 0) {
				result = 1;
			} else {
				result = 1 + Mathf.CeilToInt(lvGap * 0.2f);
			}
			return result;
		}
	}
	public int CurrentAbyssExpGot {
		get {
			// Applies the same gap rule as CurrentAddExp to every stage already passed (1 to
			// current - 1), using each stage's MaxLv as the monster level. On stage 1 or below the
			// result is 0.
			if(currentAbyssStageId <= 1) {
				return 0;
			}
			int result = 0;
			for(int i = 1 ; i <= currentAbyssStageId - 1 ; i++) {
				int lvGap = MapDataLib.abyss.stageList[i - 1].MaxLv - hero.lv;
				int addExp = 0;
				if(lvGap <= -10) {
					addExp = 0;
				} else if(lvGap <= 0) {
					addExp = 1;
				} else {
					addExp = 1 + Mathf.CeilToInt(lvGap * 0.2f);
				}
				Debug.Log("addExp =" + addExp);
				result = result + addExp;
			}
			return result;
		}
	}
	public MapDataAbyssStage CurrentAbyssStage {
		get {
			int stageId = currentAbyssStageId;
			if(stageId < 1) {
				stageId = 1;
			}
			// Clamps the stage id into 1..AbyssRealStageCount, so this property stays inside
			// stageList even after the last real stage.
			if(stageId > MapDataLib.abyss.AbyssRealStageCount) {
				stageId = MapDataLib.abyss.AbyssRealStageCount;
			}
			return MapDataLib.abyss.stageList[stageId - 1];
		}
	}
	public bool CurrentIsAbyssBossStage {
		get {
			if(GameStatus.CurrentPlayMode == PlayMode.abyss) {
				// Boss stages are stage ids 5, 10, 15 and so on, and only in abyss play mode; in
				// any other mode this is always false.
				if(currentAbyssStageId % 5 == 0) {
					return true;
				}
				return false;
			}
			return false;
		}
	}
	public bool GetShopOpen {
		get {
			// Rolls a fresh number on every read, so two reads can disagree. Open when the roll in
			// 1..100 is at most stage rate + hero base rate + bag bonus; a total of 35 opens about
			// 35% of the time, and a total of 100 or more always opens.
			int stageShopProb = MapDataLib.abyss.stageList[currentAbyssStageId - 1].shopProb;
			int roll = UnityEngine.Random.Range(1,101);
			int totalShopRate = stageShopProb + hero.BasicShopRate + TotalAddShopRate;
			Debug.Log("totalShopRate = " + totalShopRate);
			if(roll <= totalShopRate) {
				return true;
			}
			return false;
		}
	}
	public int GetShopItemId {
		get {
			// Uses stage 1's table when the stage id is 0 or below.
			return MapDataLib.abyss.stageList[Mathf.Max(1,currentAbyssStageId) - 1].GetShopItemId;
		}
	}
	public int BGMId {
		get {
			return MapDataLib.abyss.stageList[currentAbyssStageId - 1].BGMId;
		}
	}
	public int ScenePicId {
		get {
			return MapDataLib.abyss.stageList[currentAbyssStageId - 1].scenePicId;
		}
	}
	public int PreScenePicId {
		get {
			// Scene picture of the previous stage; returns 0 on stage 1 or below.
			if(currentAbyssStageId >= 2) {
				return MapDataLib.abyss.stageList[currentAbyssStageId - 2].scenePicId;
			}
			return 0;
		}
	}

	public int MaxLevel {
		// Bag level cap used by BagExp and EvolveItemMaxLevel.
		get{ return 30; }
	}
	public bool IsMonsterAlive {
		get { 
			// A monster that is still waiting counts as not alive. The catch turns any exception
			// raised while reading monster.hp, such as a null monster, into false.
			if(monsterWaitCD <= 0) {
				try {
					if(monster.hp > 0) {
						return true;
					} else {
						return false;
					}
				} catch {
					return false;
				}
			} else {
				return false;
			}
		}
	}

	public int FirstArrowBagOrderId {
		get {
			// Order id of the first item with arrows left, or 0 when there is none; the hero's
			// weapon-type-3 attack draws on this item.
			for(int i=1;i<=item.Count;i++) {
				if(item[i-1].ArrowCount > 0) {
					return i;
				}
			}
			return 0;
		}
	}

	public int TotalAddStealRate {
		get {
			int result = 0;
			for(int i=1;i<=item.Count;i++) {
				// This total and the three like it below sum the first value that
				// GetValueByAttribute returns for each held item.
				result = result + item[i - 1].GetValueByAttribute(AttributeType.add_steal_rate)[0];
			}
			return result;
		}
	}
	public int TotalAddDropRate {
		get {
			int result = 0;
			for(int i=1;i<=item.Count;i++) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0];
			}
			return result;
		}
	}
	public int TotalAddWaitTime {
		get {
			int result = 0;
			for(int i=1;i<=item.Count;i++) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0];
			}
			return result;
		}
	}
	public int TotalAddShopRate {
		get {
			int result = 0;
			for(int i=1;i<=item.Count;i++) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0];
			}
			return result;
		}
	}
	public List<Vector3Int> AddPortDownRateList {
		get {
			List<Vector3Int> result = new List<Vector3Int>();
			for(int i=1;i<=item.Count;i++) {
				// Each entry is (first value, second value, order id) for an item whose first
				// value is positive; TryPort uses these first and second values as a port distance
				// and a percentage chance.
				List<int> valueList = item[i-1].GetValueByAttribute(AttributeType.abyss_port_down);
				if(valueList[0] > 0) {
					result.Add(new Vector3Int(valueList[0],valueList[1],i));
				}
			}
			return result;
		}
	}
	public List<Vector3Int> AddPortUpRateList {
		get {
			List<Vector3Int> result = new List<Vector3Int>();
			for(int i=1;i<=item.Count;i++) {
				List<int> valueList = item[i-1].GetValueByAttribute(AttributeType.abyss_port_up);
				if(valueList[0] > 0) {
					result.Add(new Vector3Int(valueList[0],valueList[1],i));
				}
			}
			return result;
		}
	}

	public void AddItemByOrder(int orderId,DataItem newItem) {
		// Inserts a new DataItem built from newItem at orderId - 1, pushing later entries back one
		// place. The change flag follows newItem.pId, so pId must lie in 1..16.
		item.Insert(orderId - 1,new DataItem(newItem));
		boardHasChanged[newItem.pId - 1] = true;
	}
	public void RemoveItemByOrder(int orderId) {
		// The pId is read before removal, because after RemoveAt the same index holds the next
		// item.
		int pid = item[orderId - 1].pId;
		item.RemoveAt(orderId - 1);
		boardHasChanged[pid - 1] = true;
	}
	public int RemoveItemBySystem(int id,int lv) {
		// HasItem supplies the order id of the first matching item. Returns the freed position, or
		// 0 when nothing matched.
		int orderId = HasItem(id,lv);
		if(orderId > 0) {
			int pid = item[orderId - 1].pId;
			RemoveItemByOrder(orderId);
			return pid;
		} else {
			return 0;
		}
	}
	public int AddItemBySystem(int id,int lv) {
		// 17 is returned as a full-bag signal, one past the last board position.
		if(item.Count >= 16) {
			return 17;
		}
		int targetPosition = 0;
		// Picks the lowest free board position; the new item is then appended at the end of the
		// list, not at a place sorted by position.
		for(int i = 1 ; i <= 16 ; i++) {
			if(GetItemId(i) == 0) {
				targetPosition = i;
				break;
			}
		}
		AddItemByOrder(item.Count + 1,new DataItem(id,lv,0,targetPosition));
		return targetPosition;
	}
	public void FadeStealScroll() {
		// Walks from the end so that removing an item never shifts an entry the loop has not yet
		// visited.
		for(int i = item.Count; i >= 1; i--) {
			if(item[i - 1].GetValueByAttribute(AttributeType.add_steal_rate)[0] > 0) {
				// Every scroll with a positive steal rate loses 5 levels per call; once its level
				// reaches 0 or below, it is announced and removed from the bag.
				item[i - 1].FadeLevel(5);
				boardHasChanged[item[i-1].pId - 1] = true;
				if(item[i-1].lv <= 0) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					// Removal comes after the message, because the message still reads the item's
					// Name from the list.
					RemoveItemByOrder(i);
				}
			}
		}
	}
	public void FadeDropScroll() {
		// Same reverse-order fade as FadeStealScroll, for items that add drop rate.
		for(int i = item.Count; i >= 1; i--) {
			if(item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0] > 0) {
				item[i - 1].FadeLevel(5);
				boardHasChanged[item[i-1].pId - 1] = true;
				if(item[i-1].lv <= 0) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					RemoveItemByOrder(i);
				}
			}
		}
	}
	public void FadeHideScroll() {
		// Same reverse-order fade, for items that add abyss wait time; LoadAbyssHeroSlot calls it
		// once per new run.
		for(int i = item.Count; i >= 1; i--) {
			if(item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0] > 0) {
				item[i - 1].FadeLevel(5);
				boardHasChanged[item[i-1].pId - 1] = true;
				if(item[i-1].lv <= 0) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					RemoveItemByOrder(i);
				}
			}
		}
	}
	public void FadeTradeScroll() {
		// Same reverse-order fade, for items that add shop rate.
		for(int i = item.Count; i >= 1; i--) {
			if(item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0] > 0) {
				item[i - 1].FadeLevel(5);
				int pid = item[i-1].pId;
				boardHasChanged[pid-1] = true;
				if(item[i-1].lv <= 0) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					RemoveItemByOrder(i);
				}
			}
		}
	}
	public int TryPort() {
		int portId = 0;
		// Checks items in bag order and stops at the first one that fires, so at most one port
		// happens per call and the item that fired is removed. If an item has both attributes,
		// only the up attribute is checked.
		for(int i = 1;i <= item.Count;i++) {
			if(item[i-1].AttriTypeList.Contains(AttributeType.abyss_port_up)) {
				// The roll must be strictly below the second value, so a value of 30 succeeds on
				// rolls 1 to 29, a 29% chance.
				if(UnityEngine.Random.Range(1,101) < item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up)[1]) {
					// The up distance comes back negated and the down distance positive; 0 means
					// no port happened.
					portId = - item[i-1].GetValueByAttribute(AttributeType.abyss_port_up)[0];
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_port_happen"].ToString(),
						SentenceBank.pack.sentences["abyss_port_up"].ToString().Replace("$n",(-portId).ToString()),0,false));
					RemoveItemByOrder(i);
					return portId;
				}
			} else if(item[i-1].AttriTypeList.Contains(AttributeType.abyss_port_down)) {
				if(UnityEngine.Random.Range(1,101) < item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down)[1]) {
					portId = item[i-1].GetValueByAttribute(AttributeType.abyss_port_down)[0];
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n",item[i-1].Name),
					                                                  32,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_port_happen"].ToString(),
						SentenceBank.pack.sentences["abyss_port_down"].ToString().Replace("$n",portId.ToString()),0,false));
					RemoveItemByOrder(i);
					return portId;
				}
			}
		}
		return portId;
	}
	/// <summary>
	/// Empties the bag, clears all sixteen change flags, and puts level, exp, energy, selection and
	/// error code back to their starting values. Hero, monster and abyss run fields are left
	/// unchanged.
	/// </summary>
	public void Init() {
		item.Clear();
		for(int i =1 ; i <= 16; i++) {
			boardHasChanged[i - 1] = false;
		}
		bagLevel = 1;
		bagExp = 0;
		bagEnergy = 300;
		currentChoosedPositionId = 0;
		errorId = 0;
	}
	public DataBag() {
		Init();
	}
	/// <summary>
	/// Fills the bag from a story slot. A layout stored in PlayerPrefs under "user_knot_slot_" + id
	/// takes priority over the official table entry for that id.
	/// </summary>
	public void LoadStoryOfficialSlot(int id) {
		item.Clear();
		MapDataOfficialSlot storyOfficialSlot;
		//先读玩家解析存档，没有则读官方解析
		if(PlayerPrefs.HasKey("user_knot_slot_" + id)) {
			Debug.Log("有玩家高等级存档#id =" + id);
			storyOfficialSlot = new MapDataOfficialSlot(PlayerPrefs.GetString("user_knot_slot_" + id), false);
		} else {
			storyOfficialSlot = MapDataLib.storyKnot.officialSlot[id - 1];
		}
		int itemCount = storyOfficialSlot.itemId.Count;
		// Only the first 16 items are loaded; item i goes to board position i, in list order.
		int count = Mathf.Min(16,itemCount);
		for(int i = 1 ; i <= count ; i++) {
			AddItemByOrder(i,new DataItem(storyOfficialSlot.itemId[i - 1],storyOfficialSlot.itemLv[i - 1],0,i));
		}
		bagLevel = storyOfficialSlot.bagLv;
		bagExp = storyOfficialSlot.bagExp;
		// Energy starts full for the loaded bag level, which is assigned directly without going
		// through the BagExp level-up logic.
		bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
		COWeather.rainPoolLevel = 0f;
		COWeather.rainPoolTargetLevel = 0f;
		GameSlot.defaultReadSpeed = 0;
		GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
	}
	/// <summary>
	/// Starts a new abyss run: clears the bag and run counters, builds the hero for the chosen hero
	/// id, adds starting items and sets the first monster wait. A positive restrictLv forces the
	/// hero level instead of using the stored one.
	/// </summary>
	public void LoadAbyssHeroSlot(int restrictLv = 0) {
		item.Clear();
		GameSlot.abyssHasCheat = false;
		bagLevel = 1;
		bagExp = 0;
		bagEnergy = 300;
		currentExpGot = 0;
		currentAbyssRoundTime = 0f;
		currentChoosedPositionId = 0;
		currentAbyssStageId = 1;
		currentMonsterId = 1;
		int chosenHeroId = GameSlot.currentChoosedAbyssHero;
		// The hero's real level is its saved level, but never lower than the hero table's startLv.
		int chosenHeroLv = Mathf.Max(MapDataLib.abyss.abyssHeroList[chosenHeroId - 1].startLv,GameSlot.abyssHeroLvList[chosenHeroId - 1]);
		int heroLvToSet = chosenHeroLv;
		if(restrictLv  > 0) {
			heroLvToSet = restrictLv;
		}
		// Levels given up under restrictLv become money. For example, a real level of 24
		// restricted to 20 leaves 4 spare levels, and 1000 starting money becomes round(1000 *
		// 1.2) = 1200.
		int spareLv = chosenHeroLv - heroLvToSet;
		hero = new DataAbyssHero(chosenHeroId,heroLvToSet,-1);
		money = hero.StartMoney;
		if(spareLv >= 1) {
			//每多一级5%额外收益
			money = Mathf.RoundToInt(money * (1 + spareLv * 0.05f));
		}
		// Items from MapDataAbyss.testTempItemList go in first, each at the lowest free position,
		// as (id, level) pairs with zero exp.
		for (int i = 1 ; i <= MapDataAbyss.testTempItemList.Count ; i++) {
			AddNewItem(MapDataAbyss.testTempItemList[i - 1].x,
			           MapDataAbyss.testTempItemList[i - 1].y,
			           0);
		}
		// Only entries 6 to 9 of the hero's initItemList are rolled here. Each has its own chance
		// out of 100 in y, and an x of 0 marks an empty entry.
		for(int i = 6 ; i <= 9; i++) {
			if(MapDataLib.abyss.abyssHeroList[chosenHeroId - 1].initItemList[i-1].x > 0) {
				if(UnityEngine.Random.Range(1,101) <= MapDataLib.abyss.abyssHeroList[chosenHeroId - 1].initItemList[i-1].y) {
					int itemId = MapDataLib.abyss.abyssHeroList[chosenHeroId - 1].initItemList[i-1].x;
					// && binds tighter than ||, so the item is added when it is neither a throw
					// item nor food, or when the hero cannot throw at all.
					if(!MapDataLib.mdItemLib.item[itemId -1].IsThrowItem 
						&& !MapDataLib.mdItemLib.item[itemId - 1].IsFood
						|| !hero.CanThrow) {
						// Arrow bag items start at level 3 or more, even for a hero below level 3.
						if(MapDataLib.mdItemLib.item[itemId -1].IsArrowBag) {
							AddItemByOrder(item.Count + 1,new DataItem(itemId,Mathf.Max(3,heroLvToSet),0,item.Count + 1));
						} else {
							AddItemByOrder(item.Count + 1,new DataItem(itemId,heroLvToSet,0,item.Count + 1));
						}
					}
				}
			}
		}
		// The first wait is stage 1's first wait time plus the bag's wait-time bonus. It is read
		// before FadeHideScroll so the bonus counts at full strength.
		monsterWaitCD = MapDataLib.abyss.stageList[0].waitSecondsList[0] + TotalAddWaitTime;
		COWeather.rainPoolLevel = 0f;
		COWeather.rainPoolTargetLevel = 0f;
		// Each new run weakens the wait-time scrolls by 5 levels and removes any that reach zero.
		FadeHideScroll();
	}
	/// <summary>
	/// Restores the bag, and for version 2 also the abyss run, from save text. Any exception during
	/// parsing or reading jumps to the catch.
	/// </summary>
	public void LoadSlotData(string dataStr) {
		Debug.Log(dataStr);
		item.Clear();
		XmlDocument doc = new XmlDocument();
		// Without a resolver, the parser does not fetch external DTDs or entities named in the
		// save text.
		doc.XmlResolver = null;
		try{
			doc.LoadXml(dataStr);
			int slotVersion = 1;
			// Text without a version element is read in the version 1 layout that DataXML writes.
			if(doc.GetElementsByTagName("version").Count > 0) {
				Debug.Log("新版存档");
				slotVersion = int.Parse(doc.GetElementsByTagName("version")[0].InnerText);
			} else {
				slotVersion = 1;
			}
			Debug.Log("slotversion = " + slotVersion);
			if(slotVersion == 1) {
				// Version 1 stores each bag value in its own element and each item as four
				// parallel element lists matched by index.
				bagLevel = int.Parse(doc.GetElementsByTagName("bagLevel")[0].InnerText);
				bagExp = int.Parse(doc.GetElementsByTagName("bagExp")[0].InnerText);
				bagEnergy = int.Parse(doc.GetElementsByTagName("bagEnergy")[0].InnerText);
				int itemCount = doc.GetElementsByTagName("itemId").Count;
				for(int i = 1 ; i <= itemCount ; i++) {
					AddItemByOrder(i,new DataItem(int.Parse(doc.GetElementsByTagName("itemId")[i - 1].InnerText),
					                    int.Parse(doc.GetElementsByTagName("itemLv")[i - 1].InnerText),
					                    int.Parse(doc.GetElementsByTagName("itemProgress")[i - 1].InnerText),
						int.Parse(doc.GetElementsByTagName("itemPosition")[i - 1].InnerText)));
				}
			} else {
				//背包存档信息，得到背包等级和经验用
				List<int> bagInfoList = MyStrFunc.GetSplitIntByChar(doc.GetElementsByTagName("bagInfo")[0].InnerText,'#');
				// bagInfo holds level#exp#energy in the same order DataStr writes them, assigned
				// directly without the property checks.
				bagLevel = bagInfoList[0];
				bagExp = bagInfoList[1];
				bagEnergy = bagInfoList[2];
				Debug.Log("batinfolist=" + MyStrFunc.IntListString(bagInfoList));
				//物品存档信息
				Debug.Log(doc.GetElementsByTagName("item")[0].InnerText);
				// Items are comma-separated DataItem strings, as written by DataStr, and are added
				// in order, so order ids survive the round trip.
				List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(doc.GetElementsByTagName("item")[0].InnerText);
				for(int i=1;i <= itemStrList.Count;i++) {
					AddItemByOrder(i,new DataItem(itemStrList[i-1]));
				}
				Debug.Log("itemStrList=" + MyStrFunc.StringListString(itemStrList));
				List<float> abyssBasicList = MyStrFunc.GetSplitFloatByChar(doc.GetElementsByTagName("abyssBasic")[0].InnerText,'#');
				// abyssBasic is read as floats and rounded back to ints for the integer fields;
				// DataStr writes its float fields with the invariant culture so this parse has a
				// fixed decimal format.
				currentAbyssStageId = Mathf.RoundToInt(abyssBasicList[0]);
				currentMonsterId = Mathf.RoundToInt(abyssBasicList[1]);
				// A saved wait of 0 or below loads as 0.1, so after loading the monster counts as
				// waiting until monsterWaitCD drops to zero again.
				monsterWaitCD = Mathf.Max(0.1f,abyssBasicList[2]);
				money = Mathf.RoundToInt(abyssBasicList[3]);
				currentExpGot = Mathf.RoundToInt(abyssBasicList[4]);
				// Fields 6 to 9 are optional, so shorter abyssBasic lists load with defaults:
				// round time 9999, no rain, environment timer 0 and no cheat flag.
				if(abyssBasicList.Count >= 6) {
					currentAbyssRoundTime = abyssBasicList[5];
				} else {
					currentAbyssRoundTime = 9999f;
				}
				if(abyssBasicList.Count >= 7) {
					COWeather.rainPoolTargetLevel = abyssBasicList[6];
					COWeather.rainPoolLevel = abyssBasicList[6];
				} else {
					COWeather.rainPoolTargetLevel = 0f;
					COWeather.rainPoolLevel = 0f;
				}
				if(abyssBasicList.Count >= 8) {
					environmentCD = abyssBasicList[7];
				} else {
					environmentCD = 0f;
				}
				int abyssHasCheat = 0;
				if(abyssBasicList.Count >= 9) {
					abyssHasCheat = Mathf.RoundToInt(abyssBasicList[8]);
				}
				Debug.Log("abyssBasic=" + MyStrFunc.FloatListString(abyssBasicList));
				// A saved cheat flag only sets GameSlot.abyssHasCheat to true; it never clears a
				// flag that is already set.
				if(abyssHasCheat > 0) {
					GameSlot.abyssHasCheat = true;
				}
				// Hero and monster are rebuilt from their own DataStr text. DataStr writes an
				// empty abyssMonster when the monster is still waiting, and outside abyss mode it
				// also writes an empty hero.
				hero = new DataAbyssHero(doc.GetElementsByTagName("abyssHero")[0].InnerText);
				monster = new DataAbyssHero(doc.GetElementsByTagName("abyssMonster")[0].InnerText);
				Debug.Log("FullDataStr = " + FullDataStr);
			}
		}catch{
			// errorId 1 tells callers the load failed. Values assigned before the failing step,
			// including items already added, stay as assigned.
			errorId = (1);//构造函数最开始调用了clear内存，如果加载有问题则为空的新背包
			TextBullet.printErrorInfoBullet("bag data wrong in Load DataBag!");
		}
	}
	/// <summary>
	/// Writes the version 1 layout: bag values as separate elements, then the four item elements
	/// for each item, with no abyss data.
	/// </summary>
	public string DataXML {
		get{
			string bagXMLStr = "<bag>";
			bagXMLStr = bagXMLStr + "<bagLevel>" + bagLevel + "</bagLevel>";
			bagXMLStr = bagXMLStr + "<bagExp>" + bagExp + "</bagExp>";
			bagXMLStr = bagXMLStr + "<bagEnergy>" + bagEnergy + "</bagEnergy>";
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				bagXMLStr = bagXMLStr + "<itemId>" + item[i - 1].id + "</itemId>";
				bagXMLStr = bagXMLStr + "<itemLv>" + item[i - 1].lv + "</itemLv>";
				bagXMLStr = bagXMLStr + "<itemProgress>" + item[i - 1].exp + "</itemProgress>";
				bagXMLStr = bagXMLStr + "<itemPosition>" +  item[i - 1].pId + "</itemPosition>";
			}
			bagXMLStr = bagXMLStr + "</bag>";
			return bagXMLStr;
		}
	}
	/// <summary>
	/// Writes the version 2 layout that LoadSlotData's else branch reads: version, bagInfo,
	/// comma-joined item strings, then abyssBasic, abyssHero and abyssMonster.
	/// </summary>
	public string DataStr {
		get{
			string bagDataStr = "<bag>";
			//存档版本区分
			bagDataStr = bagDataStr + "<version>" + 2 + "</version>";
			//存档额外信息
			bagDataStr = bagDataStr + "<bagInfo>" + bagLevel + "#" + bagExp + "#" + bagEnergy +  "</bagInfo>";
			//物品基础信息
			bagDataStr = bagDataStr + "<item>";
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				bagDataStr = bagDataStr + item[i - 1].DataStr;
				if(i < count) {
					bagDataStr = bagDataStr + ",";
				}
			}
			bagDataStr = bagDataStr + "</item>";
			//英雄与魔王的游戏信息
			if(GameStatus.CurrentPlayMode == PlayMode.abyss) {
				int abyssHasCheat = 0;
				if(GameSlot.abyssHasCheat) {
					abyssHasCheat = 1;
				}
				// Nine '#' fields in the order LoadSlotData reads them; the cheat flag is written
				// as 1 or 0.
				bagDataStr = bagDataStr + "<abyssBasic>" 
					+ currentAbyssStageId + "#" 
					+ currentMonsterId + "#"
					+ monsterWaitCD.ToString(CultureInfo.InvariantCulture) + "#"
					+ money + "#"
					+ currentExpGot + "#"
					+ currentAbyssRoundTime.ToString(CultureInfo.InvariantCulture) + "#"
					+ COWeather.rainPoolTargetLevel.ToString(CultureInfo.InvariantCulture) + "#"
					+ environmentCD.ToString(CultureInfo.InvariantCulture) + "#"
					+ abyssHasCheat
					+"</abyssBasic>";
				bagDataStr = bagDataStr + "<abyssHero>" + hero.DataStr + "</abyssHero>";
				// The monster entry is written only while the monster is in the fight; during its
				// wait the element stays empty.
				if(monsterWaitCD <= 0) {
					bagDataStr = bagDataStr + "<abyssMonster>" + monster.DataStr + "</abyssMonster>";
				} else {
					bagDataStr = bagDataStr + "<abyssMonster></abyssMonster>";
				}
			} else {
				bagDataStr = bagDataStr + "<abyssBasic>0#0#0#0#0#0#0#0#0</abyssBasic>";
				bagDataStr = bagDataStr + "<abyssHero></abyssHero>";
				bagDataStr = bagDataStr + "<abyssMonster></abyssMonster>";
			}
			bagDataStr = bagDataStr + "</bag>";
			return bagDataStr;
		}
	}
	/// <summary>
	/// Same header and items as DataStr, but abyssBasic carries only its first six fields, written
	/// with default float formatting, and hero and monster are always written, whatever the mode or
	/// wait. LoadSlotData logs it after a version 2 load.
	/// </summary>
	public string FullDataStr {
		get{
			string bagDataStr = "<bag>";
			//存档版本区分
			bagDataStr = bagDataStr + "<version>" + 2 + "</version>";
			//存档额外信息
			bagDataStr = bagDataStr + "<bagInfo>" + bagLevel + "#" + bagExp + "#" + bagEnergy +  "</bagInfo>";
			//物品基础信息
			bagDataStr = bagDataStr + "<item>";
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				bagDataStr = bagDataStr + item[i - 1].DataStr;
				if(i < count) {
					bagDataStr = bagDataStr + ",";
				}
			}
			bagDataStr = bagDataStr + "</item>";
			//英雄与魔王的游戏信息
			bagDataStr = bagDataStr + "<abyssBasic>" 
				+ currentAbyssStageId + "#" 
				+ currentMonsterId + "#"
				+ monsterWaitCD + "#"
				+ money + "#"
				+ currentExpGot + "#"
				+ currentAbyssRoundTime
				+"</abyssBasic>";
			bagDataStr = bagDataStr + "<abyssHero>" + hero.DataStr + "</abyssHero>";
			bagDataStr = bagDataStr + "<abyssMonster>" + monster.DataStr + "</abyssMonster>";
			bagDataStr = bagDataStr + "</bag>";
			return bagDataStr;
		}
	}
	/// <summary>
	/// One "id#lv#pId#exp;" group per item, with a trailing semicolon; an empty bag gives an empty
	/// string.
	/// </summary>
	public string DataBriefStr {
		get {
			string briefStr = "";
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				briefStr = briefStr + item[i-1].id + "#" + item[i-1].lv + "#" + item[i-1].pId + "#" + item[i-1].exp + ";";
			}
			return briefStr;
		}
	}
	/*
	* add or remove
	*/
	public void ClearAll() {
		// Lighter than Init: change flags, selection and errorId are left as they were.
		item.Clear();
		bagLevel = 1;
		bagExp = 0;
		bagEnergy = 300;
	}
	public bool BagEnergyIsFull {
		get {
			// Full means exactly equal to the current level's maximum; the BagEnergy setter never
			// stores a value above that maximum.
			if(bagEnergy == MapDataLib.mdBag.maxEnergy[bagLevel - 1]) {
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Checks one condition. A positive id asks about an item: a positive lv needs an item with
	/// that id at level lv or higher and returns its order id, and a negative lv needs one below
	/// -lv. Ids -1, -2, -3, -4 and -6 compare bag level, bag exp, bag energy, blank slots and
	/// GameSlot.UnlockCalcKnotCount against lv, meaning "&gt;= lv" when lv &gt;= 0 and "&lt; -lv"
	/// when lv is negative; they return 1 or 0.
	/// </summary>
	public int HasItem(int id,int lv) {
		//positive id > 0 means item;
		if(id > 0) {
			// With a negative lv, not holding the item at all also counts as "below -lv" and
			// returns 1.
			if(lv < 0) {
				if(HasItem(id,1) == 0) {
					return 1;
				}
			}
			for(int i = 1 ; i <= item.Count ; i++) {
				// With lv = 0 neither branch can match, so the positive-id case returns 0.
				if(lv > 0) {
					if(item[i-1].id == id && item[i-1].lv >= lv) {
						return i;
					}
				} else if(lv < 0) {
					if(item[i-1].id == id && item[i-1].lv < -lv) {
						return i;
					}
				}
			}
			return 0;
			//negativ id < 0 means bag;
		} else if(id == -1) {
			// For example, lv 3 passes at bag level 3 or more, while lv -3 passes only at bag
			// level 1 or 2.
			if(lv >= 0) {
				if(bagLevel >= lv) {
					return 1;
				} else {
					return 0;
				}
			} else {
				if(bagLevel < -lv) {
					return 1;
				} else {
					return 0;
				}
			}
		} else if (id == -2) {
			if(lv >= 0) {
				if(bagExp >= lv) {
					return 1;
				} else {
					return 0;
				}
			} else {
				if(bagExp < -lv) {
					return 1;
				} else {
					return 0;
				}
			}
		}else if(id == -3) {
			if(lv >= 0) {
				if(bagEnergy >= lv) {
					return 1;
				} else {
					return 0;
				}
			} else {
				if(bagEnergy < -lv) {
					return 1;
				} else {
					return 0;
				}
			}
			//-3 means ; energy
		} else if(id == -4) {
			if(lv >= 0) {
				// The blank count is 16 minus held items, so lv 2 passes while at most 14 items
				// are held.
				if(GetBlankCount >= lv) {
					return 1;
				} else {
					return 0;
				}
			} else {
				if(GetBlankCount < -lv) {
					return 1;
				} else {
					return 0;
				}
			}
		} else if(id == -6) {//-6 means knot count unlock
			if(lv >= 0) {
				if(GameSlot.UnlockCalcKnotCount >= lv) {
					return 1;
				} else {
					return 0;
				}
			} else {
				if(GameSlot.UnlockCalcKnotCount < -lv) {
					return 1;
				} else {
					return 0;
				}
			}
		} else {
			// Any other id, such as 0 or -5, never passes.
			return 0;
		}
	}
	public int HasItemGroup(List<int> idList,List<int> lvList) {
		// AND over matching pairs; the longer list's extra entries are ignored, and an empty pair
		// list counts as met.
		int count = Mathf.Min(idList.Count,lvList.Count);
		if(count == 0) {
			return 1;
		}
		for(int i = 1 ; i <= count; i++) {
			if(HasItem(idList[i - 1],lvList[i-1]) == 0) {
				return 0;
			}
		}
		return 1;
	}
	/// <summary>
	/// Same AND check, with each Vector2Int holding (id, lv).
	/// </summary>
	public int HasItemGroup(List<Vector2Int> andList) {//0 false,1 true
		int count = andList.Count;
		if(count == 0) {
			return 1;
		}
		for(int i = 1 ; i <= count ; i++) {
			if(HasItem(andList[i - 1].x,andList[i - 1].y) == 0) {
				return 0;
			}
		}
		return 1;
	}
	public int HasItemGroupByOr(List<List<int>> idOrList,List<List<int>> lvOrList) {
		// OR over AND groups: returns 1 as soon as any group fully passes. No groups at all counts
		// as met.
		int count = Mathf.Min(idOrList.Count,lvOrList.Count);
		if(count == 0) {
			return 1;
		}
		for(int i = 1 ; i <= count ; i++) {
			if(HasItemGroup(idOrList[i-1],lvOrList[i-1]) > 0) {
				return 1;
			}
		}
		return 0;
	}
	public int HasItemGroupByOr(List<List<Vector2Int>> orList) {
		// Same OR over groups, with Vector2Int conditions.
		int count = orList.Count;
		if(count == 0) {
			return 1;
		}
		for(int i = 1 ; i <= count ; i++) {
			if(HasItemGroup(orList[i - 1]) > 0) {
				return 1;
			}
		}
		return 0;
	}
	/// <summary>
	/// Loose OR check that asks only whether some group could be met, using HasProbToHasItemGroup.
	/// </summary>
	public bool HasProbToHasItemGroupByOr(List<List<int>> idOrList,List<List<int>> lvOrList) {
		int count = Mathf.Min(idOrList.Count,lvOrList.Count);
		if(count == 0) {
			return true;
		}
		for(int i = 1 ; i <= count ; i++) {
			if(HasProbToHasItemGroup(idOrList[i-1],lvOrList[i-1])) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Looser than HasItemGroup: a positive lv only needs the id to pass HasItem at level 1, and
	/// conditions with lv 0 or below are skipped. For example, a need for item 7 at level 5 passes
	/// with item 7 at level 1.
	/// </summary>
	public bool HasProbToHasItemGroup(List<int> idList,List<int> lvList) {
		int count = Mathf.Min(idList.Count,lvList.Count);
		if(count == 0) {
			return true;
		}
		for(int i = 1 ; i <= count; i++) {
			if(lvList[i-1] > 0 && HasItem(idList[i - 1],1) == 0) {
				return false;
			}
		}
		return true;
	}
	//postiion transfrom

	public int GetItemId(int position) {
		int count = item.Count;
		for(int i = 1 ; i <= count ; i++){
			if(position == item[i-1].pId){
				return item[i-1].id;
			}
		}
		return 0;
	}

	/// <summary>
	/// Maps a board position to its order id, or 0 if the position is empty.
	/// </summary>
	public int GetItemOrderId(int position) {
		int count = item.Count;
		for(int i = 1 ; i <= count ; i++){
			if(position == item[i-1].pId){
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// When the list is sorted by pId, this returns the order id that keeps it sorted. For example,
	/// pIds 1, 2 and 5 with position 3 return 3. An occupied position returns 0.
	/// </summary>
	public int GetInsertOrderId(int position) {
		if(GetItemOrderId(position) == 0) {
			//returan a order id
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				if(position < item[i-1].pId) {
					return i;
				}
			}
			return count + 1;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Highest level among held copies of the item id, or 0 if none is held.
	/// </summary>
	public int GetItemMaxLv(int theItemId) {
		int maxlv = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].id == theItemId && item[i - 1].lv > maxlv) {
				maxlv = item[i - 1].lv;
			}
		}
		return maxlv;
	}
	/// <summary>
	/// Starts from the level of the equipment already in that slot, so only a strictly higher-level
	/// bag item of the matching equip type wins. The hero's table entry comes from hero.id.
	/// </summary>
	public int GetBestEquipOrderId(int equipPosition,int heroId) {
		int bestOrderId = 0;
		int bestValue = 0;
		if(hero.ExistEquip(equipPosition)) {
			bestValue = hero.equip[equipPosition-1].lv;
		}
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i-1].EquipTypeInt == equipPosition &&
				item[i-1].lv > bestValue) {
				// Slot 1 also needs the weapon type to be in the hero's canUseWeaponList.
				if(equipPosition == 1) {
					WeaponType theType = (WeaponType)item[i-1].WeaponTypeInt;
					if(!MapDataLib.abyss.abyssHeroList[hero.id - 1].canUseWeaponList.Contains(theType)) {
						continue;
					}
				}
				bestOrderId = i;
				bestValue = item[i - 1].lv;
			}
		}
		return bestOrderId;
	}
	/// <summary>
	/// Returns the exp still needed to finish the current level.
	/// </summary>
	public int GetProgressLeft(int orderId) {
		// Subtracts the item's current exp from the exp needed at its level.
		int lv = item[orderId-1].lv;
		int expMax = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
		int nowExp = item[orderId-1].exp;
		return expMax - nowExp;
	}

	public int GetTotalForgeAtkPlus() {
		int result = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(AttributeType.forgeAtk)) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.forgeAtk)[0];
			}
		}
		return result;
	}

	/// <summary>
	/// autoOrder 1 or 2 picks autoAtk or autoAtk2; any other value sums AttributeType.other.
	/// </summary>
	public int GetTotalAutoForge(int autoOrder) {
		int result = 0;
		AttributeType theAttri = AttributeType.other;
		if(autoOrder == 1) {
			theAttri = AttributeType.autoAtk;
		} else if(autoOrder == 2) {
			theAttri = AttributeType.autoAtk2;
		}
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(theAttri)) {
				result = result + item[i - 1].GetValueByAttribute(theAttri)[0];
			}
		}
		return result;
	}
	public int GetTotalEnergyRecoverPlus() {
		int result = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(AttributeType.energyPct)) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.energyPct)[0];
			}
		}
		return result;
	}
	public int GetTotalDissolveGetPlus() {
		int result = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(AttributeType.dissolvePct)) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.dissolvePct)[0];
			}
		}
		return result;
	}
	public int GetTotalExpBonus() {
		int result = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(AttributeType.ExpPct)) {
				result = result + item[i - 1].GetValueByAttribute(AttributeType.ExpPct)[0];
			}
		}
		return result;
	}
	public List<int> GetTotalPotionGenerateLv() {
		List<int> resultList = new List<int>();
		// Returns one first value per item that has generatePotion, in bag order, not a sum.
		for(int i = 1 ; i <= item.Count ; i++) {
			if(item[i - 1].AttriTypeList.Contains(AttributeType.generatePotion)) {
				resultList.Add(item[i - 1].GetValueByAttribute(AttributeType.generatePotion)[0]);
			}
		}
		return resultList;
	}

	/// <summary>
	/// Lowest board position with no item, or 0 when all sixteen are taken.
	/// </summary>
	public int GetFirstEmptyPosition() {
		for(int i =1; i <=16 ; i++) {
			if(GetItemOrderId(i) == 0) {
				return i ;
			}
		}
		return 0;
	}

	public int FirstUnattackPid {
		get{
			int count = item.Count;
			// First item without attack_unit_atk_value. When every item has it, falls back to the
			// first item's position, so the bag must not be empty.
			for(int i = 1 ; i <= count ; i++) {
				if(!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value)) {
					return item[i-1].pId;
				}
			}
			return item[0].pId;
		}
	}
	public int GetTargetAttackPid(int targetId) {
		int count = item.Count;
		// Position of the first item with that id, or 0.
		for(int i = 1 ; i <= count ; i++) {
			if(item[i - 1].id == targetId) {
				return item[i-1].pId;
			}
		}
		return 0;
	}
	public int FirstUnattackOrderId {
		get{
			int count = item.Count;
			for(int i = 1 ; i <= count ; i++) {
				if(!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value)) {
					return i;
				}
			}
			// Falls back to order id 1 when every item has the attribute, even if the bag is
			// empty.
			return 1;
		}
	}

	public int LastUnliveItemId {
		get{
			int count = item.Count;
			// Searches from the end for the last item whose IsLive is 0; returns 1 when there is
			// none.
			for(int i = count ; i >= 1 ; i--) {
				if(item[i - 1].IsLive == 0) {
					return item[i-1].id;
				}
			}
			return 1;
		}
	}
	//return how many place can be use in bag
	public int GetBlankCount {
		get{
			return 16 - item.Count;
		}
	}

	/// <summary>
	/// Position of the lowest-level item, with ties going to the earliest in bag order; 0 when the
	/// bag is empty.
	/// </summary>
	public int GetLeastLevelPositionId() {
		if(item.Count == 0) {
			return 0;
		}
		int leastLevelOrderId = 1;
		int leastValue = item[leastLevelOrderId-1].lv;
		for(int i = 2 ; i <= item.Count ; i++) {
			if(item[i-1].lv < leastValue) {
				leastLevelOrderId = i ;
				leastValue = item[i-1].lv;
			}
		}
		return item[leastLevelOrderId - 1].pId;
	}

	public int GetPotionCount() {
		int count = 0;
		for(int i = 1 ; i <= item.Count ; i++) {
			// Counts items whose id equals 10; GetFeedPotionGroup uses the same id test.
			if(item[i - 1].id == 10) {
				count = count + 1;
			}
		}
		return count;
	}

	public int ValueOfCombine(int orderId) {
		// Total value an item gives when used up in a combine. It starts at half the first level's
		// exp need, then adds the exp of all completed levels (expNeedSum[lv - 2]) plus current
		// exp.
		int totalProValue = Mathf.RoundToInt(MapDataLib.mdItemLib.startExpNeed * .5f);
		int theLv = item[orderId-1].lv;
		int theExp = item[orderId-1].exp;
		if(theLv <= 1) {
			totalProValue = totalProValue + theExp;
		} else {
			totalProValue = totalProValue + MapDataLib.mdItemLib.expNeedSum[theLv - 2] + theExp;
		}
		// Scales by combineProgressUsePct and by the dissolve bonus per thousand; a bonus of 200
		// multiplies by 1.2. The bonus is read from GameSlot.dataBag, not from this instance.
		totalProValue = Mathf.RoundToInt(totalProValue * MapDataLib.mdItemLib.combineProgressUsePct * (1000 + GameSlot.dataBag.GetTotalDissolveGetPlus()) / 1000f);
		return totalProValue;
	}
/*
 * force action
 */
	public Vector2Int GetFeedPotionGroup() {
		// Finds the first pair where an id-10 item j, if combined into a different item i, would
		// push i's exp past its level's need. Returns (feed position, consumed position), or (0,
		// 0) when no pair qualifies.
		if(GetPotionCount() > 0) {
			for(int i = 1 ; i <= item.Count ; i++) {
				for(int j = 1 ; j <= item.Count ; j++) {
					if(i != j) {
						if(item[j-1].id == 10) {
							//i can be feed and j can be Erase!!
							int itemLv = item[i - 1].lv;
							int expMax = MapDataLib.mdItemLib.GetExpNeedByLv(itemLv);
							int erasePro = ValueOfCombine(j);
							if(item[i-1].exp + erasePro > expMax) {
								return new Vector2Int(item[i-1].pId,item[j-1].pId);
							}
						}
					}
				}
			}
			return new Vector2Int(0,0);
		} else {
			return new Vector2Int(0,0);
		}
	}
	/// <summary>
	/// Adds at the lowest free position and inserts at the order id that keeps the list in position
	/// order. When the bag is full, nothing happens and nothing is reported.
	/// </summary>
	public void AddNewItem(int id,int lv,
	                       int exp) {
		if(item.Count < 16) {
			int position = GetFirstEmptyPosition();
			int orderId = GetInsertOrderId(position);
			AddItemByOrder(orderId,new DataItem(id,lv,exp,position));
			//置物品被取得后，背包格子被更新
			if(GameStatus.CurrentPlayMode == PlayMode.abyss) {
				// In abyss mode the pickup also queues system order 55.
				GameSlot.AddSystemOrderFunction(55);
			}
		}
	}
	/// <summary>
	/// Defence cuts damage, but never below 20% of attack, rounded, and never below 1. For example,
	/// atk 50 against def 45 gives max(5, 10) = 10, and atk 3 gives 1. Attack of 0 or below is
	/// returned unchanged.
	/// </summary>
	public static int RealDamage(int atk,int def) {
		if(atk > 0) {
			int minDamage = Mathf.Max(1,Mathf.RoundToInt(atk * 0.2f));
			int result =  Mathf.Max(atk - def,minDamage); 
			return result;
		}
		return atk;
	}
	/// <summary>
	/// One fight step. Environment, land water and low-HP checks run first, then the
	/// once-per-second AI, then hero upkeep. Only while the monster is active do the hero's attack,
	/// the monster's upkeep and the monster's attack follow, in that order.
	/// </summary>
	public void UpdateAbyssFight() {
		CheckEnvironment();
		CheckLandWaterChangeHP();
		CheckHPCritical();
		AICD = AICD + Time.deltaTime;
		if(AICD > 1f) {
			// Subtracting one second instead of resetting keeps the leftover time, so the AI still
			// averages one run per second when frame times vary.
			AICD = AICD - 1f;
			AIEat();
			AIChangeCloth();
		}
		hero.UpdateDebuffFade();
		hero.UpdateBuffFade();
		hero.UpdatePoisonEquip();
		hero.ItemGenerate();
		if(monsterWaitCD <= 0f) {
			// Speed is capped at 60, so the attack timer runs at most 100/40 = 2.5 times real
			// time; speed 20 gives 1.25. Negative speed makes it slower than real time.
			float realSpeedPct = 100f / (100 - Mathf.Min(60,hero.TotalSpeedWithAll));
			//攻击
			hero.attackCD = hero.attackCD + Time.deltaTime * realSpeedPct;
			if(hero.attackCD > hero.AttackDelta) {
				// The attack timer keeps its remainder: 1.3 against an AttackDelta of 1.2 leaves
				// 0.1 toward the next attack.
				hero.attackCD = hero.attackCD - hero.AttackDelta;
				//回避
				int hitChance = 0;
				// Hit chance is 100, plus the hero's level lead (never negative), minus the
				// monster's evade, clamped to 20..100. For example, hero 15 against monster 10
				// with evade 30 gives 75.
				hitChance = Mathf.Max(20,Mathf.Min(100,100 + Mathf.Max(0,hero.lv - monster.lv) - monster.TotalEvadeWithEquipment));
				if(UnityEngine.Random.Range(1,101) <= hitChance) {
					//判断是否有队列物品,给他提供是否使用的选择机能。
					int firstChoice = hero.FirstThrowId;
					// The throw queue takes priority over the weapon. The thrown item damages the
					// monster, also applies its food effect to the monster, and leaves the hero's
					// list.
					if(firstChoice > 0 && hero.CanThrow) {
						//早于扣血，并且改变了队列
						string firstChoiceName = hero.hasList[firstChoice-1].Name;
						//英雄投掷
						int damage = RealDamage(hero.CurrentThrowAtk,monster.Defence);
						monster.RemoveHP(damage,UnityEngine.Random.Range(2,6),hero.GetErosionAttackValue,true);
						monster.RecoverFromFood(hero.hasList[firstChoice - 1],ThrowItemFromType.enemy);
						GameSlot.AddSystemOrderFunction(55);
						hero.hasList.RemoveAt(firstChoice-1);
						string abyssChessThrowSentence = SentenceBank.pack.sentences["abyss_chess_throw"].ToString().Replace("i",firstChoiceName);
						SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(abyssChessThrowSentence,
						                                                  22,
						                                                  new Color(0.7f,0.2f,0.2f),
						                                                  new Vector3(-50f,240f,0f),
						                                                  string.Empty,
						                                                  0.5f));
					} else if(hero.equip[0].WeaponTypeInt == 3) {
						int arrowBagOrderId = FirstArrowBagOrderId;
						if(arrowBagOrderId > 0) {
							//英雄拉弓
							DataItem arrowBagFunctionItem = new DataItem(item[arrowBagOrderId - 1]);
							int damage = RealDamage(hero.ATKWithLowHPBonus + arrowBagFunctionItem.GetValueByAttribute(AttributeType.arrow_atk)[0],monster.Defence);
							monster.RemoveHP(damage,UnityEngine.Random.Range(2,6),hero.GetErosionAttackValue,true);
							monster.RecoverFromFood(arrowBagFunctionItem,ThrowItemFromType.enemy);
							WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
							hero.EquipFade(EquipType.hand,0,1f);
							GameSlot.AddSystemOrderFunction(55);
							// The position is saved first because the bag item is removed when its
							// level reaches 0, and the change flag still has to be set for that
							// position.
							int currentPID = item[arrowBagOrderId - 1].pId;
							item[arrowBagOrderId - 1].UseArrow();
							if(item[arrowBagOrderId - 1].lv == 0) {
								RemoveItemByOrder(arrowBagOrderId);
							}
							boardHasChanged[currentPID - 1] = true;
						} else {
							SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_out_of_arrow"].ToString(),
							                                                  39,
							                                                  new Color(0.7f,0.2f,0.2f),
							                                                  new Vector3(-135f,240f,0f),
							                                                  string.Empty,
							                                                  0.5f));
						}
					} else {
						//英雄攻击
						int damage = RealDamage(hero.ATKWithLowHPBonus,monster.Defence);
						monster.RemoveHP(damage,UnityEngine.Random.Range(2,6),hero.GetErosionAttackValue,true);
						//英雄吸取
						if(hero.SuckBloodPct > 0f) {
							int suckHP = Mathf.RoundToInt(damage * hero.SuckBloodPct / 100f);
							hero.RecoverHPBySuck(suckHP);
						}
						//英雄反伤
						if(monster.ReflectDamagePct > 0f) {
							int reflectDamage = Mathf.RoundToInt(damage * monster.ReflectDamagePct / 100f);
							hero.RemoveHPByReflect(reflectDamage);
						}

						WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
						hero.EquipFade(EquipType.hand,0,1f);
						GameSlot.AddSystemOrderFunction(55);
					}
				} else {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_miss"].ToString(),
					                                                            39,
					                                                            new Color(0.7f,0.2f,0.2f),
					                                                            new Vector3(135f,240f,0f),
					                                                            string.Empty,
					                                                            0.5f));
				}
			}
			monster.UpdateDebuffFade();
			monster.UpdateBuffFade();
			monster.UpdatePoisonEquip();
			monster.ItemGenerate();
			// The monster side mirrors the hero side with the same speed cap, timer and hit
			// formula, but draws on its own hasList for throws and arrows.
			realSpeedPct = 100f / (100 - Mathf.Min(60,monster.TotalSpeedWithAll));
			monster.attackCD = monster.attackCD + Time.deltaTime * realSpeedPct;
			if(monster.attackCD > monster.AttackDelta) {
				monster.attackCD = monster.attackCD - monster.AttackDelta;
				//英雄回避
				int hitChance = Mathf.Max(20,Mathf.Min(100,100 + Mathf.Max(0,monster.lv - hero.lv) - hero.TotalEvadeWithEquipment));
				if(UnityEngine.Random.Range(1,101) <= hitChance) {
					//判断是否有队列物品,给他提供是否使用的选择机能。
					int firstChoice = monster.FirstThrowId;
					if(firstChoice > 0 && monster.CanThrow) {
						//怪投掷
						String firstChoiceName = monster.hasList[firstChoice-1].Name;
						int damage = RealDamage(monster.CurrentThrowAtk,hero.Defence);
						hero.RemoveHP(damage,UnityEngine.Random.Range(2,6),monster.GetErosionAttackValue,true);
						hero.RecoverFromFood(monster.hasList[firstChoice - 1],ThrowItemFromType.enemy);
						GameSlot.AddSystemOrderFunction(55);
						monster.hasList.RemoveAt(firstChoice-1);
						string abyssChessThrowSentence = SentenceBank.pack.sentences["abyss_chess_throw"].ToString().Replace("i",firstChoiceName);
						SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(abyssChessThrowSentence,
						                                                            22,
						                                                            new Color(0.7f,0.2f,0.2f),
						                                                            new Vector3(50f,240f,0f),
						                                                            string.Empty,
						                                                            0.5f));
					} else if(monster.equip[0].WeaponTypeInt == 3) {
						//怪拉弓
						int arrowBagOrderId = monster.FirstArrowBagOrderId;
						if(arrowBagOrderId > 0) {
							DataItem arrowBagFunctionItem = new DataItem(monster.hasList[arrowBagOrderId - 1]);
							int damage = RealDamage(monster.ATKWithLowHPBonus + arrowBagFunctionItem.GetValueByAttribute(AttributeType.arrow_atk)[0],hero.Defence);
							hero.RemoveHP(damage,UnityEngine.Random.Range(2,6),monster.GetErosionAttackValue,true);
							hero.RecoverFromFood(arrowBagFunctionItem,ThrowItemFromType.enemy);
							WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
							monster.EquipFade(EquipType.hand,0,1f);
							GameSlot.AddSystemOrderFunction(55);
							monster.hasList[arrowBagOrderId - 1].UseArrow();
							if(monster.hasList[arrowBagOrderId - 1].lv == 0) {
								monster.hasList.RemoveAt(arrowBagOrderId - 1);
							}
						} else {
							SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_out_of_arrow"].ToString(),
							                                                  39,
							                                                  new Color(0.7f,0.2f,0.2f),
							                                                  new Vector3(135f,240f,0f),
							                                                  string.Empty,
							                                                  0.5f));
						}
					} else {
						//怪攻击
						int damage = RealDamage(monster.ATKWithLowHPBonus,hero.Defence);
						hero.RemoveHP(damage,UnityEngine.Random.Range(2,6),monster.GetErosionAttackValue,true);
						//怪吸取
						if(monster.SuckBloodPct > 0f) {
							int suckHP = Mathf.RoundToInt(damage * monster.SuckBloodPct / 100f);
							monster.RecoverHPBySuck(suckHP);
						}
						//怪反伤
						if(hero.ReflectDamagePct > 0f) {
							int reflectDamage = Mathf.RoundToInt(damage * hero.ReflectDamagePct / 100f);
							monster.RemoveHPByReflect(reflectDamage);
						}
						WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
						monster.EquipFade(EquipType.hand,0,1f);
						GameSlot.AddSystemOrderFunction(55);
					}
				} else {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_miss"].ToString(),
					                                                            39,
					                                                            new Color(0.7f,0.2f,0.2f),
					                                                            new Vector3(-135f,240f,0f),
					                                                            string.Empty,
					                                                            0.5f));
				}
			}
		}
	}
	/// <summary>
	/// After a successful weapon hit, the attacker's hot and cold per-attack totals are applied to
	/// the defender as poison; totals of 0 or below add nothing.
	/// </summary>
	void WeaponCastBuff(AbyssAttackDirection direction) {
		if(direction == AbyssAttackDirection.HeroToMonster) {
			int totalWeaponHotPoisonAddExp = hero.TotalWeaponHotPoisonAddExp;
			int totalWeaponColdPoisonAddExp = hero.TotalWeaponColdPoisonAddExp;
			if(totalWeaponHotPoisonAddExp > 0) {
				monster.GetPoison(AttributeType.add_hot_exp_per_attack,totalWeaponHotPoisonAddExp);
			}
			if(totalWeaponColdPoisonAddExp > 0) {
				monster.GetPoison(AttributeType.add_cold_exp_per_attack,totalWeaponColdPoisonAddExp);
			}
		} else if(direction == AbyssAttackDirection.MonsterToHero) {
			int totalWeaponHotPoisonAddExp = monster.TotalWeaponHotPoisonAddExp;
			int totalWeaponColdPoisonAddExp = monster.TotalWeaponColdPoisonAddExp;
			if(totalWeaponHotPoisonAddExp > 0) {
				hero.GetPoison(AttributeType.add_hot_exp_per_attack,totalWeaponHotPoisonAddExp);
			}
			if(totalWeaponColdPoisonAddExp > 0) {
				hero.GetPoison(AttributeType.add_cold_exp_per_attack,totalWeaponColdPoisonAddExp);
			}
		}
	}
	/// <summary>
	/// Once per second the land-water state changes HP. Each amount is a per-thousand share of
	/// maximum HP with equipment; for example, HPMax 500 at a rate of 20 is 10 HP. The monster is
	/// affected only while it is in the fight.
	/// </summary>
	void CheckLandWaterChangeHP() {
		landWaterChangeHPCD = landWaterChangeHPCD + Time.deltaTime;
		if(landWaterChangeHPCD > 1f) {
			landWaterChangeHPCD = landWaterChangeHPCD - 1f;
			// State 1 uses the drought rate (index 0), state 2 has no effect, and any other value
			// uses the flood rate (index 2).
			if(COWeather.LandWaterState == 1) {//drought
				//旱灾伤害
				if(hero.LandWaterHPDropRate1000[0] > 0) {
					hero.RemoveHPByDrought(Mathf.RoundToInt((float)hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[0] / 1000f));
				}
				if(monsterWaitCD <= 0f) {
					if(monster.LandWaterHPDropRate1000[0] > 0) {
						monster.RemoveHPByDrought(Mathf.RoundToInt((float)monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[0] / 1000f));
					}
				}
			} else if(COWeather.LandWaterState == 2) {

			} else {//0 flood 
				//水灾伤害:正数为扣血，负数为加血
				if(hero.LandWaterHPDropRate1000[2] > 0) {
					hero.RemoveHPByDrown(Mathf.RoundToInt((float)hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[2] / 1000f));
				}
				// A negative flood rate heals by the same per-thousand share.
				if(hero.LandWaterHPDropRate1000[2] < 0) {
					hero.RecoverHPByDrown(Mathf.RoundToInt((float)hero.HPMaxWithEquipment * -hero.LandWaterHPDropRate1000[2] / 1000f));
				}
				if(monsterWaitCD <= 0f) {
					if(monster.LandWaterHPDropRate1000[2] > 0) {
						monster.RemoveHPByDrown(Mathf.RoundToInt((float)monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[2] / 1000f));
					}
					if(monster.LandWaterHPDropRate1000[2] < 0) {
						monster.RecoverHPByDrown(Mathf.RoundToInt((float)monster.HPMaxWithEquipment * -monster.LandWaterHPDropRate1000[2] / 1000f));
					}
				}
			}
		}
	}

	/// <summary>
	/// Every environmentDelta seconds, applies the current stage's scene attribute. Hot and cold
	/// give the hero poison at the stage's value, stone plays sound 26 and requests wind stones,
	/// and water raises the rain pool target. On boss stages the effect is tripled and three fly-by
	/// texts are shown; stone only adds the texts.
	/// </summary>
	void CheckEnvironment() {
		environmentCD = environmentCD + Time.deltaTime;
		if(environmentCD > environmentDelta) {
			environmentCD = environmentCD - environmentDelta;
			if(CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.hot) {
				// A boss stage calls GetPoison three times, instead of once with a larger value.
				if(CurrentIsAbyssBossStage) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_hot"].ToString(),
					                                                  43,
					                                                  new Color(0.7f,0.3f,0.2f),
					                                                  new Vector3(500f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_hot"].ToString(),
					                                                  43,
					                                                  new Color(0.7f,0.3f,0.2f),
					                                                  new Vector3(800f,50f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_hot"].ToString(),
					                                                  43,
					                                                  new Color(0.7f,0.3f,0.2f),
					                                                  new Vector3(1100f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					hero.GetPoison(AttributeType.hot_poison_lv,CurrentAbyssStage.sceneAttriValue);
					hero.GetPoison(AttributeType.hot_poison_lv,CurrentAbyssStage.sceneAttriValue);
					hero.GetPoison(AttributeType.hot_poison_lv,CurrentAbyssStage.sceneAttriValue);
				} else {
					hero.GetPoison(AttributeType.hot_poison_lv,CurrentAbyssStage.sceneAttriValue);
				}
			} else if(CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.cold) {
				if(CurrentIsAbyssBossStage) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_snow"].ToString(),
					                                                  43,
					                                                  new Color(0.2f,0.3f,0.7f),
					                                                  new Vector3(500f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_snow"].ToString(),
					                                                  43,
					                                                  new Color(0.2f,0.3f,0.7f),
					                                                  new Vector3(800f,50f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_snow"].ToString(),
					                                                  43,
					                                                  new Color(0.2f,0.3f,0.7f),
					                                                  new Vector3(1100f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					hero.GetPoison(AttributeType.cold_poison_lv,CurrentAbyssStage.sceneAttriValue);
					hero.GetPoison(AttributeType.cold_poison_lv,CurrentAbyssStage.sceneAttriValue);
					hero.GetPoison(AttributeType.cold_poison_lv,CurrentAbyssStage.sceneAttriValue);
				} else {
					hero.GetPoison(AttributeType.cold_poison_lv,CurrentAbyssStage.sceneAttriValue);
				}
			} else if(CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.stone) {
				GameSound.PlayStorySound(26);
				if(CurrentIsAbyssBossStage) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_stone"].ToString(),
					                                                  43,
					                                                  new Color(0.3f,0.3f,0.3f),
					                                                  new Vector3(500f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_stone"].ToString(),
					                                                  43,
					                                                  new Color(0.3f,0.3f,0.3f),
					                                                  new Vector3(800f,50f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_stone"].ToString(),
					                                                  43,
					                                                  new Color(0.3f,0.3f,0.3f),
					                                                  new Vector3(1100f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
				}
				COWeather.IsToAddWindStone = true;
			} else if(CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.water) {
				if(CurrentIsAbyssBossStage) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_water"].ToString(),
					                                                  43,
					                                                  new Color(0.5f,0.5f,0.9f),
					                                                  new Vector3(500f,200f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_water"].ToString(),
					                                                  43,
					                                                  new Color(0.5f,0.5f,0.9f),
					                                                  new Vector3(800f,50f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by,
					                                                  SentenceBank.pack.sentences["weather_boss_water"].ToString(),
					                                                  43,
					                                                  new Color(0.5f,0.5f,0.9f),
					                                                  new Vector3(1100f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					// Water adds sceneAttriValue to the target, or three times that on a boss
					// stage.
					COWeather.rainPoolTargetLevel = COWeather.rainPoolTargetLevel + 3 * CurrentAbyssStage.sceneAttriValue;
				} else {
					COWeather.rainPoolTargetLevel = COWeather.rainPoolTargetLevel + CurrentAbyssStage.sceneAttriValue;
				}
				// The target is capped at 960 before the period's drain.
				if(COWeather.rainPoolTargetLevel > 960f) {
					COWeather.rainPoolTargetLevel = 960f;
				}
			}
			// Every period, whatever the scene, drains the target by environmentDelta with a floor
			// of 0. Water therefore raises the pool overall only when its value is above 10.
			COWeather.rainPoolTargetLevel = COWeather.rainPoolTargetLevel - environmentDelta;
			if(COWeather.rainPoolTargetLevel < 0f) {
				COWeather.rainPoolTargetLevel = 0f;
			}
		}
	}

	/// <summary>
	/// Every two seconds, while the hero is at or below a quarter of maximum HP, shows a warning
	/// text.
	/// </summary>
	void CheckHPCritical() {
		hpCriticalCheckCD = hpCriticalCheckCD + Time.deltaTime;
		if(hpCriticalCheckCD > 2f) {
			hpCriticalCheckCD = hpCriticalCheckCD - 2f;
			if(hero.hp <= hero.HPMaxWithEquipment * 0.25f) {
				// The vibration only happens when the OS family reports Other and the player has
				// vibration switched on.
				if(SystemInfo.operatingSystemFamily == OperatingSystemFamily.Other) {
					if(GameSlot.isVibrationOn) {
						Handheld.Vibrate();
					}
				}
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_self_hp_danger"].ToString(),
				                                                  39,
				                                                  new Color(0.7f,0.2f,0.2f),
				                                                  new Vector3(0f,-100f,0f),
				                                                  string.Empty,
				                                                  0.5f));
			}
		}
	}
	/// <summary>
	/// Count of bag items with potion_food_recover, used here only in a debug log.
	/// </summary>
	int PotionCount {
		get{
			int result = 0;
			for(int i = 1 ; i <= item.Count ; i++) {
				if(item[i - 1].AttriTypeList.Contains(AttributeType.potion_food_recover)) {//potion_food_recover
					result = result + 1;
				}
			}
			return result;
		}
	}
	List<DataItem> PotionPrepareList {
		get{
			// Gathers separate DataItems built from each potion; BestPotionOrderId maps a choice
			// back to the bag through its pId.
			List<DataItem> potionList = new List<DataItem>();
			for(int i = 1 ; i <= item.Count ; i++) {
				if(item[i - 1].AttriTypeList.Contains(AttributeType.potion_food_recover)) {//potion_food_recover
					potionList.Add(new DataItem(item[i - 1]));
				}
			}
			return potionList;
		}
	}
	int BestPotionOrderId {
		get{
			// Picks the potion whose recovery leaves the hero closest to full, counting overshoot
			// as distance, with ties going to the earliest. For example, max 100 at hp 40 with
			// potions of 50 and 80 scores 10 and 20, so the first is chosen.
			List<DataItem> theList = PotionPrepareList;
			if(theList.Count == 0) {
				return 0;
			}
			int bestValue = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[0].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
			int bestIndex = 1;
			for(int i = 2 ; i <= theList.Count ; i++) {
				int thisValue = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[i-1].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
				if(thisValue < bestValue) {
					bestValue = thisValue;
					bestIndex = i;
				}
			}
			// A potion copy keeps its pId, so GetItemOrderId finds the real bag entry; 0 means no
			// potion.
			int bestPid = theList[bestIndex-1].pId;
			return GetItemOrderId(bestPid);
		}
	}

	void AIEat() {
		//体力低于一定值自动吃身上食物
		hero.AIEatFood();
		hero.AICureHotPoison();
		hero.AICureColdPoison();
		// The bag potion triggers at or below GameSlot.abyss_hero_eat_alert percent of maximum HP,
		// and never at full HP. With alert 30 and max 200, that is hp 60 or lower.
		if(hero.hp <= Mathf.Min(hero.HPMaxWithEquipment - 1,GameSlot.abyss_hero_eat_alert * 0.01f * hero.HPMaxWithEquipment)) {
			int potionOrderId = BestPotionOrderId;
			if(potionOrderId > 0) {
				Debug.Log("PotionCount = " + PotionCount + ",potionOrderId =" + potionOrderId);
				string potionItemName = item[potionOrderId-1].Name;
				int potionItemFoodRecover = item[potionOrderId - 1].GetValueByAttribute(AttributeType.potion_food_recover)[0];
				// Healing is capped at maximum HP; a negative recovery lowers HP and adds a
				// message box.
				hero.hp = hero.hp + potionItemFoodRecover;
				if(hero.hp > hero.HPMaxWithEquipment) {
					hero.hp = hero.HPMaxWithEquipment;
				}
				if(potionItemFoodRecover < 0) {
					GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_eat_wrong_title"].ToString(),
						SentenceBank.pack.sentences["abyss_eat_wrong_desc"].ToString().Replace("f",potionItemName).Replace("n",hero.Name),0,false));
				}
				// The position is read before removal so the selection check below can compare it
				// with the selected position.
				int thePosition = item[potionOrderId - 1].pId;
				RemoveItemByOrder(potionOrderId);
				GameSlot.AddSystemOrderFunction(55);
				if(thePosition == currentChoosedPositionId) {
					GameSlot.AddSystemOrderFunction(31);
				}
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_eat_by_self"].ToString().Replace("$i",potionItemName),
				                                                  39,
				                                                  new Color(0.7f,0.2f,0.2f),
				                                                  new Vector3(0f,-100f,0f),
				                                                  string.Empty,
				                                                  0.5f));
			}
		}			
		// The monster's own eating and poison cures run only while it is in the fight.
		if(monsterWaitCD <= 0) {
			monster.AIEatFood();
			monster.AICureHotPoison();
			monster.AICureColdPoison();
		}
	}

	/// <summary>
	/// For each of the five slots whose equipment level is at or below
	/// GameSlot.abyss_hero_equip_alert, fits the best higher-level bag item. A filled slot is
	/// swapped in place, with the old piece taking the bag item's place and position; an empty slot
	/// takes the item, which then leaves the bag.
	/// </summary>
	void AIChangeCloth() {
		//判断是否满足可装备物品情况并解锁全装备，如果不满足则跳出不进行AI只用物品队列进行攻击
		if(!MapDataLib.abyss.abyssHeroList[hero.id-1].canWear) {
			return;
		}
		//判断是否需要装备
		for(int i = 1 ; i <= 5 ; i++) {
			if(hero.equip[i-1].lv <= GameSlot.abyss_hero_equip_alert) {
				int bestOrderId = GetBestEquipOrderId(i,hero.id);
				if(bestOrderId > 0) {
					int bestPid = item[bestOrderId - 1].pId;
					if(hero.ExistEquip(i)) {
						//现有装备与目标类型交换
						DataItem theTempItem = new DataItem(item[bestOrderId - 1]);
						item[bestOrderId - 1].id = hero.equip[i-1].id;
						item[bestOrderId - 1].lv = hero.equip[i-1].lv;
						item[bestOrderId - 1].exp = hero.equip[i-1].exp;
						hero.equip[i-1].id = theTempItem.id;
						hero.equip[i-1].lv = theTempItem.lv;
						hero.equip[i-1].exp = theTempItem.exp;
						boardHasChanged[bestPid-1] = true;
					} else {
						//添加英雄装备装上，并且从背包移除！
						hero.equip[i-1].id = item[bestOrderId-1].id;
						hero.equip[i-1].lv = item[bestOrderId-1].lv;
						hero.equip[i-1].exp = item[bestOrderId-1].exp;
						RemoveItemByOrder(bestOrderId);
						Debug.Log("空换装成功");
					}
					GameSlot.AddSystemOrderFunction(55);
					if(bestPid == currentChoosedPositionId) {
						GameSlot.AddSystemOrderFunction(31);
					}
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_changed"].ToString(),
					                                                  39,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					// Changing equipment can lower maximum HP, so current HP is cut back to the
					// new maximum.
					if(hero.hp > hero.HPMaxWithEquipment) {
						hero.hp = hero.HPMaxWithEquipment;
					}
				}
			}
		}
	}
	/// <summary>
	/// side -1 equips the hero from bag item itemOrderId into slot pId. Any other side hands the
	/// item to the monster: slot 1 throws it for damage and poison, and other slots try to equip or
	/// store it.
	/// </summary>
	public void ExchangeEquipment(int side,int pId,int itemOrderId) {
		if(side == -1) {
			if(!MapDataLib.abyss.abyssHeroList[hero.id-1].canWear) {
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_cannot_equip_all"].ToString().Replace("n",hero.Name),
				                                                  39,
				                                                  new Color(0.7f,0.2f,0.2f),
				                                                  new Vector3(0f,-100f,0f),
				                                                  string.Empty,
				                                                  0.5f));
				return;
			}
			// Slot 1 also checks the hero's allowed weapon types before anything is moved.
			if(pId == 1) {
				//判断兵器是否可装备
				WeaponType theType = (WeaponType)item[itemOrderId - 1].WeaponTypeInt;
				if(!MapDataLib.abyss.abyssHeroList[hero.id - 1].canUseWeaponList.Contains(theType)) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_cannot_equip"].ToString().Replace("n",hero.Name).Replace("e",item[itemOrderId - 1].Name),
					                                                  39,
					                                                  new Color(0.7f,0.2f,0.2f),
					                                                  new Vector3(0f,-100f,0f),
					                                                  string.Empty,
					                                                  0.5f));
					return;
				}
			}
			// An occupied slot swaps with the bag item in place, keeping the bag position; an
			// empty slot takes the item, which then leaves the bag.
			if(hero.ExistEquip(pId)) {
				DataItem temp = new DataItem(item[itemOrderId - 1]);
				item[itemOrderId - 1].id = hero.equip[pId-1].id;
				item[itemOrderId - 1].lv = hero.equip[pId-1].lv;
				item[itemOrderId - 1].exp = hero.equip[pId-1].exp;
				hero.equip[pId-1].id = temp.id;
				hero.equip[pId-1].lv = temp.lv;
				hero.equip[pId-1].exp = temp.exp;
				boardHasChanged[temp.pId-1] = true;
			} else {
				hero.equip[pId-1].id = item[itemOrderId-1].id;
				hero.equip[pId-1].lv = item[itemOrderId-1].lv;
				hero.equip[pId-1].exp = item[itemOrderId-1].exp;
				RemoveItemByOrder(itemOrderId);
			}
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_changed"].ToString(),
			                                                  39,
			                                                  new Color(0.7f,0.2f,0.2f),
			                                                  new Vector3(0f,-100f,0f),
			                                                  string.Empty,
			                                                  0.5f));
			if(hero.hp > hero.HPMaxWithEquipment) {
				hero.hp = hero.HPMaxWithEquipment;
			}
		} else {//给魔王神器
			// The item leaves the bag first, before any branch runs. It is removed even when the
			// monster then refuses it or cannot store it.
			DataItem theTempItem = new DataItem(item[itemOrderId - 1]);
			RemoveItemByOrder(itemOrderId);
			int monsterId = monster.id;
			bool monsterCanWear = MapDataLib.abyss.abyssHeroList[monsterId - 1].canWear;
			if(pId == 1) {
				//投掷武器
				monster.RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(theTempItem.id,theTempItem.lv),
				                 UnityEngine.Random.Range(2,6),hero.GetErosionAttackValue,true
				                );
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_throw_attack"].ToString(),
				                                                  39,
				                                                  new Color(0.7f,0.2f,0.2f),
				                                                  new Vector3(50f,0f,0f),
				                                                  string.Empty,
				                                                  0.5f));
				monster.GetPoison(theTempItem);
			} else {
				if(monsterCanWear) {
					int monsterCurrentLv = monster.equip[pId-1].lv;
					// A wearing monster replaces its slot item when the new level is equal or
					// higher; otherwise the item goes into hasList, which holds at most 4 entries.
					if(theTempItem.lv >= monsterCurrentLv) {
						monster.equip[pId-1].id = theTempItem.id;
						monster.equip[pId-1].lv = theTempItem.lv;
						monster.equip[pId-1].exp = theTempItem.exp;
						GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(),
							SentenceBank.pack.sentences["abyss_monster_pick_up_equip"].ToString().Replace("n",monster.Name).Replace("e",theTempItem.Name),0,false));
					} else {
						if(monster.hasList.Count < 4) {
							monster.hasList.Add(new DataItem(theTempItem.id,theTempItem.lv,theTempItem.exp,0));
							GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(),
								SentenceBank.pack.sentences["abyss_monster_pick_up_equip_stored"].ToString().Replace("n",monster.Name).Replace("e",theTempItem.Name),0,false));
						} else {
							GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_fail_title"].ToString(),
								SentenceBank.pack.sentences["abyss_monster_pick_up_equip_cannot_store"].ToString().Replace("n",monster.Name).Replace("e",theTempItem.Name),0,false));
						}
					}
				} else {
					GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_fail_title"].ToString(),
						SentenceBank.pack.sentences["abyss_monster_pick_up_donot_like"].ToString().Replace("n",monster.Name).Replace("e",theTempItem.Name),0,false));
				}
			}
			// The monster's equipment may have changed, so its HP is cut back to its maximum.
			if(monster.hp > monster.HPMaxWithEquipment) {
				monster.hp = monster.HPMaxWithEquipment;
			}
		}
	}

}
