/*
 * Holds one story sentence: speaker and text, timing, colours, item conditions and jump targets.
 * Each instance is parsed from a CSV row or copied from another instance. The string constructor
 * reads columns 0 to 29 in a fixed order and expands the '#', '|'/'&' and ';' encoded columns into
 * lists and ThrowJumpData entries. A bad row is reported through errorId instead of an exception.
 * functionOpenState packs per-feature switches into decimal digits that the IsOpen properties
 * read. When an item is thrown, CheckThrowJump matches it against the throw-jump entries and moves
 * GameSlot to the matching target part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapStorySentence
{
    /// <summary>
    /// Row index given to the string constructor; here it only appears in the load error message.
    /// The copy constructor does not copy it, so copies keep 0.
    /// </summary>
    public int id;
    public int largePartId;
    public int smallPartId;
    /// <summary>
    /// Neither Init nor the string constructor sets this; only the copy constructor carries it
    /// over.
    /// </summary>
    public int sentenceOrderId = 0;
    public int sentenceType;
    public int diaBoxType;
    public int waitMissionId;
    /// <summary>
    /// Parsed as a float from column 5. Init sets -1, which stays if parsing stops before that
    /// column.
    /// </summary>
    public float side;
    public int soundId;
    public int BGMId;
    public string scenePrefabSwitchStr;
    /// <summary>
    /// Parsed from scenePrefabSwitchStr split on '#'. Each Str/list pair is kept together so the
    /// copy constructor can rebuild the list from the string.
    /// </summary>
    public List<int> scenePrefabSwitchInt = new List<int>();
    public string systemFunctionIdStr;
    public List<int> systemFunctionIdList = new List<int>();
    public string speakerFontColorStr;
    public Color speakerFontColor;
    public string sentenceFontColorStr;
    public Color sentenceFontColor;
    public string speaker;
    public string sentence;
    public int msPerWord;
    public int msAfterSentence;
    /// <summary>
    /// Item conditions come as id/level column pairs: each Str field holds the raw column and each
    /// list its two-level parse on '|' and '&amp;'. A non-empty id list in any of the three pairs
    /// blocks both auto jump and CanSave.
    /// </summary>
    public string putInItemIdStr;
    public string putInItemLvStr;
    public List<List<int>> putInItemIdList = new List<List<int>>();
    public List<List<int>> putInItemLvList = new List<List<int>>();
    public string getOutItemIdStr;
    public string getOutItemLvStr;
    public List<List<int>> getOutItemIdList = new List<List<int>>();
    public List<List<int>> getOutItemLvList = new List<List<int>>();
    public string caseItemIdStr;
    public string caseItemLvStr;
    public List<List<int>> caseItemIdList = new List<List<int>>();
    public List<List<int>> caseItemLvList = new List<List<int>>();
    //判断要不要跳转
    public Vector2Int[] toPart = new Vector2Int[2];
    /// <summary>
    /// The string constructor keeps only entries whose ThrowJumpData parse left errorId 0. List
    /// order matters, because CheckThrowJump acts on the first match.
    /// </summary>
    public List<ThrowJumpData> throwJumpToList = new List<ThrowJumpData>();
    /// <summary>
    /// toPart holds two (x, y) part targets from columns 22 to 25. autoJumpTo is set to toPart[0],
    /// and canAutoJump to true, only when all three item-id lists are empty and toPart[0].x is
    /// positive; otherwise it stays zero.
    /// </summary>
    public Vector2Int autoJumpTo = Vector2Int.zero;
    public int targetDayNightTime;
    //以下是some func
    public bool IsOpenPanel
    {
        // functionOpenState is read as decimal digits, one per feature group. Ones digit above 1
        // opens the panel, above 2 also dissolve. Tens digit works the same for auto forge and
        // auto dissolve. Hundreds, thousands and ten-thousands digits drive combine, crystal
        // creation and throwing. Example: 21332 opens panel, auto forge, auto dissolve, combine,
        // advanced combine and throw at level 1, but not dissolve or crystal creation.
        get
        {
            if (functionOpenState % 10 > 1)
            {
                return true;
            }
            else return false;

        }
    }
    /// <summary>
    /// Needs digit 3 or more, so dissolve is never open without the panel. A negative
    /// functionOpenState gives negative digits under C#'s %, so every digit check fails.
    /// </summary>
    public bool IsOpenDissolve
    {
        get
        {
            if (functionOpenState % 10 > 2)
            {
                return true;
            }
            else return false;

        }
    }
    public bool IsOpenAutoForge
    {
        get
        {
            if (functionOpenState / 10 % 10 > 1)
            {
                return true;
            }
            else return false;

        }
    }
    public bool IsOpenAutoDissolve
    {
        get
        {
            if (functionOpenState / 10 % 10 > 2)
            {
                return true;
            }
            else return false;

        }
    }
    public bool IsOpenCombine
    {
        get
        {
            // Hundreds digit 2 means combine only; 3 adds advanced combine, as for the other
            // pairs.
            if (functionOpenState / 100 % 10 > 1)
            {
                return true;
            }
            else return false;

        }
    }
    /// <summary>
    /// Thousands digit must be exactly 2. A 3 or higher leaves crystal creation closed, unlike the
    /// threshold checks on the other digits.
    /// </summary>
    public bool IsOpenCreateCrystal
    {
        get
        {
            if ((functionOpenState / 1000) % 10 == 2)
            {
                return true;
            }
            else return false;

        }
    }
    public bool IsOpenThrow
    {
        get
        {
            if (functionOpenState / 10000 % 10 >= 2)
            {
                return true;
            }
            else return false;

        }
    }
    /// <summary>
    /// Ten-thousands digit minus one: 2 gives level 1 and 3 gives level 2. A digit of 0 gives -1, a
    /// case IsOpenThrow already excludes.
    /// </summary>
    public int ThrowLevel
    {
        get
        {
            return functionOpenState / 10000 % 10 - 1;
        }
    }
    public bool IsOpenAdvanceCombine
    {
        get
        {
            if (functionOpenState / 100 % 10 == 3)
            {
                return true;
            }
            else return false;

        }
    }
    /// <summary>
    /// Reads the part ids, not functionOpenState. Open from large part 2, small part 2 up to large
    /// part 29: (2,1) is closed, (2,2) and (5,1) are open, and (30,1) is closed again.
    /// </summary>
    public bool IsOpenInquiry
    {
        get
        {
            if (largePartId > 2 || (largePartId >= 2 && smallPartId >= 2))
            {
                if (largePartId < 30)
                    return true;
            }
            return false;

        }
    }
    /// <summary>
    /// Column 27; see the digit rules above IsOpenPanel's getter.
    /// </summary>
    public int functionOpenState;
    /// <summary>
    /// Two ints from column 29 split on '#'. An empty column, or one with fewer than two values,
    /// leaves (0,0); extra values are ignored.
    /// </summary>
    public Vector2Int weather;
    public bool canAutoJump;
    /// <summary>
    /// Resets the parsed fields and clears the lists in place. It does not reset id,
    /// sentenceOrderId, targetDayNightTime, functionOpenState, canAutoJump, autoJumpTo, errorId or
    /// the end/bag flags, so those keep whatever value they had.
    /// </summary>
    public void Init()
    {
        largePartId = 0;
        smallPartId = 0;
        sentenceType = 0;
        diaBoxType = 0;
        waitMissionId = 0;
        side = -1;
        soundId = 0;
        BGMId = 0;
        scenePrefabSwitchStr = "";
        scenePrefabSwitchInt.Clear();
        systemFunctionIdStr = "";
        systemFunctionIdList.Clear();
        speakerFontColorStr = "";
        speakerFontColor = Color.black;
        sentenceFontColorStr = "";
        sentenceFontColor = Color.black;
        speaker = "";
        sentence = "";
        msPerWord = 0;
        msAfterSentence = 0;
        putInItemIdStr = "";
        putInItemLvStr = "";
        putInItemIdList.Clear();
        putInItemLvList.Clear();
        getOutItemIdStr = "";
        getOutItemLvStr = "";
        getOutItemIdList.Clear();
        getOutItemLvList.Clear();
        caseItemIdStr = "";
        caseItemLvStr = "";
        caseItemIdList.Clear();
        caseItemLvList.Clear();
        toPart[0] = new Vector2Int(0, 0);
        toPart[1] = new Vector2Int(0, 0);
        throwJumpToList.Clear();
        weather = new Vector2Int(0, 0);
    }
    public MapStorySentence()
    {
        Init();
    }
    //从string来进行载入
    public MapStorySentence(string dataStr, int id1)
    {
        // Runs first so that any column never reached, because of the part-id check or an
        // exception, keeps its default.
        Init();
        id = id1;

        // The code reads indices 0 to 29. A row with fewer columns throws inside the try and ends
        // with errorId 1, and fields read before the missing column keep their parsed values.
        List<string> columns = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        try
        {
            largePartId = System.Int32.Parse(columns[0]);
            smallPartId = System.Int32.Parse(columns[1]);
            // A non-positive part id stops parsing with errorId 3 without entering the catch.
            // Every later column keeps its Init default, and canAutoJump stays false.
            if (largePartId <= 0 || smallPartId <= 0)
            {
                string outInfo = "段落编号为0错！";
                TextBullet.printErrorInfoBullet(outInfo);
                Debug.Log(outInfo);
                errorId = 3;
                return;
            }
            sentenceType = System.Int32.Parse(columns[2]);
            diaBoxType = System.Int32.Parse(columns[3]);
            waitMissionId = System.Int32.Parse(columns[4]);
            side = float.Parse(columns[5]);
            soundId = System.Int32.Parse(columns[6]);
            BGMId = System.Int32.Parse(columns[7]);
            scenePrefabSwitchStr = columns[8];
            scenePrefabSwitchInt = MyStrFunc.GetSplitIntByChar(scenePrefabSwitchStr, '#');
            systemFunctionIdStr = columns[9];
            systemFunctionIdList = MyStrFunc.GetSplitIntByChar(systemFunctionIdStr, '#');
            speakerFontColorStr = columns[10];
            // A colour string that fails to parse leaves no error flag; the colour stays black, as
            // Init set it.
            if (!ColorUtility.TryParseHtmlString(speakerFontColorStr, out speakerFontColor))
            {
                speakerFontColor = Color.black;
            }
            sentenceFontColorStr = columns[11];
            if (!ColorUtility.TryParseHtmlString(sentenceFontColorStr, out sentenceFontColor))
            {
                sentenceFontColor = Color.black;
            }
            speaker = columns[12];
            sentence = columns[13];
            msPerWord = System.Int32.Parse(columns[14]);
            msAfterSentence = System.Int32.Parse(columns[15]);
            putInItemIdStr = columns[16];
            putInItemLvStr = columns[17];
            putInItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemIdStr, '|', '&');
            putInItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemLvStr, '|', '&');
            getOutItemIdStr = columns[18];
            getOutItemLvStr = columns[19];
            getOutItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemIdStr, '|', '&');
            getOutItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemLvStr, '|', '&');
            caseItemIdStr = columns[20];
            caseItemLvStr = columns[21];
            caseItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemIdStr, '|', '&');
            caseItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemLvStr, '|', '&');
            // Only toPart[0] feeds the auto-jump check below; toPart[1] is stored but not used in
            // this class.
            toPart[0] = new Vector2Int(int.Parse(columns[22]), int.Parse(columns[23]));
            toPart[1] = new Vector2Int(int.Parse(columns[24]), int.Parse(columns[25]));
            targetDayNightTime = int.Parse(columns[26]);
            functionOpenState = int.Parse(columns[27]);
            // Column 28 holds zero or more throw-jump entries separated by ';', each parsed by
            // ThrowJumpData.
            List<string> throwJumpStrs = MyStrFunc.GetSplitStringByChar(columns[28],';');
            for (int i = 1; i <= throwJumpStrs.Count; i++)
            {
                throwJumpToList.Add(new ThrowJumpData(throwJumpStrs[i-1]));
            }
            // Walks backwards so RemoveAt never shifts an entry that is still to be checked. Any
            // entry with a non-zero errorId is dropped without a message.
            for (int i = throwJumpToList.Count; i >= 1; i--)
            {
                if (throwJumpToList[i-1].errorId > 0)
                {
                    throwJumpToList.RemoveAt(i - 1);
                }
            }

            // An empty weather column is skipped, and weather stays at Init's (0,0).
            if (columns[29] != "")
            {
                List<int> weatherTemp = MyStrFunc.GetSplitIntByChar(columns[29], '#');
                if (weatherTemp.Count >= 2)
                {
                    weather = new Vector2Int(weatherTemp[0], weatherTemp[1]);
                }
                else
                {
                    weather = Vector2Int.zero;
                }
            }

            if (caseItemIdList.Count == 0 && getOutItemIdList.Count == 0 && putInItemIdList.Count == 0 && toPart[0].x > 0)
            {
                canAutoJump = true;
                autoJumpTo = toPart[0];
            }

        }
        catch
        {
            // Any exception in the try lands here, whether a bad number or a missing column.
            // Fields set before the failure keep their values.
            errorId = 1;
            // The message is built inside its own try, with a shorter fixed text as fallback if
            // building or printing it throws.
            try
            {

                string outInfo = "wrong story sentence load at largePartId = " + largePartId + ",smallPartId = " + smallPartId + ",line = " + id;
                Debug.Log(outInfo);
                TextBullet.printErrorInfoBullet(outInfo);
            }
            catch
            {
                Debug.Log("wrong story sentence load");
                TextBullet.printErrorInfoBullet("wrong story sentence load");
            }
        }

    }

    //从另一个对象来进行载入
    public MapStorySentence(MapStorySentence mss)
    {
        // The list fields are re-parsed from the copied strings rather than shared with mss, and
        // each throw-jump entry is rebuilt from its dataStrBackup. id and errorId are not copied
        // and stay 0.
        Init();

            largePartId = mss.largePartId;
            smallPartId = mss.smallPartId;
            sentenceOrderId = mss.sentenceOrderId;
            sentenceType = mss.sentenceType;
            diaBoxType = mss.diaBoxType;
            waitMissionId = mss.waitMissionId;
            side = mss.side;
            soundId = mss.soundId;
            BGMId = mss.BGMId;
            scenePrefabSwitchStr = mss.scenePrefabSwitchStr;
            scenePrefabSwitchInt = MyStrFunc.GetSplitIntByChar(scenePrefabSwitchStr, '#');
            systemFunctionIdStr = mss.systemFunctionIdStr;
            systemFunctionIdList = MyStrFunc.GetSplitIntByChar(systemFunctionIdStr, '#');
            speakerFontColorStr = mss.speakerFontColorStr;
            // The TryParseHtmlString result is ignored here, whereas the string constructor sets
            // black on failure.
            ColorUtility.TryParseHtmlString(speakerFontColorStr, out speakerFontColor);
            sentenceFontColorStr = mss.sentenceFontColorStr;
            ColorUtility.TryParseHtmlString(sentenceFontColorStr, out sentenceFontColor);
            speaker = mss.speaker;
            sentence = mss.sentence;
            msPerWord = mss.msPerWord;
            msAfterSentence = mss.msAfterSentence;
            putInItemIdStr = mss.putInItemIdStr;
            putInItemLvStr = mss.putInItemLvStr;
            putInItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemIdStr, '|', '&');
            putInItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemLvStr, '|', '&');
            getOutItemIdStr = mss.getOutItemIdStr;
            getOutItemLvStr = mss.getOutItemLvStr;
            getOutItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemIdStr, '|', '&');
            getOutItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemLvStr, '|', '&');
            caseItemIdStr = mss.caseItemIdStr;
            caseItemLvStr = mss.caseItemLvStr;
            caseItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemIdStr, '|', '&');
            caseItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemLvStr, '|', '&');
            toPart[0] = new Vector2Int(mss.toPart[0].x, mss.toPart[0].y);
            toPart[1] = new Vector2Int(mss.toPart[1].x, mss.toPart[1].y);
            targetDayNightTime = mss.targetDayNightTime;
            functionOpenState = mss.functionOpenState;
        for (int i = 1; i <= mss.throwJumpToList.Count; i++)
        {
            Debug.Log(mss.throwJumpToList[i-1].dataStrBackup);
            throwJumpToList.Add(new ThrowJumpData(mss.throwJumpToList[i-1].dataStrBackup));
        }
        weather = new Vector2Int(mss.weather.x,mss.weather.y);
        // The auto-jump decision is recomputed from the re-parsed lists rather than copied.
        if (caseItemIdList.Count == 0 && getOutItemIdList.Count == 0 && putInItemIdList.Count == 0 && toPart[0].x > 0)
        {
            canAutoJump = true;
            autoJumpTo = toPart[0];
        }
        // These flags are not set by the string constructor; this is the only place in the class
        // that assigns them from another object.
        isEndSentence = mss.isEndSentence;
        isEndOfKnot = mss.isEndOfKnot;
        isBeforeEndOfKnot = mss.isBeforeEndOfKnot;
        isHideBagPanel = mss.isHideBagPanel;
        
    }

    /// <summary>
    /// Logs the fields on one line. It prints the raw column strings, not the parsed lists or
    /// colours.
    /// </summary>
    public void Output()
    {
        string outStr = "";
        outStr += "largePartId = " + largePartId + ",smallPartId=" + smallPartId + ",sentenceType=" + sentenceType
        + ",diaBoxType = " + diaBoxType + ",waitMissionId=" + waitMissionId + ",side = " + side + ",soundId = " + soundId + ",BGMId = " + BGMId + ",scenePrefabSwitchStr = " + scenePrefabSwitchStr + ",systemFunctionIdStr =" + systemFunctionIdStr
        + ",speakerFontColorStr = " + speakerFontColorStr + ",sentenceFontColorStr = " + sentenceFontColorStr + ",speaker=" + speaker + ",sentence=" + sentence
        + ",speed=" + msPerWord + ",msAfterSpeed=" + msAfterSentence
        + ",throwInItemId=" + putInItemIdStr + ",throwInItemLv=" + putInItemLvStr
        + ",getOutItemId=" + getOutItemIdStr + ",getOutItemLv=" + getOutItemLvStr
        + ",caseItemId=" + caseItemIdStr + ",caseItemLv=" + caseItemLvStr
        + ",toPart[0]=" + toPart[0]
        + ",toPart[1]=" + toPart[1]
        + ",targetDayNightTime = " + targetDayNightTime
        + ",functionOpenState = " + functionOpenState
        + ",canAutoJump = " + canAutoJump.ToString()
        + ",autoJumpTo = " + autoJumpTo
        + ",isEndSentence = " + isEndSentence.ToString()
        + ",isEndOfKnot = " + isEndOfKnot.ToString()
        + ",isHideBagPanel = " + isHideBagPanel.ToString()
        ;
        Debug.Log(outStr);
    }
    /// <summary>
    /// True only for a speak sentence with no put-in, get-out or case item ids; every other type
    /// returns false.
    /// </summary>
    public bool CanSave
    {
        get
        {
            if (sentenceType == (int)SentenceType.speak)
            {
                if (putInItemIdList.Count == 0 && getOutItemIdList.Count == 0 && caseItemIdList.Count == 0)
                {
                    return true;
                }
                else return false;
            }
            else return false;

        }
    }

    /// <summary>
    /// True for the speak, choice and mission sentence types only.
    /// </summary>
    public bool CanPause
    {
        get
        {
            if (sentenceType == (int)SentenceType.speak || sentenceType == (int)SentenceType.choice||sentenceType==(int)SentenceType.mission)
            {
                return true;
            }
            else return false;
            
        }
    }
    /// <summary>
    /// Only for the last sentence of a knot. endingType is indexed by largePartId - 1, so part 1
    /// reads entry 0. A part in the test to-be-continue list also qualifies, even when its
    /// endingType is 0.
    /// </summary>
    public bool CanReturnToEndingList
    {
        get
        {
            if (isEndOfKnot)
            {
                if (MapDataLib.storyKnot.endingType[largePartId - 1] > 0 || MapDataLib.mdTestSetting.testToBeContinueKnotsList.Contains(largePartId))
                {
                    return true;
                }
            }
            return false;
        }
    }


    

    public bool isEndSentence = false;

    public bool isEndOfKnot;
    public bool isBeforeEndOfKnot = false;
    public bool isHideBagPanel = false;
    /// <summary>
    /// 0 after a good load, 3 for a non-positive part id, 1 for any exception while parsing the
    /// string.
    /// </summary>
    public int errorId = 0;


    /// <summary>
    /// check holds (item id, minimum level). Example: check (5,2) matches item 5 at level 2 or 3,
    /// but not at level 1 and not item 6.
    /// </summary>
    private bool HasThrowItem(Vector2Int check, int throwItemId, int throwItemLv)
    {
        if (check.x == throwItemId && throwItemLv >= check.y)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Every pair in the group must match the one thrown item, and an empty group matches nothing.
    /// A group naming two different item ids therefore never matches.
    /// </summary>
    private bool HasThrowItemGroup(List<Vector2Int> andList, int throwItemId, int throwItemLv)
    {
        int count = andList.Count;
        if (count == 0) return false;
        for (int i = 1; i <= andList.Count; i++)
        {
            if (!HasThrowItem(andList[i - 1], throwItemId, throwItemLv))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Groups are alternatives, so any matching group is enough. An empty list counts as a match;
    /// the string constructor removes such entries through ThrowJumpData's errorId 1.
    /// </summary>
    private bool HasThrowItemGroupByOr(List<List<Vector2Int>> orList, int throwItemId, int throwItemLv)
    {
        int count = orList.Count;
        if (count == 0) return true;

        for (int i = 1; i <= count; i++)
        {
            if(HasThrowItemGroup(orList[i-1],throwItemId,throwItemLv))
            {
                return true;
            }
        }
        return false;

    }
    /// <summary>
    /// The first entry in list order whose groups match wins. The shown mission list is cleared and
    /// flagged, GameSlot jumps to that entry's toPart and starts a new sentence, and 1 is returned.
    /// 0 means no entry matched and no game state was touched.
    /// </summary>
    public int CheckThrowJump(int throwItemId,int throwItemLv)
    {
        for (int i = 1; i <= throwJumpToList.Count; i++)
        {
            Debug.Log(throwJumpToList[i - 1].dataStrBackup);
            if (HasThrowItemGroupByOr(throwJumpToList[i-1].itemList,  throwItemId, throwItemLv))
            {
                GameSlot.toShowMissionList.Clear();
                GameSlot.missionFailedToShow = true;
                GameSlot.missionListChanged = true;
                GameSlot.StoryJumpTo( throwJumpToList[i-1].toPart.x, throwJumpToList[i-1].toPart.y,false);
                GameSlot.StartNewSentence();
                return 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// Does not stop at the first match, unlike CheckThrowJump. It returns true if any matching
    /// entry is a refuse rule, even when an earlier matching entry is not.
    /// </summary>
    public bool IsRefuseTypeThrowJump(int throwItemId, int throwItemLv)
    {
        for (int i = 1; i <= throwJumpToList.Count; i++)
        {
            Debug.Log(throwJumpToList[i - 1].dataStrBackup);
            if (HasThrowItemGroupByOr(throwJumpToList[i - 1].itemList, throwItemId, throwItemLv) && throwJumpToList[i-1].isRefuse)
            {
                return true;
            }
        }
        return false;
    }
}
/// <summary>
/// One throw-jump rule parsed from text whose '_' separated fields hold item groups, a target part
/// and an optional refuse marker. errorId tells MapStorySentence whether to keep it.
/// </summary>
public class ThrowJumpData
{

    public List<List<Vector2Int>> itemList = new List<List<Vector2Int>>();

    public Vector2Int toPart;
    public bool isRefuse;
    /// <summary>
    /// Raw text, kept so MapStorySentence's copy constructor can rebuild the rule; the throw checks
    /// also log it.
    /// </summary>
    public string dataStrBackup;
    public int errorId;
    void Init()
    {
        itemList.Clear();
        toPart = Vector2Int.zero;
    }

    public ThrowJumpData()
    {
        Init();
    }

    /// <summary>
    /// fields[0] holds item groups of (id, level) pairs and fields[1] the target part. Any third
    /// field, whatever its text, makes a refuse rule: "A_B" is a normal rule and "A_B_x" a refuse
    /// rule.
    /// </summary>
    public ThrowJumpData(string dataStr)
    {
        Init();
        dataStrBackup = dataStr;
        try {
            string[] fields = dataStr.Split('_');
            itemList = MyStrFunc.Get2DSplitVector2IntListBy3Char(fields[0], '|', '&', '#');
            List<int> toPartTemp = MyStrFunc.GetSplitIntByChar(fields[1], '#');
            toPart = new Vector2Int(toPartTemp[0], toPartTemp[1]);
            if (fields.Length == 2)
            {
                isRefuse = false;
            }
            else
            {
                isRefuse = true;
            }
            // Only the first group's first pair and the target are validated. Later checks
            // overwrite earlier codes, so a bad target (4) hides codes 1 to 3. A missing field, or
            // fewer than two target numbers, throws and gives 10.
            if (itemList.Count < 1) { errorId = 1; }
            else
            {
                if (itemList[0].Count < 1) { errorId = 2; }

                else
                {
                    if (itemList[0][0].x <= 0 || itemList[0][0].y <= 0) { errorId = 3; }
                }
            }
            // The Vector2Int indexer reads [0] as x and [1] as y; both must be positive.
            if (toPart[0] <= 0 || toPart[1] <= 0) { errorId = 4; }
        }
        catch
        {

            errorId = 10;
        }
    }
}
