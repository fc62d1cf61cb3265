/*
 * Each frame while a ranking screen is shown, copies the four ranking columns from GameSlot into
 * their text fields and shows a colour-cycling new-record marker beside the current entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class COAbyssRankingList : MonoBehaviour
{
    [SerializeField]
    private GameObject abyss_rankinglist_newRecord_alert;
    private Text abyss_rankinglist_newRecord_alert_text;
    // The ranking rows, one column each: rank, hero with level, stage reached, time.
    [SerializeField]
    private GameObject rankingOrder;
    [SerializeField]
    private GameObject rankingName;
    [SerializeField]
    private GameObject rankingStage;
    [SerializeField]
    private GameObject rankingTime;
    private Text rankingOrderText;
    private Text rankingNameText;
    private Text rankingStageText;
    private Text rankingTimeText;

    void Start()
    {
        abyss_rankinglist_newRecord_alert_text = abyss_rankinglist_newRecord_alert.GetComponent<Text>();
        rankingOrderText = rankingOrder.GetComponent<Text>();
        rankingNameText = rankingName.GetComponent<Text>();
        rankingStageText = rankingStage.GetComponent<Text>();
        rankingTimeText = rankingTime.GetComponent<Text>();
    }


    void Update()
    {
        // Only the two ranking states refresh the texts, so elsewhere they keep their last values.
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list || GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_outside)
        {
            rankingOrderText.text = GameSlot.AbyssRankingOrderListStr;
            rankingNameText.text = GameSlot.AbyssRankingNameListStr;
            rankingStageText.text = GameSlot.AbyssRankingStageListStr;
            rankingTimeText.text = GameSlot.AbyssRankingTimeListStr;
            // A currentAbyssRankingId of 0 or less means this run set no record, and the marker is
            // hidden.
            if (GameSlot.currentAbyssRankingId > 0)
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.one;
                // Rows are 54 pixels apart: id 1 puts the marker at y 312, and id 3 puts it at
                // 204.
                abyss_rankinglist_newRecord_alert.transform.localPosition = new Vector3(-240f, 366 - GameSlot.currentAbyssRankingId * 54);
                // Each channel is a cosine of time at 8 radians per second, offset by 8 and 16
                // radians, so the text cycles through colours about every 0.8 seconds.
                abyss_rankinglist_newRecord_alert_text.color = new Color(Mathf.Cos(Time.time * 8f), Mathf.Cos(Time.time * 8f + 8f), Mathf.Cos(Time.time * 8f + 16f), 1f);

            }
            else
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.zero;
            }
        }
    }

}
