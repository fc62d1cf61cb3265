/*
 * Runs the animated backdrop and statistics readout of the ending-list screen. Each frame, while
 * the scene state is the ending list or its more-info view, it moves and culls bubbles, spawns
 * bubbles, spawns and moves fish, and refreshes the text labels. Bubbles and fish are kept in
 * lists of live instances under two layer objects. Fish data is split across three index-aligned
 * lists. The static statisticsChanged flag lets other code request a one-time refresh of the
 * GameSlot figures.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class COEndingList : MonoBehaviour
{
    [SerializeField]
    private GameObject bubblePrefab;
    [SerializeField]
    private GameObject[] fishPrefab = new GameObject[3];
    /// <summary>
    /// fish, fishSpeed and fishLength are parallel lists: entry i of each describes the same fish,
    /// so every add and remove must touch all three.
    /// </summary>
    private List<GameObject> fish = new List<GameObject>();
    private List<Vector3> fishSpeed = new List<Vector3>();
    private List<int> fishLength = new List<int>();
    private int fishSide = 1;

    [SerializeField]
    private GameObject backWater;
    public GameObject contentFrontLayer;
    public GameObject contentBackLayer;
    private Image backWaterImage;

    private float bubbleSpeed = 250f;
    private List<GameObject> bubbleList = new List<GameObject>();

    public static bool statisticsChanged;
    [SerializeField]
    private GameObject CompletePct;
    [SerializeField]
    private GameObject EndingCount;
    private Text CompletePctText;
    private Text EndingCountText;

    [SerializeField]
    private GameObject moreCompletePct;
    [SerializeField]
    private GameObject moreNormalEndingCount;
    [SerializeField]
    private GameObject moreEggEndingCount;
    [SerializeField]
    private GameObject moreBigEndingCount;
    [SerializeField]
    private GameObject morePlayingTime;
    [SerializeField]
    private GameObject moreRoundPlayingTime;
    [SerializeField]
    private GameObject moreAbyssTime;
    [SerializeField]
    private GameObject moreAbyssStage;

    private Text moreCompletePctText;
    private Text moreNormalEndingCountText;
    private Text moreEggEndingCountText;
    private Text moreBigEndingCountText;
    private Text morePlayingTimeText;
    private Text moreRoundPlayingTimeText;
    private Text moreAbyssTimeText;
    private Text moreAbyssStageText;

    [SerializeField]
    private Vector3[] CornerPositions = new Vector3[4];

    private void Start()
    {
        backWaterImage = backWater.GetComponent<Image>();
        CompletePctText = CompletePct.GetComponent<Text>();
        EndingCountText = EndingCount.GetComponent<Text>();

        moreCompletePctText = moreCompletePct.GetComponent<Text>();
        moreNormalEndingCountText = moreNormalEndingCount.GetComponent<Text>();
        moreEggEndingCountText = moreEggEndingCount.GetComponent<Text>();
        moreBigEndingCountText = moreBigEndingCount.GetComponent<Text>();
        morePlayingTimeText = morePlayingTime.GetComponent<Text>();
        moreRoundPlayingTimeText = moreRoundPlayingTime.GetComponent<Text>();
        moreAbyssTimeText = moreAbyssTime.GetComponent<Text>();
        moreAbyssStageText = moreAbyssStage.GetComponent<Text>();
    }

    private void Update()
    {
        // All animation and refresh is gated here, so bubbles and fish freeze in place whenever
        // another scene state is active.
        if (GameStatus.CurrentSceneState == SceneState.endinglist || GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            UpdateBubbleRemove();
            UpdateBubbleCreate();
            UpdateFishCreateAndMove();
            CheckStatisticsUpdate();
        }
    }

    private void CheckStatisticsUpdate()
    {
        // The flag is cleared before the texts are written, so the labels are rewritten once per
        // request rather than every frame.
        if (statisticsChanged)
        {
            statisticsChanged = false;

            CompletePctText.text = GameSlot.CompletePctStr;
            EndingCountText.text = GameSlot.EndingGotCountStr;

            moreCompletePctText.text = GameSlot.CompletePctStr;
            moreNormalEndingCountText.text = GameSlot.NormalEndingGotCount + "/" + GameSlot.TotalNormalEnding;
            moreEggEndingCountText.text = GameSlot.EggEndingGotCount + "/" + GameSlot.TotalEggEnding;
            moreBigEndingCountText.text = GameSlot.BigEndingGotCount + "/" + GameSlot.TotalBigEnding;
            morePlayingTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.totalPlayingTime);
            moreRoundPlayingTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.currentRoundPlayingTime);
            moreAbyssTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.totalAbyssPlayingTime);
            moreAbyssStageText.text = GameSlot.AbyssBestStage.ToString();
        }
    }

    private void UpdateWaterLight()
    {
        // The cosine swings between -1 and 1, so each colour channel pulses between 0.8 and 1.0;
        // for example, at a = 0 it is 0.9.
        float a = Mathf.Cos(Time.time * 2f);
        backWaterImage.color = new Color(0.9f + a * 0.1f, 0.9f + a * 0.1f, 0.9f + a * 0.1f, 1f);
    }

    private void UpdateBubbleRemove()
    {
        // Iterates from the end so that RemoveAt does not shift entries that have not been visited
        // yet this frame.
        for (int i = bubbleList.Count; i >= 1; i--)
        {
            // Rise speed scales with bubble size: a bubble of scale 1.3 climbs 250 × 1.3 = 325
            // units per second, and one of scale 0.3 climbs 75.
            bubbleList[i - 1].transform.localPosition += new Vector3(0f, Time.deltaTime * bubbleSpeed * bubbleList[i - 1].transform.localScale.x, 0f);
            // A bubble is destroyed once its y passes CornerPositions[0].y, the upper limit.
            if (bubbleList[i - 1].transform.localPosition.y > CornerPositions[0].y)
            {
                Destroy(bubbleList[i - 1]);
                bubbleList[i - 1] = null;
                bubbleList.RemoveAt(i - 1);
            }
        }
    }

    private void UpdateBubbleCreate()
    {
        // At most one bubble is added per frame, so the count climbs back to 12 over successive
        // frames rather than all at once.
        if (bubbleList.Count < 12)
        {
            bubbleList.Add(Instantiate(bubblePrefab, contentFrontLayer.transform));
            // New bubbles start on the CornerPositions[2].y line at a random x between the x
            // values of CornerPositions[2] and CornerPositions[3].
            bubbleList[bubbleList.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(CornerPositions[2].x, CornerPositions[3].x), CornerPositions[2].y, 0f);
            float scale = UnityEngine.Random.Range(0.3f, 1.3f);
            bubbleList[bubbleList.Count - 1].transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

    private void UpdateFishCreateAndMove()
    {
        if (fish.Count < 12)
        {
            // The integer overload of Random.Range excludes its maximum, so type is 0, 1 or 2,
            // matching the three fishPrefab slots.
            int type = UnityEngine.Random.Range(0, 3);
            fish.Add(Instantiate(fishPrefab[type], contentBackLayer.transform));
            // The angle lies between 0 and π, so the sine is never negative and fish never head
            // downward. The cosine sign decides left or right travel.
            float angle = UnityEngine.Random.Range(0f, Mathf.PI);
            float scale = UnityEngine.Random.Range(0.2f, 1f);
            fish[fish.Count - 1].transform.localScale = new Vector3(scale, scale, 1f);
            // Converts the heading from radians to degrees, so the sprite is rotated to face its
            // direction of motion.
            fish[fish.Count - 1].transform.localRotation = Quaternion.Euler(0f, 0f, angle / Mathf.PI * 180f);
            fish[fish.Count - 1].GetComponent<Image>().color = new Color(0.8f + UnityEngine.Random.Range(0f, 0.2f), 0.8f + UnityEngine.Random.Range(0f, 0.2f), 0.8f + UnityEngine.Random.Range(0f, 0.2f));
            // Higher types and larger fish are slower. For example, type 0 at scale 0.5 moves at
            // 125 / 0.5 = 250 units per second, and type 2 at scale 1 moves at 75.
            float speed = (125 - 25 * type) / scale;
            fishSpeed.Add(new Vector3(speed * Mathf.Cos(angle), speed * Mathf.Sin(angle), 0f));
            // The scaled sprite width is used to place the fish fully outside the visible edge and
            // to delay its removal until it has fully left.
            fishLength.Add(Mathf.RoundToInt(fish[fish.Count - 1].GetComponent<RectTransform>().sizeDelta.x * scale));
            // Mostly rightward headings spawn just left of the left edge, and mostly leftward ones
            // just right of the right edge. In both cases y is a random height between the bottom
            // line and 0.
            if (angle < 1.0367256f)
            {
                fish[fish.Count - 1].transform.localPosition = new Vector3(CornerPositions[2].x - fishLength[fish.Count - 1], UnityEngine.Random.Range(CornerPositions[2].y, 0f), 0f);
            }
            else if (angle > 2.0734513f)
            {
                fish[fish.Count - 1].transform.localPosition = new Vector3(CornerPositions[3].x + fishLength[fish.Count - 1], UnityEngine.Random.Range(CornerPositions[2].y, 0f), 0f);
            }
            else
            {
                // Steep headings spawn below the bottom edge, offset against their drift. At angle
                // π/2 the cosine is 0, so x = 0.
                fish[fish.Count - 1].transform.localPosition = new Vector3(-270f * Mathf.Cos(angle), CornerPositions[2].y - fishLength[fish.Count - 1], 0f);
            }
        }
        for (int i = fish.Count; i >= 1; i--)
        {
            fish[i - 1].transform.localPosition += fishSpeed[i - 1] * Time.deltaTime;
            // A fish is culled only when it is past an edge in the direction it is swimming, or
            // above the top. This lets fish that spawned outside an edge travel inward without
            // being removed at once.
            if ((fish[i - 1].transform.localPosition.x < -(CornerPositions[1].x + fishLength[i - 1]) && fishSpeed[i - 1].x < 0f) || (fish[i - 1].transform.localPosition.x > CornerPositions[1].x + fishLength[i - 1] && fishSpeed[i - 1].x > 0f) || fish[i - 1].transform.localPosition.y > CornerPositions[0].y)
            {
                Destroy(fish[i - 1]);
                fish[i - 1] = null;
                fish.RemoveAt(i - 1);
                fishSpeed.RemoveAt(i - 1);
                fishLength.RemoveAt(i - 1);
            }
        }
    }

    public void CreateALotOfBubble()
    {
        // Adds 13 bubbles in one call within fixed ranges below the view, e.g. x from -230 to 229
        // with integer Range. This pushes the count past 12, so UpdateBubbleCreate stops spawning
        // until enough of them rise away.
        for (int i = 1; i <= 13; i++)
        {
            bubbleList.Add(Instantiate(bubblePrefab, contentFrontLayer.transform));
            bubbleList[bubbleList.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-230, 230), UnityEngine.Random.Range(-800, -500), 0f);
            float scale = UnityEngine.Random.Range(0.3f, 1.3f);
            bubbleList[bubbleList.Count - 1].transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
