/*
 * An item condition given as an id and level, with two jump targets, each a (large part, small
 * part) pair. The XML constructor reads only id and lv, so both targets keep the (0,0) of the
 * array's default values.
 */
using UnityEngine;

public class MapStoryCase
{
    public int id;
    public int lv;
    public Vector2Int[] toPart = new Vector2Int[2];

    public MapStoryCase()
    {
        id = 0;
        lv = 0;
        toPart[0] = new Vector2Int(0, 0);
        toPart[1] = new Vector2Int(0, 0);
    }
    public MapStoryCase(int id1, int lv1, Vector2Int toPart1, Vector2Int toPart2)
    {
        this.id = id1;
        this.lv = lv1;
        this.toPart[0] = toPart1;
        this.toPart[1] = toPart2;
    }
    public MapStoryCase(string dataStr)
    {
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        this.id = int.Parse(xmlDoc.GetElementsByTagName("id")[0].InnerText);
        this.lv = int.Parse(xmlDoc.GetElementsByTagName("lv")[0].InnerText);
    }
}
