/*
 * Runs the abyss hero-selection screen. InitBarList builds one HeroBar per abyss hero in a
 * scrolling column. After that, while a choose state is active, Update reloads the bars when
 * abyssHeroChanged is set and opens the detail panel when readyToOpenHeroChoosedPanel is set. The
 * detail panel shows the chosen hero and the optional level restriction, and it opens and closes
 * through scale animations whose coroutines are stopped by name before each restart. Confirming
 * loads the hero slot and raises readyToStartAbyssRun for other code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class COAbyss : MonoBehaviour
{

    /// <summary>
    /// Other code raises these static flags, and Update consumes each one and resets it.
    /// </summary>
    public static bool abyssHeroChanged = false;
    public static bool toRemember_heroListLastScrollPosition = false;
    public static float heroListLastScrollPosition = 1f;

    [SerializeField]
    private GameObject HeroBarPrefab;
    [SerializeField]
    private GameObject content;
    [SerializeField]
    private GameObject back;
    [SerializeField]
    private GameObject heroChooseScrollBarInAbyss;

    /// <summary>
    /// This is set only after InitBarList finishes its loop, and it keeps UpdateAbyssHeroList from
    /// touching heroList before the bars exist.
    /// </summary>
    private bool hasLoadUITexts;
    private List<GameObject> heroList = new List<GameObject>();
    private Vector3 startPosition = new Vector3(-9f, 120f, 0f);
    /// <summary>
    /// Vertical gap in pixels between neighbouring hero bars.
    /// </summary>
    private const int heightDelta = 300;


    [SerializeField]
    private GameObject heroName;
    [SerializeField]
    private GameObject job;
    [SerializeField]
    private GameObject desc;
    [SerializeField]
    private GameObject attributes;
    [SerializeField]
    private GameObject isRestrict;
    [SerializeField]
    private GameObject restrictLv;
    [SerializeField]
    private GameObject confirmBtnStr;

    private Text heroNameText;
    private Text jobText;
    private Text descText;
    private Text attributesText;
    private Text isRestrictText;
    private Text restrictLvText;
    private Text confirmBtnStrText;

    [SerializeField]
    private GameObject heroChoosedPanel;
    [SerializeField]
    private GameObject restrictLvPanel;
    [SerializeField]
    private GameObject outputSettingBtn;
    [SerializeField]
    private GameObject switchToFightUISettingBtn;

    /// <summary>
    /// These are static, so the restriction choice and level persist between visits to this screen.
    /// </summary>
    public static bool IsRestrictLevel = false;
    public static int restrictLevel = 1;
    public static bool readyToOpenHeroChoosedPanel = false;
    public static bool readyToStartAbyssRun = false;

    private void Start()
    {
        heroNameText = heroName.GetComponent<Text>();
        jobText = job.GetComponent<Text>();
        descText = desc.GetComponent<Text>();
        attributesText = attributes.GetComponent<Text>();
        isRestrictText = isRestrict.GetComponent<Text>();
        restrictLvText = restrictLv.GetComponent<Text>();
        confirmBtnStrText = confirmBtnStr.GetComponent<Text>();

        // Panels here are hidden by shrinking them to zero scale rather than by deactivating them.
        heroChoosedPanel.transform.localScale = Vector3.zero;
        // The two buttons that copy layout strings appear only in edit mode.
        if (COPanelList.isEditModeOn)
        {
            outputSettingBtn.transform.localScale = Vector3.one;
            switchToFightUISettingBtn.transform.localScale = Vector3.one;
        }
        else
        {
            outputSettingBtn.transform.localScale = Vector3.zero;
            switchToFightUISettingBtn.transform.localScale = Vector3.zero;
        }



    }

    private void Update()
    {
        if ((GameStatus.CurrentSceneState == SceneState.abyss_choose || GameStatus.CurrentSceneState == SceneState.abyss_transing) || GameStatus.CurrentSceneState == SceneState.abyss_choose_ui_setting)
        {
            UpdateAbyssHeroList();

            // The flag is consumed once. Both coroutines are stopped first so that a closing
            // animation still running cannot fight the opening one.
            if (readyToOpenHeroChoosedPanel)
            {
                readyToOpenHeroChoosedPanel = false;

                UpdateAbyssChoosedHeroInfo();
                GameStatus.CurrentSceneState = SceneState.abyss_hero_choosed;
                StopCoroutine("CloseHeroChoosedInAbyssCR");
                StopCoroutine("ChoosedHeroInAbyssCR");
                StartCoroutine("ChoosedHeroInAbyssCR");
            }
        }



        // Pressing S logs every bar's position and parent. This indexes heroList up to
        // AbyssHeroCount, so it needs InitBarList to have built the bars.
        if (Input.GetKeyUp(KeyCode.S))
        {
            for(int i = 1;i <= GameSlot.AbyssHeroCount; i++)
            {
                Debug.Log(heroList[i-1].transform.localPosition);
                Debug.Log(heroList[i - 1].transform.parent.name);
            }
        }


        // Another component asks for the scroll position through this flag, and the value is kept
        // in a static field.
        if (toRemember_heroListLastScrollPosition)
        {
            toRemember_heroListLastScrollPosition = false;
            RememberLastPosition();
        }

    }

    /// <summary>
    /// Joins every hero's chooseUIRectStr with newlines, with no newline after the last one. The
    /// result goes to the clipboard and a message box is queued. The list needs at least one hero,
    /// because the last entry is read outside the loop.
    /// </summary>
    public void OutputChooseUIRectString()
    {
        string outStr = "选择界面坐标：\n";
        int count = MapDataLib.abyss.abyssHeroList.Count;
        for (int i = 1; i <= count - 1; i++)
        {
            outStr += (MapDataLib.abyss.abyssHeroList[i - 1]).chooseUIRectStr + "\n";
        }

        outStr += (MapDataLib.abyss.abyssHeroList[count - 1]).chooseUIRectStr;

        GUIUtility.systemCopyBuffer = outStr;

        GameSlot.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", 0, false));
    }



    /// <summary>
    /// Same as OutputChooseUIRectString, but with each hero's fightUIRectStr.
    /// </summary>
    public void OutputFightUIRectString()
    {
        string outStr = "战斗界面坐标：\n";
        int count = MapDataLib.abyss.abyssHeroList.Count;
        for (int i = 1; i <= count - 1; i++)
        {
            outStr += (MapDataLib.abyss.abyssHeroList[i - 1]).fightUIRectStr + "\n";
        }

        outStr += (MapDataLib.abyss.abyssHeroList[count - 1]).fightUIRectStr;

        GUIUtility.systemCopyBuffer = outStr;

        GameSlot.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", 0, false));
    }


    public void InitBarList()
    {
        try
        {
            // With 3 heroes, the content is 3*300+120 = 1020 tall. The first bar sits at 510-240 =
            // 270, and the rest follow at -30 and -330.
            int sizeHeight = GameSlot.AbyssHeroCount * heightDelta + 120;


            content.GetComponent<RectTransform>().sizeDelta = new Vector2(540f, sizeHeight);
            startPosition = new Vector3(-9f, sizeHeight / 2f - 90f - 150f, 0f);
            Debug.Log("startposition = " + startPosition);
            for (int i = 1; i <= GameSlot.AbyssHeroCount; i++)
            {
                heroList.Add(Instantiate(HeroBarPrefab, back.transform));
                heroList[i - 1].transform.parent = back.transform;
                heroList[i - 1].transform.localPosition = startPosition - new Vector3(0f, heightDelta, 0f) * (i - 1);
                // Bar ids are 1-based and match the hero numbering used by GameSlot.
                heroList[i - 1].GetComponent<HeroBar>().id = i;
            }
            // Any exception in the block is swallowed, and this flag then stays false, so the bars
            // are never refreshed.
            hasLoadUITexts = true;
        }
        catch 
        { 
        }
    }


    private void UpdateAbyssHeroList()
    {
        // If a change is signalled before the bars exist, the flag stays set and the reload
        // happens once InitBarList has run.
        if (abyssHeroChanged && hasLoadUITexts)
        {
            abyssHeroChanged = false;
            for (int i = 1; i <= GameSlot.AbyssHeroCount; i++)
            {
                heroList[i - 1].GetComponent<HeroBar>().LoadTextsAndPics();
            }
        }
    }


    private void UpdateAbyssChoosedHeroInfo()
    {
        // Clamping comes first, so the displayed restrict level always lies within the hero's
        // current level.
        AdjustRestrictLevel();

        int level = GameSlot.CurrentChoosedAbyssHeroLv;
        string name = GameSlot.CurrentChoosedAbyssHeroName;


        // Every 'n' in the level sentence is replaced by the hero's level, and the name is
        // appended.
        heroNameText.text = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", level.ToString()) + name;
        // currentChoosedAbyssHero is 1-based, hence the -1 when indexing the hero list.
        jobText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].job;
        descText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].desc;

        int evadeRate = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].evadeRate;
        float atkDelta = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHero - 1].atkDelta;
        attributesText.text = SentenceBank.pack.sentences["abyss_choosed_hero_attribute_info"].ToString().Replace("$n", evadeRate.ToString()).Replace("$d", atkDelta.ToString());

        isRestrictText.text = IsRestrictLevel ? SentenceBank.pack.sentences["yes"].ToString() : SentenceBank.pack.sentences["no"].ToString();

        // With the restriction on, the confirm label shows the restricted level; otherwise it
        // shows the hero's own level.
        if (IsRestrictLevel)
        {
            restrictLvPanel.transform.localScale = Vector3.one;
            restrictLvText.text = restrictLevel.ToString();
            confirmBtnStrText.text = SentenceBank.pack.sentences["use_this_abyss_hero_start_lv"].ToString().Replace("$n", restrictLevel.ToString());
        }
        else
        {
            restrictLvPanel.transform.localScale = Vector3.zero;
            confirmBtnStrText.text = SentenceBank.pack.sentences["use_this_abyss_hero_start_lv"].ToString().Replace("$n", level.ToString());
        }


    }


    public void RememberLastPosition()
    {

        heroListLastScrollPosition = heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value;
    }


    /// <summary>
    /// Each frame the scale moves a share min(1, 15*dt) of the remaining way, which is about a
    /// quarter per frame at 60 fps. After 0.6 seconds it is snapped to exactly one.
    /// </summary>
    private IEnumerator ChoosedHeroInAbyssCR()
    {
        heroChoosedPanel.transform.localScale = Vector3.zero;
        for (float timer = 0f; timer <= 0.6f; timer += Time.deltaTime)
        {
            heroChoosedPanel.transform.localScale = Vector3.Lerp(
                    heroChoosedPanel.transform.localScale,
                    Vector3.one,
                    Mathf.Min(1f, 15f * Time.deltaTime)
                    );
            yield return 0;
        }
        heroChoosedPanel.transform.localScale = Vector3.one;
    }


    public void CloseHeroChoosed()
    {
        // Leaving the panel returns to the choose state, so Update can open the panel again.
        GameStatus.CurrentSceneState = SceneState.abyss_choose;

        StopCoroutine("ChoosedHeroInAbyssCR");
        StopCoroutine("CloseHeroChoosedInAbyssCR");
        StartCoroutine("CloseHeroChoosedInAbyssCR");
    }


    private IEnumerator CloseHeroChoosedInAbyssCR()
    {
        heroChoosedPanel.transform.localScale = Vector3.one;
        for (float timer = 0f; timer <= 0.6f; timer += Time.deltaTime)
        {
            heroChoosedPanel.transform.localScale = Vector3.Lerp(
                    heroChoosedPanel.transform.localScale,
                    Vector3.zero,
                    Mathf.Min(1f, 15f * Time.deltaTime)
                    );
            yield return 0;
        }
        heroChoosedPanel.transform.localScale = Vector3.zero;
    }


    /// <summary>
    /// The confirm button: a run starts with the chosen hero, at the restricted level when the
    /// restriction is on; COPanelList then shows the playing screen.
    /// </summary>
    public void ConfirmHeroChoosed()
    {
        // Only the hero-chosen state is accepted, so a second press during the transition does
        // nothing.
        if (GameStatus.CurrentSceneState == SceneState.abyss_hero_choosed)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_transing;
            // 0 is passed when the restriction is off, and the chosen level is passed when it is
            // on.
            GameSlot.dataBag.LoadAbyssHeroSlot(IsRestrictLevel ? restrictLevel : 0);
            readyToStartAbyssRun = true;

            StopCoroutine("ChoosedHeroInAbyssCR");
            StopCoroutine("CloseHeroChoosedInAbyssCR");
            StartCoroutine("CloseHeroChoosedInAbyssCR");
        }
    }

    /// <summary>
    /// delta may be negative. The refresh clamps the result into 1 to the hero's level before it is
    /// shown.
    /// </summary>
    public void AddRestrictLevel(int delta)
    {
        restrictLevel += delta;
        UpdateAbyssChoosedHeroInfo();
    }

    /// <summary>
    /// Hero level 5 with restrictLevel 7 gives 5, and restrictLevel 0 gives 1. Only one bound is
    /// applied per call.
    /// </summary>
    private void AdjustRestrictLevel()
    {
        if (restrictLevel < 1)
        {
            restrictLevel = 1;
            return;
        }

        if (restrictLevel > GameSlot.CurrentChoosedAbyssHeroLv)
        {
            restrictLevel = GameSlot.CurrentChoosedAbyssHeroLv;
            return;
        }
    }


    /// <summary>
    /// Flips the restriction and redraws the panel so that the label and level row follow the
    /// change.
    /// </summary>
    public void SwitchLevelRestrict()
    {
        IsRestrictLevel = !IsRestrictLevel;
        UpdateAbyssChoosedHeroInfo();
    }
}
