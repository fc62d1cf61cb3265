/*
 * Turns one comma-separated text line into a hero record whose public fields hold typed columns:
 * ints, floats, rects, enums and '#'-separated lists. All parsing happens in the constructor, by
 * fixed column position, through the helpers in MyStrFunc. The original line is kept and handed
 * back unchanged by OutputStr. The rect string properties turn rects back into the data's
 * x#y#width#height form, and UnlockCaseDesc fills the unlock rule's text from MapDataLib.abyss.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hero or monster of the abyss, one line of comma-separated columns:
/// name,job,desc,panelType,chooseUIRect,fightUIRect,unlockCaseType,unlockCaseValue,startLv,lifes,
/// hpFuncCoef,atkFuncCoef,lessHpAtkBonusCoef,atkTimeBonusCoef,atkDelta,attackRange,throwPower,
/// evadeRate,suckBloodPct,reflectDamagePct,canWear,canUseWeapon,initItems,landWaterHPDropRate1000,
/// defaultAIEat,isSealPanel,buffTimeMultipleX100,startMoney,shopRate,dropRate,stealRate,
/// generateItemIds,generateItemCDCoef,generateItemLvCoef
/// Rects are x#y#width#height; coefficient and id lists are '#' lists; initItems is nine
/// itemId#percent pairs split by '|': equipment slots 1 to 5, then backpack items 6 to 9.
/// </summary>
public class MapDataAbyssHero
{
    /// <summary>
    /// The constructor does not set id, so it stays 0 unless assigned elsewhere.
    /// </summary>
    public int id;
    public string name;
    public string job;
    public string desc;
    public int panelType;
    public Rect chooseUIRect;
    public Rect fightUIRect;
    public AbyssUnlockType unlockCaseType;
    public int unlockCaseValue;
    public int startLv;
    public int lifes;
    /// <summary>
    /// The constructor replaces these empty initial lists with the parsed ones.
    /// </summary>
    public List<float> hpFuncCoefList = new List<float>();
    public List<float> atkFuncCoefList = new List<float>();
    public List<float> lessHpAtkBonusCoefList = new List<float>();
    public List<float> atkTimeBonusCoefList = new List<float>();
    public float atkDelta;
    public int attackRange;
    public int throwPower;
    public int evadeRate;
    public float suckBloodPct;
    public float reflectDamagePct;
    public bool canWear;
    public List<WeaponType> canUseWeaponList = new List<WeaponType>();
    public List<Vector2Int> initItemList = new List<Vector2Int>();
    public List<int> landWaterHPDropRate1000 = new List<int>();
    public int defaultAIEat;
    public int isSealPanel;
    public int buffTimeMultipleX100;
    public int startMoney;
    public int shopRate;
    public int dropRate;
    public int stealRate;
    public List<int> generateItemIdList = new List<int>();
    public List<float> generateItemCDCoefList = new List<float>();
    public List<float> generateItemLvCoefList = new List<float>();
    /// <summary>
    /// The constructor never sets it, so it stays none (0).
    /// </summary>
    public HeroSpecialSkill specialSkill;

    string dataStr;

    public MapDataAbyssHero(string dataStr1)
    {
        dataStr = dataStr1;
        // Columns are found by a plain comma split, so no column, desc included, may contain a
        // comma. A line with fewer than 34 columns throws IndexOutOfRangeException, and extra
        // columns are ignored.
        string[] temp = dataStr.Split(',');
        name = temp[0];
        job = temp[1];
        desc = temp[2];
        // int.Parse and float.Parse use the current culture here. Host makes that the invariant
        // culture, so "0.5" parses as one half.
        panelType = int.Parse(temp[3]);
        chooseUIRect = GetRect(temp[4]);
        fightUIRect = GetRect(temp[5]);
        // The cast accepts any integer, even one that names no AbyssUnlockType member.
        unlockCaseType = (AbyssUnlockType)int.Parse(temp[6]);
        unlockCaseValue = int.Parse(temp[7]);
        startLv = int.Parse(temp[8]);
        lifes = int.Parse(temp[9]);
        hpFuncCoefList = MyStrFunc.GetSplitFloatByChar(temp[10], '#');
        atkFuncCoefList = MyStrFunc.GetSplitFloatByChar(temp[11], '#');
        lessHpAtkBonusCoefList = MyStrFunc.GetSplitFloatByChar(temp[12], '#');
        atkTimeBonusCoefList = MyStrFunc.GetSplitFloatByChar(temp[13], '#');
        atkDelta = float.Parse(temp[14]);
        attackRange = int.Parse(temp[15]);
        throwPower = int.Parse(temp[16]);
        evadeRate = int.Parse(temp[17]);
        suckBloodPct = float.Parse(temp[18]);
        reflectDamagePct = float.Parse(temp[19]);
        canWear = MyMathf.IntToBool(int.Parse(temp[20]));
        canUseWeaponList = MyStrFunc.GetSplitIntByChar(temp[21], '#').ConvertAll(w => (WeaponType)w);
        initItemList = MyStrFunc.GetSplitVector2IntListBy2Char(temp[22], '|', '#');
        landWaterHPDropRate1000 = MyStrFunc.GetSplitIntByChar(temp[23], '#');
        defaultAIEat = int.Parse(temp[24]);
        isSealPanel = int.Parse(temp[25]);
        buffTimeMultipleX100 = int.Parse(temp[26]);
        startMoney = int.Parse(temp[27]);
        shopRate = int.Parse(temp[28]);
        dropRate = int.Parse(temp[29]);
        stealRate = int.Parse(temp[30]);
        generateItemIdList = MyStrFunc.GetSplitIntByChar(temp[31], '#');
        generateItemCDCoefList = MyStrFunc.GetSplitFloatByChar(temp[32], '#');
        generateItemLvCoefList = MyStrFunc.GetSplitFloatByChar(temp[33], '#');
    }

    static Rect GetRect(string s)
    {
        List<float> xywh = MyStrFunc.GetSplitFloatByChar(s, '#');
        // Needs at least four numbers: "10#20#100#50" becomes Rect(x 10, y 20, width 100, height
        // 50).
        return new Rect(xywh[0], xywh[1], xywh[2], xywh[3]);
    }

    static string GetRectStr(Rect rect)
    {
        // The inverse of GetRect. Float-to-string conversion uses the current culture, so under
        // the invariant one Rect(10,20,100,50) becomes "10#20#100#50".
        return rect.x + "#" + rect.y + "#" + rect.width + "#" + rect.height;
    }

    /// <summary>
    /// The choose card's picture rect in the data's form, as edited in edit mode.
    /// </summary>
    public string chooseUIRectStr
    {
        get { return GetRectStr(chooseUIRect); }
    }

    public string fightUIRectStr
    {
        get { return GetRectStr(fightUIRect); }
    }

    /// <summary>
    /// The unlock rule's text with its value for $n, in colour once the rule is met.
    /// </summary>
    public string UnlockCaseDesc(bool isReached)
    {
        // Every "$n" in the rule's text becomes unlockCaseValue in decimal. With a value of 3,
        // "$n" reads "3".
        string desc1 = MapDataLib.abyss.GetUnlockDesc((int)unlockCaseType).Replace("$n", unlockCaseValue.ToString());
        if (isReached)
        {
            // A rich-text colour tag around the whole text, shown gold where rich text is on.
            return "<color=#FFD700>" + desc1 + "</color>";
        }
        return desc1;
    }

    public string OutputStr
    {
        // The constructor's line as given. Changing a field such as chooseUIRect afterwards does
        // not alter it.
        get { return dataStr; }
    }
}
