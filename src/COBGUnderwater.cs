/*
 * Animates an underwater backdrop in which up to two bubbles and two fish rise from below the
 * bottom edge until they pass y = 530, where they are destroyed. Each frame, Update first moves
 * and culls the existing objects and then tops each list back up, so a culled object is replaced
 * in the same frame. Fish also spin at 180 degrees per second while they rise. All objects are
 * children of this transform, so the positions are in its local space.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COBGUnderwater : MonoBehaviour
{
    private int fishSide = 1;
    [SerializeField]
    private GameObject bubblePrefab;
    [SerializeField]
    private GameObject fishPrefab;
    /// <summary>
    /// Speeds are in local units per second and are scaled by Time.deltaTime when applied.
    /// </summary>
    private float bubbleSpeed = 250f;
    private float fishSpeed = 350f;
    private List<GameObject> bubbleList = new List<GameObject>();
    private List<GameObject> fishList = new List<GameObject>();
    private Image backWaterImage;

    // Start is called before the first frame update
    void Start()
    {
        backWaterImage = this.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateBubbleRemove();
        UpdateBubbleCreate();
        UpdateFishMove();
    }

    private void UpdateWaterLight()
    {
        // Each call multiplies RGB by 0.99, so repeated calls darken the water geometrically; for
        // example, after 100 calls about 0.366 of the original brightness is left.
        backWaterImage.color = new Color(backWaterImage.color.r*0.99f, backWaterImage.color.g * 0.99f, backWaterImage.color.b * 0.99f, 1f);
    }

    private void UpdateBubbleRemove()
    {
        // The loop walks backwards so that RemoveAt only shifts entries that have already been
        // visited.
        for (int i = bubbleList.Count; i >= 1; i--)
        {
            bubbleList[i - 1].transform.localPosition += new Vector3(0f, Time.deltaTime * bubbleSpeed, 0f);
            // The 530 cut-off mirrors the -530 spawn height, so bubbles cross the same distance
            // above and below the centre.
            if (bubbleList[i - 1].transform.localPosition.y > 530f)
            {
                Destroy(bubbleList[i - 1]);
                bubbleList[i - 1] = null;
                bubbleList.RemoveAt(i - 1);
            }
        }
        for (int i = fishList.Count; i >= 1; i--)
        {
            fishList[i - 1].transform.localPosition += new Vector3(0f, Time.deltaTime * fishSpeed, 0f);
            // The angle is re-read through eulerAngles (0–360) each frame and advanced by
            // deltaTime × 180.
            fishList[i - 1].transform.localRotation = Quaternion.Euler(0f, 0f, fishList[i - 1].transform.localRotation.eulerAngles.z + Time.deltaTime * 180f);
            if (fishList[i - 1].transform.localPosition.y > 530f)
            {
                Destroy(fishList[i - 1]);
                fishList[i - 1] = null;
                fishList.RemoveAt(i - 1);
            }
        }
    }

    private void UpdateBubbleCreate()
    {
        // At most one bubble and one fish are added per frame, even if several were culled.
        if (bubbleList.Count < 2)
        {
            bubbleList.Add(Instantiate(bubblePrefab, this.transform));
            // The integer Range gives an x from -230 to 229.
            bubbleList[bubbleList.Count - 1].transform.localPosition = new Vector3(Random.Range(-230, 230), -530f, 0f);
            float scale = Random.Range(0.3f, 1.3f);
            bubbleList[bubbleList.Count - 1].transform.localScale = new Vector3(scale, scale,1f);
        }
        if (fishList.Count < 2)
        {
            fishList.Add(Instantiate(fishPrefab, this.transform));
            // A random start between 530 and 630 units below the centre staggers the fish so they
            // do not enter together.
            fishList[fishList.Count - 1].transform.localPosition = new Vector3(Random.Range(-230, 230), Random.Range(-630,-530), 0f);
            fishList[fishList.Count - 1].transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-180,180));
            float scale = Random.Range(0.3f, 0.7f);
            fishList[fishList.Count - 1].transform.localScale = new Vector3(scale,scale,1f);
            // The three-argument Color has alpha 1, and each channel falls in 0.9–1.0, giving a
            // near-white tint.
            fishList[fishList.Count - 1].GetComponent<Image>().color = new Color(0.9f + Random.Range(0f, 0.1f), 0.9f + Random.Range(0f, 0.1f), 0.9f + Random.Range(0f, 0.1f));
        }
    }

    private void UpdateFishMove()
    {
        
    }
}
