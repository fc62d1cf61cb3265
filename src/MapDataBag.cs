using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Bag levels: expNeed[i] and maxEnergy[i] belong to bag level i+1, as '#' lists of 30 numbers.
/// errorId is 1 when the section does not parse.
/// </summary>
public class MapDataBag
{
    public int errorId = 0;
    public List<int> expNeed = new List<int>();
    public List<int> maxEnergy = new List<int>();

    public MapDataBag(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(dataStr);
            expNeed = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("expNeed")[0].InnerText, '#');
            maxEnergy = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("maxEnergy")[0].InnerText, '#');
        }
        catch
        {
            errorId = 1;
        }
    }

    public void Output()
    {
        Debug.Log("bag expNeed = " + MyStrFunc.IntListString(expNeed) + "\nbag maxEnergy = " + MyStrFunc.IntListString(maxEnergy));
    }
}
