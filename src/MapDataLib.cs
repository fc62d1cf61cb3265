/*
 * Loads the whole game configuration from one XML string into static sub-libraries, each parsed
 * from the outer XML of its own top-level tag. Sections load in a fixed order. Each failing
 * loader's errorId is folded into the static errorId, scaled by a power of ten that marks its
 * section, so the decimal digits show which loaders failed. Any nonzero total is logged and shown
 * through TextBullet at the end.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;

public class MapDataLib
{
    public static MapDataTestSetting mdTestSetting;
    public static MapDataItemLib mdItemLib;
    public static MapDataAttriLib mdAttriLib;
    public static MapDataBag mdBag;
    public static MapDataMusic musicBox;
    public static MapDataStoryKnot storyKnot;
    public static MapDataAbyss abyss;
    public static MapDataSurvey survey;
    public static MapDataSCFightStageLib SCFightStageLib;

    /// <summary>
    /// Only the item section assigns this; every later section adds to it. A second Load whose item
    /// section succeeds therefore keeps the earlier total.
    /// </summary>
    public static int errorId;

    public static void Load(string dataStr)
    {


        XmlDocument xmlMain = new XmlDocument();
        xmlMain.XmlResolver = null;
        xmlMain.LoadXml(dataStr);

        // systemCoef is '#'-separated integers, and the first three are read as flags. There is no
        // try here, so a missing tag or short list throws to the caller.
        List<int> systemCoefList = MyStrFunc.GetSplitIntByChar(xmlMain.GetElementsByTagName("systemCoef")[0].InnerText, '#');
        COPanelList.isStoryModeOn = MyMathf.IntToBool(systemCoefList[0]);
        LoadManager.isAllHeroOpenCheatOn = MyMathf.IntToBool(systemCoefList[1]);
        COPanelList.isEditModeOn = MyMathf.IntToBool(systemCoefList[2]);

        mdTestSetting = new MapDataTestSetting(xmlMain.GetElementsByTagName("testVersionSetting")[0].OuterXml);
        // Test-setting errors are logged but not counted in errorId.
        if (mdTestSetting.errorId > 0)
        {
            Debug.Log("error at testSetting");
        }

        mdItemLib = new MapDataItemLib(xmlMain.GetElementsByTagName("item")[0].OuterXml);
        if (mdItemLib.errorId > 0)
        {
            Debug.Log("error at mdItem");
            errorId = mdItemLib.errorId;
        }
        else
            mdItemLib.Output();

        mdAttriLib = new MapDataAttriLib(xmlMain.GetElementsByTagName("attriLib")[0].OuterXml);
        if (mdAttriLib.errorId > 0)
        {
            Debug.Log("error at mdAttriLib");
            // Attribute errors land in the same ones digit as item errors.
            errorId += mdAttriLib.errorId;
        }


        mdBag = new MapDataBag(xmlMain.GetElementsByTagName("bag")[0].OuterXml);
        if (mdBag.errorId > 0)
        {
            Debug.Log("error at mdBag");
            // For example, if the item and abyss sections both fail with 1, the total is 1 + 10000
            // = 10001.
            errorId += mdBag.errorId * 10;
        }
        else
            mdBag.Output();

        musicBox = new MapDataMusic(xmlMain.GetElementsByTagName("musicManager")[0].OuterXml);
        if (musicBox.errorId > 0)
        {
            Debug.Log("error at musicBox= " + musicBox.errorId);
            errorId += musicBox.errorId * 100;
        }

        storyKnot = new MapDataStoryKnot(xmlMain.GetElementsByTagName("storyKnot")[0].OuterXml);
        if (storyKnot.errorId > 0)
        {
            Debug.Log("error at storyKnot #" + storyKnot.errorId);
            errorId += storyKnot.errorId * 1000;
        }

        abyss = new MapDataAbyss(xmlMain.GetElementsByTagName("abyss")[0].OuterXml);
        if (abyss.errorId > 0)
        {
            Debug.Log("error at abyss #" + abyss.errorId);
            errorId += abyss.errorId * 10000;
        }else
            abyss.Output();


        survey = new MapDataSurvey(xmlMain.GetElementsByTagName("survey")[0].OuterXml);
        if (survey.errorId > 0)
        {
            Debug.Log("error at survey #" + survey.errorId);
            errorId += survey.errorId * 100000;
        }

        SCFightStageLib = new MapDataSCFightStageLib(xmlMain.GetElementsByTagName("SCFight")[0].OuterXml);
        if(SCFightStageLib.errorId>0)
        {
            Debug.Log("error at STFightStageLib #" + SCFightStageLib.errorId);
            errorId += SCFightStageLib.errorId * 1000000;
        }else
            SCFightStageLib.Output();


        if (errorId > 0)
        {
            Debug.Log(errorId);
            TextBullet.printErrorInfoBullet("load errorId#" + errorId);
        }

    }

}
