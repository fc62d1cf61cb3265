using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Item attributes, one &lt;e&gt; per item and attribute: "itemId,attributeName,coefs|coefs...".
/// Each '|' group of '#' coefficients gives one value of the attribute by the item's level, through
/// MyMathf.GetFuncValueByCoefAndLv. errorId is 1 when the section does not parse.
/// </summary>
public class MapDataAttriLib
{
    public int errorId = 0;
    public List<MapDataAttri> attriList = new List<MapDataAttri>();

    public MapDataAttriLib(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(dataStr);
            int count = xmlDoc.GetElementsByTagName("e").Count;
            for (int i = 1; i <= count; i++)
            {
                attriList.Add(new MapDataAttri(xmlDoc.GetElementsByTagName("e")[i - 1].InnerText));
            }
        }
        catch
        {
            errorId = 1;
        }
    }

    public List<AttributeType> GetAttriTypeList(int itemId)
    {
        List<AttributeType> result = new List<AttributeType>();
        for (int i = 1; i <= attriList.Count; i++)
        {
            if (attriList[i - 1].itemId == itemId)
            {
                result.Add(attriList[i - 1].type);
            }
        }
        return result;
    }

    /// <summary>
    /// Never empty: an item without the attribute, or at level 0, gives zeros.
    /// </summary>
    public List<int> GetValueList(int itemId, AttributeType type, int lv)
    {
        for (int i = 1; i <= attriList.Count; i++)
        {
            if (attriList[i - 1].itemId == itemId && attriList[i - 1].type == type)
            {
                return attriList[i - 1].coefList.ConvertAll(coefs => lv > 0 ? MyMathf.GetFuncValueByCoefAndLv(coefs, lv) : 0);
            }
        }
        return new List<int> { 0 };
    }
}

public class MapDataAttri
{
    public int itemId;
    public AttributeType type;
    public List<List<float>> coefList = new List<List<float>>();

    public MapDataAttri(string dataStr)
    {
        string[] fields = dataStr.Split(',');
        itemId = int.Parse(fields[0]);
        type = (AttributeType)Enum.Parse(typeof(AttributeType), fields[1]);
        foreach (string coefs in fields[2].Split('|'))
        {
            coefList.Add(MyStrFunc.GetSplitFloatByChar(coefs, '#'));
        }
    }
}
