/*
 * Models one combatant in the abyss battle. It holds level, HP, lives, five equipment slots, a
 * backpack list, two debuff items, an erosion-defence item and a short buff list. Most stat
 * properties combine the hero's table row, MapDataLib.abyss.abyssHeroList[id - 1], with values
 * that equipped items and buffs return from GetValueByAttribute, and they are recomputed on every
 * read. The per-frame methods (UpdateDebuffFade, UpdateBuffFade, UpdatePoisonEquip, ItemGenerate)
 * add Time.deltaTime to their timers and act once per elapsed interval. Damage, healing, eating
 * and poison methods change hp and item levels, add floating text to
 * SuperTextBullet.superTextBulletList and usually call GameSlot.AddSystemOrderFunction. A hero is
 * built either from its table row with random starting items, or from the comma-separated text
 * that DataStr writes.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System;


/// <summary>
/// Equipment positions passed into methods are 1-based (equip[position - 1]). side multiplies the x
/// offset of floating text (135 * side or 150 * side), so the two sides print on opposite halves.
/// </summary>
public class DataAbyssHero
{
	/// <summary>
	/// 1-based row in MapDataLib.abyss.abyssHeroList. Every table-backed property reads row id - 1,
	/// so id must be at least 1 before any of them is read.
	/// </summary>
	public int id = 1;
	public int lv = 1;
	public int hp = 1;
	public int lifes = 1;
	/// <summary>
	/// Besides placement, side decides which GameStatus damage flag the HP-loss methods set. Side 1
	/// keeps every rolled starting backpack item, and only side -1 can have poison diverted into
	/// GameSlot.dataBag in GetPoison.
	/// </summary>
	public int side = -1;//1是左边，-1是右边
	/// <summary>
	/// After Init every slot holds a non-null item, and an empty slot is id 0, level 0. Slot 1
	/// (index 0) is the one read by the weapon-only properties such as GetErosionAttackValue and
	/// TotalWeaponHotPoisonAddExp.
	/// </summary>
	public DataItem[] equip = new DataItem[5];//装备栏
	/// <summary>
	/// Order matters: the First...Id properties return the 1-based position of the first matching
	/// item, or 0 when none matches, and callers subtract 1 before indexing.
	/// </summary>
	public List<DataItem> hasList = new List<DataItem>();//背包栏
	/// <summary>
	/// Both entries are created in Init at level 0 and are never replaced except by the string
	/// constructor. A debuff counts as active only while its lv is above 0.
	/// </summary>
	public DataItem[] debuff = new DataItem[2];//减益状态，[0]是食欲状态道具，[1]是呕吐状态道具
	/// <summary>
	/// AddBuff keeps at most three entries by dropping index 0 when a fourth arrives.
	/// UpdateBuffFade removes entries whose level reaches 0.
	/// </summary>
	public List<DataItem> buff = new List<DataItem>();//腐蚀防御和增益状态，分别由促进成长标签中的物品，非食欲状态的食物和药水，以及可食用的武器防具提供
	/// <summary>
	/// Each timer accumulates seconds and has its interval subtracted when it fires. Only
	/// debuffFadeCD and attackCD are written by DataStr; the others restart from 0 when a hero is
	/// loaded from text.
	/// </summary>
	public float debuffFadeCD, buffFadeCD, attackCD;
	/// <summary>
	/// Its level is the erosion defence that GetPoison subtracts from erosion poison.
	/// GetErosionProtect raises it, and UpdateBuffFade lowers it by a fifth of ExpMax each tick.
	/// </summary>
	public DataItem erosionDefence;
	public const int DebuffFadeDelta = 1;
	public const int BuffFadeDelta = 1;
	public float poisonEquipCD;
	public const int PoisonEquipDelta = 1;//毒素装备的持续生成CD，单位秒
	/// <summary>
	/// Seconds between items made by ItemGenerate. The constructor sets it only when the table's
	/// generateItemIdList is non-empty, otherwise the default of 1 stays.
	/// </summary>
	public float itemGenerateDelta = 1;
	public int itemGenerateLv = 1;
	public float itemGenerateCD;
	/// <summary>
	/// Set true only by GetDropList in steal mode and reset by the table constructor. It is not
	/// part of DataStr.
	/// </summary>
	public bool hasBeenStolen;
	public bool isToMoveAway;//是否逃跑
	/// <summary>
	/// This and the other plain table properties read row id - 1 on every access, so nothing is
	/// cached and changing id switches them all at once.
	/// </summary>
	public float AttackDelta
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].atkDelta;
		}
	}
	public string Name
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].name;
		}
	}
	public string NameWithLv
	{
		get
		{
			// Every "n" in the localized template is replaced by the level, and the table name is
			// then appended.
			return SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", lv.ToString()) + Name;
		}
	}
	public int BasicHpMax
	{
		get
		{
			// The table's coefficient list is evaluated at the current level by
			// MyMathf.GetFuncValueByCoefAndLv, so max HP changes as soon as lv changes.
			return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].hpFuncCoefList, lv);
		}
	}
	public int BasicATK
	{
		get
		{
			return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkFuncCoefList, lv);
		}
	}
	public int ThrowPower
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].throwPower;
		}
	}
	public int AttackRange
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].attackRange;
		}
	}
	public bool CanWear
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].canWear;
		}
	}
	public List<WeaponType> CanUseWeaponList
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].canUseWeaponList;
		}
	}
	/// <summary>
	/// Slots count when id &gt; 0 (not ExistEquip), and every buff counts. Only the first value of
	/// each attribute list is used. Example: base 100, armour cloth_hp_max 20 and an hp-max buff of
	/// 15 give 135.
	/// </summary>
	public int HPMaxWithEquipment
	{
		get
		{
			int bonus = 0;
			for (int i = 1; i <= 5; i++)
			{
				if (equip[i - 1].id > 0) bonus += equip[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0];
			}
			for (int i = 1; i <= buff.Count; i++)
			{
				bonus += buff[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0];
			}
			return BasicHpMax + bonus;
		}
	}
	/// <summary>
	/// Same sum as HPMaxWithEquipment, but over weapon_atk. Buffs made by AddBuff for
	/// add_atk_buff_exp carry weapon_atk, so they raise this value.
	/// </summary>
	public int ATKWithEquipment
	{
		get
		{
			int bonus = 0;
			for (int i = 1; i <= 5;i++)
			{
				if (equip[i - 1].id > 0) bonus += equip[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0];
			}
            for (int i = 1; i <= buff.Count; i++)
            {
                bonus += buff[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0];
            }
            return BasicATK + bonus;
		}
	}
	public int LowHPBonus
	{
		get
		{
			// Current HP as a rounded percentage of max, for example hp 30 of max 120 gives 25.
			// That percentage is passed to the table function in place of a level, and callers
			// treat the result as a percent multiplier.
			int value = Mathf.RoundToInt(hp * 100f / HPMaxWithEquipment);
			return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].lessHpAtkBonusCoefList, value);
		}
	}
	public int ATKWithLowHPBonus
	{
		get
		{
			// Example: ATKWithEquipment 40 and LowHPBonus 150 give round(40 * 150 / 100) = 60.
			return Mathf.RoundToInt(ATKWithEquipment * LowHPBonus / 100.0f);
		}
	}
	public int CurrentThrowAtk
	{
		get
		{
			// Uses the first throwable backpack item. Its item-library throw attack for that id
			// and level is scaled by ThrowPower and LowHPBonus as percents. Example: 50 * 80 / 100
			// * 120 / 100 = 48.
			if (!CanThrow || FirstThrowId == 0) return 0;
			return Mathf.RoundToInt(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(hasList[FirstThrowId - 1].id, hasList[FirstThrowId - 1].lv) * ThrowPower / 100.0f * LowHPBonus / 100.0f);
		}
	}
	public int SpeedDebuffValue
	{
		get
		{
			// Read from debuff[1] whatever its level; TotalSpeedWithAll adds it to the equipment
			// speed.
			return debuff[1].GetValueByAttribute(AttributeType.speed)[0];
		}
	}
	public int HPDropDebuffValue
	{
		get
		{
			// Read from debuff[0]. UpdateDebuffFade applies it to hp only while it is negative.
			return debuff[0].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
		}
	}
	/// <summary>
	/// All buffs count, but equipment counts only in slots that pass ExistEquip. UpdateBuffFade
	/// adds the total to hp once per tick when it is positive.
	/// </summary>
	public int HPRiseBuffValue
	{
		get
		{
			int value = 0;
			for (int i = 1; i <= buff.Count; i++)
			{
				value += buff[i - 1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
			}
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
				}
			}
			return value;
		}
	}
	public int Defence
	{
		get
		{
			int value = 0;
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.defence)[0];
				}
			}
			return value;
		}
	}
	public int BasicEvade
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].evadeRate;
		}
	}
	/// <summary>
	/// Table evade rate plus the evade of every existing equipment slot, with no cap applied here.
	/// </summary>
	public int TotalEvadeWithEquipment
	{
		get
		{
			int value = BasicEvade;
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.evade)[0];
				}
			}
			return value;
		}
	}
	public int GetErosionAttackValue
	{
		get
		{
			if (!ExistEquip(1))
			{
				return 0;
			}
			return equip[0].GetValueByAttribute(AttributeType.add_erosion_per_attack)[0];
		}
	}
	/// <summary>
	/// Equipment speed plus the debuff speed value. ItemGenerate caps the sum at 60 before using
	/// it.
	/// </summary>
	public int TotalSpeedWithAll
	{
		get
		{
			int value = 0;
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.speed)[0];
				}
			}
			value += SpeedDebuffValue;
			return value;
		}
	}
	public int AbyssExpBonus
	{
		get
		{
			int value = 0;
            for (int i = 1; i <= buff.Count; i++)
            {
                value += buff[i - 1].GetValueByAttribute(AttributeType.abyss_exp_bonus)[0];
            }
            return value;
		}
	}
	public float SuckBloodPct
	{
		get
		{
			// The attribute is stored per mille and multiplied by 0.1 to become a percent.
			// Example: table 5 plus an item value of 30 gives 5 + 3 = 8.
			float value = MapDataLib.abyss.abyssHeroList[id - 1].suckBloodPct;
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.suck_blood_pml)[0] * 0.1f;
				}
			}
			return value;
		}
	}
    public float ReflectDamagePct
    {
        get
        {
            // Same per-mille to percent conversion as SuckBloodPct, applied to reflect_demage_pml.
            float value = MapDataLib.abyss.abyssHeroList[id - 1].reflectDamagePct;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    value += equip[i - 1].GetValueByAttribute(AttributeType.reflect_demage_pml)[0] * 0.1f;
                }
            }
            return value;
        }
    }
	public List<int> LandWaterHPDropRate1000
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].landWaterHPDropRate1000;
		}
	}
	public int DefaultAIEat
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].defaultAIEat;
		}
	}
	public int IsSealPanel
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].isSealPanel;
		}
	}
	public int BuffTimeMultipleX100
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].buffTimeMultipleX100;
		}
	}
	public int AtkTimeBonus
	{
		get
		{
			// The elapsed abyss round time, rounded to whole seconds, is passed to the table
			// function as the level argument.
			return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkTimeBonusCoefList, Mathf.RoundToInt(GameSlot.dataBag.currentAbyssRoundTime));
		}
	}
	public HeroSpecialSkill SpecialSkill
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].specialSkill;
		}
	}
	public int StartMoney
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].startMoney;
		}
	}
	public int BasicShopRate
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].shopRate;
		}
	}
	public bool FreeShopRefresh
	{
		get
		{
			bool value = false;
			// True only when the table shop rate is 100 or more.
			if (MapDataLib.abyss.abyssHeroList[id - 1].shopRate >= 100)
			{
				value = true;
			}
			return value;
		}
	}
	public int BasicDropRate
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].dropRate;
		}
	}
	public int BasicStealRate
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].stealRate;
		}
	}
	public int NextPredictAtk
	{
		get
		{
			// A throwing hero predicts the larger of the throw and melee values. CurrentThrowAtk
			// is 0 without a throwable item, so melee then wins.
			if (CanThrow)
			{
				return Mathf.Max(CurrentThrowAtk, ATKWithLowHPBonus);
			}
			else
			{
				return ATKWithLowHPBonus;
			}
		}
	}
	/// <summary>
	/// Always five entries, one per slot in slot order, and slots at level 0 give 0. Only lv is
	/// checked, not id.
	/// </summary>
	public List<int> HotPoisonDefenceLv
	{
		get
		{
			List<int> value = new List<int>();
			for (int i = 1; i <= 5; i++)
			{
				if (equip[i - 1].lv > 0)
				{
					value.Add(equip[i - 1].GetValueByAttribute(AttributeType.protect_from_hot)[0]);
				}
				else
				{
					value.Add(0);
				}
			}
			return value;
		}
	}
	public List<int> ColdPoisonDefenceLv
	{
		get
		{
			List<int> value = new List<int>();
			for (int i = 1; i <= 5; i++)
			{
				if (equip[i - 1].lv > 0)
				{
					value.Add(equip[i - 1].GetValueByAttribute(AttributeType.protect_from_cold)[0]);
				}
				else
				{
					value.Add(0);
				}
			}
			return value;
		}
	}
    /// <summary>
    /// Hot and cold poison types, including the per-attack ones, get the matching per-slot list.
    /// Any other type, including erosion_poison_exp, gets five zeros, and GetPoison replaces
    /// erosion defence with erosionDefence.
    /// </summary>
    public List<int> PoisonDefenceLv(AttributeType attributeType)//直接生成0表示无防御，n那一格防御等级为n>0
	{
		if (attributeType == AttributeType.hot_poison_lv || attributeType == AttributeType.add_hot_exp_per_attack)
		{
			Debug.Log("HotPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(HotPoisonDefenceLv));
			return HotPoisonDefenceLv;
		}
		else if (attributeType == AttributeType.cold_poison_lv || attributeType == AttributeType.add_cold_exp_per_attack)
		{
            Debug.Log("ColdPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(ColdPoisonDefenceLv));
            return ColdPoisonDefenceLv;
		}
		else
		{
			List<int> value = new List<int>();
			for (int i = 1; i <= 5;i++)
			{
				value.Add(0);
			}
			return value;
		}
	}
	/// <summary>
	/// Sum per slot, added to debuff[0] once per second by UpdatePoisonEquip.
	/// TotalColdPoisonEquipAddExp does the same for debuff[1].
	/// </summary>
	public int TotalHotPoisonEquipAddExp
	{
		get
		{
			int value = 0;
            for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.add_hot_exp_from_cloth_perXsec)[0];
				}
			}
			return value;
		}
	}
	public int TotalColdPoisonEquipAddExp
	{
		get
		{
            int value = 0;
            for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.add_cold_exp_from_cloth_perXsec)[0];
				}
			}
			return value;
		}
	}
	/// <summary>
	/// Only the slot-1 item counts, so gear in other slots never adds per-attack poison here.
	/// </summary>
	public int TotalWeaponHotPoisonAddExp
	{
		get
		{
			int value = 0;
			if (ExistEquip(1))
			{
				value += equip[0].GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
			}
			return value;
		}
	}
	public int TotalWeaponColdPoisonAddExp
	{
		get
		{
			int value = 0;
			if (ExistEquip(1))
			{
				value += equip[0].GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];
			}
			return value;
		}
	}
	public int TotalBowErosionPoisonAddExp
	{
		get
		{
			int value = 0;
			if (ExistEquip(1))
			{
				value += equip[0].GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
			}
			return value;
		}
	}
	/// <summary>
	/// Percent sum from equipment and buffs. UpdateDebuffFade multiplies the fade step by 1 + value
	/// / 100, so 50 makes debuffs fade 1.5 times faster.
	/// </summary>
	public int TotalDebuffSpeedUpBonus
	{
		get
		{
			int value = 0;
            for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i))
				{
					value += equip[i - 1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
				}
			}
			for (int i = 1; i <= buff.Count; i++)
			{
				value += buff[i - 1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
			}
			return value;
		}
	}
	public bool CanThrow
	{
		get
		{
			// True only when the table's usable weapon list contains WeaponType.throwItem.
			if (MapDataLib.abyss.abyssHeroList[id - 1].canUseWeaponList.Contains(WeaponType.throwItem))
			{
				return true;
			}
			return false;
		}
	}
	public ThrowTargetType NowCanThrowType
	{
		get
		{
			if (CanThrow == false)
			{
				return ThrowTargetType.none;
			}
			// The first backpack item that is thrown or eaten decides; the others are passed over
			// and kept.
			int i = 0;
			while (i < hasList.Count)
			{
				if (hasList[i].IsThrowItem)
				{
					return ThrowTargetType.enemy;
				}
				else if (hasList[i].IsFoodOrPotion)
				{
					return ThrowTargetType.self;
				}
				else
				{
					i++;
				}
			}
			return ThrowTargetType.none;
		}
	}
	/// <summary>
	/// Returns a 1-based position, or 0 for no match. This and the following First...Id properties
	/// scan from the front, so the earliest matching item is always the one used.
	/// </summary>
	public int FirstHasFoodOrPotionId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].IsFoodOrPotion)
				{
					return i;
				}
			}
			return 0;
		}
	}
	public int FirstHasFoodId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].IsFood)
				{
					return i;
				}
			}
			return 0;
		}
	}
	/// <summary>
	/// Matches any item whose attribute list holds hot_potion_cure_exp, whatever that value is.
	/// </summary>
	public int FirstHasHotCurePotionId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].AttriTypeList.Contains(AttributeType.hot_potion_cure_exp))
				{
					return i;
				}
			}
			return 0;
		}
	}
	public int FirstHasColdCurePotionId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].AttriTypeList.Contains(AttributeType.cold_potion_cure_exp))
				{
					return i;
				}
			}
			return 0;
		}
	}
	public int FirstThrowId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].IsThrowItem)
				{
					return i;
				}
			}
			return 0;
		}
	}
	/// <summary>
	/// Matches the first backpack item with ArrowCount above 0.
	/// </summary>
	public int FirstArrowBagOrderId
	{
		get
		{
			for (int i = 1; i <= hasList.Count; i++)
			{
				if (hasList[i - 1].ArrowCount > 0)
				{
					return i;
				}
			}
			return 0;
		}
	}
	public List<int> GenerateItemIdList
	{
		get
		{
			return MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList;
		}
	}
	/// <summary>
	/// Highest level across all five slots, or 0 when every slot is empty.
	/// </summary>
	public int MaxEquipLv
	{
		get
		{
			int value = 0;
			for (int i = 1; i <= 5; i++)
			{
				if (equip[i - 1].lv > value)
				{
					value = equip[i - 1].lv;
				}
			}
			return value;
		}
	}
	/// <summary>
	/// Resets all slots and lists. Each equipment slot gets an id-0, level-0 item so the stat loops
	/// can read equip[i] without null checks, and the two debuffs and erosionDefence get their
	/// fixed item ids at level 0.
	/// </summary>
	private void Init()
	{
		for (int i = 1; i <= 5; i++)
		{
			equip[i - 1] = new DataItem(0, 0, 0, i);
		}
		hasList.Clear();
		buff.Clear();
		debuff[0] = new DataItem(68, 0, 0, 1);
		debuff[1] = new DataItem(69, 0, 0, 2);
		erosionDefence = new DataItem(70, 0, 0, 3);
	}
	public DataAbyssHero()
	{
		Init();
	}
	/// <summary>
	/// The table's initItemList needs at least nine entries: 1 to 5 roll for equipment and 6 to 9
	/// for the backpack. In each entry x is the item id and y the percent chance. Random.Range(1,
	/// 101) yields 1 to 100, so y = 100 always succeeds and y = 0 never does.
	/// </summary>
	public DataAbyssHero (int newId, int newLv, int newSide)
	{
		Init();
		id = newId;
		lv = newLv;
		for (int i = 1; i <= 5; i++)
		{
			Vector2Int initItem = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
			if (initItem.x > 0 && UnityEngine.Random.Range(1, 101) <= initItem.y)
			{
				// Items start at the hero's level with exp one below GetExpNeedByLv(lv).
				int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;//装备从1级开始，获得的物品等级为n时，至少能从满n-1级下降，n级的装备会经验值为0
				equip[i - 1] = new DataItem(initItem.x, lv, exp, i);
			}
		}
		// Set after the equipment rolls so the hero starts at full HP including equipment bonuses.
		hp = HPMaxWithEquipment;
		lifes = MapDataLib.abyss.abyssHeroList[id - 1].lifes;
		side = newSide;
		hasBeenStolen = false;
        // Side 1 keeps every rolled backpack item. Other sides roll only when the hero can throw,
        // and keep an item only when the item library marks it as throwable or food.
        if (side == 1)//玩家
        {
            for (int i = 6; i <= 9; i++)
            {
                Vector2Int initItem = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                if (initItem.x > 0 && UnityEngine.Random.Range(1, 101) <= initItem.y)
                {
                    int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;//装备从1级开始，获得的物品等级为n时，至少能从满n-1级下降，n级的装备会经验值为0
                    hasList.Add(new DataItem(initItem.x, lv, exp, hasList.Count + 1));
                }
            }  
        }
        else//电脑
        {
            //电脑只储存可投掷物品，回复食物或者可食用武器
            if (CanThrow)
            {
                for (int i = 6; i <= 9; i++)
                {
                    Vector2Int initItem = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                    if (initItem.x > 0 && UnityEngine.Random.Range(1, 101) <= initItem.y)
                    {
                        int itemId = initItem.x;
                        if (MapDataLib.mdItemLib.item[itemId - 1].IsThrowItem || MapDataLib.mdItemLib.item[itemId - 1].IsFood)
                        {
                            int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;//装备从1级开始，获得的物品等级为n时，至少能从满n-1级下降，n级的装备会经验值为0
                            hasList.Add(new DataItem(initItem.x, lv, exp, hasList.Count + 1));
                        }
                    }
                }
            }
        }
        // Generation settings come from the table functions at the hero's level. Heroes with an
        // empty list keep the defaults of 1.
        if (MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList.Count > 0)
        {
            itemGenerateDelta = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemCDCoefList, lv);
            itemGenerateLv = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemLvCoefList, lv);
            Debug.Log("itemGenerateDelta=" + itemGenerateDelta + ",itemGenerateLv=" + itemGenerateLv);
        }
	}
	/// <summary>
	/// Field order must match DataStr: id, lv, hp, side, debuffFadeCD, attackCD, equipment,
	/// backpack, debuffs, erosion defence, buffs, lifes. An empty string returns the hero as Init
	/// leaves it. Int32.Parse and Single.Parse throw on text that is not a number.
	/// </summary>
	public DataAbyssHero (string DataStr)
	{
		Init();
		if (DataStr == "") return;
		List<string> tempList = MyStrFunc.GetSplitStrByCSVFormat(DataStr);
		id = System.Int32.Parse(tempList[0]);
		lv = System.Int32.Parse(tempList[1]);
		hp = System.Int32.Parse(tempList[2]);
		side = System.Int32.Parse(tempList[3]);
		// Floats are parsed with the invariant culture, the same culture DataStr writes them with,
		// so a decimal point reads back the same on any system locale.
		debuffFadeCD = System.Single.Parse(tempList[4], CultureInfo.InvariantCulture);
		attackCD = System.Single.Parse(tempList[5], CultureInfo.InvariantCulture);
		List<string> equipList = MyStrFunc.GetSplitStringByChar(tempList[6], '|');
		List<string> hasListList = MyStrFunc.GetSplitStringByChar(tempList[7], '|');
		List<string> debuffList = MyStrFunc.GetSplitStringByChar(tempList[8], '|');
		string erosionStr = tempList[9];
		List<string> buffList = MyStrFunc.GetSplitStringByChar(tempList[10], '|');
		lifes = System.Int32.Parse(tempList[11]);
		// Exactly five '|'-separated equipment entries are read, and the two debuff entries come
		// from one field split the same way.
		for (int i = 1; i <= 5; i++)
		{
			equip[i - 1] = new DataItem(equipList[i - 1]);
		}
		for (int i = 1; i <= hasListList.Count; i++)
		{
			hasList.Add(new DataItem(hasListList[i - 1]));
		}
		debuff[0] = new DataItem(debuffList[0]);
		debuff[1] = new DataItem(debuffList[1]);
		erosionDefence = new DataItem(erosionStr);
		for (int i = 1; i <= buffList.Count; i++)
		{
			buff.Add(new DataItem(buffList[i - 1]));
		}
	}
	/// <summary>
	/// Writes twelve comma-separated fields in the order the string constructor reads them. The
	/// equipment, backpack, debuff and buff fields are lists joined by '|'. buffFadeCD,
	/// poisonEquipCD, itemGenerateCD and hasBeenStolen are not written.
	/// </summary>
	public string DataStr
	{
		get
		{
			string thatStr = "";
			thatStr += id + "," + lv + "," + hp + "," + side + "," + debuffFadeCD.ToString(CultureInfo.InvariantCulture) + "," + attackCD.ToString(CultureInfo.InvariantCulture) + ",";
			thatStr += EquipStr + "," + HasListStr + ",";
			thatStr += debuff[0].DataStr + "|" + debuff[1].DataStr + "," + erosionDefence.DataStr + ",";
			for (int i = 1; i <= buff.Count; i++)
			{
				thatStr += buff[i - 1].DataStr;
				if (i < buff.Count)
				{
					thatStr += "|";
				}
			}
			thatStr += "," + lifes;
			return thatStr;
		}
	}
	public string EquipStr
	{
		get
		{
			// Always five entries joined by four '|', empty slots included, which is how the
			// string constructor reads them.
			string thatStr = "";
			for (int i = 1; i <= 4; i++)
			{
				thatStr += equip[i - 1].DataStr + "|";
			}
			thatStr += equip[4].DataStr;
			return thatStr;
		}
	}
	public string HasListStr
	{
		get
		{
			// Empty text for an empty backpack; otherwise items are joined by '|' with no trailing
			// separator.
			string thatStr = "";
			for (int i = 1; i <= hasList.Count; i++)
			{
				thatStr += hasList[i - 1].DataStr;
				if (i < hasList.Count)
				{
					thatStr += "|";
				}
			}
			return thatStr;
		}
	}
	public string EquipmentNameWithLv(int equipPosition)
	{
		if (ExistEquip(equipPosition))
		{
			return equip[equipPosition - 1].NameWithLv;
		}
		else
		{
			return "---";
		}
	}
	/// <summary>
	/// A slot exists only when both id and lv are positive. A position outside 1 to 5 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public bool ExistEquip(int equipPosition)
	{
		if (equip[equipPosition - 1].id > 0 && equip[equipPosition - 1].lv > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Only id and lv are zeroed. The item object stays in the slot and now reads as empty to
	/// ExistEquip.
	/// </summary>
	public void DeleteEquip(int equipPosition)
	{
		equip[equipPosition - 1].id = 0;
		equip[equipPosition - 1].lv = 0;
	}
	/// <summary>
	/// A positive value deals damage, a negative one heals and is capped at max HP, and 0 changes
	/// no HP. Damage has no lower bound here. Whatever the value, isFadeEquip then fades the slot
	/// given by equipPart cast to EquipType. Example: value -30 with hp 90 and max 100 leaves hp at
	/// 100.
	/// </summary>
	public void RemoveHP(int value, int equipPart, int fadeValue, bool isFadeEquip = true, float pctMultiple = 1.0f)
	{
		if (value > 0)
		{
			hp -= value;
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, "-" + value, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 240, 0), "", 0.5f));
            if (side == 1)
			{
				GameStatus.monsterGetDamage = true;
			}
			else
			{
				GameStatus.heroGetDamage = true;
			}
			GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
		}
		else if (value < 0)
		{
			// Subtracting a negative value raises hp, and the cap below keeps it at or under
			// HPMaxWithEquipment.
			hp -= value;//减给了一个负数,也就是加
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, "+" + -value, 30, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 240, 0), "", 0.5f));
            if (hp > HPMaxWithEquipment)
			{
				hp = HPMaxWithEquipment;
			}
			GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
		}
		if (isFadeEquip)
		{
			EquipFade((EquipType)equipPart, fadeValue, pctMultiple);
		}
	}
	/// <summary>
	/// Adds life-steal HP, caps it at max HP and shows the amount through the localized template.
	/// </summary>
	public void RecoverHPBySuck(int value)
	{
		hp += value;
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_suck_blood"].ToString().Replace("n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 270, 0), "", 0.5f));
		if (hp > HPMaxWithEquipment)
		{
			hp = HPMaxWithEquipment;
		}
        GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
	}
    /// <summary>
    /// Reflected damage is subtracted without any lower bound and without fading equipment.
    /// </summary>
    public void RemoveHPByReflect(int value)
    {
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_reflect_damage"].ToString().Replace("n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 210, 0), "", 0.5f));
        if (side == 1)
        {
            GameStatus.monsterGetDamage = true;
        }
        else
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
    }
	public void RemoveHPByDrown(int value)
	{
		hp -= value;
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_drown_damage"].ToString() + "-" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 210, 0), "", 0.5f));
		if (side == 1)
		{
			GameStatus.monsterGetDamage = true;
		}
		else
		{
			GameStatus.heroGetDamage = true;
		}
        GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
	}
	public void RemoveHPByDrought(int value)
	{
		hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_drought_damage"].ToString() + "-" + value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 210, 0), "", 0.5f));
        if (side == 1)
		{
			GameStatus.monsterGetDamage = true;
		}
		else
		{
			GameStatus.heroGetDamage = true;
		}
        GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
	}
	public void RecoverHPByDrown(int value)
	{
		hp += value;
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_fish_in_water"].ToString() + "+" +  value, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 270, 0), "", 0.5f));
		if (hp > HPMaxWithEquipment)
		{
			hp = HPMaxWithEquipment;
		}
        GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
	}
	/// <summary>
	/// speedBonus = 100 / (100 - min(60, speed)). Speed 20 gives 1.25, the cap of 60 gives 2.5, and
	/// speed -50 gives about 0.67. Subtracting the interval keeps the leftover time. Each tick adds
	/// one item, picked uniformly from the list, at itemGenerateLv with exp 0, and the backpack has
	/// no size limit here.
	/// </summary>
	public void ItemGenerate()
	{
		if (GenerateItemIdList.Count > 0)
		{
			float speedBonus = 100f / (100 - Mathf.Min(60, TotalSpeedWithAll));
			itemGenerateCD += Time.deltaTime * speedBonus;
			if (itemGenerateCD > itemGenerateDelta)
			{
				itemGenerateCD -= itemGenerateDelta;
				int pick = UnityEngine.Random.Range(1, GenerateItemIdList.Count + 1);
				int itemId = GenerateItemIdList[pick - 1];
				hasList.Add(new DataItem(itemId, itemGenerateLv, 0, 0));
				Debug.Log("side = " + side + ",haslist=" + HasListStr);
			}
		}
	}
	public void UpdateDebuffFade()
	{
		// Elapsed time is not scaled here, so debuffs tick every real second, unlike buffs.
		debuffFadeCD += Time.deltaTime;
		if (debuffFadeCD > DebuffFadeDelta)
		{
			// Subtracting the delta keeps the leftover fraction, as with the other timers.
			debuffFadeCD -= DebuffFadeDelta;
			if (HPDropDebuffValue < 0)
			{
				// A negative HP drop lowers hp with no floor.
				hp += HPDropDebuffValue;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, HPDropDebuffValue.ToString(), 29, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 270, 0), "", 0.5f));
            }
			for (int i = 2; i >= 1; i--)
			{
				if (debuff[i - 1].lv > 0)
				{
					// Each active debuff loses a fifth of its ExpMax scaled by the fast-fade
					// bonus. Example: ExpMax 50 with bonus 50 gives round(50 * 0.2 * 1.5) = 15.
					// debuff[1] is processed before debuff[0].
					debuff[i - 1].Fade(Mathf.RoundToInt(debuff[i - 1].ExpMax * 0.2f * (1.0f + TotalDebuffSpeedUpBonus / 100f)));
				}
			}
			GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
		}
	}
	public void UpdateBuffFade()
	{
		// The table's buff time multiple slows the clock. With 50, each real second adds 1 / 1.5,
		// so a tick comes about every 1.5 seconds and buffs last half again as long.
		buffFadeCD += Time.deltaTime / (1 + BuffTimeMultipleX100 * 0.01f);
		if (buffFadeCD > BuffFadeDelta)
		{
			buffFadeCD -= BuffFadeDelta;
			if (HPRiseBuffValue > 0)
			{
				hp += HPRiseBuffValue;
				if (hp > HPMaxWithEquipment)
				{
					hp = HPMaxWithEquipment;
				}
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, HPRiseBuffValue.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 270, 0), "", 0.5f));
			}
			if (erosionDefence.lv > 0)
			{
				erosionDefence.Fade(Mathf.RoundToInt(erosionDefence.ExpMax * 0.2f));
			}
			// Iterating from the end lets RemoveAt drop buffs without skipping the next one. A
			// buff is removed when it is already at level 0, or after the fade brings it to level
			// 0.
			for (int i = buff.Count; i >= 1; i--)
			{
				if (buff[i - 1].lv <= 0)
				{
					buff.RemoveAt(i - 1);
				}
				else
				{
					buff[i - 1].Fade(Mathf.RoundToInt(buff[i - 1].ExpMax * 0.2f));
					if (buff[i - 1].lv <= 0)
					{
						buff.RemoveAt(i - 1);
					}
				}
			}
			GameSlot.AddSystemOrderFunction(55);//要求刷新人物属性
		}
	}
	public void AIEatFood()
	{
		// Eats when hp is below DefaultAIEat percent of max. Example: max 200 and DefaultAIEat 40
		// mean eating while hp < 80. The food is applied before RemoveAt takes it from the
		// backpack.
		if (hp < HPMaxWithEquipment * DefaultAIEat / 100.0f)
		{
			int foodId = FirstHasFoodId;
			if (foodId > 0)
			{
				RecoverFromFood(hasList[foodId - 1], ThrowItemFromType.self);
				hasList.RemoveAt(foodId - 1);
			}
		}
	}
	/// <summary>
	/// Drinks only while debuff[0] is active and a hot-cure item exists; AICureColdPoison does the
	/// same for debuff[1].
	/// </summary>
	public void AICureHotPoison()
	{
		if (debuff[0].lv > 0)
		{
			int potionId = FirstHasHotCurePotionId;
			if (potionId > 0)
			{
				RecoverFromFood(hasList[potionId - 1], ThrowItemFromType.self);
				hasList.RemoveAt(potionId - 1);
			}
		}
	}
	public void AICureColdPoison()
	{
		if (debuff[1].lv > 0)
		{
			int potionId = FirstHasColdCurePotionId;
			if (potionId > 0)
			{
				RecoverFromFood(hasList[potionId - 1], ThrowItemFromType.self);
				hasList.RemoveAt(potionId - 1);
			}
		}
	}
	/// <summary>
	/// Stone damage, erosion protection, buffs and poison are applied before the early return, so
	/// an item with no healing or cure value still gives those effects. Stone damage hits a random
	/// slot 2 to 5, since Random.Range's int upper bound is exclusive. Healing is capped at max HP.
	/// Cure values fade a debuff only while it is active.
	/// </summary>
	public void RecoverFromFood(DataItem food, ThrowItemFromType fromType = ThrowItemFromType.self)
	{
		int getHP = food.GetValueByAttribute(AttributeType.potion_food_recover)[0];
		int getHotRecover = food.GetValueByAttribute(AttributeType.hot_potion_cure_exp)[0];
		int getColdRecover = food.GetValueByAttribute(AttributeType.cold_potion_cure_exp)[0];
		int getStoneDamage = 0;
		if (food.IsStoneItem)
		{
			getStoneDamage = food.GetValueByAttribute(AttributeType.weapon_atk)[0];
			Debug.Log("stone attack!");
			RemoveHP(getStoneDamage, UnityEngine.Random.Range(2, 6), 0, true, 1.0f);
		}
		GetErosionProtect(food);
		GetBuff(food);
		GetPoison(food);
		if (getHP == 0 && getHotRecover == 0 && getColdRecover == 0)
		{
			return;
		}
		hp += getHP;
		if (hp > HPMaxWithEquipment)
		{
			hp = HPMaxWithEquipment;
		}
		string hotCureResult = "";
		string coldCureResult = "";
		if (debuff[0].lv > 0 && getHotRecover > 0)
		{
			hotCureResult = SentenceBank.pack.sentences["abyss_eat_hot_cure_result"].ToString();
			debuff[0].Fade(getHotRecover);
		}
		if (debuff[1].lv > 0 && getColdRecover > 0)
		{
			coldCureResult = SentenceBank.pack.sentences["abyss_eat_cold_cure_result"].ToString();
			debuff[1].Fade(getColdRecover);
		}
		string fromStr = "";
		string resultStr = "";
		if (getHP > 0)
		{
			resultStr = "+" + getHP;
			resultStr = SentenceBank.pack.sentences["abyss_eat_hp_result"].ToString().Replace("n", resultStr);
		}
		else if (getHP < 0)
		{
			resultStr = getHP.ToString();
			resultStr = SentenceBank.pack.sentences["abyss_eat_hp_result"].ToString().Replace("n", resultStr);
		}
		else
		{
			resultStr = "";
		}
		if (fromType == ThrowItemFromType.bag)
		{
			fromStr = SentenceBank.pack.sentences["abyss_eat_by_bag"].ToString().Replace("$i", food.Name) + ",";
		}
		else if (fromType == ThrowItemFromType.self)
		{
			fromStr = SentenceBank.pack.sentences["abyss_eat_by_self"].ToString().Replace("$i", food.Name) + ",";
		}
		// The source text and the HP text share the first line, and the hot and cold cure texts
		// share the second; unused parts stay empty strings.
		string resultString = fromStr + " " + resultStr + "\n" + hotCureResult + " " + coldCureResult;
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(resultString, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 180, 0), "", 0.5f));
	}
	public void GetErosionProtect(DataItem thatItem)
	{
		int erosionProtect = thatItem.GetValueByAttribute(AttributeType.erosion_add_protect_exp)[0];
		erosionDefence.Upgrade(erosionProtect);
	}
	/// <summary>
	/// Each attribute with a positive value triggers its own effect, so one item can add several
	/// buffs and also repair equipment.
	/// </summary>
	public void GetBuff(DataItem thatItem)
	{
		int addAtkBuffExp = thatItem.GetValueByAttribute(AttributeType.add_atk_buff_exp)[0];
		int fixWorstEquipValue = thatItem.GetValueByAttribute(AttributeType.fix_worst_equipment)[0];
		int addHpAddBuff = thatItem.GetValueByAttribute(AttributeType.add_hp_generate_exp)[0];
		int addAbyssExpBonus = thatItem.GetValueByAttribute(AttributeType.add_abyss_exp_bonus_buff_exp)[0];
		int addHpMaxBuff = thatItem.GetValueByAttribute(AttributeType.add_hpmax_buff_exp)[0];
		if (addAtkBuffExp > 0)
		{
			AddBuff(AttributeType.add_atk_buff_exp, addAtkBuffExp);
		}
		if (fixWorstEquipValue > 0)
		{
			Debug.Log("side = " + side + ",fix value = " + fixWorstEquipValue);
			FixEquipment(fixWorstEquipValue);
		}
		if (addHpAddBuff > 0)
		{
			AddBuff(AttributeType.add_hp_generate_exp, addHpAddBuff);
		}
		if (addAbyssExpBonus > 0)
		{
			AddBuff(AttributeType.add_abyss_exp_bonus_buff_exp, addAbyssExpBonus);
		}
		if (addHpMaxBuff > 0)
		{
			AddBuff(AttributeType.add_hpmax_buff_exp, addHpMaxBuff);
		}
	}
	/// <summary>
	/// Maps the experience attribute to the stat the buff item carries, then upgrades an existing
	/// buff with that stat. If several match, the last one wins. Otherwise a new level-1 buff item
	/// is created and upgraded by exp - 5, and the oldest entry is dropped once more than three
	/// exist.
	/// </summary>
	private void AddBuff(AttributeType attributeType, int exp)
	{
		int matchedBuffId = 0;//储存当前已有status索引，>0表示有这种buff可以set，公式为实际索引为该值-1
		AttributeType deputyType = AttributeType.weapon_atk;
		if (attributeType == AttributeType.add_atk_buff_exp)
		{
			deputyType = AttributeType.weapon_atk;
		}
		else if (attributeType == AttributeType.add_hp_generate_exp)
		{
			deputyType = AttributeType.hp_add_per_second;
		}
		else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp)
		{
			deputyType = AttributeType.abyss_exp_bonus;
		}
		else if (attributeType == AttributeType.add_hpmax_buff_exp)
		{
			deputyType = AttributeType.cloth_hp_max;
		}
		for (int i = 1; i <= buff.Count; i++)
		{
			if (buff[i - 1].AttriTypeList.Contains(deputyType))
			{
				matchedBuffId = i;
			}
		}
		if (matchedBuffId > 0)
		{
			buff[matchedBuffId - 1].Upgrade(exp);
		}
		else
		{
			int buffItemId = 0;
			if (attributeType == AttributeType.add_atk_buff_exp)
			{
				buffItemId = 85;//外殼堅硬術 brn_tmp09.png
			}
			else if (attributeType == AttributeType.add_hp_generate_exp)
			{
				buffItemId = 86;//活化舒緩術 brn_tmp10.png
			}
			else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp)
			{
				buffItemId = 87;//深淵領悟術 brn_tmp12.png
			}
			else if (attributeType == AttributeType.add_hpmax_buff_exp)
			{
				buffItemId = 88;//堅忍心態術 brn_tmp13.png
			}
			buff.Add(new DataItem(buffItemId, 1, 0, 0));
			buff[buff.Count - 1].Upgrade(exp - 5);
			//只保留3个buff
			if (buff.Count > 3)
			{
				buff.RemoveAt(0);
			}
		}
		GameSlot.AddSystemOrderFunction(65);
	}
	private void FixEquipment(int value)
	{
		// Repairs the weakest eligible slot. Text is shown only when the upgrade raised its level.
		int minLevelEquipId = GetMinLevelEquipId;//索引+1
		if (minLevelEquipId > 0)//装备栏最小装备id值大于0
		{
			int oldLv = equip[minLevelEquipId - 1].lv;
			equip[minLevelEquipId - 1].Upgrade(value);
			int newLv = equip[minLevelEquipId - 1].lv;
			if (newLv > oldLv)
			{
				string equipName = equip[minLevelEquipId - 1].Name;
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_fix_up"].ToString().Replace("$e", equipName).Replace("$n", newLv.ToString()), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 180f, 0), "", 0.5f));
			}
		}
	}
	public int GetMinLevelEquipId
	{
		get
		{
			// Candidates are existing slots whose level does not exceed NormalItemMaxLevel, stored
			// as (slot, lv, exp). The lowest level wins, ties go to lower exp, and equal pairs
			// keep the earlier slot. Example: slot 2 at lv 3 exp 10 and slot 4 at lv 3 exp 4 give
			// 4. Returns 0 when there is no candidate.
			List<Vector3Int> availableList = new List<Vector3Int>();
			for (int i = 1; i <= 5; i++)
			{
				if (ExistEquip(i) && equip[i - 1].lv <= GameSlot.dataBag.NormalItemMaxLevel)
				{
					availableList.Add(new Vector3Int(i, equip[i - 1].lv, equip[i - 1].exp));
				}
			}
			if (availableList.Count > 0)
			{
				int minId = 1;
				for (int i = 2; i <= availableList.Count; i++)
				{
					if (availableList[i - 1].y < availableList[minId - 1].y)
					{
						minId = i;
					}
					else if (availableList[i - 1].y == availableList[minId - 1].y)
					{
						if (availableList[i - 1].z < availableList[minId - 1].z)
						{
							minId = i;
						}
					}
				}
				return availableList[minId - 1].x;
			}
			return 0;
		}
	}
	/// <summary>
	/// Routes each of the five poison attributes through the per-type overload; values of 0 or
	/// below are ignored there.
	/// </summary>
	public void GetPoison(DataItem thatItem)
	{
		int getHotPoison = thatItem.GetValueByAttribute(AttributeType.hot_poison_lv)[0];
		int getColdPoison = thatItem.GetValueByAttribute(AttributeType.cold_poison_lv)[0];
		int getErosionPoison = thatItem.GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
		int getHotPoisonByAttack = thatItem.GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
		int getColdPoisonByAttack = thatItem.GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];
		GetPoison(AttributeType.hot_poison_lv, getHotPoison);
		GetPoison(AttributeType.cold_poison_lv, getColdPoison);
		GetPoison(AttributeType.erosion_poison_exp, getErosionPoison);
		GetPoison(AttributeType.add_hot_exp_per_attack, getHotPoisonByAttack);
		GetPoison(AttributeType.add_cold_exp_per_attack, getColdPoisonByAttack);

	}
	public void GetPoison(AttributeType poisonType, int value)
	{
		// Only positive amounts are processed, and Random.Range(2, 6) picks slots 2 to 5, so slot
		// 1 never defends.
		if (value <= 0) return;
		int position = UnityEngine.Random.Range(2, 6);//只有药水之类的一级毒物才有概率穿透帽子
		int poisonDefenceLv = PoisonDefenceLv(poisonType)[position - 1];
		// A defending level n counts as expNeedSum[n - 1] experience.
		int poisonDefence = poisonDefenceLv > 0 ? MapDataLib.mdItemLib.expNeedSum[poisonDefenceLv - 1] : 0;//装备如果有n级，表示装备经验值已经超过刚好n级的标志（经验总值n-1）
		if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv)
		{
			// Hot and cold values arrive as levels and are turned into experience the same way, so
			// level 3 poison against level 2 defence leaves expNeedSum[2] - expNeedSum[1].
			value = MapDataLib.mdItemLib.expNeedSum[value - 1];//药水经验算法。n级的药水消退完了给1-n-1级的负面状态
		}
		if (poisonType == AttributeType.erosion_poison_exp)
		{
			poisonDefence = erosionDefence.lv > 0 ? MapDataLib.mdItemLib.expNeedSum[erosionDefence.lv - 1] : 0;//防御通道例外
		}
		// GetLvByProgress(remainDamage) - 1 sets the level used for any bag item or direct damage.
		// It is computed before the remainDamage > 0 check but used only inside it.
		int remainDamage = value - poisonDefence;//穿过防御，剩余的伤害值
		int damageLv = MapDataLib.mdItemLib.GetLvByProgress(remainDamage) - 1;//向下取整，多减1是因为如果防御通道失效，就要用物品伤害了，索引-1
		if (remainDamage > 0)
		{
			if (poisonType == AttributeType.hot_poison_lv)
			{
				// For side -1, while GameSlot.dataBag holds fewer than 16 items, the poison
				// becomes a bag item at damageLv and the debuff is not raised.
				if (GameSlot.dataBag.item.Count < 16 && side == -1)
				{
					GameSlot.dataBag.AddNewItem(14, damageLv, 0);
					string bagAbsorbPoison = SentenceBank.pack.sentences["abyss_bag_absorb_hot"].ToString();
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(bagAbsorbPoison, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0,  -100 - GameStatus.weatherAbsorbTextBulletCount * 40 , 0), "", 0.5f));
				}
				else
				{
					debuff[0].Upgrade(remainDamage);
				}
			}
			else if (poisonType == AttributeType.cold_poison_lv)
			{
				if (GameSlot.dataBag.item.Count < 16 && side == -1)
				{
					GameSlot.dataBag.AddNewItem(15, damageLv, 0);
					string bagAbsorbPoison = SentenceBank.pack.sentences["abyss_bag_absorb_cold"].ToString();
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(bagAbsorbPoison, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0,  -100 - GameStatus.weatherAbsorbTextBulletCount * 40 , 0), "", 0.5f));
				}
				else
				{
					debuff[1].Upgrade(remainDamage);
				}
			}
			else if (poisonType == AttributeType.add_hot_exp_per_attack)
			{
				debuff[0].Upgrade(remainDamage);
			}
			else if (poisonType == AttributeType.add_cold_exp_per_attack)
			{
				debuff[1].Upgrade(remainDamage);
			}
			else if (poisonType == AttributeType.erosion_poison_exp)
			{
				// An empty chosen slot means erosion hits HP directly, using the item library's
				// throw attack for id 16 at damageLv, without fading equipment. Otherwise the slot
				// loses remainDamage experience. If that breaks it and side -1 has room in the
				// bag, an item is added to the bag.
				if (equip[position - 1].lv == 0)
				{
                    Debug.Log("side = " + side + "直接腐蚀伤害");
                    //直接受到腐蚀伤害
                    RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(16, damageLv), 0, 0, false);
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_erosion_damage"].ToString(), 28, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 180, 0), "", 0.5f));
                }
				else
				{
                    Debug.Log("side = " + side + ",erosion = " + remainDamage);
                    equip[position - 1].Fade(remainDamage);
					if (equip[position - 1].lv == 0 && GameSlot.dataBag.item.Count < 16 && side == -1)
					{
						GameSlot.dataBag.AddNewItem(16, damageLv, 0);
						string bagAbsorbErosionPoison = SentenceBank.pack.sentences["abyss_erosion_equip_put_in"].ToString();
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(bagAbsorbErosionPoison, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "", 0.5f));
                    }
				}
			}
		}
	}
	public void UseArrow()
	{
	}
	/// <summary>
	/// The fade multiplier depends on the slot. The hand branch reads equip[0] and the others read
	/// the given position; never_fade gives 0 and evolve_equip gives a negative value, which makes
	/// the equipment grow. pctMultiple scales only the multiplier. erosionValue is added after
	/// rounding, and a fade value of 0 still takes the decay branch and leaves exp unchanged.
	/// </summary>
	public void EquipFade(EquipType position, int erosionValue = 0, float pctMultiple = 1.0f)
	{
		if (ExistEquip((int)position))
		{
			float fadeMultipleBasic = 0.0f;
			if (position == EquipType.hand)
			{
				if (equip[0].AttriTypeList.Contains(AttributeType.never_fade))
				{
					fadeMultipleBasic = 0;
				}
				else if (equip[0].AttriTypeList.Contains(AttributeType.evolve_equip))
				{
					fadeMultipleBasic = -1.25f;
				}
				else if (equip[0].AttriTypeList.Contains(AttributeType.add_erosion_per_attack))
				{
					fadeMultipleBasic = 5.0f;
				}
				else
				{
					fadeMultipleBasic = 0.1f;
				}
			}
			else
			{
				if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.never_fade))
				{
					fadeMultipleBasic = 0;
				}
				else if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.evolve_equip))
				{
					fadeMultipleBasic = -8f;
				}
				else
				{
					fadeMultipleBasic = 0.5f;
				}
			}
			fadeMultipleBasic *= pctMultiple;
			int oldLv = equip[(int)position - 1].lv;
			// Example: ExpMax 40 with multiplier 0.5 and erosionValue 3 gives round(20) + 3 = 23
			// experience lost.
			int fadeValue = Mathf.RoundToInt(equip[(int)position - 1].ExpMax * fadeMultipleBasic) + erosionValue;
			equip[(int)position - 1].exp -= fadeValue;
			if (fadeValue >= 0)
			{
				// Each step down adds ExpMax as read after the level drop. If the level goes below
				// 1, the loop stops and the slot is deleted below. Example: exp 12 losing 23 gives
				// -11, so the slot drops one level and -11 + ExpMax is kept.
				while (equip[(int)position - 1].exp < 0)
				{
					equip[(int)position - 1].lv--;
					if (equip[(int)position - 1].lv < 1)
					{
						break;
					}
					else
					{
						equip[(int)position - 1].exp += equip[(int)position - 1].ExpMax;
					}
				}
				if (equip[(int)position - 1].lv >= 1)
				{
					if (equip[(int)position - 1].lv < oldLv)
					{
						SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_down"].ToString().Replace("$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 240, 0), "", 0.5f));
					}
				}
				else
				{
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_destory"].ToString().Replace("$e", equip[(int)position - 1].Name), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 240, 0), "", 0.5f));
					DeleteEquip((int)position);
				}
			}
			else
			{
				// Negative fades level the item up while exp covers ExpMax. Reaching
				// EvolveMaxLevel clamps the level there and zeroes exp.
				while (equip[(int)position - 1].exp >= equip[(int)position - 1].ExpMax)
				{
					equip[(int)position - 1].exp -= equip[(int)position - 1].ExpMax;
					equip[(int)position - 1].lv++;
					if (equip[(int)position - 1].lv >= GameSlot.dataBag.EvolveMaxLevel)
					{
						equip[(int)position - 1].lv = GameSlot.dataBag.EvolveMaxLevel;
						equip[(int)position - 1].exp = 0;
						break;
					}
				}
				if (equip[(int)position - 1].lv > oldLv)
				{
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_up"].ToString().Replace("$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 240, 0), "", 0.5f));
				}
			}
		}
	}
	/// <summary>
	/// Once per second, debuff[0] and debuff[1] gain the summed hot and cold experience from
	/// equipment. Unlike GetPoison, slot defence does not reduce it.
	/// </summary>
	public void UpdatePoisonEquip()
	{
		poisonEquipCD += Time.deltaTime;
		if (poisonEquipCD > PoisonEquipDelta)
		{
			poisonEquipCD -= PoisonEquipDelta;
			if (TotalHotPoisonEquipAddExp > 0)
			{
				debuff[0].Upgrade(TotalHotPoisonEquipAddExp);
			}
			if (TotalColdPoisonEquipAddExp > 0)
			{
				debuff[1].Upgrade(TotalColdPoisonEquipAddExp);
			}
		}
	}
	/// <summary>
	/// Steal mode uses the stage's steal rates and marks hasBeenStolen; other types use drop rates.
	/// Rate indexes 0 to 4 belong to equipment slots and index 5 to every backpack item. A roll of
	/// 1 to 100 succeeds when at most rate + addDropRate. Example: rate 20 and add 5 give a 25%
	/// chance.
	/// </summary>
	public List<DataItem> GetDropList(DropItemType dType, int heroAddRate = 0)
	{
		List<DataItem> dropList = new List<DataItem>();//返回的物品列表，如果是steal模式可能返回空列表
		List<int> realRateList = new List<int>();
		int addDropRate;
		if (dType == DropItemType.steal)
		{
			realRateList = GameSlot.dataBag.CurrentAbyssStage.stealRate;
			hasBeenStolen = true;
			addDropRate = heroAddRate + GameSlot.dataBag.TotalAddStealRate;
		}
		else
		{
			realRateList = GameSlot.dataBag.CurrentAbyssStage.dropRate;
			addDropRate = heroAddRate + GameSlot.dataBag.TotalAddDropRate;
		}
		Debug.Log("addrate = " + addDropRate);
		//先遍历装备栏
		for (int i = 1; i <= equip.Length; i++)
		{
			if (ExistEquip(i))
			{
				int randNum = UnityEngine.Random.Range(1, 101);
				Debug.Log("randNum = " + randNum + ",rate[" + (i - 1) + "]=" + realRateList[i - 1]);
				if (randNum <= realRateList[i - 1] + addDropRate)
				{
					// The result list gets a new DataItem built from the slot's item before
					// DeleteEquip zeroes the slot. Steal mode returns after the first success, so
					// it takes at most one item, while a drop can take many.
					dropList.Add(new DataItem(equip[i - 1]));
					DeleteEquip(i);
					if (dType == DropItemType.steal)
					{
						return dropList;
					}
				}
			}
		}
		//遍历背包栏
		for (int i = hasList.Count; i >= 1; i--)
		{
			int randNum = UnityEngine.Random.Range(1, 101);
			Debug.Log("randNum = " + randNum + ",rate[5]=" + realRateList[5]);
			if (randNum <= realRateList[5] + addDropRate)
			{
				dropList.Add(new DataItem(hasList[i - 1]));
				hasList.RemoveAt(i - 1);
				if (dType == DropItemType.steal)//偷窃到物品，直接返回
				{
					return dropList;
				}
			}
		}
		return dropList;
	}
}
