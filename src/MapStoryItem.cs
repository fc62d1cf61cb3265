/*
 * An item reference with an id, a level, and a minimum and maximum level, all defaulting to 0. The
 * XML constructor requires an id element and reads lv, minLv and maxLv only when present, so
 * absent ones stay 0. Malformed XML, a non-numeric value or a missing id throws to the caller.
 */
using UnityEngine;

public class MapStoryItem
{
    //variable
    public int id = 0;
    public int lv = 0;
    public int minLv = 0;
    public int maxLv = 0;


    //function
    public MapStoryItem()
    {
        id = 0;
        lv = 0;
        minLv = 0;
        maxLv = 0;
    }
    public MapStoryItem(int id1, int lv1, int minLv1, int maxLv1)
    {
        id = id1;
        lv = lv1;
        this.minLv = minLv1;
        this.maxLv = maxLv1;
    }
    public MapStoryItem(string dataStr)
    {
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        id = int.Parse(xmlDoc.GetElementsByTagName("id")[0].InnerText);
        if (xmlDoc.GetElementsByTagName("lv").Count > 0) lv = int.Parse(xmlDoc.GetElementsByTagName("lv")[0].InnerText);
        if (xmlDoc.GetElementsByTagName("minLv").Count > 0) minLv = int.Parse(xmlDoc.GetElementsByTagName("minLv")[0].InnerText);
        if (xmlDoc.GetElementsByTagName("maxLv").Count > 0) maxLv = int.Parse(xmlDoc.GetElementsByTagName("maxLv")[0].InnerText);
    }
}
