/*
 * Parses an XML item-configuration block into level-up experience curves, a combine table,
 * equipment and weapon id ranges, throw-power and arrow-fade coefficients and the item table, then
 * answers lookups against them. LoadFromStr clears the lists through Init and reads each section
 * in a fixed order. It precomputes cumulative experience in expNeedSum, and finally stamps each
 * parsed item with its throw and arrow-fade coefficients, so both coefficient lists must be filled
 * before the item table is walked. A failure anywhere inside the try block sets errorId to 1 and
 * leaves whatever was read up to that point. GetNewItemData walks levels on the same linear curve,
 * and GetNewItemId folds ids into groups before searching the combine table.
 */
using System.Collections.Generic;
using UnityEngine;


using System.Xml;

public class MapDataItemLib
{
    public int count;
    public List<MapDataItem> item = new List<MapDataItem>();

    public float combineProgressUsePct = 0.5f;
    public int startExpNeed;
    public int expNeedStep;
    public int startExpGot;
    public int expGotStep;

    /// <summary>
    /// expNeedSum[lv - 1] is the total experience needed to finish levels 1 through lv. With
    /// startExpNeed 10 and expNeedStep 5 it starts 10, 25, 45.
    /// </summary>
    public const int MaxItemLv = 999;
    public int[] expNeedSum = new int[MaxItemLv];

    /// <summary>
    /// GetNewItemId matches a rule when its a and b equal the two ids in either order.
    /// </summary>
    public List<CombineRule> combineTable = new List<CombineRule>();
    public List<string> equipPositionStrList = new List<string>();
    public List<string> equipIdRangeStr = new List<string>();
    /// <summary>
    /// Kept index-aligned with equipIdRangeStr, and Output also pairs it by index with
    /// equipPositionStrList.
    /// </summary>
    public List<List<int>> equipIdRangeList = new List<List<int>>();
    public List<string> weaponIdRangeStr = new List<string>();
    public List<List<int>> weaponIdRangeList = new List<List<int>>();
    public string basicThrowATKFuncCoefStr = "";
    public List<float> basicThrowATKFuncCoefList = new List<float>();
    public string canPickListStr = "";
    public List<int> canPickList = new List<int>();

    public List<MapDataThrowCoef> throwPowerCoefList = new List<MapDataThrowCoef>();
    public List<MapDataArrowFadeCoef> arrowFadeCoefList = new List<MapDataArrowFadeCoef>();

    /// <summary>
    /// Stays 0 unless LoadFromStr catches an exception, then becomes 1; MapDataLib reads it after
    /// construction.
    /// </summary>
    public int errorId;

    /// <summary>
    /// Clears only the lists; the scalar fields and expNeedSum are overwritten by the next load
    /// instead.
    /// </summary>
    public void Init()
    {
        combineTable.Clear();
        item.Clear();
        equipPositionStrList.Clear();
        equipIdRangeStr.Clear();
        equipIdRangeList.Clear();
        weaponIdRangeStr.Clear();
        weaponIdRangeList.Clear();
        arrowFadeCoefList.Clear();
        basicThrowATKFuncCoefList.Clear();
        canPickList.Clear();
        throwPowerCoefList.Clear();
    }

    public MapDataItemLib()
    {
        Init();
    }

    public MapDataItemLib(string dataStr)
    {
        LoadFromStr(dataStr);
    }
    
    public void LoadFromStr(string dataStr)
    {
        Init();

        XmlDocument xmlMain = new XmlDocument();
        xmlMain.XmlResolver = null;
        // Each section is reloaded into xmlTemp so that GetElementsByTagName searches only inside
        // that section, because tags such as "e" and "l" repeat across sections.
        XmlDocument xmlTemp = new XmlDocument();
        // Holds a single throwPower entry, so its coef and idList are read from that entry alone.
        XmlDocument xmlTemp2 = new XmlDocument();

        // This parse sits outside the try block, so malformed XML throws to the caller instead of
        // setting errorId.
        xmlMain.LoadXml(dataStr);

        try
        {
            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("levelUp")[0].OuterXml);
            startExpNeed = int.Parse(xmlTemp.GetElementsByTagName("startExpNeed")[0].InnerText);
            expNeedStep = int.Parse(xmlTemp.GetElementsByTagName("expNeedStep")[0].InnerText);
            startExpGot = int.Parse(xmlTemp.GetElementsByTagName("startExpGot")[0].InnerText);
            expGotStep = int.Parse(xmlTemp.GetElementsByTagName("expGotStep")[0].InnerText);
            // Level 1 needs exactly startExpNeed. Each later slot adds that level's need to the
            // previous total, filling indices 1 to 998.
            expNeedSum[0] = startExpNeed;

            for (int lv = 2; lv <= MaxItemLv; lv++)
            {
                expNeedSum[lv - 1] = expNeedSum[lv - 2] + GetExpNeedByLv(lv);
            }

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("combineTable")[0].OuterXml);
            int combineElemNum = xmlTemp.GetElementsByTagName("e").Count;
            for (int i = 1; i <= combineElemNum; i++)
            {
                // Each entry reads as "a#b#c#hint"; the fourth integer is cast to CombineHintType.
                // An entry with fewer than four numbers throws and ends the load with errorId 1.
                List<int> tempCombineList = MyStrFunc.GetSplitIntByChar(xmlTemp.GetElementsByTagName("e")[i - 1].InnerText, '#');
                combineTable.Add(new CombineRule(tempCombineList[0], tempCombineList[1], tempCombineList[2], (CombineHintType)tempCombineList[3]));
            }
            Debug.Log("CombineTableStr = " + CombineTableStr);

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("equipPositionStr")[0].OuterXml);
            int positionStrNum = xmlTemp.GetElementsByTagName("s").Count;
            for (int i = 1; i <= positionStrNum; i++)
            {
                equipPositionStrList.Add(xmlTemp.GetElementsByTagName("s")[i - 1].InnerText);
            }

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("equipIdRangeStr")[0].OuterXml);
            int equipElemNum = xmlTemp.GetElementsByTagName("l").Count;
            for (int i = 1; i <= equipElemNum; i++)
            {
                equipIdRangeStr.Add(xmlTemp.GetElementsByTagName("l")[i - 1].InnerText);
                equipIdRangeList.Add(new List<int>());
                // The parsed id list replaces the empty placeholder added just before, keeping
                // index i - 1 aligned with the source string.
                equipIdRangeList[i - 1] = MyStrFunc.GetSplitIntByRangeFormat(equipIdRangeStr[i - 1], '#', '~');
            }

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("weaponIdRangeStr")[0].OuterXml);
            int weaponElemNum = xmlTemp.GetElementsByTagName("l").Count;
            for (int i = 1; i <= weaponElemNum; i++)
            {
                weaponIdRangeStr.Add(xmlTemp.GetElementsByTagName("l")[i - 1].InnerText);
                weaponIdRangeList.Add(new List<int>());
                weaponIdRangeList[i - 1] = MyStrFunc.GetSplitIntByRangeFormat(weaponIdRangeStr[i - 1], '#', '~');
            }


            // The throwPower section holds basicATKFuncCoef, canPickList, and one "e" per
            // coefficient group, each with its own coef and idList.
            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("throwPower")[0].OuterXml);
            basicThrowATKFuncCoefStr = xmlTemp.GetElementsByTagName("basicATKFuncCoef")[0].InnerText;
            basicThrowATKFuncCoefList = MyStrFunc.GetSplitFloatByChar(basicThrowATKFuncCoefStr, '#');

            canPickListStr = xmlTemp.GetElementsByTagName("canPickList")[0].InnerText;
            canPickList = MyStrFunc.GetSplitIntByRangeFormat(canPickListStr, '#', '~');

            int throwPowerCoefNum = 0;
            throwPowerCoefNum = xmlTemp.GetElementsByTagName("e").Count;
            for (int i = 1; i <= throwPowerCoefNum; i++)
            {
                xmlTemp2.LoadXml(xmlTemp.GetElementsByTagName("e")[i - 1].OuterXml);
                throwPowerCoefList.Add(new MapDataThrowCoef(float.Parse(xmlTemp2.GetElementsByTagName("coef")[0].InnerText), xmlTemp2.GetElementsByTagName("idList")[0].InnerText));
            }

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("arrowFade")[0].OuterXml);
            int arrowFadeCoefNum = xmlTemp.GetElementsByTagName("e").Count;
            for (int i = 1; i <= arrowFadeCoefNum; i++)
            {
                // The text before the first comma is the integer coefficient and the text after it
                // is the id list. An entry without a comma throws.
                string[] arrowTempStr = xmlTemp.GetElementsByTagName("e")[i - 1].InnerText.Split(',');
                arrowFadeCoefList.Add(new MapDataArrowFadeCoef(int.Parse(arrowTempStr[0]), arrowTempStr[1]));
            }

            xmlTemp.LoadXml(xmlMain.GetElementsByTagName("itemTable")[0].OuterXml);
            // Output iterates this stored count rather than item.Count.
            count = xmlTemp.GetElementsByTagName("e").Count;

            Debug.Log("count=" + count);
            for (int i = 1; i <= count; i++)
            {
                item.Add(new MapDataItem(xmlTemp.GetElementsByTagName("e")[i - 1].InnerText));
            }

            // Runs after both coefficient lists are complete. An item id found in neither list
            // gets 0 for both.
            for (int i = 1; i <= item.Count; i++)
            {
                item[i - 1].throwPowerCoef = GetThrowPowerCoefById(item[i - 1].id);
                item[i - 1].arrowFade = GetArrowFadeCoefById(item[i - 1].id);
            }

            OutputItemNameList();

        }
        catch
        {
            errorId = 1;
            TextBullet.printErrorInfoBullet("item data wrong.");
        }
    }


    /// <summary>
    /// Linear search in list order, so an id listed in two groups takes the earlier group's
    /// coefficient; returns 0 when no group holds it.
    /// </summary>
    public float GetThrowPowerCoefById(int itemId)
    {
        for (int i = 1; i <= throwPowerCoefList.Count; i++)
        {
            for (int j = 1; j <= throwPowerCoefList[i - 1].idList.Count; j++)
            {
                if (itemId == throwPowerCoefList[i - 1].idList[j - 1])
                {
                    return throwPowerCoefList[i - 1].throwCoef;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Evaluates the basic coefficient list at lv, scales it by the item's throw coefficient and
    /// rounds to the nearest int. Items without a throw group always yield 0.
    /// </summary>
    public int GetThrowAtkValueByIdAndLv(int itemId, int lv)
    {
        float throwPowerCoef = GetThrowPowerCoefById(itemId);
        return Mathf.RoundToInt((MyMathf.GetFuncValueByCoefAndLv(basicThrowATKFuncCoefList, lv)) * throwPowerCoef);
    }

    /// <summary>
    /// Same first-match search as GetThrowPowerCoefById, returning 0 for unlisted ids.
    /// </summary>
    public int GetArrowFadeCoefById(int itemId)
    {
        for (int i = 1; i <= arrowFadeCoefList.Count; i++)
        {
            for (int j = 1; j <= arrowFadeCoefList[i - 1].idList.Count; j++)
            {
                if (itemId == arrowFadeCoefList[i - 1].idList[j - 1])
                {
                    return arrowFadeCoefList[i - 1].arrowFadeCoef;
                }
            }
        }
        return 0;
    }

    public void OutputItemNameList()
    {
        string tempStr = "";
        for (int i = 1; i <= item.Count; i++)
        {
            tempStr += item[i - 1].name + "\n";
        }
        Debug.Log(tempStr);
    }

    /// <summary>
    /// Expects equipIdRangeList to have at least as many entries as equipPositionStrList, since it
    /// indexes both by the same position.
    /// </summary>
    public void Output()
    {
        string tempStr = "";
        Debug.Log(CombineTableXmlStr);
        for (int i = 1; i <= count; i++)
        {

            tempStr += "<e>" + item[i - 1].OutputStr + "</e>\n";
        }
        Debug.Log(tempStr);
        tempStr = "";
        tempStr += "startExpNeed = " + startExpNeed + ",expNeedStep = " + expNeedStep + "\n";
        tempStr += "expNeedSum[29] = " + expNeedSum[29] + ",expNeedSum[30] = " + expNeedSum[30] + ", expNeedSum[299] =  " + expNeedSum[299] + ", expNeedSum[989] = " + expNeedSum[998] + "\n";


        for (int i = 1; i <= equipPositionStrList.Count; i++)
        {
            tempStr += equipPositionStrList[i - 1] + ":";
            for (int j = 1; j <= equipIdRangeList[i - 1].Count; j++)
            {
                tempStr += equipIdRangeList[i - 1][j - 1] + ",";
            }
            tempStr += ";";
        }


        tempStr += "\n";
        tempStr += "basicThrowATKFuncCoefList:";
        for (int i = 1; i <= basicThrowATKFuncCoefList.Count; i++)
        {
            tempStr += basicThrowATKFuncCoefList[i - 1] + ",";
        }
        tempStr += "\n";
        tempStr += "canPickList:";
        for (int i = 1; i <= canPickList.Count; i++)
        {
            tempStr += canPickList[i - 1] + ",";
        }
        

        Debug.Log(tempStr);
    }

    public static int[] originalCrystalId = {
        1,2,3,
        5,6,7
    };

    /// <summary>
    /// Joins rules with commas as "a#b#c#hint". The hint is printed by its enum name, not its
    /// number, so this text does not match the input format.
    /// </summary>
    string CombineTableStr
    {
        get
        {
            string tempStr = "";
            int num = combineTable.Count;
            int entryNo = 1;
            foreach (var v in combineTable)
            {
                tempStr += v.a + "#" + v.b + "#" + v.c + "#" + v.hintType;
                if (entryNo < num)
                {
                    tempStr += ",";
                }
                entryNo++;
            }
            return tempStr;
        }
    }

    /// <summary>
    /// Unlike CombineTableStr, this omits the hint type.
    /// </summary>
    string CombineTableXmlStr
    {
        get
        {
            string tempStr = "";
            foreach (var v in combineTable)
            {
                tempStr +=   "<e>" + v.a + "#" + v.b + "#" + v.c + "</e>";
            }
            return tempStr;
        }
    }

    /// <summary>
    /// Positive forgeAtk adds experience and may raise the level; zero or negative forgeAtk drains
    /// it. With startExpNeed 10 and step 5, calling with lv 1, progress 8 and forgeAtk 20 proceeds
    /// as follows: the item pays 2 to finish level 1, pays 15 to finish level 2, and keeps 3 as
    /// progress at level 3. getExp sums GetExpGotByLv for each level reached, and overflow is
    /// whatever forgeAtk was left when maxLv stopped the climb.
    /// </summary>
    public ItemNewData GetNewItemData(int lv, int progress, int forgeAtk, int maxLv)
    {
        int getExp = 0;
        int getEnergy = 0;
        if (forgeAtk > 0)  //如果是正数则向上升级，此时：getEnergy默认为0
        {
            if (lv >= maxLv)
            {
                return new ItemNewData(lv, progress, getExp, getEnergy, forgeAtk);
            }
            // Each pass pays off the rest of the current level, resets progress and credits the
            // experience of the new level.
            while (progress + forgeAtk >= GetExpNeedByLv(lv))
            {
                forgeAtk -= (GetExpNeedByLv(lv) - progress);
                progress = 0;
                getExp += GetExpGotByLv(lv + 1);
                lv += 1;
                if (lv >= maxLv)
                {
                    return new ItemNewData(lv, progress, getExp, getEnergy, forgeAtk);
                }
            }

            progress += forgeAtk;
            forgeAtk = 0;
        }
        else  //如果是负数则降低经验值，此时：经验值不会降低到低于0，且仍不会产生energy（energy永远是正的
        {
            // A zero forgeAtk lands here and leaves lv and progress unchanged.
            forgeAtk *= -1;
            while (progress - forgeAtk < 0)
            {
                if (lv <= 1)
                {
                    // Draining below level 1 bottoms out at level 0 with progress 0; the leftover
                    // is used up.
                    lv = 0;
                    progress = 0;
                    forgeAtk = 0;
                    break;
                }
                // Stepping down costs progress + 1 and leaves the item one point short of
                // finishing the lower level. With need(2) = 15, draining 10 from level 3 with
                // progress 3 proceeds as follows: the step costs 4 and lands at level 2 with
                // progress 14, and the remaining 6 leaves progress 8.
                forgeAtk -= (progress + 1);
                progress = GetExpNeedByLv(lv - 1) - 1;
                lv -= 1;
            }

            progress -= forgeAtk;
            forgeAtk = 0;
        }
        return new ItemNewData(lv, progress, getExp, getEnergy, forgeAtk);
    }
    

    
    /// <summary>
    /// Both ids are folded into group ids so one rule covers many items, then the table is
    /// searched. The returned rule carries the folded ids. When nothing matches, it returns c equal
    /// to idLeft with hint none, meaning the target is unchanged.
    /// </summary>
    public CombineRule GetNewItemId(int idCost, int idLeft)
    {
        if (idCost == 29) //如果是碎片 碎片id=29
        {
            idCost = 16;  //将其统一转换为=16暗能态武器，这样可以将不同大小、不同类型的碎片合在一起
        }

        if (idCost == 1 || idCost == 2 || idCost == 3 || idCost == 5 || idCost == 6 || idCost == 7 || idCost == 14 || idCost == 15)  //可操作物为水晶或典藏水晶
        {
            if ((idLeft >= 79 && idLeft <= 84) || (idLeft >= 11 && idLeft <= 13)) 
            {
                idLeft = 10;
            }
            else if (idLeft >= 95 && idLeft <= 100 || idLeft == 37 || idLeft == 41||idLeft==45)
            {
                idLeft = 21;
            }
            else if (idLeft >= 101 && idLeft <= 106||idLeft==38 || idLeft == 42||idLeft==183)
            {
                idLeft = 22;
            }
            else if (idLeft >= 185 && idLeft <= 190 || idLeft == 39 || idLeft == 43||idLeft==184)
            {
                idLeft = 23;
            }
            else if (idLeft >= 89 && idLeft <= 94 || idLeft == 40 || idLeft == 44||idLeft==46)
            {
                idLeft = 24;
            }
            else if (idLeft >= 107 && idLeft <= 130)
            {
                // Maps 107 to 130 in blocks of six onto 25 to 28. For example, 112 gives ceil(6/6)
                // = 1, which is 25; 113 gives ceil(7/6) = 2, which is 26; and 130 gives 28.
                idLeft = Mathf.CeilToInt((idLeft - 106) / 6f) + 24;
            }
            else if (idLeft >= 47 && idLeft <= 62)
            {
                // Cycles 47 to 62 through 25 to 28. For example, 47 gives 25, 50 gives 28 and 51
                // gives 25 again.
                idLeft = (idLeft - 47) % 4 + 25;
            }
        }
        else if (idCost == 16)  //暗能态武器
        {
            // Same groupings as the crystal branch, except that the 107 to 130 and 47 to 62
            // formulas do not apply here.
            if ((idLeft >= 79 && idLeft <= 84) || (idLeft >= 11 && idLeft <= 13))
            {
                idLeft = 10;
            }
            else if (idLeft >= 95 && idLeft <= 100 || idLeft == 37 || idLeft == 41 || idLeft == 45)
            {
                idLeft = 21;
            }
            else if (idLeft >= 101 && idLeft <= 106 || idLeft == 38 || idLeft == 42 || idLeft == 183)
            {
                idLeft = 22;
            }
            else if (idLeft >= 185 && idLeft <= 190 || idLeft == 39 || idLeft == 43 || idLeft == 184)
            {
                idLeft = 23;
            }
            else if (idLeft >= 89 && idLeft <= 94 || idLeft == 40 || idLeft == 44 || idLeft == 46)
            {
                idLeft = 24;
            }
        }
        else if (idCost == 11 || idCost == 12)
        {
            // For these two ids only the two formula groupings apply.
            if (idLeft >= 107 && idLeft <= 130)
            {
                idLeft = Mathf.CeilToInt((idLeft - 106) / 6f) + 24;
            }
            else if (idLeft >= 47 && idLeft <= 62)
            {
                idLeft = (idLeft - 47) % 4 + 25;
            }
        }

        // The first matching rule in table order wins, whichever slot each id matched.
        for (int i = 1; i <= combineTable.Count; i++)
        {
            if ((idCost == combineTable[i - 1].a && idLeft == combineTable[i - 1].b) || (idCost == combineTable[i - 1].b && idLeft == combineTable[i - 1].a))
            {
                return combineTable[i - 1];
            }
        }
        return new CombineRule(idCost, idLeft, idLeft, CombineHintType.none);
    }

    /// <summary>
    /// Linear curve. With startExpNeed 10 and step 5, level 3 needs 10 + 2 * 5 = 20. Levels outside
    /// 1 to MaxItemLv give 0.
    /// </summary>
    public int GetExpNeedByLv(int lv)
    {
        if(lv<=0||lv>MaxItemLv){
            return 0;
        }
        return (startExpNeed + ((lv - 1) * expNeedStep));
    }

    /// <summary>
    /// Levels above 990 give 0, as do levels below 1.
    /// </summary>
    public int GetExpGotByLv(int lv)
    {
        if (lv <= 0 || lv > MaxItemLv-9)
        {
            return 0;
        }
        return (startExpGot + ((lv - 1) * expGotStep));
    }

    /// <summary>
    /// Treats progress as total accumulated experience and returns the first level whose cumulative
    /// sum exceeds it. With sums 10, 25 and 45, the values 0 to 9 give 1, 10 to 24 give 2, and 25
    /// gives 3. The result is capped at 990.
    /// </summary>
    public int GetLvByProgress(int progress)
    {
        for (int i = 1; i <= MaxItemLv-9; i++)
        {
            if (progress < expNeedSum[i - 1])
            {
                return i;
            }
        }
        return MaxItemLv - 9;
    }


}



/// <summary>
/// Pairs one float throw coefficient with the item ids it applies to. The list built by Init is
/// replaced by the parsed one in the data constructor.
/// </summary>
public class MapDataThrowCoef
{
    public float throwCoef;
    public List<int> idList = new List<int>();

    void Init()
    {
        idList.Clear();
    }

    public MapDataThrowCoef()
    {
        Init();
    }

    public MapDataThrowCoef(float newThrowCoef, string dataStr)
    {
        Init();
        throwCoef = newThrowCoef;
        idList = MyStrFunc.GetSplitIntByRangeFormat(dataStr, '#', '~');
    }
}

public class MapDataArrowFadeCoef
{
    public int arrowFadeCoef;
    public List<int> idList = new List<int>();

    void Init()
    {
        idList.Clear();
    }

    public MapDataArrowFadeCoef()
    {
        Init();
    }

    public MapDataArrowFadeCoef(int newFadeCoef, string dataStr)
    {
        Init();
        arrowFadeCoef = newFadeCoef;
        idList = MyStrFunc.GetSplitIntByRangeFormat(dataStr, '#', '~');
    }
}

/// <summary>
/// Result of GetNewItemData. overflow is the unused forge amount left when maxLv is reached and 0
/// otherwise; getEnergy is always 0 in the shown code.
/// </summary>
public struct ItemNewData
{
    public int level;
    public int progress;
    public int getExp;
    public int getEnergy;
    public int overflow;

    public ItemNewData(int level1,int progress1,int getExp1,int getEnergy1,int overflow1)
    {
        level = level1;
        progress = progress1;
        getExp = getExp1;
        getEnergy = getEnergy1;
        overflow = overflow1;
    }
}


public struct CombineRule
{
    public int a;
    public int b;
    public int c;
    public CombineHintType hintType;
    public CombineRule(int newa,int newb,int newc, CombineHintType newHintType)
    {
        a = newa;
        b = newb;
        c = newc;
        hintType = newHintType;
    }
}
