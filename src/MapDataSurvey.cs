/*
 * Holds a paged survey: questions parsed from XML elements named e, and a 1-based currentPage
 * cursor that the navigation properties read. After parsing, saved answers from the PlayerPrefs
 * key survey_result are restored, along with the completion flag, which goes into
 * GameSlot.HasCompleteSurvey. SaveSurveyData writes the answers back. In the saved form each
 * question is one comma-separated entry holding a '#'-joined list of choice states. ResultStr and
 * LoadSurveyData must agree on both separators and on question order.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataSurvey
{
    public int errorId = 0;
    public List<MapDataSurveyQuestion> questions = new List<MapDataSurveyQuestion>();
    public int currentPage = 1;




    //property
    public MapDataSurveyQuestion CurrentQuestion
    {
        get
        {
            // currentPage is 1-based; this throws when there are no questions or the page is out
            // of range.
            return questions[currentPage - 1];
        }
    }
    public bool IsFirstPage
    {
        get
        {
            if (currentPage == 1) return true;
            else return false;
        }
    }
    public bool IsLastPage
    {
        get
        {
            // With no questions, currentPage 1 never equals 0, so an empty survey is never on its
            // last page.
            if (currentPage == questions.Count) return true;
            else return false;
        }
    }
    public bool HasAllChoosed
    {
        get
        {
            // An empty survey counts as fully answered.
            for (int i = 1; i <= questions.Count; i++)
            {
                if (!questions[i - 1].HasChoosed) return false;
            }
            return true;
        }
    }
    public string CurrentPageStr
    {
        get
        {
            return currentPage + "/" + questions.Count;
        }
    }


    void Init()
    {
        questions.Clear();
    }
    public MapDataSurvey()
    {
        Init();
    }
    public MapDataSurvey(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }
    private void LoadFromStr(string dataStr)
    {
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(dataStr);
            int questionCount = xmlDoc.GetElementsByTagName("e").Count;
            for (int i = 1; i <= questionCount; i++)
            {
                // OuterXml keeps the e element itself, so the question parser receives the
                // complete element.
                questions.Add(new MapDataSurveyQuestion(xmlDoc.GetElementsByTagName("e")[i - 1].OuterXml));
            }
            LoadSurveyData();
        }
        catch
        {
            // Questions parsed before the failure stay in the list, and LoadSurveyData is skipped.
            errorId = 1;
        }
    }
    public void Output()
    {
        string s = "";
        for (int i = 1; i <= questions.Count; i++)
        {
            s += questions[i - 1].OutputStr + "\n";
            Debug.Log("questions[i - 1].chooseState.Count=" + questions[i - 1].chooseState.Count);
        }
        Debug.Log(s);
    }
    public string ResultStr
    {
        get
        {
            string s = "";
            for (int i = 1; i <= questions.Count; i++)
            {
                s += questions[i - 1].ResultStr;
                if (i < questions.Count)
                {
                    s += ",";
                }
            }
            return s;
        }
    }
    public void SaveSurveyData()
    {
        PlayerPrefs.SetString("survey_result", ResultStr);
        Debug.Log(ResultStr);
    }
    public void LoadSurveyData()
    {
        //选项
        try
        {
            // A missing key returns an empty string rather than throwing.
            string surveyResultStr = PlayerPrefs.GetString("survey_result");
            string[] surveyResultStrArray = surveyResultStr.Split(',');
            for (int i = 1; i <= surveyResultStrArray.Length; i++)
            {
                List<int> savedStates = MyStrFunc.GetSplitIntByChar(surveyResultStrArray[i - 1], '#');
                try
                {
                    for (int j = 1; j <= savedStates.Count; j++)
                    {
                        // Extra saved entries, or more states than a question has choices, throw
                        // here. The exception is caught per question, so assignments made before
                        // it stay in place.
                        questions[i - 1].chooseState[j - 1] = savedStates[j - 1];
                    }
                }
                catch
                {
                    Debug.Log("检测到损坏的存档");
                }
            }

        }
        catch
        {
            Debug.Log("调查问卷存档不存在");
        }
        //是否已经回答完毕，进不了问卷，只能看到结果页
        try
        {
            // GetInt returns 0 when the key is missing, so the flag becomes false.
            int completeInt = PlayerPrefs.GetInt("HasCompleteSurvey");
            Debug.Log("completeInt=" + completeInt);
            if (completeInt == 1) GameSlot.HasCompleteSurvey = true;
            else GameSlot.HasCompleteSurvey = false;
            Debug.Log("GameSlot.HasCompleteSurvey=" + GameSlot.HasCompleteSurvey);
        }
        catch
        {
            Debug.Log("之前问卷未完成");
        }
    }
}
