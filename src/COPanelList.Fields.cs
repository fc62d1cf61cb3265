/*
 * Declares the state of the COPanelList component. It holds Inspector-assigned UI objects, caches
 * for their Text and Image components, and hard-coded local positions, scales and speeds used for
 * panel transitions, save/load slots, the author screen, speech bubbles, a side fight mode and the
 * ending list. Many values are kept in arrays or lists that are paired by index with a matching
 * object array. For [SerializeField] members, the sizes and values given here are only defaults
 * that serialized Inspector data replaces. The private cache arrays start with null entries until
 * something assigns them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    [SerializeField]
    private GameObject[] leaf = new GameObject[2];
    /// <summary>
    /// Local target position and 1.8× scale paired for the title.
    /// </summary>
    private Vector3 titleMovePosition = new Vector3(-213f, 372f, 0f);
    private Vector3 titleTargetScale = new Vector3(1.8f, 1.8f, 1.8f);
    [SerializeField]
    private GameObject[] btnsPause = new GameObject[7];
    /// <summary>
    /// Holds one stored position per pause button, with the same length of 7 as btnsPause, so index
    /// i in both refers to the same button.
    /// </summary>
    private Vector3[] btnsPausePosition = new Vector3[7];
    [SerializeField]
    private GameObject[] btnSaveLoadSlot = new GameObject[8];
    /// <summary>
    /// These four arrays are sized 8 to match btnSaveLoadSlot, giving every slot a start and an end
    /// position for both the save layout and the load layout.
    /// </summary>
    private Vector3[] btnSaveSlotStartPosition = new Vector3[8];
    private Vector3[] btnSaveSlotEndPosition = new Vector3[8];
    private Vector3[] btnLoadSlotStartPosition = new Vector3[8];
    private Vector3[] btnLoadSlotEndPosition = new Vector3[8];
    [SerializeField]
    private GameObject[] btnSaveLoadSlotBrief = new GameObject[7];
    /// <summary>
    /// The brief and id caches have length 7, matching their GameObject arrays, which is one fewer
    /// than the 8 slot buttons.
    /// </summary>
    private Text[] btnSaveLoadSlotBriefText = new Text[7];
    [SerializeField]
    private GameObject[] btnSaveLoadSlotId = new GameObject[7];
    private Text[] btnSaveLoadSlotIdText = new Text[7];
    private Vector3 targetHistorySentenceWindowsPosition = new Vector3(0f, 320f, 0f);
    [SerializeField]
    private GameObject[] mainAuthor = new GameObject[3];
    /// <summary>
    /// Each of the six vector arrays below pairs by index with the three mainAuthor objects, giving
    /// a start pose plus separate in and out targets for position and rotation.
    /// </summary>
    [SerializeField]
    private Vector3[] mainAuthorStartPosition = new Vector3[3];
    [SerializeField]
    private Vector3[] mainAuthorStartRotation = new Vector3[3];
    [SerializeField]
    private Vector3[] mainAuthorTargetPositionIn = new Vector3[3];
    [SerializeField]
    private Vector3[] mainAuthorTargetPositionOut = new Vector3[3];
    [SerializeField]
    private Vector3[] mainAuthorTargetRotationIn = new Vector3[3];
    [SerializeField]
    private Vector3[] mainAuthorTargetRotationOut = new Vector3[3];
    /// <summary>
    /// These are start/target pairs: the author title moves from y 530 down to 440, and the other
    /// author info moves from y -700 up to -360.
    /// </summary>
    private Vector3 authorInfoTitleStartPosition = new Vector3(0f, 530f, 0f);
    private Vector3 authorInfoTitleTargetPosition = new Vector3(0f, 440f, 0f);
    private Vector3 otherAuthorInfoStartPosition = new Vector3(0f, -700f, 0f);
    private Vector3 otherAuthorInfoTargetPosition = new Vector3(0f, -360f, 0f);
    private Vector3 endingListMoreInfoStartPosition = new Vector3(-185f, 343f, 0f);
    [SerializeField]
    private GameObject[] autoForgeTitle = new GameObject[4];
    private Text[] autoForgeTitleText = new Text[4];
    [SerializeField]
    private GameObject[] dragHintBack = new GameObject[2];
    [SerializeField]
    private GameObject[] dragHint = new GameObject[2];
    private Text[] dragHintText = new Text[2];
    /// <summary>
    /// Both speeds default to 5 but are serialized, so each instance can override them.
    /// </summary>
    [SerializeField]
    private float info_panel_trans_speed1 = 5f;
    [SerializeField]
    private float bar_trans_speed = 5f;
    private Color storyParagraphTextColor = new Color(0.1f, 0.1f, 0.1f, 1f);
    [SerializeField]
    private GameObject[] storyParaBackPrefab = new GameObject[3];
    [SerializeField]
    //prefabs for left and right
    private GameObject[] bubblePrefab = new GameObject[3];
    //starting position for left and right
    [SerializeField]
    private Vector3[] startBubblePosition = new Vector3[2];
    /// <summary>
    /// These lists can grow without limit, whereas the two six-element arrays below are fixed and
    /// pair a bubble GameObject with its SpeakBubbleUnit by index.
    /// </summary>
    private List<GameObject> newBubbleList = new List<GameObject>();
    private List<SpeakBubbleUnit> bubbleUnitList = new List<SpeakBubbleUnit>();
    private GameObject[] bubbleArray = new GameObject[6];
    private SpeakBubbleUnit[] bubbleUnitArray = new SpeakBubbleUnit[6];

    [SerializeField]
    private List<GameObject> checkLayerList = new List<GameObject>();
    //these below are for other play modes
    private string std_color_str_1 = "#8D7A69";
    private string std_color_str_2 = "#FFF3D0";
    [SerializeField]
    private GameObject[] btn_combine_mode = new GameObject[3];
    [SerializeField]
    private GameObject[] btn_combine_mode_str = new GameObject[3];
    /// <summary>
    /// The Image and Text caches pair by index with the three btn_combine_mode objects and their
    /// label objects.
    /// </summary>
    private Image[] btn_combine_mode_image = new Image[3];
    private Text[] btn_combine_mode_str_text = new Text[3];
    //for remix mode
    [SerializeField]
    private List<GameObject> avatarList = new List<GameObject>();
    /// <summary>
    /// This list is not serialized and starts empty, so it needs one entry per avatar before it can
    /// be indexed alongside avatarList; indexing an empty List throws.
    /// </summary>
    private List<bool> avatarIsOnList = new List<bool>();
    [SerializeField]
    private List<GameObject> playingBackLayer_list = new List<GameObject>();
    [SerializeField]
    private List<GameObject> SCFightRolePrefab = new List<GameObject>();
    [SerializeField]
    private List<GameObject> SCFightBulletPrefab = new List<GameObject>();
    /// <summary>
    /// The enemy object list and its AniRole data list pair by index, as do the bullet objects and
    /// their AniBullet data.
    /// </summary>
    private List<GameObject> SCFightEnemyList = new List<GameObject>();
    private List<AniRole> SCFightEnemyDataList = new List<AniRole>();
    private List<GameObject> SCFightBullets = new List<GameObject>();
    private List<AniBullet> SCFightBulletsData = new List<AniBullet>();
    /// <summary>
    /// The hero enters at x -370 and settles at -170, mirroring the enemies, which enter at x 370.
    /// </summary>
    private Vector3 SCFightHeroEnterPosition = new Vector3(-370f, 0f, 0f);
    private Vector3 SCFightHeroStartPosition = new Vector3(-170f, 0f, 0f);
    /// <summary>
    /// The five enemy entry points all sit at x 370; index i pairs with the start position of the
    /// same index below.
    /// </summary>
    private Vector3[] SCFightEnemyEnterPosition = new Vector3[]
    {
        new Vector3(370f, 0f, 0f),
        new Vector3(370f, 160f, 0f),
        new Vector3(370f, -160f, 0f),
        new Vector3(370f, 80f, 0f),
        new Vector3(370f, -80f, 0f)
    };
    /// <summary>
    /// Enemies 0–2 settle at x 170 and enemies 3–4 at x 70, each keeping the y of its entry point.
    /// </summary>
    private Vector3[] SCFightEnemyStartPosition = new Vector3[]
    {
        new Vector3(170f, 0f, 0f),
        new Vector3(170f, 160f, 0f),
        new Vector3(170f, -160f, 0f),
        new Vector3(70f, 80f, 0f),
        new Vector3(70f, -80f, 0f)
    };
    /// <summary>
    /// The play area spans ±270 in x and ±160 in y, matching the outermost enemy y values of ±160.
    /// </summary>
    private int SCFightXMax = 270;
    private int SCFightXMin = -270;
    private int SCFightYMax = 160;
    private int SCFightYMin = -160;
    private int SCFightCurrentRound = 1;
    private int SCFightCurrentStage = 1;
    private int SCFightCurrentMode = 2;
    private float SCFightBigSkillCD = 15f;
    private List<GameObject> BigSkillEffectList_east = new List<GameObject>();
    private List<GameObject> BigSkillEffectList_south = new List<GameObject>();
    private List<GameObject> BigSkillEffectList_west = new List<GameObject>();
    private List<GameObject> BigSkillEffectList_north = new List<GameObject>();
    /// <summary>
    /// This is a 4×4 grid of freeze images, all null at start.
    /// </summary>
    private GameObject[,] BigSkillFreezePic = new GameObject[4, 4];
    //start animation
    [SerializeField]
    private float transTime = 0.6f;
    private List<GameObject> leavesInTitle = new List<GameObject>();
    private Vector3 endingTreeTargetPositionBeforeZoom = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Touch is a struct, so both entries start as default touches rather than null.
    /// </summary>
    private Touch[] startTouchInEndingList = new Touch[2];
    private Vector3 endingListWeaponBackEndPosition = Vector3.zero;
    /// <summary>
    /// The two-argument Vector3 constructor sets z to 0.
    /// </summary>
    private Vector3 endingListWeaponBackEndScale = new Vector3(0.3f, 0.3f);

    [SerializeField]
    private List<GameObject> EL_chapterNameList = new List<GameObject>();
    private List<Text> EL_chapterNameListText = new List<Text>();
    //cat
    private Vector3 catShowPosition = new Vector3(227f, -99f, 0f);
    private Vector3 catHidePosition = new Vector3(326f, -239f, 0f);
    private Vector3 otherModePanelShowPosition = new Vector3(0f, 0f, 0f);
    private Vector3 otherModePanelHidePosition = new Vector3(0f, -960f, 0f);
    /// <summary>
    /// These flags are static, so they are shared by every instance instead of belonging to one
    /// component.
    /// </summary>
    public static bool isStoryModeOn = true;
    public static bool isEditModeOn = false;
}
