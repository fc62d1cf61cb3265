/*
 * Loads hero roles from the comma list in the first hero tag, then one MapDataSCFightStage per
 * stage tag. An exception from any of these sets errorId to 1 and keeps the entries already added.
 * Output logs each role's and stage's DataStr on its own line.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;



public class MapDataSCFightStageLib
{
    public int errorId;
    public List<MapDataSCFightRole> heroData = new List<MapDataSCFightRole>();

    public List<MapDataSCFightStage> stageList = new List<MapDataSCFightStage>();

    void Init()
    {
        errorId = 0;
        heroData.Clear();

        stageList.Clear();
    }

    public MapDataSCFightStageLib(string dataXML)
    {
        Init();
        Load(dataXML);

    }

    void Load(string dataXML)
    {
        XmlDocument xmlMain = new XmlDocument();
        xmlMain.XmlResolver = null;

        try
        {
            xmlMain.LoadXml(dataXML);
            // Each comma piece becomes one role, so role text cannot contain commas. Empty text
            // still yields one role built from an empty string.
            string[] heroStrArray = xmlMain.GetElementsByTagName("hero")[0].InnerText.Split(new char[] { ',' });
            for (int i = 1; i <= heroStrArray.Length; i++)
            {
                heroData.Add(new MapDataSCFightRole(heroStrArray[i - 1]));
            }

            int stageNum = xmlMain.GetElementsByTagName("stage").Count;
            for (int i = 1; i <= stageNum; i++)
            {
                // Stage constructors throw on bad fields, and the catch below turns that into
                // errorId 1.
                stageList.Add(new MapDataSCFightStage(xmlMain.GetElementsByTagName("stage")[i-1].InnerText));
            }

        }
        catch
        {
            errorId = 1;
        }
    }

    public void Output()
    {
        string tempStr = "";
        for (int i = 1; i <= heroData.Count; i++)
        {
            tempStr += heroData[i - 1].DataStr + "\n";
        }

        for (int i = 1; i <= stageList.Count; i++)
        {
            tempStr += stageList[i - 1].DataStr + "\n";
        }

        Debug.Log(tempStr);
    }

}
