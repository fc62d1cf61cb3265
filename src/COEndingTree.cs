/*
 * Shows which story knots of the ending tree have been reached, and publishes the knot positions
 * for map code. On start, it rebuilds MapDataCord.knotsCord from the placed knot objects and reads
 * a numeric id from each big-knot label's object name. While the ending list is shown, a static
 * KnotChanged flag triggers one pass that hides unreached knots and masks unreached big-knot
 * names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class COEndingTree : MonoBehaviour
{
    [SerializeField]
    private GameObject[] knots = new GameObject[36];
    [SerializeField]
    private List<GameObject> bigKnotName = new List<GameObject>();
    private List<Text> bigKnotNameText = new List<Text>();
    private List<int> bigKnotNameId = new List<int>();

    public static bool KnotChanged;

    private void Start()
    {
        MapDataCord.knotsCord.Clear();
        // A zero placeholder sits at index 0, so that knot number i is stored at list index i.
        MapDataCord.knotsCord.Add(new Vector3(0, 0, 0));
        // Knots are read from index 1 up to knotCountExceptPrologue, which must stay within the
        // 36-slot knots array.
        for (int i = 1; i <= GameSlot.knotCountExceptPrologue; i++)
        {
            MapDataCord.knotsCord.Add(knots[i].transform.localPosition);
        }

        bigKnotNameText.Clear();
        bigKnotNameId.Clear();
        for (int i = 1; i <= bigKnotName.Count; i++)
        {
            bigKnotNameText.Add(bigKnotName[i - 1].GetComponent<Text>());
            // The id is the two characters at positions 5 and 6 of the object name; a shorter name
            // or non-digit characters there make int.Parse or Substring throw.
            bigKnotNameId.Add(int.Parse(bigKnotName[i - 1].name.Substring(5, 2)));
        }
    }

    private void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist || GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            UpdateKnotShow();
        }
    }

    private void UpdateKnotShow()
    {
        if (KnotChanged)
        {
            KnotChanged = false;
            for (int i = 1; i <= GameSlot.knotCountExceptPrologue; i++)
            {
                if (GameSlot.HasReachedStoryKnot[i] == 't')
                {
                    // Reached knots are shown at full size and unreached ones are scaled to zero,
                    // which hides them without deactivating the object.
                    knots[i].transform.localScale = Vector3.one;
                }
                else
                {
                    knots[i].transform.localScale = Vector3.zero;
                }
            }

            for (int i = 1; i <= bigKnotName.Count; i++)
            {
                // Indexed directly by id, as the knot loop above.
                if (GameSlot.HasReachedStoryKnot[bigKnotNameId[i - 1]] == 't')
                {
                    // The label shows the prefix followed by the 1-based position of the entry in
                    // bigKnotName, not its parsed id; for example, the third entry shows the
                    // prefix plus 3.
                    bigKnotNameText[i - 1].text = "地点：" + i;
                }
                else
                {
                    bigKnotNameText[i - 1].text = "???";
                }
            }
        }
    }
}
