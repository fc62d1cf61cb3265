/*
 * Holds the game's shared static state and the logic that moves a story forward through it, along
 * with the abyss mode's hero progress, ranking and shop. Story play centres on StartNewSentence:
 * it loads the sentence at the current large part, small part and sentence id into current_mss,
 * applies that sentence's item grants and removals, sets the scene state and queues missions;
 * CheckMissionComplete and CheckSwitchCase pick a target with StoryJumpTo and then call
 * StartNewSentence again. Screen work is not done in this class but queued as order ids in
 * systemOrderFunctionList and as MsgBox entries in newMsgBoxList. Persistence goes through
 * PlayerPrefs: LoadGlobalSlot reads the knot strings, play times, abyss data and settings,
 * SaveSlot writes them together with an XML progress slot, and LoadSingleSlot restores such a
 * slot. Most mode getters read current_mss, so in story mode a sentence must have been started
 * before they are used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

public class GameSlot {

    /// <summary>
    /// The player's bag. InitData and the load-failure paths reset it with Init, and the shop code
    /// moves items between it and the shop.
    /// </summary>
    public static DataBag dataBag = new DataBag(); //原DataBag
    /// <summary>
    /// A second DataBag used as the abyss shop's stock. GenerateShopItem fills it with 12 items,
    /// and TrySellItem refuses a sale once it holds 16.
    /// </summary>
    public static DataBag shop = new DataBag();

    /// <summary>
    /// StartNewSentence adds the msAfterSentence of the sentence being left, converted to seconds,
    /// only while IsRealManualRead holds. InitData sets it back to 0.
    /// </summary>
    public static float energyRecoverCD = 0f; //活性恢复CD

    /// <summary>
    /// One timer per slot, four in all, advanced the same way as energyRecoverCD and zeroed by
    /// InitData.
    /// </summary>
    public static float[] autoForgeCD =new float[4]; //自动军备生产CD

    public static float autoSaveCD= 0f; //自动存档cd

    public static ItemInfoPanelState itemInfoPanelState= ItemInfoPanelState.normal; //信息面板状态

    public const float bubbleShiftInTime = 0.5f;

    /// <summary>
    /// Replaced on every StartNewSentence call, and also by the reset branches of
    /// LoadProgressSlotStr. Only the four weather getters test it for null, so the other getters
    /// that read it expect a sentence to be loaded.
    /// </summary>
    public static MapStorySentence current_mss; //当前剧情语句

    /// <summary>
    /// The mission-resolving paths set this to the mission type just before StartNewSentence.
    /// StartNewSentence reads it through IsCurrentSentenceHidePanel before setting it back to 0, so
    /// it only keeps the panel shown for the first sentence after a mission.
    /// </summary>
    public static int preSentenceType = 0; //之前剧情语句类型

    public static int targetForgeLv = 1; //下一目标生成等级
    public static int targetDissolveLv = 0; //下一目标溶解等级

    public static float currentPlayingDragTime = 0f; //道具拖动时间

    /// <summary>
    /// Together with currentStoryPartSmall and currentSentenceId this is the story position that
    /// MapStory.GetSentence is called with. StoryJumpTo resets the sentence id to 1, and the
    /// progress slot saves all three.
    /// </summary>
    public static int currentStoryPartLarge= 1;
    public static int currentStoryPartSmall = 1;
    public static int currentSentenceId = 1; //现用语句序号
    /// <summary>
    /// LoadProgressSlotStr sets reading for slots newer than version 775. StartNewSentence sets
    /// start_new_sentence as its last step, which replaces that value once the restored sentence
    /// starts.
    /// </summary>
    public static SentenceState currentSentenceState = SentenceState.start_new_sentence;
    public static float currentSentenceTime = 0f;

    public static float textFlowTime = 0f;

    public static bool justEndOfPart= false;

    public static float showParagraphTime = 0f;

    public static Vector3Int tempJumpFrom = Vector3Int.zero;

    public static bool isMsgBoxShowing= false;
    public static bool isMsgBoxOn = false;

    /// <summary>
    /// True while a box is on, while a box is being shown, or while any box is still waiting in
    /// newMsgBoxList. A queued box therefore counts before it appears on screen.
    /// </summary>
    public static bool IsMsgBoxOn
    {
        get {
            if (isMsgBoxOn || isMsgBoxShowing || newMsgBoxList.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Cleared by ClearSpeakBubbleAndMission. This class never adds to it.
    /// </summary>
    public static List<MapStorySentence> toShowSpeakList= new List<MapStorySentence>();

    /// <summary>
    /// Missions still waiting to be resolved. ChangeMissionList adds to it, and the check and
    /// switch paths remove from it. A non-empty list blocks CanSave, zeroes RealReadRushPower and
    /// keeps the panel shown.
    /// </summary>
    public static List<MapStorySentence> toShowMissionList= new List<MapStorySentence>();

    public static int MissionListCount
    {
        get {
            return toShowMissionList.Count;
        }
    }


    /// <summary>
    /// StartNewSentence works out nextStoryState for the new sentence and copies it in here at its
    /// end. The value therefore describes the previous sentence while the toChangeFrom... flags are
    /// being decided.
    /// </summary>
    public static SceneState currentStoryState = SceneState.playing;
    /// <summary>
    /// Both fields start as playing, so the first story sentence counts as a change from playing to
    /// story.
    /// </summary>
    public static SceneState nextStoryState= SceneState.playing; //下一个剧情场景的状态
    public static int preStoryBackId= 0; //之前的剧情背景

    /// <summary>
    /// Set by StartNewSentence when the new state differs from currentStoryState. This class raises
    /// them but never lowers them.
    /// </summary>
    public static bool toChangeFromPlayingToStory= false;
    public static bool toChangeFromStoryToPlaying= false;

    /// <summary>
    /// Set by StartNewSentence when two story sentences in a row share the same background id
    /// (diaBoxType). Otherwise it is cleared and a full change to story is requested.
    /// </summary>
    public static bool toContinueStory = false; //只更换文字

    /// <summary>
    /// Raised whenever toShowMissionList changes, including on load, so the mission display is
    /// rebuilt.
    /// </summary>
    public static bool missionListChanged= false;

    /// <summary>
    /// missionCheckedToShow is raised on a success jump and missionFailedToShow on a failure jump,
    /// timeout or impossible mission. This class only raises them.
    /// </summary>
    public static bool missionCheckedToShow= false;
    public static bool missionFailedToShow = false;

    public static bool hasCompleteMissionShowing = false;

    /// <summary>
    /// Seconds left before the pending missions time out. ChangeMissionList resets it for each
    /// added mission, so the most recently added mission sets the limit for all of them.
    /// </summary>
    public static float missionCompleteCheckCD = 0f;

    /// <summary>
    /// Used as a "no time limit" value rather than a real duration. CheckMissionComplete only
    /// counts down while the timer is below it.
    /// </summary>
    public const int MaxMissionMS = 99999999;

    /// <summary>
    /// Not read by any method shown here.
    /// </summary>
    public static int ToConfirmThrowItemOrderId = 0; //要扔到的格子序号
    /// <summary>
    /// Pairs of item id (x) and level (y) thrown out by the player. HasThrownLegalItem matches
    /// against them. The progress slot saves them as throwId/throwLv, and each throw mission starts
    /// with the list empty.
    /// </summary>
    public static List<Vector2Int> manualThrowOutItem= new List<Vector2Int>();

    public static int lastProtectDissolveValue = 0;
    public static bool lastProtectDissolveWarned = false;

    public static List<Vector2Int> systemPutInItemIdList = new List<Vector2Int>();
    public static List<Vector2Int> systemGetOutItemIdList= new List<Vector2Int>();

    /// <summary>
    /// One flag per bag slot, 16 in all, matching the 16-item bag limit used by the shop code.
    /// InitData clears every flag.
    /// </summary>
    public static bool[] itemIconIsMoving = new bool[16];

    /// <summary>
    /// StartNewSentence copies a sentence's target time here only when it differs from
    /// oldDayNightTime. Loads and jumps set it directly, together with instantTimeChange.
    /// </summary>
    public static int newDayNightTime= 0;
    public static int oldDayNightTime = 0;
    /// <summary>
    /// Set whenever the time comes from a load or a jump with instant change rather than from
    /// normal sentence flow. This class never clears it.
    /// </summary>
    public static bool instantTimeChange= false;

    /// <summary>
    /// A value of -99999 means "no saved time". StartNewSentence treats anything above -99998 as a
    /// time restored from a slot, uses it once as currentSentenceTime and then sets it back to
    /// -99999.
    /// </summary>
    public static float slotSaved_waitSentenceCD= -99999;

    /// <summary>
    /// Message boxes waiting to be shown. Every warning, cheat notice and choice dialog in this
    /// class is added here instead of being shown directly.
    /// </summary>
    public static List<MsgBox> newMsgBoxList= new List<MsgBox>();




    /// <summary>
    /// Order ids queued for handling, with an optional coefficient. This class only adds to the
    /// list, through the two AddSystemOrderFunction overloads.
    /// </summary>
    public static List<SystemOrderFunctionUnit> systemOrderFunctionList= new List<SystemOrderFunctionUnit>();
    public static bool isSystemOrderFunctionOn = false;

    /// <summary>
    /// Not read by any method shown here.
    /// </summary>
    public static bool dissolveUntilTargetLv = false;

    public static void AddSystemOrderFunction(int id1, int coef1)
    {
        systemOrderFunctionList.Add(new SystemOrderFunctionUnit(id1, coef1));
    }
    public static void AddSystemOrderFunction(int id1)
    {
        systemOrderFunctionList.Add(new SystemOrderFunctionUnit(id1));
    }

    //--------------------------



    
    public static bool isStoryModePanelOn = false;
    public static bool isHidingPanel = false;



    /// <summary>
    /// Outside story mode this is always true. In story mode it is true only while a mission
    /// sentence that opens crystal creation is current. When it is false, CheckMissionComplete runs
    /// the mission timer at one tenth speed while the info panel is open.
    /// </summary>
    public static bool IsOpenPanelRealTime
    {
        get {
            if (GameStatus.CurrentPlayMode != PlayMode.story)
            {
                return true;
            }
            if (current_mss.sentenceType == (int)SentenceType.mission && current_mss.IsOpenCreateCrystal )
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Abyss mode never hides the bag panel. A pending mission, or a sentence reached by resolving
    /// a mission (preSentenceType), also keeps it shown. Otherwise the sentence's own
    /// isHideBagPanel flag decides.
    /// </summary>
    public static bool IsCurrentSentenceHidePanel
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            else if (toShowMissionList.Count>0 || preSentenceType == (int)SentenceType.mission)
            {
                return false;
            }
            return current_mss.isHideBagPanel;            
        }
    }


    /// <summary>
    /// With the default value of 8, titleT returns 8. A negative value is read as the previous day.
    /// </summary>
    public static float titleDayNightTime = 8; //首页进度1-7

    public static float titleDayNightPreT = 7;

    public static int returnTargetOrderId = 1; //退货单id
    public static int returnTargetPositionId = 1;


    

    public static int returnToItemId = 10; //退货道具id
    public static int returnToCrystalId = 1; //退货晶石类型

    /// <summary>
    /// Maps negative hours into 0 to 24, for example -2 becomes 22. Values of 0 or more are
    /// returned unchanged.
    /// </summary>
    public static float titleT 
    {
        get {
            if (titleDayNightTime < 0)
            {
                return titleDayNightTime + 24f;
            }
            else
            {
                return titleDayNightTime;
            }
        }
    }

    /// <summary>
    /// Auto-read speed that actually applies. It is zero in abyss mode, while any mission is
    /// pending, and while the current sentence puts items in or takes items out. Otherwise it is
    /// the player's chosen playerReadRushPower.
    /// </summary>
    public static float RealReadRushPower
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return 0;
            }
            if (MissionListCount ==0 && current_mss.getOutItemIdList.Count==0 && current_mss.putInItemIdList.Count==0)
            {
                return playerReadRushPower;
            }
            return 0;
        }
    }


    public static float playerReadRushPower = 0;
    public static float defaultReadSpeed = 0;
    /// <summary>
    /// The three bands surround the only values that SwitchDefaultReadSpeed sets (0, 0.025 and
    /// 0.05), with tolerances so float comparison still matches. A value outside every band shows
    /// the error text.
    /// </summary>
    public static string DefaultReadSpeedStr
    {
        get {
            string tempStr = "";
            if (defaultReadSpeed>-0.01f && defaultReadSpeed< 0.01f)
            {
                tempStr = SentenceBank.pack.sentences["speed_multiple_1X"].ToString();
            }
            else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f)
            {
                tempStr =SentenceBank.pack.sentences["speed_multiple_2X"].ToString();
            }
            else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f)
            {
                tempStr =SentenceBank.pack.sentences["speed_multiple_3X"].ToString();
            }
            else
            {
                tempStr = SentenceBank.pack.sentences["speed_multiple_error"].ToString(); ;
            }
            return tempStr;
        }
    }

    /// <summary>
    /// Cycles the speed 0 → 0.025 → 0.05 → 0, and sends any unexpected value back to 0. The result
    /// is also copied into playerReadRushPower, so the change takes effect at once.
    /// </summary>
    public static void SwitchDefaultReadSpeed()
    {
        if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f)
        {
            defaultReadSpeed = 0.025f;
        }
        else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f)
        {
            defaultReadSpeed = 0.05f;
        }
        else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f)
        {
            defaultReadSpeed = 0f;
        }
        else
        {
            defaultReadSpeed = 0f;
        }
        playerReadRushPower = defaultReadSpeed;
    }

    public static bool isManualRead = true;
    public static bool preIsManualReadState= true;

    /// <summary>
    /// True only outside abyss mode, with manual reading on, when the sentence moves no items, when
    /// it is a speak or story sentence, and while the story-mode panel is off. StartNewSentence
    /// advances the forge and energy timers only while this holds.
    /// </summary>
    public static bool IsRealManualRead
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            if (isManualRead
                && current_mss.getOutItemIdList.Count == 0
                && current_mss.putInItemIdList.Count == 0)
            {
                if (current_mss.sentenceType == (int)SentenceType.speak || current_mss.sentenceType == (int)SentenceType.story)
                {
                    if (!GameSlot.isStoryModePanelOn)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public static string ReadModeStr
    {
        get {
            if (isManualRead)
            {
                return SentenceBank.pack.sentences["manual"].ToString();
            }
            return SentenceBank.pack.sentences["auto"].ToString();
        }
    }


  

    /// <summary>
    /// True once the time scale goes above 1.1. The "1111" code on the title screen sets it to 12,
    /// and "2222" doubles it. StartNewSentence drops it back to 1 when a choice or mission sentence
    /// arrives.
    /// </summary>
    public static bool IsInSpeedSkip
    {
        get { 
            if (Time.timeScale>1.1f)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns true whenever IsRealManualRead is false. Under manual reading it returns true only
    /// for a mission sentence whose waitMissionId is 0.
    /// </summary>
    public static bool IsRecoverByReadMode
    {
        get { 
            if (IsRealManualRead)
            {
                if(current_mss.sentenceType==(int)SentenceType.mission && current_mss.waitMissionId == 0)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        }

    public static bool hasClickManualComplete = false;

    public static List<int> cheatCodeList= new List<int>();

    /// <summary>
    /// Joins the entered digits in order, so [1, 2, 3, 4] becomes "1234".
    /// </summary>
    private static string CurrentCheatCode
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= cheatCodeList.Count; i++)
            {
                tempStr += cheatCodeList[i - 1];
            }
            return tempStr;
        }
    }

    public static bool abyssHasCheat = false;

    public static int SCFightCheatCode = 0; //战斗秘籍

    /// <summary>
    /// Keeps a rolling window of the last four entries: the new one is logged, the oldest is
    /// dropped once there are five, and nothing is matched until four are present. A matching code
    /// usually clears the list. When the scene state does not allow it, the list is kept, so the
    /// next entry simply shifts the window.
    /// </summary>
    public static void AddCheatCode(int n)
    {
        cheatCodeList.Add(n);
        Debug.Log("current cheat code = " + CurrentCheatCode);
        if (cheatCodeList.Count > 4)
        {
            cheatCodeList.RemoveAt(0);
        }
        if (cheatCodeList.Count < 4)
        {
            return;
        }
        if (CurrentCheatCode == "1234")
        {
            if (GameStatus.CurrentSceneState == SceneState.title || GameStatus.CurrentSceneState == SceneState.endinglist)
            {
                FullStoryKnots();
                newMsgBoxList.Add(new MsgBox("秘籍——记忆解放！","所有剧情节点被激活了！",0,false));
                cheatCodeList.Clear();         
            }
        }
        else if (CurrentCheatCode=="3333")
        {
            SCFightCheatCode = 1;
            newMsgBoxList.Add(new MsgBox("秘籍——治疗！", "主角生命回复满了！", 0, false));
            cheatCodeList.Clear();
        }
        else if (CurrentCheatCode == "4444")
        {
            SCFightCheatCode = 2;
            newMsgBoxList.Add(new MsgBox("秘籍——超强化！", "主角属性大幅提升!", 0, false));
            cheatCodeList.Clear();
        }
        else if (CurrentCheatCode == "3311")
        {

        }
        else if (CurrentCheatCode == "1413")
        {
            // Setting abyssHasCheat makes CheckNewRecord skip the ranking for the rest of this
            // run.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause)
            {
                GameSlot.AddSystemOrderFunction((int)SystemOrder.probStageClear);
                abyssHasCheat = true;
                newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊下一层！（已作弊，本轮成绩不计入排行榜）",0,false));
                cheatCodeList.Clear();
            }
            if (GameStatus.CurrentSceneState == SceneState.endinglist)
            {
                TextBullet.printErrorInfoBullet("总时间线进度="+ UnlockCalcKnotCount);
            }
        }
        else if (CurrentCheatCode == "1414")
        {
            // Grants every (id, level) pair in the abyss cheat item list at exp 0. It returns
            // right away, while other branches fall through to the end.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause)
            {
                for (int i = 1; i <= MapDataAbyss.cheatCodeGiveItem.Count; i++)
                {
                    dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[i - 1].x, MapDataAbyss.cheatCodeGiveItem[i - 1].y, 0);
                }
                abyssHasCheat = true;
                newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊获得道具！（已作弊，本轮成绩不计入排行榜）", 0, false));
                cheatCodeList.Clear();
                return;
            }
        }
        else if (CurrentCheatCode == "1111")
        {
            // On the title screen only the speed is set, to 12 times, and the list is not cleared.
            // In play the current scale is halved, so 2 becomes 1.
            if (GameStatus.CurrentSceneState == SceneState.title)
            {
                Time.timeScale = 12f;
            }
            if (GameStatus.CurrentSceneState == SceneState.playing_stopchange_fight || GameStatus.CurrentSceneState == SceneState.playing)
            {
                Time.timeScale = Time.timeScale * 0.5f;
                newMsgBoxList.Add(new MsgBox("减速！", "倍速调整为" + Time.timeScale + "倍速" , 0, false));
                cheatCodeList.Clear();
            }
        }
        else if (CurrentCheatCode == "2222")
        {
            if (GameStatus.CurrentSceneState == SceneState.playing_stopchange_fight || GameStatus.CurrentSceneState == SceneState.playing)
            {
                Time.timeScale = Time.timeScale * 2f;
                newMsgBoxList.Add(new MsgBox("加速！", "倍速调整为" + Time.timeScale + "倍速", 0, false));
                cheatCodeList.Clear();
            }
        }

    }

    /// <summary>
    /// Returns "&lt;=" plus the threshold plus "%" for thresholds from 1 to 99, for example
    /// "&lt;=30%" for the default of 30. A value of 0 or less shows the localized "never" text.
    /// </summary>
    public static string Abyss_hero_eat_alert_str
    {
        get {
            // A threshold of 100 or more shows "<100%".
            if (abyss_hero_eat_alert >= 100)
            {
                return "<100%";
            }
            if (abyss_hero_eat_alert <= 0)
            {
                return SentenceBank.pack.sentences["never"].ToString(); ;
            }
            return "<=" + abyss_hero_eat_alert.ToString() + "%";
        }
    }

    /// <summary>
    /// A value of -1 or below shows "never" and 0 shows "broken". Any higher value fills the
    /// lv_active_string template by replacing each 'n' character with the level, for example 3 for
    /// the default.
    /// </summary>
    public static string Abyss_hero_equip_alert_str
    {
        get {
            if (abyss_hero_equip_alert <= -1)
            {
                return SentenceBank.pack.sentences["abyss_equip_alert_never"].ToString();
            }
            else if (abyss_hero_equip_alert == 0)
            {
                return SentenceBank.pack.sentences["abyss_equip_alert_broken"].ToString();
            }
            else
            {
                return "<=" + SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", abyss_hero_equip_alert.ToString());
            }

        }
    }

    /// <summary>
    /// The defaults here stay in effect when no "setting" key exists.
    /// </summary>
    public static int abyss_hero_eat_alert = 30;
    public static int abyss_hero_equip_alert = 3;
    public static bool isVibrationOn = false;

    public static string IsVibrationOn_str {
        get {
            if (isVibrationOn)
            {
                return SentenceBank.pack.sentences["on"].ToString();
            }
            return SentenceBank.pack.sentences["off"].ToString();
        }
    }

    /// <summary>
    /// Six comma-separated fields in the order that LoadSetting reads them by index: eat alert,
    /// equip alert, vibration, then the forge, music and other volumes. The bool is written as
    /// "True" or "False", which bool.Parse reads back.
    /// </summary>
    public static string SettingStr {
        get {
            string tempStr = ""+abyss_hero_eat_alert+","+abyss_hero_equip_alert+","+isVibrationOn.ToString()+",";
            tempStr += "" + GameSound.volume_forge + "," + GameSound.volume_music + ","+ GameSound.volume_other ;
            return tempStr;
        }
    }

    public static void SaveSetting()
    {
        PlayerPrefs.SetString("setting", SettingStr);
    }
    /// <summary>
    /// Fields are assigned one at a time. A short or malformed string stops at the first field that
    /// fails: earlier fields keep their new values, later ones keep their old values, and the
    /// exception is swallowed.
    /// </summary>
    public static void LoadSetting(string dataStr)
    {
        string[] tempStrList = dataStr.Split(new char[] { ',' });

        try
        {
            abyss_hero_eat_alert = int.Parse(tempStrList[0]);
            abyss_hero_equip_alert = int.Parse(tempStrList[1]);
            isVibrationOn = bool.Parse(tempStrList[2]);
            GameSound.volume_forge = int.Parse(tempStrList[3]);
            GameSound.volume_music = int.Parse(tempStrList[4]);
            GameSound.volume_other = int.Parse(tempStrList[5]);
        }
        catch
        {

        }
    }


    public static string userId = "";

    public static void UploadLevelToTapDB()
    {

    }

    public static bool HasCompleteSurvey = false;

    private static Dictionary<string, object> BasicSurveyProperties = new Dictionary<string, object>();


    private static void OutputBasicSurveyProperties()
    {
        string tempStr = "";
        foreach(var temp in BasicSurveyProperties)
        {
            tempStr += temp.Key + ";" + temp.Value;
        }
        Debug.Log(tempStr);
    }


    public static void UploadSurvey()
    {
   
    }




    /// <summary>
    /// One character per knot, 't' meaning reached. Index 0 is the prologue, followed by 35 knots,
    /// for 36 characters. Writes through the property flag the ending tree and list for refresh,
    /// while writes to this field directly do not.
    /// </summary>
    private static string hasReachedStoryKnot = "";
    /// <summary>
    /// Same layout as the reached string, with 't' meaning completed. StartNewSentence marks a knot
    /// when its end sentence is reached.
    /// </summary>
    public static string hasCompleteStoryKnot = "";

    /// <summary>
    /// Each assignment, including every += in a loop, marks both ending views as changed.
    /// </summary>
    public static string HasReachedStoryKnot
    {
        get { 
            return hasReachedStoryKnot; 
        }
        set { 
            hasReachedStoryKnot = value;
            COEndingTree.KnotChanged = true;
            COEndingList.statisticsChanged = true;
        }
    }

    private static void CheckForNewKnotLockStatus()
    {

    }

    /// <summary>
    /// Counts 't' in the first 36 characters and subtracts one for the prologue, which every reset
    /// leaves at 't'. A string with the prologue and three knots reached gives 3. LoadGlobalSlot
    /// pads the string to at least 36 characters so the loop stays in range.
    /// </summary>
    public static int KnotReachCount
    {
        get {
            int tempInt = 0;
            for(int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't')
                {
                    tempInt++;
                }
            }
            return tempInt - 1;
        }
    }

    public static string CompletePctStr
    {
        get { return CompletePctInt10000*0.01f+"%"; }
    }

    /// <summary>
    /// Completion in hundredths of a percent, using integer division over the 35 knots after the
    /// prologue. For example, 7 reached knots gives 7 * 10000 / 35 = 2000, which CompletePctStr
    /// shows as 20%.
    /// </summary>
    public static int CompletePctInt10000 {
        get {
            return KnotReachCount * 10000 / knotCountExceptPrologue;
        }
    }

    /// <summary>
    /// Tenths of a percent rounded from the hundredths, for example 3 knots → 30000 / 35 = 857 →
    /// 85.7 → 86.
    /// </summary>
    public static int CompletePctInt1000 {
        get {
            return Mathf.RoundToInt(CompletePctInt10000 * 0.1f);
        }
    }

    /// <summary>
    /// Counts reached knots whose ending type is normal. The egg, big and to-be-continued getters
    /// below follow the same pattern for their own types.
    /// </summary>
    public static int NormalEndingGotCount
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't' && MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.normal)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    public static int EggEndingGotCount
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't' && MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.egg)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    public static int BigEndingGotCount
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't' && MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.big)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    public static int ToBeContinueGotCount
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't' && MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.toBeContinue)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    /// <summary>
    /// Counts reached knots that are big endings or to-be-continued endings. The "1413" code prints
    /// this number on the ending list screen.
    /// </summary>
    public static int UnlockCalcKnotCount
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (HasReachedStoryKnot[i-1] == 't')
                {
                    if (MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.big || MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.toBeContinue)
                    {
                        tempInt++;
                    }
                }
            }
            return tempInt;
        }
    }

    /// <summary>
    /// Only normal, egg and big endings count, so to-be-continued and dream-point knots are left
    /// out.
    /// </summary>
    public static int EndingGotCount
    {
        get {
            return NormalEndingGotCount + EggEndingGotCount + BigEndingGotCount;
         
        }
    }

    /// <summary>
    /// The normal count always appears, and the egg and big counts are appended only when they are
    /// non-zero. For example, 5 normal, 0 egg and 2 big gives "5+2".
    /// </summary>
    public static string EndingGotCountStr
    {
        get {
            string tempStr =""+ NormalEndingGotCount;
            if (EggEndingGotCount > 0)
            {
                tempStr += "+" + EggEndingGotCount;
            }
            if (BigEndingGotCount > 0)
            {
                tempStr += "+" + BigEndingGotCount;
            }
            return tempStr;
        }
    }


    /// <summary>
    /// Counts reached knots that are dream points or big endings, then subtracts one, in the same
    /// way KnotReachCount does.
    /// </summary>
    public static int DreamPointGot
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (hasReachedStoryKnot[i - 1] == 't')
                {
                    if (MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.dreamPoint || MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.big)
                    {
                        tempInt++;
                    }
                }
            }
            return tempInt - 1;
        }
    }

    /// <summary>
    /// Counts knots of each type over all 36, whether reached or not, as the totals shown next to
    /// the got counts.
    /// </summary>
    public static int TotalNormalEnding
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.normal)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    public static int TotalEggEnding
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.egg)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    public static int TotalBigEnding
    {
        get {
            int tempInt = 0;
            for (int i = 1; i <= 36; i++)
            {
                if (MapDataLib.storyKnot.endingType[i - 1] == (int)PlayerEnding.big)
                {
                    tempInt++;
                }
            }
            return tempInt;
        }
    }

    /// <summary>
    /// Knot strings are this count plus one character for the prologue, which is why the loops
    /// elsewhere run to 36.
    /// </summary>
    public const int knotCountExceptPrologue = 35;

    public static float totalPlayingTime = 0f;
    public static float currentRoundPlayingTime = 0f;

    public static float totalAbyssPlayingTime = 0f;
    public static float currentAbyssRoundResultTime = 0f;


    public static bool readWrongStory = false; //读取错误记录


    /// <summary>
    /// The level cap is 90 in test mode and 300 otherwise. AddAbyssHeroExp stops gaining levels at
    /// this value.
    /// </summary>
    public static int CurrentVersionMaxHeroLv
    {
        get { 
            if (MapDataLib.mdTestSetting.isTestMode)
            {
                return currentVersionMaxHeroLv;
            }
            return 300;
        }
    }

    public const int currentVersionMaxHeroLv = 90;

    public static string checkString = ""; //检测语句是否改动


    /// <summary>
    /// LoadProgressSlotStr deletes the slot under this id when it resets, so LoadSingleSlot sets it
    /// before loading.
    /// </summary>
    public static int currentReadSlotId = 0;
    public static int currentSlotPage = 1;

    public const int maxSlotPage = 20;

    /// <summary>
    /// 0 means no hero is chosen. Any other value is a 1-based index into abyssHeroList and
    /// abyssHeroLvList.
    /// </summary>
    public static int currentChoosedAbyssHero = 0;
    public static int AbyssHeroCount = 11;

    /// <summary>
    /// The higher of the hero's start level and its saved level. For example, a saved level of 0
    /// with startLv 5 gives 5.
    /// </summary>
    public static int CurrentChoosedAbyssHeroLv
    {
        get {
            if (currentChoosedAbyssHero == 0)
            {
                return 0;
            }
            else
            {
                return Mathf.Max(MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHero - 1].startLv,GameSlot.abyssHeroLvList[currentChoosedAbyssHero - 1]);
            }

        }
    }

    public static string CurrentChoosedAbyssHeroName
    {
        get {
            if (currentChoosedAbyssHero == 0)
            {
                return "";
            }
            else
            {
                return MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHero - 1].name;
            }

        }
    }


    /// <summary>
    /// Three parallel lists with one entry per hero and AbyssHeroCount entries after loading. A
    /// level of 0 marks a locked hero: AddAbyssHeroExp ignores it and AbyssHeroUnlockCount does not
    /// count it.
    /// </summary>
    public static List<int> abyssHeroLvList= new List<int>();
    public static List<int> abyssHeroExpList= new List<int>();
    public static List<int> abyssHeroBeatCountList = new List<int>();

    /// <summary>
    /// Up to 100 records are kept and saved, and only the first 15 appear in the ranking columns.
    /// </summary>
    public const int maxAbyssRankingRecordSaveCount = 100;
    public const int maxAbyssRankingRecordShowCount = 15;
    /// <summary>
    /// Kept sorted by rank by CheckNewRecord, so index 0 is the best run.
    /// </summary>
    public static List<AbyssResult> abyssRecordList= new List<AbyssResult>();
    /// <summary>
    /// 1-based rank of the run just recorded, or 0 when it was not ranked.
    /// </summary>
    public static int currentAbyssRankingId = 0; //当前成绩在深渊排行榜位置

    private static int AbyssHeroUnlockCount
    {
        get {
            int tempCount = 0;
            for(int i = 1; i <= abyssHeroLvList.Count;i++)
            {
                if (abyssHeroLvList[i - 1] > 0)
                {
                    tempCount++;
                }
            }
            return tempCount;
        }
    }

    private static int AbyssHeroMaxLv
    {
        get {
            int maxLv = 0;
            for (int i = 1; i <= abyssHeroLvList.Count; i++)
            {
                if (abyssHeroLvList[i - 1] > maxLv)
                {
                    maxLv = abyssHeroLvList[i - 1];
                }
            }
            return maxLv;
        }
    }

    /// <summary>
    /// Three groups separated by commas, with '#' between entries inside a group. For example,
    /// levels [9, 0, 3], exp [10, 0, 0] and beat counts [1, 0, 0] give "9#0#3,10#0#0,1#0#0". Each
    /// list must hold at least one entry, because its last element is indexed directly.
    /// </summary>
    public static string AbyssSlotDataStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= abyssHeroLvList.Count - 1; i++)
            {
                tempStr += abyssHeroLvList[i - 1] + "#";
            }
            tempStr += abyssHeroLvList[abyssHeroLvList.Count - 1] + ","; 
            for (int i = 1; i <= abyssHeroExpList.Count - 1; i++)
            {
                tempStr += abyssHeroExpList[i - 1] + "#";
            }
            tempStr += abyssHeroExpList[abyssHeroExpList.Count - 1] + ",";
            for (int i = 1; i <= abyssHeroBeatCountList.Count - 1; i++)
            {
                tempStr += abyssHeroBeatCountList[i - 1] + "#";
            }
            tempStr += abyssHeroBeatCountList[abyssHeroBeatCountList.Count - 1];

            return tempStr;
        }
    }

    /// <summary>
    /// Reads back the AbyssSlotDataStr layout. A string with only two groups has no beat counts, so
    /// AbyssHeroCount zeros are appended to the beat list and a notice is printed. LoadGlobalSlot
    /// then calls FixAbyssHeroData to pad lists that came back short.
    /// </summary>
    public static void LoadAbyssHeroData(string dataStr)
    {
        List<string> tempStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        abyssHeroLvList.Clear();
        abyssHeroExpList.Clear();

        abyssHeroLvList = MyStrFunc.GetSplitIntByChar(tempStrList[0],'#');
        abyssHeroExpList = MyStrFunc.GetSplitIntByChar(tempStrList[1], '#');
        if (tempStrList.Count <= 2)
        {
            for(int i = 1; i <= AbyssHeroCount; i++)
            {
                abyssHeroBeatCountList.Add(0);
            }
            TextBullet.printErrorInfoBullet("检测到旧版本深渊存档，已补充新版统计数据结构");
        }
        else
        {
            abyssHeroBeatCountList = MyStrFunc.GetSplitIntByChar(tempStrList[2], '#');
        }
        Debug.Log("AbyssSlotDataStr="+AbyssSlotDataStr);
    }

    /// <summary>
    /// These two keys are the ones LoadGlobalSlot reads. SaveSlot and AddAbyssHeroExp both call
    /// this method, so hero progress persists even without a story save.
    /// </summary>
    public static void SaveAbyssGlobalData()
    {
        PlayerPrefs.SetString("abyssData2", GameSlot.AbyssSlotDataStr);
        PlayerPrefs.SetString("AbyssRecordListStr", AbyssRecordListStr);
    }

    /// <summary>
    /// Appends zeros to each list until it holds AbyssHeroCount entries. Lists that are already
    /// long enough are left unchanged.
    /// </summary>
    private static void FixAbyssHeroData()
    {
        for (int i = abyssHeroLvList.Count + 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroLvList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroLvList.Count) + "个角色等级数据");
        }
        for (int i = abyssHeroExpList.Count + 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroExpList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroExpList.Count) + "个角色经验值数据");
        }
        for (int i = abyssHeroBeatCountList.Count + 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroBeatCountList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroBeatCountList.Count) + "个角色击败数数据");
        }
    }

    /// <summary>
    /// Used when no abyss data exists or it fails to parse. Every hero starts locked except the
    /// first.
    /// </summary>
    private static void InitAbyssHeroData()
    {
        abyssHeroLvList.Clear();
        abyssHeroExpList.Clear();
        abyssHeroBeatCountList.Clear();
        Debug.Log("resetted. AbyssHeroCount = "+ AbyssHeroCount);
        for (int i = 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroLvList.Add(0);
            abyssHeroExpList.Add(0);
            abyssHeroBeatCountList.Add(0);
        }
        // The first hero begins unlocked at level 9.
        abyssHeroLvList[0] = 9;
    }

    /// <summary>
    /// Invalid ids and locked heroes (level 0) are ignored. A hero already at the cap only gets the
    /// max-level notice, and no exp is added. Otherwise, each message box, the save and the refresh
    /// flag follow the level-up loop.
    /// </summary>
    public static void AddAbyssHeroExp(int id,int exp)
    {
        if (id <= 0 || id > abyssHeroLvList.Count)
        {
            return;
        }

        int oldLv = abyssHeroLvList[id - 1];

        if (oldLv==0)
        {
            return;
        }

        string abyssHeroName = MapDataLib.abyss.abyssHeroList[id - 1].name;

        int tempLv = oldLv;

        if (tempLv>= CurrentVersionMaxHeroLv)
        {
            newMsgBoxList.Add(new MsgBox(
                SentenceBank.pack.sentences["abyss_hero_maxlv_title"].ToString(),
                SentenceBank.pack.sentences["abyss_hero_maxlv_desc"].ToString().Replace("$h",abyssHeroName) ,
                0, false));
            return;
        }

        abyssHeroExpList[id - 1] += exp;

        string str_expAddStr = SentenceBank.pack.sentences["exp"].ToString() + "+" + exp;
        string msgBoxTitle = SentenceBank.pack.sentences["abyss_hero_got_exp"].ToString().Replace("$h", abyssHeroName);

        // Spends exp one level at a time against GetExpNeedByLv of the current level. If that
        // gives 100 for level 9 and 120 for level 10, a level-9 hero with 0 exp that gains 250
        // ends at level 11 with 30 exp.
        while (abyssHeroExpList[id - 1] >= MapDataLib.mdItemLib.GetExpNeedByLv(tempLv))
        {
            Debug.Log("need exp = " + MapDataLib.mdItemLib.GetExpNeedByLv(tempLv));
            abyssHeroExpList[id - 1] -= MapDataLib.mdItemLib.GetExpNeedByLv(tempLv);
            tempLv++;
        }
        // Levels gained past the cap are dropped, while the leftover exp stays in the list.
        if (tempLv>CurrentVersionMaxHeroLv)
        {
            tempLv = CurrentVersionMaxHeroLv;
        }
        abyssHeroLvList[id - 1] = tempLv;
        if (tempLv > oldLv)
        {
            str_expAddStr = str_expAddStr+","+(SentenceBank.pack.sentences["abyss_hero_lv_up"].ToString().Replace("$h",abyssHeroName).Replace("$n1",oldLv.ToString()).Replace("$n2",tempLv.ToString()));
        }
        newMsgBoxList.Add(new MsgBox(msgBoxTitle, str_expAddStr, 0, false));


        if (abyssHeroLvList[id - 1] >= CurrentVersionMaxHeroLv)
        {
            newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_hero_maxlv_title"].ToString(),
                SentenceBank.pack.sentences["abyss_hero_maxlv_desc"].ToString().Replace("$h", abyssHeroName),
                0, false));
        }
        SaveAbyssGlobalData();
        COAbyss.abyssHeroChanged = true;
    }
    /// <summary>
    /// Increments the count and caps it at 32767. The id must be between 1 and the list size, as no
    /// range check is made here.
    /// </summary>
    public static void AddAbyssHeroBeatCount(int id)
    {
        abyssHeroBeatCountList[id-1] += 1;
        if (abyssHeroBeatCountList[id - 1] > 32767)
        {
            abyssHeroBeatCountList[id - 1] = 32767;
        }
    }

    /// <summary>
    /// Inserts this run into the ranking and sets currentAbyssRankingId to its 1-based place, or
    /// leaves it at 0. Runs flagged by a cheat are skipped. The reached stage is
    /// currentAbyssStageId minus one, so a run still on stage 1 has cleared nothing and is not
    /// recorded.
    /// </summary>
    public static void CheckNewRecord()
    {
        currentAbyssRankingId = 0;
        if (abyssHasCheat)
        {
            return;
        }

        AbyssResult tempRS = new AbyssResult(dataBag.hero.id, dataBag.hero.lv, dataBag.currentAbyssStageId - 1, currentAbyssRoundResultTime);

        if (dataBag.currentAbyssStageId == 1)
        {
            return;
        }

        if (abyssRecordList.Count == 0)
        {
            abyssRecordList.Add(tempRS);
            currentAbyssRankingId = 1;
        }
        else
        {
            // Order is higher stage first, then lower hero level, then shorter time. A run goes
            // before the first record it beats, and after records it only ties. For example, with
            // [(stage 10, lv 30), (8, 20), (8, 25)], a run at stage 8, level 22 passes the first
            // two and is inserted at rank 3.
            bool isInsert = false;
            for (int i = 1; i <= abyssRecordList.Count; i++)
            {
                if (tempRS.reachedStage > abyssRecordList[i-1].reachedStage)
                {
                    abyssRecordList .Insert(i-1, tempRS);
                    isInsert = true;
                    currentAbyssRankingId = i;
                    break;
                }
                else if (tempRS.reachedStage == abyssRecordList[i - 1].reachedStage)
                {
                    if (tempRS.heroLv < abyssRecordList[i - 1].heroLv)
                    {
                        abyssRecordList.Insert(i - 1, tempRS);
                        isInsert = true;
                        currentAbyssRankingId = i;
                        break;
                    }
                    else if (tempRS.heroLv == abyssRecordList[i - 1].heroLv)
                    {
                        if (tempRS.recordTime < abyssRecordList[i - 1].recordTime)
                        {
                            abyssRecordList.Insert(i - 1, tempRS);
                            isInsert = true;
                            currentAbyssRankingId = i;
                            break;
                        }
                    }
                }
            }
            if (!isInsert)
            {
                abyssRecordList.Add(tempRS);
                currentAbyssRankingId = abyssRecordList.Count;
            }
        }

        // After an insert the list can hold at most one extra entry. Removing index 100 keeps the
        // top 100. The rank is cleared only when the removed entry is the new record.
        if (abyssRecordList.Count > maxAbyssRankingRecordSaveCount)
        {
            abyssRecordList.RemoveAt(maxAbyssRankingRecordSaveCount);
            if (currentAbyssRankingId > maxAbyssRankingRecordSaveCount)
            {
                currentAbyssRankingId = 0;
            }
        }

    }

    /// <summary>
    /// Records are joined with commas and fields with '#': heroId#level#stage#time. The time uses
    /// the invariant culture, so its decimal separator is always '.' and cannot clash with the
    /// comma, for example "3#25#12#431.5".
    /// </summary>
    public static string AbyssRecordListStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= abyssRecordList.Count; i++)
            {
                tempStr += abyssRecordList[i - 1].heroId + "#" + abyssRecordList[i - 1].heroLv + "#" + abyssRecordList[i - 1].reachedStage + "#" + abyssRecordList[i - 1].recordTime.ToString(CultureInfo.InvariantCulture);
                if (i < abyssRecordList.Count)
                {
                    tempStr += ",";
                }
            }
            return tempStr;
        }
    }
        
    /// <summary>
    /// Clears the list and parses every field as a float, rounding the first three to ints. If a
    /// record fails to parse, the records loaded before it stay in the list and the exception
    /// reaches the caller.
    /// </summary>
    private  static void LoadAbyssRecordStr(string dataStr)
    {
        List<string> tempStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        abyssRecordList.Clear();
        for (int i = 1; i <= tempStrList.Count; i++)
        {
            List<float> recordFields = MyStrFunc.GetSplitFloatByChar(tempStrList[i - 1], '#');
            abyssRecordList.Add(new AbyssResult(Mathf.RoundToInt(recordFields[0]), Mathf.RoundToInt(recordFields[1]), Mathf.RoundToInt(recordFields[2]), recordFields[3]));
        }
    }

    /// <summary>
    /// Because the list is kept sorted, index 0 holds the deepest stage reached, or 0 when the list
    /// is empty.
    /// </summary>
    public static int AbyssBestStage
    {
        get {
            if(abyssRecordList.Count == 0)
            {
                return 0;
            }
            return abyssRecordList[0].reachedStage;
        }
    }

    /// <summary>
    /// This getter and the next three each build one column over the same first 15 records, every
    /// row ending with a newline, so the rows of separate text fields line up.
    /// </summary>
    public static string AbyssRankingOrderListStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount,abyssRecordList.Count); i++)
            {
                tempStr += i + "\n";
            }
            return tempStr;
        }
    }

    public static string AbyssRankingNameListStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                string tempStrLv = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n",abyssRecordList[i - 1].heroLv.ToString());
                string tempNameStr = MapDataLib.abyss.abyssHeroList[abyssRecordList[i - 1].heroId - 1].name;

                tempStr += tempStrLv + tempNameStr + "\n";
            }
            return tempStr;
        }
    }

    public static string AbyssRankingStageListStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                tempStr += abyssRecordList[i - 1].reachedStage + "\n";
            }
            return tempStr;
        }
    }

    public static string AbyssRankingTimeListStr
    {
        get {
            string tempStr = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                tempStr += MyStrFunc.GetRecordTimeByFloat(abyssRecordList[i - 1].recordTime) + "\n";
            }
            return tempStr;
        }
    }



    /// <summary>
    /// Resets the run state: both bags, the timers, the icon flags, the story position (back to
    /// 1/1/1) and the pending missions. Knot strings, play times and abyss data are not touched.
    /// </summary>
    public static void InitData()
    {
        dataBag.Init();

        shop.Init();

        energyRecoverCD = 0f;
        for (int i = 1; i <= 4; i++)
        {
            autoForgeCD[i - 1] = 0;
        }

        for (int i = 1; i <= 16; i++)
        {
            itemIconIsMoving[i - 1] = false;
        }
        

        currentStoryPartLarge = 1;
        currentStoryPartSmall = 1;
        currentSentenceId = 1;//语句id初始化
        justEndOfPart = false;

        ClearSpeakBubbleAndMission();


    }

    /// <summary>
    /// Rebuilds both knot strings with 36 characters each and only the prologue reached, resets the
    /// round play time and deletes the progress slot keys for ids 0 through 120. The field is
    /// written directly here, so the two refresh flags are set at the end instead.
    /// </summary>
    public static void ClearStoryKnots(ClearStoryKnotsType type= ClearStoryKnotsType.ManualClear)
    {

        //关卡解锁读取
        hasReachedStoryKnot = "t";
        hasCompleteStoryKnot = "f";

        for (int i = 1; i <= knotCountExceptPrologue; i++)
        {
            hasReachedStoryKnot += "f";
            hasCompleteStoryKnot += "f";
        }
        currentRoundPlayingTime = 0;

        for (int i = 0; i <= 120; i++)
        {
            string tempKey = "ProgressSlotStr_" + i;

            PlayerPrefs.DeleteKey(tempKey);
        }

        switch (type)
        {
            case (ClearStoryKnotsType.ManualClear):
                // The player's clear lasts: the cleared knots are kept as SaveSlot keeps them.
                PlayerPrefs.SetString("hasReachedStoryKnot3", hasReachedStoryKnot);
                PlayerPrefs.SetString("hasCompleteStoryKnot2", hasCompleteStoryKnot);
                newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(),
                         SentenceBank.pack.sentences["complete_all_slot_clear"].ToString()
                         , 0, false));
                break;
            // After bad data the cleared strings stay in memory only. They reach PlayerPrefs with
            // the next SaveSlot, which writes both keys. The newApp case does nothing further.
            case (ClearStoryKnotsType.ClearAfterWrongData):
                newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error_data_ana"].ToString(),
                SentenceBank.pack.sentences["complete_all_slot_reset"].ToString()
                    , 0, false));
                break;
            default:
                break;
        }

        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }

    /// <summary>
    /// LoadGlobalSlot calls this when the complete string is missing, cannot be read, or differs in
    /// length from the reached string. It needs the reached string to be at least 36 characters
    /// long.
    /// </summary>
    private static void FixCompleteKnots()
    {
        hasCompleteStoryKnot = "t";
        // Rebuilds the complete string from the reached string, knot for knot: 't' for the
        // prologue, then reached[1] to reached[35] at the same positions.
        for (int i = 1; i <= knotCountExceptPrologue; i++)
        {
            if (hasReachedStoryKnot[i] == 't')
            {
                hasCompleteStoryKnot += "t";
            }
            else
            {
                hasCompleteStoryKnot += "f";
            }
        }
        Debug.Log("修补完成字符串完成");
    }

    /// <summary>
    /// Marks all 36 knots as both reached and completed. The "1234" code uses it on the title and
    /// ending list screens.
    /// </summary>
    public static void FullStoryKnots()
    {
        HasReachedStoryKnot = "t";
        hasCompleteStoryKnot = "t";
        for (int i = 1; i <= knotCountExceptPrologue; i++)
        {
            HasReachedStoryKnot += "t";
            hasCompleteStoryKnot += "t";
        }
        COEndingList.statisticsChanged = true;
    }

    /// <summary>
    /// The list holds 1-based knot positions, so i + 1 is checked for character i. A list of {2, 3}
    /// gives "ttt" followed by 33 'f'. Only the prologue is marked complete.
    /// </summary>
    public static void OpenKnotBeforeFirstTimeLock()
    {
        HasReachedStoryKnot = "t";
        hasCompleteStoryKnot = "t";
        for (int i = 1; i <= knotCountExceptPrologue; i++)
        {
            if (MapDataLib.mdTestSetting.stageBeforeFirstTimeLockList.Contains(i + 1))
            {
                HasReachedStoryKnot += "t";
            }
            else
            {
                HasReachedStoryKnot += "f";
            }
            hasCompleteStoryKnot += "f";
        }
        COEndingList.statisticsChanged = true;
    }

    /// <summary>
    /// Each key follows the same pattern: if present, parse it, replacing it with a reset or
    /// default value on failure; if absent, use the default. The reached string is read first
    /// because the complete-string length check and FixCompleteKnots depend on it. Ends by setting
    /// hasLoadSlotData.
    /// </summary>
    public static void LoadGlobalSlot()
    {

        if (PlayerPrefs.HasKey("hasReachedStoryKnot3"))
        {
            try {
                HasReachedStoryKnot = PlayerPrefs.GetString("hasReachedStoryKnot3");
                // A short string is padded with 'f', so 30 saved characters gain 6. Longer strings
                // are kept as they are.
                if (hasReachedStoryKnot.Length < 36)
                {
                    for (int i = hasReachedStoryKnot.Length+1; i <= 36; i++)
                    {
                        HasReachedStoryKnot += "f";
                    }
                    Debug.Log("wrong knot slot");
                }
            }
            catch
            {
                ClearStoryKnots(ClearStoryKnotsType.ClearAfterWrongData);
                Debug.Log("wrong knot slot");
            }

        }
        else
        {
            ClearStoryKnots(ClearStoryKnotsType.newApp);
            Debug.Log("no knot slot");
        }

        if (PlayerPrefs.HasKey("hasCompleteStoryKnot2"))
        {
            try
            {
                hasCompleteStoryKnot = PlayerPrefs.GetString("hasCompleteStoryKnot2");

                // A length that differs from the reached string discards the saved value and
                // rebuilds it from the reached knots.
                if (hasCompleteStoryKnot.Length != hasReachedStoryKnot.Length)
                {
                    FixCompleteKnots();
                }
            }
            catch
            {
                FixCompleteKnots();
            }
        }
        else
        {
            FixCompleteKnots();
        }

        // SaveSlot stores play times as whole seconds through SetInt, so fractions of a second are
        // lost across a save.
        if (PlayerPrefs.HasKey("totalPlayingTime"))
        {
            try
            {
                totalPlayingTime = PlayerPrefs.GetInt("totalPlayingTime");
                Debug.Log("totalPlayingTime = "+totalPlayingTime);
            }
            catch
            {
                totalPlayingTime = 0f;
                Debug.Log("wrong total playing time");
            }

        }
        else
        {
            totalPlayingTime = 0f;
            Debug.Log("no total playing time");
        }


        if (PlayerPrefs.HasKey("currentRoundPlayingTime"))
        {
            try
            {
                currentRoundPlayingTime = PlayerPrefs.GetInt("currentRoundPlayingTime");
            }
            catch
            {
                currentRoundPlayingTime = 0f;
                Debug.Log("wrong playing time");
            }

        }
        else
        {
            currentRoundPlayingTime = 0f;
            Debug.Log("no playing time");
        }

        if (PlayerPrefs.HasKey("totalAbyssPlayingTime"))
        {
            try
            {
                totalAbyssPlayingTime = PlayerPrefs.GetInt("totalAbyssPlayingTime");
            }
            catch
            {
                totalAbyssPlayingTime = 0f;
                Debug.Log("wrong abyss playing time");
            }

        }
        else
        {
            totalAbyssPlayingTime = 0f;
            Debug.Log("no abyss playing time");
        }
 
        if (PlayerPrefs.HasKey("abyssData2"))
        {
            try
            {
                LoadAbyssHeroData(PlayerPrefs.GetString("abyssData2"));
                FixAbyssHeroData();
            }
            catch
            {
                InitAbyssHeroData();
                newMsgBoxList.Add(new MsgBox("wrong abyss slot", "abyss slot resetted", 0, false));
                Debug.Log("wrong abyss hero data");
            }
        }
        else
        {
            // The defaults are written at once, so the key exists on the next start.
            InitAbyssHeroData();
            Debug.Log("no abyss hero data");
            GameSlot.SaveAbyssGlobalData();
        }

        if (PlayerPrefs.HasKey("AbyssRecordListStr"))
        {
            try
            {
                LoadAbyssRecordStr(PlayerPrefs.GetString("AbyssRecordListStr"));
            }
            catch
            {
                Debug.Log("wrong abyss record data");
            }
        }
        else
        {
            Debug.Log("no abyss record data");
        }

        // A failure in the record or setting data is only logged. Anything parsed before the
        // failure is kept.
        if (PlayerPrefs.HasKey("setting"))
        {
            try
            {
                LoadSetting(PlayerPrefs.GetString("setting"));
            }
            catch
            {
                Debug.Log("wrong setting data");
            }
        }
        else
        {
            Debug.Log("no setting data");
        }


        COEndingList.statisticsChanged = true;
        COAbyss.abyssHeroChanged = true;

        GameStatus.hasLoadSlotData = true;
    }

    /// <summary>
    /// Deletes the slot and queues a notice when parsing throws, including when the XML itself is
    /// malformed, because LoadProgressSlotStr calls LoadXml outside its own try. A missing key only
    /// queues a notice.
    /// </summary>
    public static void LoadSingleSlot(int id=0)
    {
        currentReadSlotId = id;

        if (PlayerPrefs.HasKey("ProgressSlotStr_" + id))
        {
            try
            {
                LoadProgressSlotStr(PlayerPrefs.GetString("ProgressSlotStr_" + id));
            }
            catch
            {
                Debug.Log("wrong progress slot");
                PlayerPrefs.DeleteKey("ProgressSlotStr_" + currentReadSlotId);
                newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error_data_ana"].ToString(), SentenceBank.pack.sentences["wrong_slot_delete"].ToString(),0, false));

            }
        }
        else
        {
            Debug.Log("no progress slot");
            newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["wrong_slot_exist"].ToString(), 0, false));
        }

    }

    /// <summary>
    /// Returns the knot name and the save time on two lines. A missing tag gives the localized
    /// error text, while malformed XML throws to the caller, because LoadXml runs before the try.
    /// </summary>
    private static string GetSlotBriefStr(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);

        string tempStr = "";
        try
        {
            tempStr = tempStr + (xmlDoc.GetElementsByTagName("knotName"))[0].InnerText + "\n";
            tempStr += (xmlDoc.GetElementsByTagName("dateTime"))[0].InnerText;
        }
        catch
        {
            tempStr = SentenceBank.pack.sentences["error_data_ana"].ToString(); ;
        }

        return tempStr;
    }

    /// <summary>
    /// An empty key gives the blank-slot text. A slot that throws is deleted, a notice is queued
    /// and an empty string is returned.
    /// </summary>
    public static string GetSlotBriefStr(int id = 0)
    {
        if (PlayerPrefs.HasKey("ProgressSlotStr_" + id))
        {
            test_currentGetSlotBriefStrId = id;
            try
            {
                return GetSlotBriefStr(PlayerPrefs.GetString("ProgressSlotStr_" + id));
            }
            catch
            {
                PlayerPrefs.DeleteKey("ProgressSlotStr_" + id);
                newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), id+"号存档异常，已清除", 0, false));
                return "";
            }
        }
        else
        {
            return SentenceBank.pack.sentences["blank_slot"].ToString() ;
        }
    }

    private static int test_currentGetSlotBriefStrId = 0;

    /// <summary>
    /// Besides the progress slot under this id, it also writes the global knot strings, the play
    /// times and the abyss data, so every save refreshes them. An id of -1 shows the abyss
    /// auto-save notice.
    /// </summary>
    public static void SaveSlot(int id = 0)
    {
        //进度保存

        PlayerPrefs.SetString("ProgressSlotStr_" + id, ProgressSlotStr);

        PlayerPrefs.SetString("hasReachedStoryKnot3", hasReachedStoryKnot);
        PlayerPrefs.SetString("hasCompleteStoryKnot2", hasCompleteStoryKnot);

        // Floored to whole seconds, for example 125.9 becomes 125, matching the GetInt reads in
        // LoadGlobalSlot.
        PlayerPrefs.SetInt("totalPlayingTime", Mathf.FloorToInt(totalPlayingTime));
        PlayerPrefs.SetInt("currentRoundPlayingTime", Mathf.FloorToInt(currentRoundPlayingTime));
        PlayerPrefs.SetInt("totalAbyssPlayingTime", Mathf.FloorToInt(totalAbyssPlayingTime));

        GameSlot.SaveAbyssGlobalData();


        if (id == -1)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_has_auto_saved"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, 200f, 0), "", 0.5f));
        }
    }

    public static void ShowCurrentProgressId()
    {
        Debug.Log("currentStoryPartLarge =" + currentStoryPartLarge + ",currentStoryPartSmall = " + currentStoryPartSmall + ",currentSentenceId = " + currentSentenceId);
    }


    /// <summary>
    /// Restores the bag, the position, the sentence timing, the day-night time, the pending
    /// missions and the thrown items from the ProgressSlotStr XML. Any exception inside the try
    /// falls back to a fresh start at large part 2 and deletes the slot.
    /// </summary>
    public static void LoadProgressSlotStr(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);

        try
        {
            // The version is read as a float and scaled by 1000, so "0.775" gives 775.
            int tempSlotVersion = (Mathf.RoundToInt(float.Parse((xmlDoc.GetElementsByTagName("slotVersion"))[0].InnerText)*1000) );
            Debug.Log(tempSlotVersion);

            dataBag.LoadSlotData((xmlDoc.GetElementsByTagName("bag"))[0].OuterXml);

            currentStoryPartLarge = Int32.Parse((xmlDoc.GetElementsByTagName("currentStoryPartLarge"))[0].InnerText);

            currentStoryPartSmall = Int32.Parse((xmlDoc.GetElementsByTagName("currentStoryPartSmall"))[0].InnerText);
            currentSentenceId = Int32.Parse((xmlDoc.GetElementsByTagName("currentSentenceId"))[0].InnerText);

            Debug.Log("currentStoryPartLarge =" + currentStoryPartLarge + ",currentStoryPartSmall = " + currentStoryPartSmall + ",currentSentenceId = " + currentSentenceId);


            // Slots at or below version 775 stored waitSentenceCD. Newer ones store
            // currentSentenceTime and resume in the reading state. Either way, the value waits in
            // slotSaved_waitSentenceCD until StartNewSentence uses it.
            if (tempSlotVersion <= 775)
            {
                slotSaved_waitSentenceCD = float.Parse((xmlDoc.GetElementsByTagName("waitSentenceCD"))[0].InnerText);
            }
            else
            {
                currentSentenceState = SentenceState.reading;
                currentSentenceTime = float.Parse((xmlDoc.GetElementsByTagName("currentSentenceTime"))[0].InnerText);
                slotSaved_waitSentenceCD = currentSentenceTime;
            }
            newDayNightTime = Int32.Parse((xmlDoc.GetElementsByTagName("newDayNightTime"))[0].InnerText);
            instantTimeChange = true;

            toShowMissionList.Clear();
            missionListChanged = true;
            // Pending missions come back as the mission sentences they were saved at; the one at
            // the saved position comes back when its sentence starts again.
            int missionCount = (xmlDoc.GetElementsByTagName("missionLargeId")).Count;
            for (int i = 1; i <= missionCount; i++)
            {
                Vector3Int missionId = new Vector3Int(Int32.Parse((xmlDoc.GetElementsByTagName("missionLargeId"))[i - 1].InnerText),
                    Int32.Parse((xmlDoc.GetElementsByTagName("missionSmallId"))[i - 1].InnerText),
                    Int32.Parse((xmlDoc.GetElementsByTagName("missionSentenceId"))[i - 1].InnerText));
                if (missionId != new Vector3Int(currentStoryPartLarge, currentStoryPartSmall, currentSentenceId))
                {
                    ChangeMissionList(MapStory.GetSentence(missionId.x, missionId.y, missionId.z), 0);
                }
            }

            // The throwId and throwLv tags are paired by their position in the document.
            manualThrowOutItem.Clear();
            int tempCount = (xmlDoc.GetElementsByTagName("throwId")).Count;
            for (int i = 1; i <= tempCount; i++)
            {
                manualThrowOutItem.Add(new Vector2Int(Int32.Parse((xmlDoc.GetElementsByTagName("throwId"))[i - 1].InnerText), Int32.Parse((xmlDoc.GetElementsByTagName("throwLv"))[i - 1].InnerText)));
            }

            // Loading always turns auto-read off, whatever speed was active before.
            defaultReadSpeed = 0;
            playerReadRushPower = defaultReadSpeed;

            // Only story slots are checked, since abyss slots have a stage id and store "???". If
            // the raw sentence at the saved position no longer matches, the slot is deleted and
            // play restarts at the first sentence of the same large part.
            if (((xmlDoc.GetElementsByTagName("checkString"))).Count > 0)
            {
                if (dataBag.currentAbyssStageId == 0)
                {
                    string tempStrCheck = (xmlDoc.GetElementsByTagName("checkString"))[0].InnerText;
                    if (MapStory.GetSentence(currentStoryPartLarge, currentStoryPartSmall, currentSentenceId).sentence != tempStrCheck)
                    {
                        Debug.Log("存档语句有变化，已重置");

                        PlayerPrefs.DeleteKey("ProgressSlotStr_" +  currentReadSlotId);

                        currentStoryPartSmall = 1;
                        currentSentenceId = 1;
                        toShowMissionList.Clear();
                        manualThrowOutItem.Clear();
                        slotSaved_waitSentenceCD = -99999;

                        current_mss = MapStory.GetSentence(currentStoryPartLarge, currentStoryPartSmall, currentSentenceId);
                        newDayNightTime = current_mss.targetDayNightTime;
                        instantTimeChange = true;

                        newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["wrong_slot_version_reset"].ToString(), 0, false));
                    }
                }

            }

        }
        catch
        {
            // Fallback for any parse failure: a fresh bag at large part 2, small part 1, sentence
            // 1, with missions and throws cleared. The slot is deleted, a notice is queued, and a
            // text update and an info-panel open are queued.
            Debug.Log("这个存档不行啊");
            dataBag.Init();
            currentStoryPartLarge = 2;
            currentStoryPartSmall = 1;
            currentSentenceId = 1;
            toShowMissionList.Clear();
            manualThrowOutItem.Clear();
            slotSaved_waitSentenceCD = -99999;
            current_mss = MapStory.GetSentence(currentStoryPartLarge, currentStoryPartSmall, currentSentenceId);
            newDayNightTime = current_mss.targetDayNightTime;
            instantTimeChange = true;

            PlayerPrefs.DeleteKey("ProgressSlotStr_" + currentReadSlotId);

 

            newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["wrong_slot_delete"].ToString(),0, false));

            AddSystemOrderFunction((int)SystemOrder.updateString0);
            AddSystemOrderFunction((int)SystemOrder.openInfoPanel0);

        }

    }

    /// <summary>
    /// Builds the slot XML by string concatenation. Its tag names must match the ones that
    /// LoadProgressSlotStr and GetSlotBriefStr look up.
    /// </summary>
    public static string ProgressSlotStr
    {
        get {

            string tempStr = "<ProgressSlot>";

            tempStr = tempStr + "<slotVersion>" + Application.version + "</slotVersion>";
            tempStr = tempStr + "<dateTime>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "</dateTime>";

            tempStr = tempStr + dataBag.DataStr;

            // Story mode saves the real position, the day-night target of the current sentence,
            // each pending mission's position and each thrown item.
            if (GameStatus.CurrentPlayMode == PlayMode.story)
            {
                tempStr = tempStr + "<knotName>" + MapDataLib.storyKnot.knotTitle[currentStoryPartLarge - 1] + "</knotName>";
                tempStr = tempStr + "<currentStoryPartLarge>" + currentStoryPartLarge + "</currentStoryPartLarge>";
                tempStr = tempStr + "<currentStoryPartSmall>" + currentStoryPartSmall + "</currentStoryPartSmall>";
                tempStr = tempStr + "<currentSentenceId>" + currentSentenceId + "</currentSentenceId>";
                tempStr = tempStr + "<currentSentenceTime>" + currentSentenceTime + "</currentSentenceTime>";
                tempStr = tempStr + "<newDayNightTime>" + current_mss.targetDayNightTime + "</newDayNightTime>";

                for (int i = 1; i <= toShowMissionList.Count; i++)
                {
                    tempStr = tempStr + "<missionLargeId>" + toShowMissionList[i - 1].largePartId + "</missionLargeId>";
                    tempStr = tempStr + "<missionSmallId>" + toShowMissionList[i - 1].smallPartId + "</missionSmallId>";
                    tempStr = tempStr + "<missionSentenceId>" + toShowMissionList[i - 1].sentenceOrderId + "</missionSentenceId>";
                }

                for (int i = 1; i <= manualThrowOutItem.Count; i++)
                {
                    tempStr = tempStr + "<throwId>" + manualThrowOutItem[i - 1].x + "</throwId>";
                    tempStr = tempStr + "<throwLv>" + manualThrowOutItem[i - 1].y + "</throwLv>";
                }

                // Stores the raw sentence, placeholders and all, as the load check compares it with
                // the raw sentence at the saved position.
                tempStr = tempStr + "<checkString>" + current_mss.sentence + "</checkString>";
            }
            else
            {
                // Abyss mode stores the stage name as the knot name and zeros for the story
                // fields. The bag data above carries the stage itself.
                tempStr = tempStr + "<knotName>" + dataBag.CurrentAbyssStage.name + "</knotName>";
                tempStr = tempStr + "<currentStoryPartLarge>" + 0 + "</currentStoryPartLarge>";
                tempStr = tempStr + "<currentStoryPartSmall>" + 0 + "</currentStoryPartSmall>";
                tempStr = tempStr + "<currentSentenceId>" + 0 + "</currentSentenceId>";
                tempStr = tempStr + "<currentSentenceTime>" + 0 + "</currentSentenceTime>";
                tempStr = tempStr + "<newDayNightTime>" + 0 + "</newDayNightTime>";

                tempStr = tempStr + "<checkString>" + "???" + "</checkString>";
            }


            tempStr = tempStr + "</ProgressSlot>";

            return tempStr;
        }
    }

    /// <summary>
    /// Runs only on the first sentence of a large part. It compares the current bag with this
    /// knot's stored per-user slot, or the official slot when none is stored, and raises the bag
    /// level, bag exp and item set wherever the current bag is higher. It writes back only if
    /// something rose.
    /// </summary>
    private static void CheckHigherKnotSlot()
    {
        if (currentStoryPartSmall == 1 && currentSentenceId == 1)
        {
            MapDataOfficialSlot tempDataSlot;
            if (PlayerPrefs.HasKey("user_knot_slot_" + currentStoryPartLarge))
            {
                tempDataSlot = new MapDataOfficialSlot(PlayerPrefs.GetString("user_knot_slot_" + currentStoryPartLarge), false);
            }
            else
            {
                tempDataSlot = new MapDataOfficialSlot(MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].DataStr, false);
            }

            // When the item level sum is higher, the whole item list is replaced by the current
            // bag.
            bool needSave = false;
            if (dataBag.bagLevel > tempDataSlot.bagLv)
            {
                tempDataSlot.bagLv = dataBag.bagLevel;
                needSave = true;
                Debug.Log("更高的包等级");
            }
            if (dataBag.BagExp > tempDataSlot.bagExp)
            {
                tempDataSlot.bagExp = dataBag.BagExp;
                needSave = true;
                Debug.Log("更高的包经验");
            }
            if (dataBag.ItemLevelSum > tempDataSlot.ItemLevelSum)
            {
                tempDataSlot.itemId.Clear();
                tempDataSlot.itemLv.Clear();
                tempDataSlot.isImportant.Clear();
                for (int i = 1; i <= dataBag.item.Count; i++)
                {
                    tempDataSlot.itemId.Add(dataBag.item[i - 1].id);
                    tempDataSlot.itemLv.Add(dataBag.item[i - 1].lv);
                    tempDataSlot.isImportant.Add(0);
                }
                // Counts the official slot's important items that the new list lacks, so room can
                // be kept for them.
                int tempImportantCount = 0;
                for (int i = 1; i <= MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemId.Count; i++)
                {
                    if (!tempDataSlot.itemId.Contains(MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemId[i - 1])
                        && MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].isImportant[i - 1] == 1)
                    {
                        tempImportantCount++;
                    }
                }

                // Trims from the end so that the list plus the missing important items fits in 16.
                // For example, 16 bag items with 2 missing important items keeps 14 and then adds
                // the 2.
                while (tempDataSlot.itemId.Count > 16 - tempImportantCount)
                {
                    tempDataSlot.itemId.RemoveAt(tempDataSlot.itemId.Count - 1);
                    tempDataSlot.itemLv.RemoveAt(tempDataSlot.itemLv.Count - 1);
                    tempDataSlot.isImportant.RemoveAt(tempDataSlot.isImportant.Count - 1);
                }

                for (int i = 1; i <= MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemId.Count; i++)
                {
                    if (!tempDataSlot.itemId.Contains(MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemId[i - 1])
                        && MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].isImportant[i - 1] == 1)
                    {
                        tempDataSlot.itemId.Add(MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemId[i - 1]);
                        tempDataSlot.itemLv.Add(MapDataLib.storyKnot.officialSlot[currentStoryPartLarge - 1].itemLv[i - 1]);
                        tempDataSlot.isImportant.Add(1);
                        Debug.Log("必要道具补充中");
                    }
                }

                needSave = true;
                Debug.Log("更高的道具等级");
            }

            if (needSave)
            {
                PlayerPrefs.SetString("user_knot_slot_" + currentStoryPartLarge, tempDataSlot.DataStr);
            }
        }

    }

    /// <summary>
    /// Saving is allowed only when the sentence permits it and no mission is pending, as the slot
    /// stores missions by position.
    /// </summary>
    public static bool CanSave {
        //剧情保存
        get {
            if (current_mss.CanSave )
            {
                if (MissionListCount == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    //信息面板开放设置
    public static bool IsOpenPanel {
        // This getter and the feature getters after it use fixed abyss values: panel, dissolve,
        // combine, crystal creation, throw and advanced combine are on, the auto modes are off,
        // and the throw level is 4. In story mode they defer to the current sentence.
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenPanel;
            
        }
    }
    public static bool IsOpenDissolve {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenDissolve;
        }
    }
    public static bool IsOpenAutoForge {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            return current_mss.IsOpenAutoForge;
        }
    }

    public static bool IsOpenAutoDissolve
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            return current_mss.IsOpenAutoDissolve;
        }
    }

    public static bool IsOpenCombine {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenCombine;
        }
    }
    public static bool IsOpenCreateCrystal {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenCreateCrystal;
        }
    }
    public static bool IsOpenThrow {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenThrow;

        }
    }
    public static int ThrowLevel { 
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return 4;
            }
            return current_mss.ThrowLevel;
                
        }
    }

    /// <summary>
    /// In abyss mode the weather comes from the stage's scene type, and any exception gives false.
    /// In story mode it comes from weather[0], with codes 1 hot, 2 snow, 3 stone and 4 water. Other
    /// modes always give false.
    /// </summary>
    public static bool IsInHotWeather
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.hot)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 1)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

        }
    }
    /// <summary>
    /// Same lookup as the hot check, matching the cold scene type or weather code 2.
    /// </summary>
    public static bool IsInSnowWeather
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.cold)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }

            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 2)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

        }
    }
    /// <summary>
    /// Same lookup, matching the stone scene type or weather code 3.
    /// </summary>
    public static bool IsInStoneWeather
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.stone)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 3)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

        }
    }
    /// <summary>
    /// Same lookup, matching the water scene type or weather code 4.
    /// </summary>
    public static bool IsInWaterWeather
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.water)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 4)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }

        }
    }

    public static bool IsOpenAdvanceCombine {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }

            return current_mss.IsOpenAdvanceCombine;
        }
    }



    private static List<string> historySpeakerList = new List<string>();
    private static List<string> historySentenceList = new List<string>();
    private static List<int> historyLargeKnot = new List<int>();
    /// <summary>
    /// Groups consecutive entries by speaker and large knot. Each group with a speaker starts with
    /// the name line, and its sentences are joined and wrapped with turnToLines at width 18, while
    /// narration lines each keep their own newline. Groups end with a blank line. For example,
    /// speakers [A, A, ""] and sentences [Hi., Bye., Rain.] give "A\n" + wrapped "Hi.Bye." + "\n\n"
    /// + "Rain.\n\n\n".
    /// </summary>
    public static string HistorySentenceParagraph
    {
        get {
            string result = "";
            string tempStrSpeakerLast="";
            string currentParagraph = "";
            if (historySentenceList.Count == 0)
            {
                return SentenceBank.pack.sentences["no_history"].ToString();
            }
            tempStrSpeakerLast = historySpeakerList[0];
            if (historySpeakerList[0] != "")
            {
                result = result + historySpeakerList[0]+"\n";
            }
            currentParagraph = currentParagraph + historySentenceList[0] + (historySpeakerList[0] == "" ? "\n":"");
            // A new group starts when the speaker changes or the large knot changes, so the same
            // speaker across two knots gets two headings.
            for (int i = 2; i <= historySentenceList.Count; i++)
            {
                if (historySpeakerList[i - 1] != tempStrSpeakerLast || historyLargeKnot[i - 1] != historyLargeKnot[i - 2])
                {
                    result = result + (tempStrSpeakerLast == "" ? currentParagraph : MyStrFunc.turnToLines(currentParagraph, 18)) + "\n\n";
                    currentParagraph = "";
                    if (historySpeakerList[i - 1] != "")
                    {
                        result = result + historySpeakerList[i - 1] + "\n";
                    }

                }
                currentParagraph = currentParagraph + historySentenceList[i - 1] + (historySpeakerList[i - 1] == "" ? "\n" : "");
                tempStrSpeakerLast = historySpeakerList[i - 1];
            }



            result = result + (tempStrSpeakerLast == "" ? currentParagraph : MyStrFunc.turnToLines(currentParagraph, 18)) + "\n\n";


            return result;
        }
    }

    /// <summary>
    /// The three lists are always appended together and trimmed at the same count, so they stay
    /// aligned index for index. Each keeps the newest 255 entries.
    /// </summary>
    public static void AddHistorySentence(int largeKnot, string newStrSpeaker, string newStrSentence)
    {
        historyLargeKnot.Add(largeKnot);
        historySpeakerList.Add(newStrSpeaker);
        historySentenceList.Add(newStrSentence);

        if (historyLargeKnot.Count > 255)
        {
            historyLargeKnot.RemoveAt(0);
        }
        if (historySpeakerList.Count > 255)
        {
            historySpeakerList.RemoveAt(0);
        }
        if (historySentenceList.Count > 255)
        {
            historySentenceList.RemoveAt(0);
        }
    }

    /// <summary>
    /// True only for a story mission sentence with waitMissionId 0 and a non-zero msAfterSentence,
    /// that is, one with a time limit.
    /// </summary>
    public static bool IsLimitTimeStaticMission
    {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.story)
            {
                if (current_mss.sentenceType == (int)SentenceType.mission)
                {
                    if (current_mss.waitMissionId == 0)
                    {
                        if (current_mss.msAfterSentence == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Cleared by StartNewSentence on speak, choice and confirm sentences. This class never sets it
    /// to true.
    /// </summary>
    public static bool hasSwitchedPlayingBack = false;
    /// <summary>
    /// Holds copies of the last six started sentences, oldest first.
    /// </summary>
    public static List<MapStorySentence> mssHistoryList= new List<MapStorySentence>();

    public static bool IsPreSentenceOpenInquiry = false;

    public static bool HasClickSubmitInquiry = false;


    /// <summary>
    /// A removeId above 0 removes that 1-based entry and ignores mss. Otherwise mss is appended and
    /// the shared timer restarts: 0 ms means no limit, and 15000 ms gives 15 seconds.
    /// </summary>
    public static void ChangeMissionList(MapStorySentence mss, int removeId)
    {
        if (removeId > 0)
        {
            toShowMissionList.RemoveAt(removeId - 1);
        }
        else
        {
            toShowMissionList.Add(mss);
            if (mss.msAfterSentence == 0)
            {
                missionCompleteCheckCD = MaxMissionMS;
            }
            else
            {
                missionCompleteCheckCD = mss.msAfterSentence * 0.001f;
            }
        }

        missionListChanged = true;
    }

    /// <summary>
    /// Joins the sentences of all pending missions with no separator.
    /// </summary>
    public static string GetMissionListStr()
    {
        if (toShowMissionList.Count == 0)
        {
            return "";
        }
        else
        {
            string tempStr = "";
            for (int i = 1; i <= toShowMissionList.Count; i++)
            {
                tempStr += toShowMissionList[i - 1].sentence;
            }
            return tempStr;
        }
    }




    /// <summary>
    /// Setting hasCompleteMissionShowing is what allows CheckMissionComplete to act while missions
    /// are pending.
    /// </summary>
    public static void ClearSpeakBubbleAndMission()
    {
        toShowSpeakList.Clear();
        toShowMissionList.Clear();
        missionListChanged = true;
        hasCompleteMissionShowing = true;
    }

    #region 任务检测
    /// <summary>
    /// An OR over AND-groups, with the level lists indexed in parallel with the ids. For example,
    /// ids [[10, 11], [12]] with levels [[2, 3], [1]] are met by throwing 10 at level 2 or more
    /// together with 11 at level 3 or more, or by throwing 12 at any level of 1 or more. No groups
    /// gives false, and an empty group gives true.
    /// </summary>
    public static bool HasThrownLegalItemOrList(List<List<int>> itemIdOrList, List<List<int>> itemLvOrList)
    {
        for (int i = 1; i <= itemIdOrList.Count; i++)
        {
            if (HasThrownLegalItemAndList(itemIdOrList[i - 1], itemLvOrList[i - 1]))
            {
                return true;
            }
        }
        return false;
    }

    private static bool HasThrownLegalItemAndList(List<int> itemIdAndList, List<int> itemLvAndList)
    {
        for (int i = 1; i <= itemIdAndList.Count; i++)
        {
            if (!HasThrownLegalItem(itemIdAndList[i - 1], itemLvAndList[i - 1]))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Any thrown entry with the same id and a level at or above the requirement counts. A higher
    /// level satisfies a lower requirement.
    /// </summary>
    private static bool HasThrownLegalItem(int itemId, int itemLv)
    {
        for (int i = 1; i <= manualThrowOutItem.Count; i++)
        {
            
            if (manualThrowOutItem[i - 1].x == itemId)
            {
                //检测等级高低
                if (manualThrowOutItem[i-1].y >= itemLv)
                {
                    return true;
                }
            }

        }
        return false;
    }


    /// <summary>
    /// Resolves at most one mission per call. A timeout fails through the first mission's failure
    /// target; otherwise missions are scanned newest first. Each resolution jumps with StoryJumpTo,
    /// marks preSentenceType and starts the target sentence.
    /// </summary>
    public static void CheckMissionComplete()
    {
        // The timer runs at full speed in the playing state and at one tenth speed in the info
        // panel, unless IsOpenPanelRealTime holds. In every other scene state it pauses.
        if (hasCompleteMissionShowing && toShowMissionList.Count > 0)
        {
            if (missionCompleteCheckCD < MaxMissionMS)
            {
                if (GameStatus.CurrentSceneState == SceneState.playing)
                {
                    missionCompleteCheckCD -= Time.deltaTime;
                }
                else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    missionCompleteCheckCD -= Time.deltaTime * (GameSlot.IsOpenPanelRealTime ? 1f : 0.1f);
                }
            }
            // On timeout the list is cleared before StartNewSentence, so a mission added by the
            // target sentence survives.
            if (missionCompleteCheckCD <= 0)
            {
                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    GameSlot.AddSystemOrderFunction((int)SystemOrder.closeInfoPanel);
                }
                Vector2Int tempJumpTo = toShowMissionList[0].toPart[1];
                toShowMissionList.Clear();
                missionFailedToShow = true;
                missionListChanged = true;
                StoryJumpTo(tempJumpTo.x, tempJumpTo.y);

                preSentenceType = (int)SentenceType.mission;
                StartNewSentence();


                return;
            }

            // Iterating from the end lets RemoveAt(i - 1) run after StartNewSentence: a mission
            // added by the new sentence goes to the end, so index i - 1 still holds the resolved
            // one.
            for (int i = toShowMissionList.Count; i >=1; i--)
            {
                // A mission with a failure target fails at once when the bag can no longer produce
                // any of its item groups.
                if (toShowMissionList[i - 1].toPart[1].x > 0 && !dataBag.HasProbToHasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList))
                {
                    if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                    {
                        GameSlot.AddSystemOrderFunction((int)SystemOrder.closeInfoPanel);
                    }

                    missionFailedToShow = true;
                    missionListChanged = true;
                    Debug.Log("impossible mission");
                    Vector2Int tempJumpTo = toShowMissionList[i - 1].toPart[1];


                    StoryJumpTo(tempJumpTo.x, tempJumpTo.y);

                    preSentenceType = (int)SentenceType.mission;
                    StartNewSentence();


                    toShowMissionList.RemoveAt(i - 1);



                    return;
                }
                // Item missions succeed when the bag holds any group. Missions with no item groups
                // are checked against thrown items instead, and a success empties the thrown list.
                if (toShowMissionList[i - 1].caseItemIdList.Count > 0)
                {
                    if (dataBag.HasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList) > 0)
                    {
                        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                        {
                            GameSlot.AddSystemOrderFunction((int)SystemOrder.closeInfoPanel);
                        }

                        missionCheckedToShow = true;
                        missionListChanged = true;
                        Vector2Int tempJumpTo = toShowMissionList[i - 1].toPart[0];
                        StoryJumpTo(tempJumpTo.x, tempJumpTo.y);

                        preSentenceType = (int)SentenceType.mission;
                        Debug.Log("jump");
                        StartNewSentence();

                        toShowMissionList.RemoveAt(i - 1);
                        return;
                    }
                }
                else if (toShowMissionList[i - 1].getOutItemIdList.Count > 0)//丢东西
                {
                    if (HasThrownLegalItemOrList(toShowMissionList[i - 1].getOutItemIdList, toShowMissionList[i - 1].getOutItemLvList))
                    {
                        manualThrowOutItem.Clear();

                        missionCheckedToShow = true;
                        missionListChanged = true;
                        Debug.Log("complete");
                        Vector2Int tempJumpTo = toShowMissionList[i - 1].toPart[0];
                        StoryJumpTo(tempJumpTo.x, tempJumpTo.y);

                        preSentenceType = (int)SentenceType.mission;
                        StartNewSentence();

                        toShowMissionList.RemoveAt(i - 1);
                        return;
                    }
                }
            }
        }
    }

    public static int GetMissionMaxItemLevelByItemId(int itemId)
    {
        if (!MissionContainItem(itemId))
        {
            // The item level cap means no limit for items not named by any mission.
            return MapDataItemLib.MaxItemLv;
        }
        // Missions are searched in list order, then their groups, and the first match wins. For
        // example, two missions needing item 20 at levels 3 and 5 give 3.
        for (int i = 1; i <= toShowMissionList.Count; i++)
        {
            
            for (int j = 1; j <= toShowMissionList[i-1].caseItemIdList.Count; j++)
            {
                for (int k = 1; k <= toShowMissionList[i - 1].caseItemIdList[j - 1].Count; k++)
                {
                    if (toShowMissionList[i - 1].caseItemIdList[j - 1][k - 1] == itemId)
                    {
                        return toShowMissionList[i - 1].caseItemLvList[j - 1][k - 1];
                    }
                }
            }
        }
        return MapDataItemLib.MaxItemLv;
    }

    /// <summary>
    /// Only applies to a mission sentence with waitMissionId 0. Once the item appears in any
    /// mission, every pending mission is checked, not only the ones that name it.
    /// </summary>
    public static bool HasCompleteMissionWhileForgeToEnd(int itemId)
    {
        if (current_mss.sentenceType == (int)SentenceType.mission && current_mss.waitMissionId == 0)
        {
            if (!MissionContainItem(itemId))
            {
                return false;
            }
            for (int i = 1; i <= toShowMissionList.Count; i++)
            {

                if (dataBag.HasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList) > 0)
                {
                    return true;
                } 
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Only the item groups are searched, so items required by throw missions are not found here.
    /// </summary>
    public static bool MissionContainItem(int itemId)
    {
        for (int i = 1; i <= toShowMissionList.Count; i++)
        {

            for (int j = 1; j <= toShowMissionList[i - 1].caseItemIdList.Count; j++)
            {
                if (toShowMissionList[i - 1].caseItemIdList[j-1].Contains(itemId))
                {
                    return true;
                }
            }
        }
        return false;
    }



    #endregion


    #region 开始下一个语句
    /// <summary>
    /// Moves play onto the sentence at the current position: it advances manual-read timers, loads
    /// and prepares current_mss, applies its item and panel commands, sets the scene state, records
    /// history and missions, and may autosave. Jump methods only set the position, so this call is
    /// what makes a jump take effect.
    /// </summary>
    static public void StartNewSentence()
    {
        //剧情推进时，使每个道具的cd任务也推进，在进入最终暂停或自动剧情时不推进

        try {
            // current_mss still holds the sentence being left here, so its delay is added, for
            // example 2500 ms gives 2.5 seconds on each timer and on each of the first 16 bag
            // items. Any exception is ignored and the new sentence still starts.
            if (IsRealManualRead)
            {
                energyRecoverCD += current_mss.msAfterSentence * 0.001f;
                for (int i = 1; i <= 4; i++)
                {
                    autoForgeCD[i - 1] += current_mss.msAfterSentence * 0.001f;
                }
                for (int i = 1; i <= 16; i++)
                {
                    dataBag.item[i - 1].generateCD += current_mss.msAfterSentence * 0.001f;
                }
            }
        } catch
        {

        }


        hasClickManualComplete = false;
        // Placeholders are replaced on the loaded sentence object before it is copied into history
        // or shown.
        current_mss = MapStory.GetSentence(currentStoryPartLarge, currentStoryPartSmall, currentSentenceId);
        current_mss.sentence = ReplaceSentence(current_mss.sentence);

        // Stores a copy made with the MapStorySentence constructor, trimmed to the latest six.
        mssHistoryList.Add(new MapStorySentence(current_mss));
        if (mssHistoryList.Count > 6)
        {
            mssHistoryList.RemoveAt(0);
        }

        // Fast skipping stops at sentences that need the player: the time scale returns to 1 and
        // the saved manual-read choice is restored.
        if (IsInSpeedSkip)
        {
            if (current_mss.sentenceType == (int)SentenceType.choice || current_mss.sentenceType == (int)SentenceType.mission)
            {
                Time.timeScale = 1f;
                GameSlot.isManualRead = preIsManualReadState;
                GameSlot.AddSystemOrderFunction((int)SystemOrder.updateString0TimeScale);
            }
        }

        // Queues a show or hide order only when the panel's current state differs from what the
        // new sentence wants. It must run before preSentenceType is reset below, since the hide
        // check reads it.
        if (GameSlot.isHidingPanel)
        {
            if (!GameSlot.IsCurrentSentenceHidePanel)
            {
                try
                {
                    Debug.Log("IsCurrentSentenceHidePanel = " + GameSlot.IsCurrentSentenceHidePanel + ",putInItemIdList[0][0]=" + GameSlot.current_mss.putInItemIdList[0][0]);
                }
                catch {
                
                }
                GameSlot.AddSystemOrderFunction((int)SystemOrder.updateShowInfoPanel);
            }
        }
        else
        {
            if (GameSlot.IsCurrentSentenceHidePanel)
            {
                GameSlot.AddSystemOrderFunction((int)SystemOrder.updateHideInfoPanel);
            }
        }

        preSentenceType = 0;

        // A flagged bad story resets the position to large part 2 and empties the bag. current_mss
        // still holds the sentence loaded above.
        if (readWrongStory)
        {
            readWrongStory = false;
            GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["wrong_slot_delete"].ToString(), 0, false));

            currentStoryPartLarge = 2;
            currentStoryPartSmall = 1;
            currentSentenceId = 1;
            GameSlot.dataBag.Init();

            AddSystemOrderFunction((int)SystemOrder.updateString0);
            AddSystemOrderFunction((int)SystemOrder.openInfoPanel0);
        }

        // Only a changed target is passed on, so consecutive sentences with the same time cause no
        // new transition.
        if (current_mss.targetDayNightTime != oldDayNightTime)
        {
            GameSlot.newDayNightTime = current_mss.targetDayNightTime;
            oldDayNightTime = current_mss.targetDayNightTime;
        }

        // Choice sentences are kept out of history.
        if (current_mss.sentenceType != (int)SentenceType.choice)
        {
            AddHistorySentence(current_mss.largePartId, current_mss.speaker, current_mss.sentence);
        }      

        // A new throw mission starts with an empty thrown list, so earlier throws cannot complete
        // it.
        if (current_mss.sentenceType == (int)SentenceType.mission && current_mss.getOutItemIdList.Count > 0)
        {
            manualThrowOutItem.Clear();
        }

        // Text reveal time is msPerWord times the character count. For example, 50 ms over a
        // 40-character sentence gives 2 seconds. Story sentences with a speaker measure the
        // speaker text instead.
        if (current_mss.sentenceType == (int)SentenceType.story)
        {
            if (current_mss.speaker != "")
            {
                textFlowTime = current_mss.msPerWord * 0.001f * current_mss.speaker.Length;
            }
            else
            {
                textFlowTime = current_mss.msPerWord * 0.001f * current_mss.sentence.Length;
            }
            currentSentenceTime = 0f;
        }
        else
        {
            textFlowTime = current_mss.msPerWord * 0.001f * current_mss.sentence.Length;
            currentSentenceTime = 0;
        }


        justEndOfPart = current_mss.isEndSentence;

        if (current_mss.soundId > 0)
        {
            GameSound.PlayStorySound(current_mss.soundId);
        }


        GameSound.NewMusicPage(current_mss.BGMId);

        // A time restored from a slot is used once and then dropped, so only the first sentence
        // after loading resumes mid-way.
        if (slotSaved_waitSentenceCD > -99998f)
        {
            currentSentenceTime = slotSaved_waitSentenceCD;
            slotSaved_waitSentenceCD = -99999;
        }
        else
        {
            currentSentenceTime = 0;
        }

        //读档道具篮子
        if (current_mss.getOutItemIdList.Count > 0 && current_mss.toPart[0].x == 0)
        {
            // Only the first group is used, and only when the sentence has no success target,
            // which separates these commands from throw missions. A positive id removes that item,
            // 0 empties the bag, -100 removes every item with an id above 9, and -5 hides the
            // panel.
            for (int i = 1; i <= current_mss.getOutItemIdList[0].Count; i++)
            {
                int getOutId = current_mss.getOutItemIdList[0][i - 1];
                if (getOutId > 0)
                {
                    dataBag.RemoveItemBySystem(getOutId, current_mss.getOutItemLvList[0][i - 1]);
                }
                else if (getOutId == 0)
                {
                    Debug.Log("clear all");
                    // Removal runs from the last order id down, so earlier positions do not shift
                    // while items are removed.
                    for (int j = dataBag.item.Count; j >= 1; j--)
                    {
                        dataBag.RemoveItemByOrder(j);
                    }
                    break;
                }
                else if (getOutId == -100)
                {
                    Debug.Log("clear all except crystal");
                    for (int j = dataBag.item.Count; j >= 1; j--)
                    {
                        if (dataBag.item[j - 1].id > 9)
                        {
                            dataBag.RemoveItemByOrder(j);
                        }
                    }
                    break;
                }
                else if (getOutId == -5)
                {
                    Debug.Log("hide panel");
                    GameSlot.isStoryModePanelOn = false;
                    GameSlot.AddSystemOrderFunction((int)SystemOrder.updateHideInfoPanel);
                }


            }
        }

        // Positive ids add that item at the listed level. -2 adds bag exp, -3 adds energy and -5
        // shows the panel, each using the level column as the amount where there is one.
        if (current_mss.putInItemIdList.Count > 0)
        {

            for (int i = 1; i <= current_mss.putInItemIdList[0].Count; i++)
            {
                int putInId = current_mss.putInItemIdList[0][i - 1];
                if (putInId > 0)
                {

                    int tempPos = dataBag.AddItemBySystem(putInId, current_mss.putInItemLvList[0][i - 1]);

                    // A position outside 1 to 16 means the item did not fit. With a success target
                    // the part ends and jumps there automatically; otherwise a bag-full notice is
                    // shown and the remaining items are skipped.
                    if (tempPos < 1 || tempPos > 16)
                    {
                        if (current_mss.toPart[0].x > 0)
                        {
                            GameSlot.justEndOfPart = true;
                            current_mss.autoJumpTo = current_mss.toPart[0];
                            current_mss.canAutoJump = true;
                        }
                        else
                        {
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bag_has_full_failed_to_put_in"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));
                            break;
                        }
                    }
                }else if (putInId == -2)
                {
                    dataBag.BagExp += current_mss.putInItemLvList[0][i - 1];
                    AddSystemOrderFunction((int)SystemOrder.updateString0);
                }
                else if (putInId == -3)
                {
                    dataBag.BagEnergy += current_mss.putInItemLvList[0][i - 1];
                    AddSystemOrderFunction((int)SystemOrder.updateString0);
                }
                else if (putInId == -5)
                {
                    GameSlot.isStoryModePanelOn = true;
                    GameSlot.AddSystemOrderFunction((int)SystemOrder.updateShowInfoPanel);
                }
            }
        }

        // Speak, choice and mission sentences use the story scene when the story-mode panel is on
        // and the play scene otherwise, flagging a change back from story when needed. Story
        // sentences always use the story scene.
        if (current_mss.sentenceType == (int)SentenceType.speak || current_mss.sentenceType == (int)SentenceType.choice || current_mss.sentenceType == (int)SentenceType.confirmToStart)
        {
            hasSwitchedPlayingBack = false;
        }

        if (current_mss.sentenceType == (int)SentenceType.speak  || current_mss.sentenceType == (int)SentenceType.confirmToStart)
        {
            if (GameSlot.isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                GameSlot.nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                GameSlot.nextStoryState = SceneState.playing;
                if (GameSlot.currentStoryState == SceneState.playing_story)
                {
                    GameSlot.toChangeFromStoryToPlaying = true;
                }
            }

        }
        else if (current_mss.sentenceType == (int)SentenceType.choice)
        {
            if (GameSlot.isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                GameSlot.nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                GameSlot.nextStoryState = SceneState.playing;
                if (GameSlot.currentStoryState == SceneState.playing_story)
                {
                    GameSlot.toChangeFromStoryToPlaying = true;
                }
            }

            // diaBoxType 1 shows the sentence as a plain message box. Type 2 turns it into a
            // choice box.
            if (current_mss.diaBoxType==1)
            {
                GameSlot.newMsgBoxList.Add(new MsgBox(current_mss.speaker, current_mss.sentence, 0,false));
            }else if (current_mss.diaBoxType == 2)
            {
                // Options are "text&functionId" pairs separated by '|'. For example, "Yes&3|No&4"
                // gives texts [Yes, No] and ids [3, 4]. An option without a numeric id after '&'
                // throws.
                string[] tempStrs = current_mss.sentence.Split(new char[] { '|' });
                int tempCount = tempStrs.Length;

                List<string> optionTexts = new List<string>();
                List<int> optionFunctionIds = new List<int>();
                for (int i = 1; i <= tempCount; i++)
                {
                    string[] optionParts= tempStrs[i - 1].Split(new char[] { '&' });

                    optionTexts.Add((optionParts[0]));
                    optionFunctionIds.Add( int.Parse(optionParts[1]) );


                }

                GameSlot.newMsgBoxList.Add(new MsgBox(current_mss.speaker, optionTexts , optionFunctionIds));
            }

        }
        else if (current_mss.sentenceType == (int)SentenceType.story)
        {
            GameStatus.CurrentSceneState = SceneState.playing_story;
            GameSlot.nextStoryState = SceneState.playing_story;
            if (GameSlot.currentStoryState == SceneState.playing)
            {
                GameSlot.toChangeFromPlayingToStory = true;
                GameSlot.toContinueStory = false;
            }
            else
            {
                // For story sentences diaBoxType acts as the background id. The same id as before
                // keeps the scene and only changes the text.
                if (GameSlot.preStoryBackId != current_mss.diaBoxType)
                {
                    GameSlot.toChangeFromPlayingToStory = true;
                    GameSlot.toContinueStory = false;
                }
                else
                {
                    GameSlot.toContinueStory = true;
                }
            }
            GameSlot.showParagraphTime = 0f;
            GameSlot.preStoryBackId = current_mss.diaBoxType;
        }
        else if (current_mss.sentenceType == (int)SentenceType.mission)
        {
            if (GameSlot.isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                GameSlot.nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                GameSlot.nextStoryState = SceneState.playing;
                if (GameSlot.currentStoryState == SceneState.playing_story)
                {
                    GameSlot.toChangeFromStoryToPlaying = true;
                }
            }

            // Adding the mission also restarts the shared mission timer.
            GameSlot.ChangeMissionList(current_mss, 0);
        }

        // Committed only after all the branches above have compared against the previous state.
        GameSlot.currentStoryState = GameSlot.nextStoryState;

        if (current_mss.isEndOfKnot)
        {
            // The large part id is the 1-based position in the knot string, as StoryJumpTo uses
            // it.
            GameSlot.hasCompleteStoryKnot = MyStrFunc.ChangeStrChar(hasCompleteStoryKnot, current_mss.largePartId, 't');
            CheckForNewKnotLockStatus();
        }
        
        // Autosaves to slot 0 in dream-point and to-be-continued knots when saving is allowed. It
        // needs more than three history entries, so a freshly emptied history does not save.
        if (CanSave)
        {
            if (MapDataLib.storyKnot.endingType[current_mss.largePartId - 1] == (int)PlayerEnding.dreamPoint
                ||MapDataLib.storyKnot.endingType[current_mss.largePartId - 1] == (int)PlayerEnding.toBeContinue)
            {
                if (historySentenceList.Count > 3)
                {
                    SaveSlot();
                }
            }
            
        }
        
        // Must run after the position is set, since it checks for the first sentence of a large
        // part.
        CheckHigherKnotSlot();


        //系统动作
        CheckSystemActionInSentence();

        HasClickSubmitInquiry = false;

        // Set last, which also replaces the reading state a slot load may have set.
        currentSentenceState = SentenceState.start_new_sentence;
    }

    /// <summary>
    /// A first id above 0 queues that order, passing the second entry as its coefficient when one
    /// exists. An id of 0 or less queues nothing.
    /// </summary>
    private static void CheckSystemActionInSentence()
    {
        if (GameSlot.current_mss.systemFunctionIdList[0] > 0)
        {
            if (GameSlot.current_mss.systemFunctionIdList.Count > 1)
            {
                GameSlot.AddSystemOrderFunction(GameSlot.current_mss.systemFunctionIdList[0], GameSlot.current_mss.systemFunctionIdList[1]);
            }
            else
            {
                GameSlot.AddSystemOrderFunction(GameSlot.current_mss.systemFunctionIdList[0]);
            }
        }
    }

    /// <summary>
    /// Matches by waitMissionId and removes only the first match. It returns whether a mission was
    /// removed, so the caller shows a result only for a listed mission.
    /// </summary>
    private static bool RemoveCurrentMssFromMissionList()
    {
        for (int j = 1; j <= toShowMissionList.Count; j++)
        {
            if (current_mss.waitMissionId == toShowMissionList[j - 1].waitMissionId)
            {
                toShowMissionList.RemoveAt(j - 1);

                missionListChanged = true;
                return true;

            }
        }
        return false;
    }

    /// <summary>
    /// Success removes the mission, flags it as checked, jumps to toPart[0] and empties the thrown
    /// list when throwing resolved it. Failure removes the mission, flags it as failed and jumps to
    /// toPart[1]. Both read current_mss directly.
    /// </summary>
    private static void CheckCurrentMssJumpAndMissionDisplayState(MapStorySentence mss, bool isYes,bool isThrownItem)
    {
        if (isYes)
        {
            if (RemoveCurrentMssFromMissionList())
            {
                missionCheckedToShow = true;
            }
            StoryJumpTo(current_mss.toPart[0].x, current_mss.toPart[0].y);
            if (isThrownItem)
            {
                manualThrowOutItem.Clear();
            }

        }
        else
        {
            if (RemoveCurrentMssFromMissionList())
            {
                missionFailedToShow = true;
            }
            StoryJumpTo(current_mss.toPart[1].x, current_mss.toPart[1].y);
        }
    }

    /// <summary>
    /// True when the sentence has a success target and either an item condition or a throw
    /// condition.
    /// </summary>
    public static bool HasSwitch
    {
        get {
            if (current_mss.toPart[0].x > 0)
            {
                if (current_mss.caseItemIdList.Count > 0 || current_mss.getOutItemIdList.Count> 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The item condition is checked before the throw condition. With neither, the position does
    /// not change, so the final call starts the same sentence again.
    /// </summary>
    public static void CheckSwitchCase()
    {
        Debug.Log("count = " + current_mss.caseItemIdList.Count);
        if (current_mss.caseItemIdList.Count > 0 && current_mss.toPart[0].x > 0)
        {
            CheckCurrentMssJumpAndMissionDisplayState(current_mss, dataBag.HasItemGroupByOr(current_mss.caseItemIdList, current_mss.caseItemLvList) > 0,false);
        }
        else if (current_mss.getOutItemIdList.Count>0 && current_mss.toPart[0].x > 0)
        {
            CheckCurrentMssJumpAndMissionDisplayState(current_mss, HasThrownLegalItemOrList(current_mss.getOutItemIdList, current_mss.getOutItemLvList),true);
        }

        GameSlot.StartNewSentence();
    }

    #endregion

    #region 大小语句跳转
    /// <summary>
    /// Moves to the first sentence of part (x, y) and marks knot x as reached at its 1-based
    /// position, so x = 5 sets the fifth character. The assignment goes through the property, so
    /// the ending views refresh.
    /// </summary>
    public static void StoryJumpTo(int x, int y, bool instantChangeTime=false)
    {
        currentStoryPartLarge = x;
        currentStoryPartSmall = y;
        currentSentenceId = 1;
        HasReachedStoryKnot = MyStrFunc.ChangeStrChar(HasReachedStoryKnot, x, 't');
        if (instantChangeTime)
        {
            newDayNightTime = MapStory.GetSentence(x, y, 1).targetDayNightTime;
            instantTimeChange = true;
        }
        
    }
    /// <summary>
    /// Takes the position from MapStory.GetFirstMissionId, while the day-night time comes from the
    /// given start sentence. Unlike StoryJumpTo, it does not mark any knot as reached.
    /// </summary>
    public static void StoryJumpToAndSkipToSwitchMission(int x, int y, int z = 1)
    {

        Vector3Int tempVec = MapStory.GetFirstMissionId(x, y, z);
        currentStoryPartLarge = tempVec.x;
        currentStoryPartSmall = tempVec.y;
        currentSentenceId = tempVec.z;

        newDayNightTime = MapStory.GetSentence(x, y, z).targetDayNightTime;
        instantTimeChange = true;
    }

    #endregion

    /// <summary>
    /// Fills in the text placeholders: $BagLv becomes the bag level, and $ItemLv followed by an id
    /// becomes the highest level held for that id. An id held more than once is replaced on the
    /// first pass, and the Contains check skips the rest.
    /// </summary>
    public static string ReplaceSentence(string rawSentence)
    {
        if (rawSentence.Contains("$BagLv"))
        {
            rawSentence = rawSentence.Replace("$BagLv", GameSlot.dataBag.bagLevel.ToString());
        }

        if (rawSentence.Contains("$ItemLv"))
        {
            // Only replaces "$ItemLv<id>" for ids held in the bag. A placeholder followed by another
            // digit is a longer id: "$ItemLv1" leaves "$ItemLv12" alone.
            for (int i = 1; i <= GameSlot.dataBag.item.Count; i++)
            {
                if (rawSentence.Contains("$ItemLv" + GameSlot.dataBag.item[i - 1].id))
                {
                    rawSentence = Regex.Replace(rawSentence, "\\$ItemLv" + GameSlot.dataBag.item[i - 1].id + "(?!\\d)", GameSlot.dataBag.GetItemMaxLv(GameSlot.dataBag.item[i - 1].id).ToString());
                }
            }
        }

        return rawSentence;
    }

    #region 商店系统
    /// <summary>
    /// Replaces the stock with 12 new items. Random.Range excludes its upper bound, so stage 4
    /// gives levels 1 to 12, and stage 0 is treated as 1, giving 1 to 3.
    /// </summary>
    public static void GenerateShopItem()
    {
        shop.item.Clear();
        for (int i = 1; i <= 12; i++)
        {
            int newId = GameSlot.dataBag.GetShopItemId;
            int newLv = UnityEngine.Random.Range(1, Mathf.Max(1, GameSlot.dataBag.currentAbyssStageId) * 3 + 1);
            shop.AddNewItem(newId, newLv, 0);
        }
        Debug.Log(shop.DataBriefStr);
    }

    /// <summary>
    /// Refuses when the shop already holds 16 items. Otherwise it looks up the bag item at this
    /// position and sells it. Returns 1 on a sale and 0 otherwise.
    /// </summary>
    public static int TrySellItem(int positionId)
    {
        if (shop.item.Count >= 16)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_refuse_sell"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));
            return 0;
        }
        int tempOId = GameSlot.dataBag.GetItemOrderId(positionId);

        if (tempOId > 0)
        {
            SellItem(tempOId);
            return 1;
        }
        else
        {
            Debug.Log("no item here");
            return 0;
        }
    }
    /// <summary>
    /// Pays the sell price, copies id, level and exp into the shop, and shows a crystal or trade
    /// notice (ids of 9 or less take the crystal text).
    /// </summary>
    public static void SellItem(int oId)
    {
        int tempInt = GameSlot.dataBag.item[oId - 1].SellPrice;
        GameSlot.dataBag.money += tempInt;

        GameSlot.shop.AddNewItem(GameSlot.dataBag.item[oId - 1].id, GameSlot.dataBag.item[oId - 1].lv, GameSlot.dataBag.item[oId - 1].exp);


        if (GameSlot.dataBag.item[oId - 1].id <= 9)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_shop_buy_crystal"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));

        }
        else
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_complete_trade"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));

        }

        // Removal comes last because every line above reads the item at this order id.
        GameSlot.dataBag.RemoveItemByOrder(oId);
    }

    /// <summary>
    /// Refuses when the bag holds 16 items or the money is short. The price is deducted before
    /// BuyItem moves the item.
    /// </summary>
    public static int TryBuyItem(int positionId)
    {
        if (GameSlot.dataBag.item.Count >= 16)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bag_has_full"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));
            return 0;
        }

        int tempOId = GameSlot.shop.GetItemOrderId(positionId);

        if (tempOId > 0)
        {
            int tempInt = GameSlot.shop.item[tempOId - 1].Price;
            if (GameSlot.dataBag.money >= tempInt)
            {
                GameSlot.dataBag.money -= tempInt;
                BuyItem(tempOId);
                return 1;
            }
            else
            {
                GameSlot.newMsgBoxList.Add(new MsgBox("……", SentenceBank.pack.sentences["abyss_not_enough_money"].ToString(), 0, false));
                return 0;
            }
        }
        else
        {
            Debug.Log("no item here");
            return 0;
        }
    }
    /// <summary>
    /// Copies id, level and exp into the bag before removing the item from the shop, since the copy
    /// reads the shop entry.
    /// </summary>
    public static void BuyItem(int oId)
    {
        GameSlot.dataBag.AddNewItem(GameSlot.shop.item[oId - 1].id, GameSlot.shop.item[oId - 1].lv, GameSlot.shop.item[oId - 1].exp);


        GameSlot.shop.RemoveItemByOrder(oId);

        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_complete_trade"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0), "", 0.5f));
    }

    #endregion
}

/// <summary>
/// Values for itemInfoPanelState, which starts as normal.
/// </summary>
public enum ItemInfoPanelState
{
    normal, forge, dissolve, combine,throwOut,getIn, createCrystal,itemTransport,mergeTransport, auto_forge, auto_dissolve
}

/// <summary>
/// StartNewSentence sets start_new_sentence, and a newer-format slot load sets reading.
/// </summary>
public enum SentenceState
{
    start_new_sentence, bubbleShift, reading, wait, finished
}

/// <summary>
/// ManualClear saves the cleared strings and confirms, ClearAfterWrongData only queues an error
/// notice, and newApp does neither.
/// </summary>
public enum ClearStoryKnotsType
{
    ManualClear,newApp,ClearAfterWrongData
}
