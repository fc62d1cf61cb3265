using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One abyss stage, one line of comma-separated columns:
/// name,MaxLv,BGMId,scenePicId,sceneAttriType,sceneAttriValue,shopProb,shopItemIds,waitSeconds,stealRate,dropRate,monsterId
/// MaxLv is the level of the stage's monster, which monsterId names in the abyssHero list.
/// sceneAttriType is the weather number (0 none), shopItemIds a '#' and '~' range list, waitSeconds
/// a '#' list, and stealRate and dropRate '#' lists of percents for equipment slots 1 to 5 and then
/// the backpack items.
/// </summary>
public class MapDataAbyssStage
{
    public string name;
    public int MaxLv;
    public int BGMId;
    public int scenePicId;
    public AbyssSceneAttributeType sceneAttriType;
    public int sceneAttriValue;
    public int shopProb;
    public List<int> shopItemIdList = new List<int>();
    public List<float> waitSecondsList = new List<float>();
    public List<int> stealRate = new List<int>();
    public List<int> dropRate = new List<int>();
    public int monsterId;

    string dataStr;

    public MapDataAbyssStage(string dataStr1)
    {
        dataStr = dataStr1;
        string[] temp = dataStr.Split(',');
        name = temp[0];
        MaxLv = int.Parse(temp[1]);
        BGMId = int.Parse(temp[2]);
        scenePicId = int.Parse(temp[3]);
        sceneAttriType = (AbyssSceneAttributeType)int.Parse(temp[4]);
        sceneAttriValue = int.Parse(temp[5]);
        shopProb = int.Parse(temp[6]);
        shopItemIdList = MyStrFunc.GetSplitIntByRangeFormat(temp[7], '#', '~');
        waitSecondsList = MyStrFunc.GetSplitFloatByChar(temp[8], '#');
        stealRate = MyStrFunc.GetSplitIntByChar(temp[9], '#');
        dropRate = MyStrFunc.GetSplitIntByChar(temp[10], '#');
        monsterId = int.Parse(temp[11]);
    }

    /// <summary>
    /// A random id from the stage's shop list, rolled again on every read.
    /// </summary>
    public int GetShopItemId
    {
        get { return shopItemIdList[Random.Range(0, shopItemIdList.Count)]; }
    }

    public string OutputStr
    {
        get { return dataStr; }
    }
}
