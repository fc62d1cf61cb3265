/*
 * One survey question: a title, a maximum number of selections, the option texts, and a parallel
 * list of 0/1 states with one per option. The string constructor reads elements t, c and l, splits
 * l as CSV into options, and sets every state to 0. Choose toggles options by 1-based position
 * within maxChoiceCount. The remaining properties derive selection counts and export strings from
 * the state list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataSurveyQuestion
{
    public string title = "";
    public int maxChoiceCount = 1;
    public List<string> chooseList = new List<string>();
    public List<int> chooseState = new List<int>();

    //functions
    public List<string> ChooseUploadList
    {
        get
        {
            List<string> chooseUploadList = new List<string>();
            for (int i = 1; i <= chooseState.Count; i++)
            {
                // Each state is paired with the option at the same index, so both lists must have
                // equal length.
                if (chooseState[i - 1] == 1) chooseUploadList.Add(chooseList[i - 1]);
            }
            return chooseUploadList;
        }
    }
    public string ChooseUploadListStr
    {
        get
        {
            string s = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                // Every selected option is followed by ';', including the last.
                if (chooseState[i - 1] == 1) s += chooseList[i - 1] + ";";
            }
            return s;
        }
    }
    public bool HasChoosed
    {
        get
        {
            for (int i = 1; i <= chooseState.Count; i++)
            {
                // Any positive state counts here, while Choose and the upload lists test only for
                // exactly 1.
                if (chooseState[i - 1] > 0) return true;
            }
            return false;
        }
    }
    public int HasChooseCount
    {
        get
        {
            int count = 0;
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] > 0) count += 1;
            }
            return count;
        }
    }
    public bool CanChooseMore
    {
        get
        {
            if (HasChooseCount < maxChoiceCount) return true;
            else return false;
        }
    }
    public void Choose(int position)
    {
        // position is 1-based, so 0 or a value past the end throws.
        if (chooseState[position - 1] == 1)
        {
            chooseState[position - 1] = 0;
            Debug.Log("remove choice at " + position);
        }
        else
        {
            if (CanChooseMore)
            {
                chooseState[position - 1] = 1;
                Debug.Log("make choice at " + position);
            }
            else
            {
                // At the limit, all selections are cleared before the new one is made. For
                // example, with maxChoiceCount 1 and option 2 chosen, Choose(3) leaves only option
                // 3 chosen.
                for (int i = 1; i <= chooseState.Count; i++)
                {
                    if (chooseState[i - 1] == 1) chooseState[i - 1] = 0;
                }
                Debug.Log("clear and then make choice at " + position);
                chooseState[position - 1] = 1;
            }
        }
    }
    void Init()
    {
        chooseList.Clear();
        chooseState.Clear();
    }
    public MapDataSurveyQuestion()
    {
        Init();
    }
    public MapDataSurveyQuestion(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }
    private void LoadFromStr(string dataStr)
    {
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        // Nothing is caught here: malformed XML, a missing t, c or l element, or a non-numeric c
        // throws to the caller, which MapDataSurvey catches.
        xmlDoc.LoadXml(dataStr);

        title = xmlDoc.GetElementsByTagName("t")[0].InnerText;
        maxChoiceCount = int.Parse(xmlDoc.GetElementsByTagName("c")[0].InnerText);
        string optionsCsv = xmlDoc.GetElementsByTagName("l")[0].InnerText;
        chooseList = MyStrFunc.GetSplitStrByCSVFormat(optionsCsv);
        InitChoice();
    }
    private void InitChoice()
    {
        // States are rebuilt to match the parsed option count, so saved answers must be applied
        // after this runs.
        chooseState.Clear();
        for (int i = 1; i <= chooseList.Count; i++)
        {
            chooseState.Add(0);
        }
    }
    public string OutputStr
    {
        get
        {
            string s = "";
            s += title + ",";
            s += maxChoiceCount + ",";
            for (int i = 1; i <= chooseList.Count; i++)
            {
                s += chooseList[i - 1] + "#";
            }
            for (int i = 1; i <= chooseState.Count; i++)
            {
                s += chooseState[i - 1] + "#";
            }
            return s;
        }
    }
    public string ResultStr
    {
        get
        {
            // For example, states 0,1,0 give "0#1#0"; there is no trailing '#', and no options
            // give an empty string.
            string s = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                s += chooseState[i - 1];
                if (i < chooseState.Count)
                {
                    s += "#";
                }
            }
            return s;
        }
    }
}
