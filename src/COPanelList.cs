/*
 * Runs the game's main UI. Start caches the Text, Image and InputField components of the objects
 * set in the inspector, records start and hide positions, and hides panels by setting their scale
 * to zero. Update waits until every loading flag in GameStatus is true and then switches to the
 * title scene. After that it sends each frame's work by GameStatus.CurrentSceneState and
 * CurrentPlayMode, and an open message box or a menu drag holds most of that work back. In the
 * info panel state the bag's real-time jobs run; energy recovery and auto-forging keep their
 * cooldowns in GameSlot, so the values carry from frame to frame.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{

    [SerializeField] private GameObject title;
    [SerializeField] private GameObject playing;

    [SerializeField] private GameObject curtain;
    [SerializeField] private GameObject effectsCurtain;
    /// <summary>
    /// Cached from curtain in Start; stays null until Start has run.
    /// </summary>
    private Image imageCurtain;

    [SerializeField] private GameObject btn_newGame;
    /// <summary>
    /// Local position of the new-game button when Start runs, kept so the button can be put back
    /// after it moves.
    /// </summary>
    private Vector3 btn_newGame_startPosition;

    [SerializeField] private GameObject title_total_layer;

    [SerializeField] private GameObject currentVersion;
    private Text currentVersionText;

    //逻辑bug防止
    [SerializeField] private GameObject pauseBack;
    private Image pauseBackImage;
    [SerializeField] private GameObject ExitSpeedSkipCurtain;//结束快速阅读的黑幕模块（现废弃）

    [SerializeField] private GameObject saveLoadExitBtn;//存储页面，关闭存储页面的按钮
    [SerializeField] private GameObject saveLoadTitle;
    /// <summary>
    /// The save/load title starts at its scene position and ends at saveLoadTitleEndPosition, which
    /// Start sets to (0, 430, 0).
    /// </summary>
    private Vector3 saveLoadTitleStartPosition;
    private Vector3 saveLoadTitleEndPosition;
    [SerializeField] private GameObject saveLoadTitleStr; //读取还是保存
    private Text saveLoadTitleStrText;
    [SerializeField] private GameObject saveSlotPageStr;//S1/1这种东西的展示面板
    private Text saveSlotPageStrText;
    [SerializeField] private GameObject saveAndLoadWhiteMask; //下一页时白色闪烁
    private Image saveAndLoadWhiteMaskImage;

    [SerializeField] private GameObject historySentenceLayer;

    //历史面板
    [SerializeField] private GameObject historySentencePara;
    private Text historySentenceParaText;
    [SerializeField] private GameObject appVersionInHistoryLayer;
    private Text appVersionInHistoryLayerText;

    //制作组
    [SerializeField] private GameObject authorInfoTitle;
    [SerializeField] private GameObject otherAuthorInfo;
    [SerializeField] private GameObject btn_closeAuthorInfo;
    [SerializeField] private GameObject thankAuthorPanel;

    //展示厅
    [SerializeField] private GameObject endingList;
    [SerializeField] private GameObject endingListTitle;
    [SerializeField] private GameObject endingListExitBtn;
    [SerializeField] private GameObject endingListResetBtn;
    [SerializeField] private GameObject endingListMoreInfo;

    //COItemBoard组件
    private COItemBoard bagCellBoardCanvas;

    #region 游戏内部
    //item面板
    [SerializeField] private GameObject bagCellBoard;


    //锁住界面提示
    [SerializeField] private GameObject panelLockHint;
    //极速阅读模式下的预警提示
    [SerializeField] private GameObject readRushHint;
    private Text readRushHintText;

    //如果有道具拖拽到这个区域内，进入背包
    [SerializeField] private Vector3 bagExitPosition; //触发进入背包的拖拽区域位置

    //背包拖拽表达相关
    private Vector3 startPosition; //拖拽起始位置
    /// <summary>
    /// Start and end cell ids of a bag drag, kept alongside the start and end positions while
    /// hasClickDown is set.
    /// </summary>
    private int startPositionId;
    private int endPositionId;
    private bool hasClickDown; //是否点下过，如果点下过了没松开就会检查是否拖拽
    private Vector3 endPosition; //拖拽结束位置

    //任务进度条
    [SerializeField] private GameObject missionCountDownArea;
    [SerializeField] private GameObject missionCountDownBar;
    [SerializeField] private GameObject missionSkip;
    [SerializeField] private GameObject missionCountDownTime;
    private Text missionCountDownTimeText;
    //item详情页面
    [SerializeField] private GameObject itemInfoPanel;
    [SerializeField] private GameObject infoPanel;
    [SerializeField] private GameObject btnForgePanel;
    [SerializeField] private GameObject btnDissolvePanel;
    [SerializeField] private GameObject btnAutoForgePanel;
    [SerializeField] private GameObject btnAutoDissolvePanel;
    //自动进化自动分解设定相关
    [SerializeField] private GameObject btnForgePanelPic;
    [SerializeField] private GameObject btnDissolvePanelPic;
    [SerializeField] private GameObject btnAutoForgePanelPic;
    [SerializeField] private GameObject btnAutoDissolvePanelPic;
    [SerializeField] private GameObject btnAutoForgeToEndPanelPic;
    [SerializeField] private GameObject btnAutoDissolveToEndPanelPic;
    [SerializeField] private GameObject btnAutoForgeToEndStr;
    [SerializeField] private GameObject btnAutoDissolveToEndStr;
    private Text btnAutoForgeToEndStrText;
    private Text btnAutoDissolveToEndStrText;

    //自动进化分解锁定的等级(注意自动进化锁定等级和一键进化界面显示的等级不是一回事)
    [SerializeField] private GameObject autoForgeTargeLvPanel;
    [SerializeField] private GameObject autoDissolveTargetLvPanel;
    [SerializeField] private GameObject autoForgeTargetLvStr;
    [SerializeField] private GameObject autoDissolveTargetLvStr;
    private InputField autoForgeTargetLvStrText;
    private InputField autoDissolveTargetLvStrText;

    [SerializeField] private GameObject itemName;
    [SerializeField] private GameObject itemLevel;
    [SerializeField] private GameObject itemDesc;
    [SerializeField] private GameObject itemProgressBar;
    [SerializeField] private GameObject itemProgressValue;
    [SerializeField] private GameObject itemInfoPanelExitBtn;
    private Text itemNameText;
    private Text itemLevelText;
    private Text itemDescText;
    private Text itemProgressValueText;
    //item详情页面展示的那些参数
    [SerializeField] private GameObject bagEnergyBar;
    [SerializeField] private GameObject bagEnergyValue;
    [SerializeField] private GameObject bagExpBar;
    [SerializeField] private GameObject bagExpValue;
    [SerializeField] private GameObject bagLv;
    /// <summary>
    /// Displayed energy value, kept apart from the bag's real value so the number can move toward
    /// it over several frames.
    /// </summary>
    private int currentBagEnergyValue; //当前背包能量，用于背包能量增加过程的平滑动画
    private int currentBagExpValue; //当前背包经验，用于背包经验增加过程的平滑动画
    private Text bagEnergyText;
    private Text bagExpText;
    private Text bagLvText;

    //1. Report汇报 //奖励出现位置
    [SerializeField] private Vector3 forgeResultPosition;
    [SerializeField] private Vector3 forgeErrorPosition;
    [SerializeField] private Vector3 energyGotResultPosition;
    [SerializeField] private Vector3 expGotResultPosition;
    [SerializeField] private Vector3 itemLvUpReportPosition;
    [SerializeField] private Vector3 bagLvUpReportPosition;
    //2. 获得能量或经验时，面板会出现能量spring的flow
    [SerializeField] private Vector3 expGotFlowStartPosition;
    //storyParagraph面板    
    [SerializeField] private GameObject storyParagraphBackBack;
    [SerializeField] private GameObject storyParagraphBackLayer;
    private GameObject storyParaBack;//semi的instantiate在这里
    [SerializeField] private GameObject storyAccHint;
    [SerializeField] private GameObject storyParagraphStr;
    private Text storyParagraphStrText;
    [SerializeField] private GameObject storyParagraphTitleStr;
    private Text storyParagraphTitleStrText;
    [SerializeField] private GameObject storyParaExitBtn;

    //playing的面板
    [SerializeField] private GameObject playingPanelMission;
    [SerializeField] private GameObject playingPanelItemCell;
    [SerializeField] private GameObject playingPanelBagInfo;
    [SerializeField] private GameObject playingPanelPausePanel;
    [SerializeField] private GameObject btn_rush_reading;
    /// <summary>
    /// Show positions are read from the scene in Start. Hide positions are 600 units to the side:
    /// the mission panel to the right, the item cell panel to the left.
    /// </summary>
    private Vector3 playingPanelMissionShowPosition;
    private Vector3 playingPanelMissionHidePosition;
    private Vector3 playingPanelItemCellShowPosition;
    private Vector3 playingPanelItemCellHidePosition;


    #endregion

    //剧情载入时专用
    [SerializeField] private GameObject LayerSpeakCenter;

    [SerializeField] private GameObject chapterBackPrefab;
    [SerializeField] private GameObject chapterStageLayer;
    [SerializeField] private GameObject currentMission;
    private Text currentMissionText;
    [SerializeField] private GameObject missionCheck;
    [SerializeField] private GameObject missionFail;

    private const int bubbleHeight = 150;
    private const int displaySideWidth = 70;

    #region 底下菜单栏相关
    [SerializeField] private GameObject btn_otherModeList;
    [SerializeField] private GameObject panel_otherModeList;
    private Color std_color_1;
    private Color std_color_2;

    [SerializeField] private GameObject btn_combine_panel;
    /// <summary>
    /// Allocated once in Start at 540 by 960, so the same texture is reused rather than created
    /// each time it is needed.
    /// </summary>
    private Texture2D scrShotTex;
    #endregion

    #region DEV开发者模式相关
    [SerializeField] private GameObject unlockcalctext;
    private Text unlockcalctextText;
    [SerializeField] private GameObject inquiryBtn;

    #endregion

    #region 开始的剧情通用专用(对话带头像)
    private int SwitchStoryAvatarPreId;
    private int SwitchStoryAvatarCurId;
    private Vector3 avatarStartPosition;
    #endregion

    #region 剧情场景专用
    [SerializeField] private GameObject playingBackLayer_mask;
    private Image playingBackLayer_mask_image;
    private int preSceneBackPicId;//检查场景是否有更替变幻
    private bool isSwitchingPlayingBackCR;
    #endregion

    #region 大世界战斗模式相关
    [SerializeField] private GameObject SCFightPanel;
    [SerializeField] private GameObject SCBulletLayer;
    [SerializeField] private GameObject SCFightInfo;
    private Text SCFightInfoText;
    private GameObject SCFightHero; //角色
    private AniRole SCFightHeroData;
    [SerializeField] private GameObject gameOver;//游戏结束后出现在战斗模式面板上
    #endregion

    #region 战斗模式下的大招组件相关
    [SerializeField] private GameObject SCFightModePanel;
    [SerializeField] private GameObject SCFightModeArrow;
    [SerializeField] private GameObject SCFightBigSkillBar;
    [SerializeField] private GameObject SCFightBigSkillBall;
    private float SCFightBigSkillCDTime; //冷却时间，需要可变
    [SerializeField] private GameObject BigSkillEffectPrefab;
    [SerializeField] private GameObject BigSkillEffectLayer;
    [SerializeField] private GameObject BigSkillEffectFreezeLayer;
    [SerializeField] private GameObject EffectBlankPrefab;
    private float SCFightBigSkillCastCD; //大招回复的CD时间
    private bool IsPlayChangeTimeLayerAnimation;//是否播放过下移背景动画
    #endregion

    #region 展示厅页面相关
    [SerializeField] private GameObject zoomingEndingTree;

    [SerializeField] private GameObject endingListMoreInfoBtn;
    private Vector3 endingListMoreInfoBtnPositionBeforeZoom;

    //注意touch开头都是展示厅的touch！
    private bool IsTouchedInEndingList;
    private float startTouchDistanceInEndingList;

    [SerializeField] private GameObject endingBackLarge;
    private Image endingBackLargeImage;
    [SerializeField] private GameObject endingBackPart2;
    private Image endingBackPart2Image;
    [SerializeField] private GameObject EL_backback;
    private Vector3 endingListWeaponBackStartPosition;

    //关卡栏目的总标题
    [SerializeField] private GameObject stageListTitle;
    private Text stageListTitleText;
    #endregion

    /// <summary>
    /// Start does set-up only. It caches components once so per-frame code does not call
    /// GetComponent, and it pushes hidden panels to zero scale. It must finish before the loading
    /// gate in Update can open, because it sets GameStatus.hasLoadDisplay near its end.
    /// </summary>
    void Start()
    {
        currentVersionText = currentVersion.GetComponent<Text>();
        currentVersionText.text = "版本：" + Application.version;

        imageCurtain = curtain.GetComponent<Image>();

        btn_newGame_startPosition = btn_newGame.transform.localPosition;

        readRushHintText = readRushHint.GetComponent<Text>();

        missionCountDownTimeText = missionCountDownTime.GetComponent<Text>();

        endingListMoreInfoBtnPositionBeforeZoom = endingListMoreInfoBtn.transform.localPosition;

        // Clears the six bubble slots and their unit entries, so both arrays begin empty.
        for (int i = 1; i <= 6; i++)
        {
            bubbleArray[i - 1] = null;
            bubbleUnitArray[i - 1] = null;
        }

        // If parsing fails, TryParseHtmlString leaves the output color at its default, and the two
        // standard colors stay clear black.
        ColorUtility.TryParseHtmlString(std_color_str_1, out std_color_1);
        ColorUtility.TryParseHtmlString(std_color_str_2, out std_color_2);

        // Caches the image and text of the three combine-mode buttons before SwitchCombineMode(2)
        // selects mode 2 as the starting mode.
        for (int i = 1; i <= 3; i++)
        {
            btn_combine_mode_image[i - 1] = btn_combine_mode[i - 1].GetComponent<Image>();
            btn_combine_mode_str_text[i - 1] = btn_combine_mode_str[i - 1].GetComponent<Text>();
        }
        SwitchCombineMode(2);

        // The exit button starts at zero scale, which keeps it hidden and unclickable until the
        // save/load page opens.
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitleStartPosition = saveLoadTitle.transform.localPosition;
        saveLoadTitleEndPosition = new Vector3(0, 430, 0);
        saveLoadTitleStrText = saveLoadTitleStr.GetComponent<Text>();
        // For each of the 8 slots, the load path slides from the slot's scene x to x 0 at the same
        // y, and the save path does the same 50 units higher. For example, a slot at (200, -100)
        // gives a load end of (0, -100), a save start of (200, -50) and a save end of (0, -50).
        for (int i = 1; i <= 8; i++)
        {
            btnLoadSlotStartPosition[i - 1] = btnSaveLoadSlot[i - 1].transform.localPosition;
            btnLoadSlotEndPosition[i - 1] = new Vector3(0, btnSaveLoadSlot[i - 1].transform.localPosition.y, 0);
            btnSaveSlotStartPosition[i - 1] = new Vector3(btnLoadSlotStartPosition[i - 1].x, btnLoadSlotStartPosition[i - 1].y + 50, 0);
            btnSaveSlotEndPosition[i - 1] = new Vector3(0, btnLoadSlotStartPosition[i - 1].y + 50, 0);
        }
        // The brief and id arrays must each hold at least 7 entries, or indexing throws here at
        // start-up.
        for (int i = 1; i <= 7; i++) //btnSaveLoadSlotBrief需要至少7个
        {
            btnSaveLoadSlotBriefText[i - 1] = btnSaveLoadSlotBrief[i - 1].GetComponent<Text>();
            btnSaveLoadSlotIdText[i - 1] = btnSaveLoadSlotId[i - 1].GetComponent<Text>();
        }
        saveSlotPageStrText = saveSlotPageStr.GetComponent<Text>();
        saveAndLoadWhiteMaskImage = saveAndLoadWhiteMask.GetComponent<Image>();

        //逻辑bug防止
        pauseBack.transform.localScale = Vector3.zero;
        pauseBackImage = pauseBack.GetComponent<Image>();
        pauseBackImage.color = new Color(0, 0, 0, 0);

        // Records the scene positions of the 4 pause buttons before ResetPauseBtnsPosition(0)
        // moves them, so their original layout is kept.
        for (int i = 1; i <= 4; i++)
        {
            btnsPausePosition[i - 1] = btnsPause[i - 1].transform.localPosition;
        }
        ResetPauseBtnsPosition(0);

        historySentencePara.transform.localPosition = new Vector3(-3f, -386.4f, 0);
        historySentenceParaText = historySentencePara.GetComponent<Text>();
        appVersionInHistoryLayerText = appVersionInHistoryLayer.GetComponent<Text>();
        historySentenceLayer.transform.localScale = Vector3.zero;

        // An x scale of 0 collapses the panel horizontally. Update treats an x scale below 0.02 on
        // storyParagraphBackBack as the story paragraph being closed.
        storyParagraphBackBack.transform.localScale = new Vector3(0, 1, 1);
        // Only one backing is created, from the first prefab, and it is parented under the back
        // layer.
        storyParaBack = Instantiate(storyParaBackPrefab[0], storyParagraphBackLayer.transform);
        storyParagraphStrText = storyParagraphStr.GetComponent<Text>();
        storyParagraphTitleStrText = storyParagraphTitleStr.GetComponent<Text>();
        storyParagraphStrText.text = "";
        storyParagraphTitleStrText.text = "";
        storyParagraphBackLayer.transform.localScale = new Vector3(0, 1, 1);

        currentMissionText = currentMission.GetComponent<Text>();

        itemNameText = itemName.GetComponent<Text>();
        itemLevelText = itemLevel.GetComponent<Text>();
        itemDescText = itemDesc.GetComponent<Text>();
        itemProgressValueText = itemProgressValue.GetComponent<Text>();
        bagEnergyText = bagEnergyValue.GetComponent<Text>();
        bagExpText = bagExpValue.GetComponent<Text>();
        bagLvText = bagLv.GetComponent<Text>();

        // The 4 auto-forge labels start at x 999, off-screen. AutoCrystalForge moves the first two
        // above their cells when auto-forge is active.
        for (int i = 1; i <= 4; i++)
        {
            autoForgeTitle[i - 1].transform.localPosition = new Vector3(999, 0, 0);
            autoForgeTitleText[i - 1] = autoForgeTitle[i - 1].GetComponent<Text>();
        }

        // Binds the bag board to the bag data in the current slot. AutoCrystalForge later reads
        // cellCenterPosition from this board.
        bagCellBoardCanvas = bagCellBoard.GetComponent<COItemBoard>();
        bagCellBoardCanvas.InitDataBoard(GameSlot.dataBag);

        for (int i = 1; i <= 2; i++)
        {
            dragHintText[i - 1] = dragHint[i - 1].GetComponent<Text>();
            dragHintBack[i - 1].transform.localScale = Vector3.zero;
        }

        // Placeholder text with both bars at zero width; these stay until the first value refresh
        // writes real numbers.
        bagEnergyText.text = "100/100";
        bagExpText.text = "0/50";
        bagEnergyBar.transform.localScale = new Vector3(0, 1, 1);
        bagExpBar.transform.localScale = new Vector3(0, 1, 1);

        // This is the last loading flag Update needs; once the slot, language, sound and map flags
        // are also set, the title opens.
        GameStatus.hasLoadDisplay = true;

        playingPanelMissionShowPosition = playingPanelMission.transform.localPosition;
        playingPanelItemCellShowPosition = playingPanelItemCell.transform.localPosition;
        // The hide positions are computed from the show positions, so moving a panel in the scene
        // moves its hide spot with it.
        playingPanelMissionHidePosition = playingPanelMissionShowPosition + new Vector3(600, 0, 0);
        playingPanelItemCellHidePosition = playingPanelItemCellShowPosition + new Vector3(-600, 0, 0);

        btnAutoForgeToEndStrText = btnAutoForgeToEndStr.GetComponent<Text>();
        btnAutoDissolveToEndStrText = btnAutoDissolveToEndStr.GetComponent<Text>();
        autoForgeTargetLvStrText = autoForgeTargetLvStr.GetComponent<InputField>();
        autoDissolveTargetLvStrText = autoDissolveTargetLvStr.GetComponent<InputField>();

        unlockcalctextText = unlockcalctext.GetComponent<Text>();

        playingBackLayer_mask_image = playingBackLayer_mask.GetComponent<Image>();

        endingBackLargeImage = endingBackLarge.GetComponent<Image>();
        endingBackPart2Image = endingBackPart2.GetComponent<Image>();

        // avatarList must hold at least one element. Its first entry gives the shared start
        // position, and avatarIsOnList gets one false for each avatar before ResetAvatarAndOthers
        // runs.
        avatarStartPosition = avatarList[0].transform.localPosition;
        for (int i = 1; i <= avatarList.Count; i++)
        {
            avatarIsOnList.Add(false);
        }
        ResetAvatarAndOthers();

        endingListWeaponBackStartPosition = EL_backback.transform.localPosition;
        stageListTitleText = stageListTitle.GetComponent<Text>();
        // Cleared before it is refilled, so running Start again would not leave stale Text
        // references at the front of the list.
        EL_chapterNameListText.Clear();
        for (int i = 1; i <= EL_chapterNameList.Count; i++)
        {
            EL_chapterNameListText.Add(EL_chapterNameList[i - 1].GetComponent<Text>());
        }

        SCFightPanel.transform.localScale = Vector3.zero;
        gameOver.transform.localScale = Vector3.zero;
        SCFightInfoText = SCFightInfo.GetComponent<Text>();

        scrShotTex = new Texture2D(540, 960);
    }

    /// <summary>
    /// Each frame Update first waits for loading. After that it runs global checks such as cheats,
    /// system orders and bubbles, then work that depends on the scene state. The Escape check runs
    /// every frame in either phase, last of all.
    /// </summary>
    void Update()
    {
        #region hasLoadall！
        // Until every loading flag is true, none of the gameplay code below runs. The switch to
        // the title happens in a single frame, and hasLoadAll then stays true.
        if (GameStatus.hasLoadAll == false)
        {
            if (GameStatus.hasLoadSlotData
                && GameStatus.hasLoadLanguage
                && GameStatus.hasLoadSound
                && GameStatus.hasLoadMapData
                && GameStatus.hasLoadDisplay)
            {
                GameStatus.hasLoadAll = true;
                GameStatus.CurrentSceneState = SceneState.title;
                // The title is shown at full scale and the playing root is collapsed on x. Scale
                // is used in place of SetActive throughout this class.
                title.transform.localScale = new Vector3(1, 1, 1);
                playing.transform.localScale = new(0, 1, 1);


                // When this cheat flag is on, the warning is printed three times and a music page
                // is started, so the mode is hard to miss.
                if (LoadManager.isAllHeroOpenCheatOn)
                {
                    TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！");
                    TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！");
                    TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！");
                    GameSound.NewMusicPage(15);
                }
            }
        }
        #endregion
        else if (GameStatus.hasLoadAll == true)
        {
            #region cheat检测
            Cheat();
            #endregion

            #region 系统消息检测
            CheckSystemOrderList();
            #endregion

            #region 消息气泡管理
            SuperTextBullet.Update();
            #endregion

            #region 状态重置额外检测（防误）
            //如果在CurrentSceneState! = SceneState.playing，自动重置会s
            if (GameStatus.CurrentSceneState != SceneState.playing || GameSlot.IsMsgBoxOn == true)
            {
                GameSlot.currentPlayingDragTime = 0;
            }
            #endregion

            #region playing和playing_infopanel情况下数值检测

            // Play time grows in the playing, info panel and story states. A 60 fps frame adds
            // about 0.0167 s to both the total and the current-round timers.
            if (GameStatus.CurrentSceneState == SceneState.playing
                || GameStatus.CurrentSceneState == SceneState.playing_infopanel
                || GameStatus.CurrentSceneState == SceneState.playing_story)
            {
                GameSlot.totalPlayingTime += Time.deltaTime;
                GameSlot.currentRoundPlayingTime += Time.deltaTime;
                CheckCombineModePanelDisplay();

                if (GameStatus.CurrentPlayMode == PlayMode.main_story)
                {
                    CheckUIHintDisplay();
                }
                else if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                {
                    // Abyss time, both the total and the per-round time on the bag, advances only
                    // when no message box is open and no menu drag is running. Dragging therefore
                    // pauses the abyss run.
                    if (GameSlot.IsMsgBoxOn == false && GameSlot.currentPlayingDragTime < 0.1f)
                    {
                        GameSlot.totalAbyssPlayingTime += Time.deltaTime;
                        GameSlot.dataBag.currentAbyssRoundTime += Time.deltaTime;
                        UpdateAbyssRun();
                    }

                    // In abyss mode the lock hint is kept collapsed every frame.
                    panelLockHint.transform.localScale = new Vector3(0, 1, 1);
                }
            }

            //在playing或playingstory的时候
            if (GameStatus.CurrentSceneState == SceneState.playing
                || GameStatus.CurrentSceneState == SceneState.playing_story)
            {
                if (GameSlot.IsMsgBoxOn == false)
                {
                    // Auto-save is skipped while story mode is on, so a save is never written in
                    // the middle of a story.
                    if (isStoryModeOn == false)
                    {
                        AutoSave();
                    }

                    CheckBagCellClick();

                    //菜单不拖动时
                    if (GameSlot.currentPlayingDragTime < 0.1f)
                    {
                        // The background is switched only in the plain playing state, not during
                        // playing_story.
                        if (GameStatus.CurrentSceneState == SceneState.playing)
                        {
                            SwitchPlayingBack();
                        }

                        if (GameStatus.CurrentPlayMode == PlayMode.main_story)
                        {
                            CheckMissionComplete();
                            UpdateShowStorySpeak();
                            // CheckExitStoryParagraph runs before UpdateShowStoryParagraph, so a
                            // close request is handled before the paragraph is drawn again in the
                            // same frame.
                            CheckExitStoryParagraph(); //这个真的要写在这里。
                            UpdateShowStoryParagraph();

                            //下面的函数里已经包含了是否是在节目表上的过滤
                            CheckEndingExitBtn();
                        }
                    }
                }
                // Number and bar animation runs even when a message box is open, so shown values
                // keep moving toward their targets.
                CheckNumAndBarChange();
            }
            //在playing_info的时候
            else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            {
                if (GameSlot.IsMsgBoxOn == false)
                {
                    if (isStoryModeOn == false)
                    {
                        AutoSave();
                    }
                    CheckPanelBtnDisplay();
                    if (GameStatus.CurrentPlayMode == PlayMode.main_story)
                    {
                        CheckMissionComplete();
                    }

                    //背包机制执行时
                    if (GameSlot.IsOpenPanelRealTime == true)
                    {
                        EnergyRecover();
                        AutoCrystalForge();
                        PotionGenerate();
                        CopyItems();
                        AttackItem();
                    }
                }
                CheckNumAndBarChange();
            }
            #endregion

            #region 大世界优先级处理
            //存在清空了之后但是急速阅读还在结束的空缺
            if (GameStatus.CurrentSceneState == SceneState.playing
                && (storyParagraphBackBack.transform.localScale.x < 0.02f)
                || (GameStatus.CurrentSceneState == SceneState.playing_story
                    && GameSlot.isStoryModePanelOn == true)
                )
            {
                CheckMissionDisplay();
            }
            #endregion

            #region 深渊商店状态下
            // Both shop states hide the lock hint and keep the combine-mode panel checked, as the
            // playing states do.
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy
            || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
            {
                panelLockHint.transform.localScale = new Vector3(0, 1, 1);
                CheckCombineModePanelDisplay();
            }
            #endregion

            #region _stopChange相关
            if (GameStatus.CurrentSceneState == SceneState.playing_stopchange_fight)
            {
                UpdateSCFight();
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_stopchange_bigskill)
            {
                UpdateBigSkillEffect();
            }

            #endregion

            #region 展示厅
            CheckMobileZoomingEndingList();
            #endregion

            // The flag is used once and then cleared. The coroutine is stopped by name before it
            // is started, so only one copy of the move to playing runs.
            if (COAbyss.readyToStartAbyssRun)
            {
                COAbyss.readyToStartAbyssRun = false;
                StopCoroutine("FromAbyssChooseListToPlayingCR");
                StartCoroutine("FromAbyssChooseListToPlayingCR");
            }

            // CheckClear runs once a frame, after all other post-loading work.
            CheckClear();
        }
        // Called outside the hasLoadAll branches, so Escape is handled during loading too.
        CheckEscapeBtn();//最下方的最优先级检查

    }

    #region 一些更细的检测
    /// <summary>
    /// Reads one Escape release per frame and acts by scene state. On the title it quits the app.
    /// In playing or pause it toggles the pause menu, in main story only. It closes the info panel
    /// or the ending list when one of them is open. Any other state ignores Escape, and edit mode
    /// blocks it fully.
    /// </summary>
    private void CheckEscapeBtn()
    {
        if(isEditModeOn == true)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (GameStatus.CurrentSceneState == SceneState.title)
            {
                Application.Quit();
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing)
            {
                if (GameStatus.CurrentPlayMode == PlayMode.main_story)
                {
                    ClickPauseBtn();
                }
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_pause)
            {
                if (GameStatus.CurrentPlayMode == PlayMode.main_story)
                {
                    ClickPauseBtn();
                }
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            {
                CloseInfoPanel();
            }
            else if(GameStatus.CurrentSceneState == SceneState.endinglist)
            {
                CloseEndingList();
            }
        }
    }

    #region 背包自动机制相关
    /// <summary>
    /// Handles 2 auto-forge slots. Slot 1 targets the cell of the bag's first item; slot 2 targets
    /// the cell that GetLeastLevelPositionId returns. While a slot has auto-forge points, its label
    /// floats over the target cell and its cooldown in GameSlot.autoForgeCD grows. Each time the
    /// cooldown passes 3, the item gets progress equal to the total auto-forge value, unless it is
    /// already at NormalItemMaxLevel.
    /// </summary>
    private void AutoCrystalForge()
    {
        //以下为极速阅读mode模式的3倍加速
        float autoForgeInterval = 3f;

        //注意补充时异步BUG的问题
        //不会，因为刷新在5秒以上，而后面的逻辑不会超过跳出

        for (int i = 1; i <= 2; i++)
        {
            // The total for this slot is 0 or less when no auto-forge is set, and the else branch
            // then parks the label at x 9999.
            int totalAutoForge = GameSlot.dataBag.GetTotalAutoForge(i);
            if (totalAutoForge > 0)
            {
                //1是晶体主体最低级在上位，2是其他材料最低级在上位
                int selectedPositionId = 0;
                int selectedItemOrderId = 0;
                if (i == 1)
                {
                    selectedPositionId = GameSlot.dataBag.item[0].pId;

                }
                else if (i == 2)
                {
                    selectedPositionId = GameSlot.dataBag.GetLeastLevelPositionId();
                    // A position of 0 means no item qualifies. The label is moved off-screen to x 999
                    // and the slot is skipped.
                    if(selectedPositionId == 0)
                    {
                        autoForgeTitle[i - 1].transform.localPosition = new Vector3(999, 0, 0);
                        continue;
                    }
                }

                // Positions are 1-based cell indices. The label floats 130 units above the cell and
                // bobs by ±6 using cos(4·time).
                autoForgeTitle[i - 1].transform.localPosition = bagCellBoardCanvas.cellCenterPosition[selectedPositionId - 1]
                    + new Vector3(0, 130 + Mathf.Cos(Time.time * 4) * 6, 0);

                // The cooldown advances only when this flag is set, and each frame adds the frame
                // time plus RealReadRushPower. With a power of 0 at 60 fps, the 3-second interval
                // takes about 180 frames.
                if (GameSlot.IsRecoverByReadMode == true)
                {
                    GameSlot.autoForgeCD[i - 1] += Time.deltaTime + GameSlot.RealReadRushPower;
                }

                // Subtracting the interval keeps any time beyond it: 3.4 becomes 0.4. At most one
                // forge happens per frame, even if the cooldown has grown past several intervals.
                if (GameSlot.autoForgeCD[i - 1] >= autoForgeInterval)
                {
                    GameSlot.autoForgeCD[i - 1] -= autoForgeInterval;
                    // The progress call takes the position id, while the level check needs the
                    // item's order id in the item list. Both are 1-based.
                    selectedItemOrderId = GameSlot.dataBag.GetItemOrderId(selectedPositionId);
                    int fullLvCheckLv = GameSlot.dataBag.item[selectedItemOrderId - 1].lv;

                    if (GameStatus.CurrentSceneState == SceneState.playing_infopanel
                        || GameStatus.CurrentSceneState == SceneState.playing)
                    {
                        if (fullLvCheckLv < GameSlot.dataBag.NormalItemMaxLevel) //非满级才可
                        {
                            autoForgeTitleText[i - 1].text = SentenceBank.pack.sentences["auto"].ToString();
                            ItemAddProgress(selectedPositionId, totalAutoForge, isAuto: true, false, false);
                            // Marks the board cell as changed so the bag board redraws the forged
                            // item.
                            GameSlot.dataBag.boardHasChanged[selectedPositionId - 1] = true;//003加这个可以在自动强化时更新背包装备板
                        }
                        else //满级不可
                        {
                            autoForgeTitleText[i - 1].text = SentenceBank.pack.sentences["auto"].ToString() + "(" + SentenceBank.pack.sentences["fullLv"].ToString() + ")";
                            // A full-level target makes the method return, so slot 2 is not looked
                            // at in this frame when slot 1 ends here.
                            return;
                        }
                    }
                    else
                    {
                        // Outside the playing and info panel states the method returns at the
                        // forge step. The cooldown has already been reduced, so that forge is
                        // lost.
                        return;
                    }
                }
            }
            else
            {
                autoForgeTitle[i - 1].transform.localPosition = new Vector3(9999, 0, 0);
            }
        }
    }

    /// <summary>
    /// Adds energy every 5 seconds of built-up cooldown, stored in GameSlot.energyRecoverCD. Each
    /// trigger adds 5 plus the bag's energy recovery bonus; a bonus of 3 gives 8 energy.
    /// </summary>
    private void EnergyRecover()
    {
        //以下为极速阅读mode模式的3倍加速
        int energyRecoverInterval = 5;

        if (GameSlot.IsRecoverByReadMode == true)
        {
            // Like auto-forge, this cooldown grows only when IsRecoverByReadMode is true, by the
            // frame time plus RealReadRushPower each frame.
            GameSlot.energyRecoverCD += Time.deltaTime + GameSlot.RealReadRushPower;
        }

        if (GameSlot.energyRecoverCD >= energyRecoverInterval)
        {
            // Subtracting 5 keeps the remainder, so 5.3 becomes 0.3. At most one recovery happens
            // per frame, and a cooldown of 12 takes three frames to drain.
            GameSlot.energyRecoverCD -= energyRecoverInterval;
            int totalEnergyRecoverPlus = 5 + GameSlot.dataBag.GetTotalEnergyRecoverPlus();
            BagAddEnergy(totalEnergyRecoverPlus, false);
        }
    }
    #endregion

    #endregion
}
