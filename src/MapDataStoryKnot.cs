/*
 * Parses an XML string into three parallel lists with one entry per officialSlot element. The i-th
 * knotTitle and endingType elements are paired with the i-th officialSlot. Loading stops at the
 * first slot whose own errorId is positive, setting errorId to 11. Any exception sets errorId to 1
 * and keeps the entries added so far.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataStoryKnot
{
    public int errorId = 0;
    public List<MapDataOfficialSlot> officialSlot = new List<MapDataOfficialSlot>();
    public List<string> knotTitle = new List<string>();
    public List<int> endingType = new List<int>();

    void Init()
    {
        officialSlot.Clear();
        knotTitle.Clear();
        endingType.Clear();
        errorId = 0;
    }
    public MapDataStoryKnot()
    {
        Init();
    }
    public MapDataStoryKnot(string dataStr)
    {
        Init();
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // With XmlResolver set to null, external resources referenced by the XML are not resolved.
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(dataStr);
            int knotCount = xmlDoc.GetElementsByTagName("officialSlot").Count;
            for (int i = 1; i <= knotCount; i++)
            {
                officialSlot.Add(new MapDataOfficialSlot(xmlDoc.GetElementsByTagName("officialSlot")[i - 1].InnerText, false));
                knotTitle.Add(xmlDoc.GetElementsByTagName("knotTitle")[i - 1].InnerText);
                endingType.Add(int.Parse(xmlDoc.GetElementsByTagName("endingType")[i - 1].InnerText));
                // The failing slot has already been added, so all three lists end with its entry
                // when the loop breaks.
                if (officialSlot[i - 1].errorId > 0)
                {
                    this.errorId = 11;
                    Debug.Log("wrong official slot at #" + i);
                    break;
                }
            }
        }
        catch
        {
            Debug.Log("error at official slot xml;");
            this.errorId = 1;
        }
    }
}
