/*
 * Drives one hero row in the abyss hero-selection list, where id is the 1-based index into the
 * hero table, the saved level list and the other per-hero lists. Start caches components and shows
 * or hides the edit controls. LoadTextsAndPics then fills pictures, texts, lock state and the
 * experience bar from MapDataLib, GameSlot and SentenceBank. In edit mode the AddHero* methods
 * nudge the hero picture's stored rectangle and write it back. Outside edit mode ChooseHero
 * decides whether the hero can be picked: an owned hero or an open list goes straight through, a
 * reachable unlock first sets the level, and otherwise a message box is queued. IsReachUnlock
 * holds the per-type unlock rule that both the lock text and the shining lock icon use.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroBar : MonoBehaviour
{
    /// <summary>
    /// 1-based; every per-hero lookup below uses id - 1, so id 0 would index -1.
    /// </summary>
    public int id;

    // GO
    public GameObject barBackPic;
    public GameObject heroPic;
    public GameObject heroName;
    public GameObject job;
    public GameObject lv;
    public GameObject desc;
    public GameObject lockIcon;
    public GameObject expBar;

    public GameObject lockDesc;

    // component
    public Image barBackPicImage;
    public Image heroPicImage;
    Image lockIconImage;
    public Text heroNameText;
    public Text jobText;
    public Text lvText;
    public Text descText;
    public Text lockDescText;

    public GameObject editArea;
    public GameObject settingX;
    public GameObject settingY;
    public GameObject settingWidth;
    public GameObject settingHeight;

    Text settingXText;
    Text settingYText;
    Text settingWidthText;
    Text settingHeightText;

    void Start()
    {
        barBackPicImage = barBackPic.GetComponent<Image>();
        heroPicImage = heroPic.GetComponent<Image>();
        lockIconImage = lockIcon.GetComponent<Image>();

        heroNameText = heroName.GetComponent<Text>();
        jobText = job.GetComponent<Text>();
        lvText = lv.GetComponent<Text>();
        descText = desc.GetComponent<Text>();
        lockDescText = lockDesc.GetComponent<Text>();

        // In edit mode the position and size controls are shown at full scale. Otherwise they are
        // collapsed to zero scale rather than deactivated.
        if (COPanelList.isEditModeOn)
        {
            editArea.transform.localScale = Vector3.one;
        }
        else
        {
            editArea.transform.localScale = Vector3.zero;
        }

        // LoadTextsAndPics and the AddHero* methods write to these Text fields, so they must run
        // after Start.
        settingXText = settingX.GetComponent<Text>();
        settingYText = settingY.GetComponent<Text>();
        settingWidthText = settingWidth.GetComponent<Text>();
        settingHeightText = settingHeight.GetComponent<Text>();
    }

    public void AddHeroX(int delta)
    {
        // Rect is a value type, so the edited copy has no effect until it is assigned back into
        // the hero table at the end.
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        // delta may be negative; for example, x = 100 with delta -5 moves the picture to x = 95.
        // Nothing clamps the result.
        rect = new Rect(rect.x + delta, rect.y, rect.width, rect.height);

        heroPic.transform.localPosition = new Vector3(rect.x, rect.y, 0);
        settingXText.text = rect.x.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = rect;
    }

    public void AddHeroY(int delta)
    {
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        rect = new Rect(rect.x, rect.y + delta, rect.width, rect.height);

        heroPic.transform.localPosition = new Vector3(rect.x, rect.y, 0);
        settingYText.text = rect.y.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = rect;
    }

    public void AddHeroWidth(int delta)
    {
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        rect = new Rect(rect.x, rect.y, rect.width + delta, rect.height);

        // Width and height change sizeDelta only. Position stays in localPosition, so the
        // rectangle's x and y are not reapplied here.
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);
        settingWidthText.text = rect.width.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = rect;
    }

    public void AddHeroHeight(int delta)
    {
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        rect = new Rect(rect.x, rect.y, rect.width, rect.height + delta);

        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);
        settingHeightText.text = rect.height.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = rect;
    }

    void Update()
    {
        CheckToUnlockShining();

    }

    void CheckToUnlockShining()
    {
        // Only a hero that is not owned yet (saved level 0) but already meets its unlock condition
        // flashes, to show it can be unlocked.
        if (GameSlot.abyssHeroLvList[id - 1] == 0 && IsReachUnlock)
        {
            // Each channel follows a cosine at 8 radians per second, a period of about 0.79 s. The
            // green and blue phases are offset by 8 and 16 radians, so the color cycles through
            // hues.
            lockIconImage.color = new Color(Mathf.Cos(Time.time * 8f), Mathf.Cos(Time.time * 8f + 8f), Mathf.Cos(Time.time * 8f + 16f), 1f);
        }
    }
    
    public void LoadTextsAndPics()
    {
        int panelType = MapDataLib.abyss.abyssHeroList[id - 1].panelType;

        // panelType is 1-based like id and selects the background texture. The sprite covers the
        // whole texture with a centered pivot.
        barBackPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPanel[panelType - 1], new Rect(0.0f, 0.0f, MapDataAbyss.abyssHeroPanel[panelType - 1].width, MapDataAbyss.abyssHeroPanel[panelType - 1].height), new Vector2(0.5f, 0.5f));


        heroPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0.0f, 0.0f, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));

        // The hero picture's placement and size come from the same stored rectangle the edit
        // buttons change, and the edit fields show those numbers.
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;

        heroPic.transform.localPosition = new Vector3(rect.x, rect.y, 0);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);

        settingXText.text = rect.x.ToString();
        settingYText.text = rect.y.ToString();
        settingWidthText.text = rect.width.ToString();
        settingHeightText.text = rect.height.ToString();

        heroNameText.text = MapDataLib.abyss.abyssHeroList[id - 1].name;
        jobText.text = MapDataLib.abyss.abyssHeroList[id - 1].job;

        // In test mode only heroes listed in openAbyssHeroList get the real unlock text. Every
        // other hero shows the test-mode lock sentence.
        if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id))
        {
            lockDescText.text = SentenceBank.pack.sentences["abyss_hero_lock_in_test_mode"].ToString();
        }
        else
        {
            // UnlockCaseDesc receives whether the condition is already met.
            lockDescText.text = SentenceBank.pack.sentences["abyss_unlock_case"].ToString() + MapDataLib.abyss.abyssHeroList[id - 1].UnlockCaseDesc(IsReachUnlock);
        }

        // An owned hero shows its saved level. An unowned one shows the level it will start at
        // once unlocked.
        int heroLv = 0;

        if (GameSlot.abyssHeroLvList[id - 1] > 0)
        {
            heroLv = GameSlot.abyssHeroLvList[id - 1];
        }
        else
        {
            heroLv = MapDataLib.abyss.abyssHeroList[id - 1].startLv;

        }
        // Every 'n' character in the looked-up sentence is replaced by the level, so that sentence
        // must use n only as its placeholder.
        lvText.text = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", heroLv.ToString());
        descText.text = MapDataLib.abyss.abyssHeroList[id - 1].desc;

        // A saved level above zero means owned, which hides the lock icon. Zero means locked.
        if (GameSlot.abyssHeroLvList[id - 1] > 0)
        {
            lockIcon.transform.localScale = Vector3.zero;
        }
        else
        {
            lockIcon.transform.localScale = Vector3.one;
        }

        int ownedHeroLv = GameSlot.abyssHeroLvList[id - 1];
        if (ownedHeroLv > 0)
        {
            int expNeed = MapDataLib.mdItemLib.GetExpNeedByLv(ownedHeroLv);
            // The int experience is multiplied by 1.0f before dividing to avoid integer division.
            // For example, 30 exp with 120 needed gives a bar scale of 0.25.
            expBar.transform.localScale = new Vector3(GameSlot.abyssHeroExpList[id - 1] * 1.0f / expNeed, 1.0f, 1.0f);
        }
        else
        {
            expBar.transform.localScale = Vector3.zero;
        }
    }


    public void ChooseHero()
    {
        // Clicks are ignored while layout editing is on, or outside the abyss choose scene.
        if(COPanelList.isEditModeOn)
        {
            return;
        }

        if(GameStatus.CurrentSceneState != SceneState.abyss_choose)
        {
            return;
        }

        // Set before any outcome, so the list's scroll position is kept even when the pick is
        // refused.
        COAbyss.toRemember_heroListLastScrollPosition = true;


        if (GameSlot.abyssHeroLvList[id - 1] > 0)
        {
            StartConfirm();
        }
        else if (LoadManager.IsAllHeroOpen)
        {
            StartConfirm();
        }
        else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey)
        {
            if (GameSlot.HasCompleteSurvey)
            {
                UnlockRoleAndStartConfirm();
            }
            else
            {
                // The message box is only queued in GameSlot.newMsgBoxList.
                GameSlot.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_survey_need_title"].ToString(), SentenceBank.pack.sentences["abyss_survey_need_desc"].ToString(), 61, false));
            }

        }
        else if (IsReachUnlock)
        {
            UnlockRoleAndStartConfirm();
        }
        else
        {
            GameSlot.newMsgBoxList.Add(new MsgBox("404", SentenceBank.pack.sentences["abyss_not_reach_unlock_case"].ToString(), 0, false));
        }

    }

    /// <summary>
    /// Each unlock type compares one progress value with unlockCaseValue using &gt;=, and any type
    /// not listed returns false.
    /// </summary>
    bool IsReachUnlock
    {
        get
        {
            if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey)
            {
                if (GameSlot.HasCompleteSurvey)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssRecordStage)
            {
                if (GameSlot.AbyssBestStage >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssTime)
            {
                // Dividing by 3600 makes unlockCaseValue count in units of 3600 of the stored
                // time. For example, 7200 becomes 2.0, which meets a value of 2.
                if (GameSlot.totalAbyssPlayingTime / 3600.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.beatTheMonsterTimes)
            {
                // Uses the beat count stored for this hero's own slot.
                if (GameSlot.abyssHeroBeatCountList[id - 1] >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.bigEndingGot)
            {
                if (GameSlot.BigEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.eggEndingGot)
            {
                if (GameSlot.EggEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.gameCompletePct)
            {
                // The stored percentage is scaled by 10000. For example, 8550 / 100 gives 85.5,
                // which meets an unlockCaseValue of 85.
                if (GameSlot.CompletePctInt10000 / 100.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.normalEndingGot)
            {
                if (GameSlot.NormalEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.totalPlayTime)
            {
                if (GameSlot.totalPlayingTime / 3600.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            else
            {
                return false;
            }
        }
    }

    void UnlockRoleAndStartConfirm()
    {
        // Setting the saved level to startLv turns the hero into an owned one, so later checks
        // treat it as unlocked.
        GameSlot.abyssHeroLvList[id - 1] = MapDataLib.abyss.abyssHeroList[id - 1].startLv;
        StartConfirm();
        lockIcon.transform.localScale = Vector3.zero;

    }

    void StartConfirm()
    {
        // Only records the chosen id and raises a flag for COAbyss to open the chosen-hero panel.
        GameSlot.currentChoosedAbyssHero = id;
        COAbyss.readyToOpenHeroChoosedPanel = true;
    }
}
