/*
 * Reads test-mode settings from XML: a flag, a maximum stage number and four integer lists. Each
 * list's text is split by MyStrFunc.GetSplitIntByRangeFormat with '#' and '~' as the separators.
 * Any failure sets errorId to 1 and leaves fields assigned before it in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataTestSetting
{
    //variable
    public bool isTestMode = false;
    public int abyssMaxStage = 50;
    public List<int> openAbyssHeroList = new List<int>();
    public List<int> openStoryKnotList = new List<int>();
    public List<int> stageBeforeFirstTimeLockList = new List<int>();
    public int errorId = 0;
    public List<int> testToBeContinueKnotsList = new List<int>();




    void Init()
    {
        openAbyssHeroList.Clear();
        openStoryKnotList.Clear();
        // testToBeContinueKnotsList, isTestMode, abyssMaxStage and errorId are not reset here;
        // they keep their field initializer values.
        stageBeforeFirstTimeLockList.Clear();
    }
    public MapDataTestSetting()
    {
        Init();
    }
    public MapDataTestSetting(string dataStr)
    {
        Init();
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(dataStr);
            // Any positive integer turns test mode on and zero or a negative number turns it off;
            // a non-number throws to the catch.
            if (int.Parse(xmlDoc.GetElementsByTagName("isTestMode")[0].InnerText) > 0)
            {
                isTestMode = true;
            }
            else
            {
                isTestMode = false;
            }
            abyssMaxStage = int.Parse(xmlDoc.GetElementsByTagName("abyssMaxStage")[0].InnerText);
            string openAbyssHeroListStr = xmlDoc.GetElementsByTagName("abyssHeroList")[0].InnerText;
            string openStoryKnotListStr = xmlDoc.GetElementsByTagName("storyKnotList")[0].InnerText;
            string stageBeforeFirstTimeLockListStr = xmlDoc.GetElementsByTagName("cheatOpenStageBeforeFirstTimeLock")[0].InnerText;
            string testToBeContinueKnotsListStr = xmlDoc.GetElementsByTagName("testToBeContinueKnots")[0].InnerText;
            // Each field is reassigned to the list the parser returns rather than filled, so the
            // lists cleared in Init are replaced.
            openAbyssHeroList = MyStrFunc.GetSplitIntByRangeFormat(openAbyssHeroListStr, '#', '~');
            openStoryKnotList = MyStrFunc.GetSplitIntByRangeFormat(openStoryKnotListStr, '#', '~');
            stageBeforeFirstTimeLockList = MyStrFunc.GetSplitIntByRangeFormat(stageBeforeFirstTimeLockListStr, '#', '~');
            testToBeContinueKnotsList = MyStrFunc.GetSplitIntByRangeFormat(testToBeContinueKnotsListStr, '#', '~');
        }
        catch
        {
            errorId = 1;
        }
    }
}
