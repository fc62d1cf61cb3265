/*
 * Holds one queued pop-up's content: a title plus parallel sentence and functionId lists, where
 * entry i is the text and function number of answer i. Each constructor clears both lists and
 * fills them in step. Only the list constructor sets type to chooseList; the others leave it at
 * the enum's default.
 */
using System.Collections.Generic;
using UnityEngine;

public class MsgBox
{
    public string title = "";
    public List<string> sentence = new List<string>();
    public List<int> functionId = new List<int>();

    public MsgBoxType type;
    public bool isForcedFunction;			//true면 강제로 버튼클릭을 해야만 팝업끔!


    private void Init()
    {
        sentence.Clear();
        functionId.Clear();
    }

    public MsgBox()
    {
        Init();

        title = "";
        sentence.Add("");

        functionId.Add(0);
    }

    public MsgBox(string newTitle, string newSentence, int newFunctionId, bool isForced = false)
    {
        Init();

        title = newTitle;
        sentence.Add(newSentence);

        functionId.Add(newFunctionId);

		isForcedFunction = isForced;
    }

    public MsgBox(string newTitle, string newSentence1, int newFunctionId1, string newSentence2, int newFunctionId2)
    {
        Init();

        title = newTitle;
        sentence.Add(newSentence1);

        functionId.Add(newFunctionId1);

        sentence.Add(newSentence2);

        functionId.Add(newFunctionId2);
    }

    /// <summary>
    /// newFunctionId needs at least as many entries as newSentence; extra entries are ignored.
    /// </summary>
    public MsgBox(string newTitle, List<string> newSentence, List<int> newFunctionId)
    {
        Init();

		type = MsgBoxType.chooseList;

        title = newTitle;
		for (int i = 1; i <= newSentence.Count; i++) {
			sentence.Add (newSentence [i-1]);
			functionId.Add (newFunctionId [i-1]);			
		}
    }
}
