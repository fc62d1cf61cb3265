using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ground and weather of an abyss stage. The rain pool rises toward rainPoolTargetLevel (0 to 960,
/// the screen height), which the stage's rain and thrown water raise; the wind stones of a stone
/// stage blow across the screen. LandWaterState tells the fight what the ground does to the
/// fighters.
/// </summary>
public class COWeather : MonoBehaviour
{
    public static float rainPoolLevel = 0f;
    public static float rainPoolTargetLevel = 0f;
    public static bool IsToAddWindStone = false;

    /// <summary>
    /// The pool floods the ground once it stands at a third of the screen.
    /// </summary>
    public const float floodLevel = 320f;

    [SerializeField]
    private GameObject rainPool;
    [SerializeField]
    private GameObject windStonePrefab;
    private List<GameObject> windStoneList = new List<GameObject>();
    private float poolSpeed = 2f;
    private float windStoneSpeed = 600f;

    /// <summary>
    /// 1 drought: no water on a hot stage; 2 dry ground; 0 flood.
    /// </summary>
    public static int LandWaterState
    {
        get
        {
            if (rainPoolLevel >= floodLevel)
            {
                return 0;
            }
            if (rainPoolLevel <= 0f && GameSlot.IsInHotWeather)
            {
                return 1;
            }
            return 2;
        }
    }

    void Update()
    {
        rainPoolLevel += (rainPoolTargetLevel - rainPoolLevel) * Mathf.Min(1, poolSpeed * Time.deltaTime);
        if (Mathf.Abs(rainPoolLevel - rainPoolTargetLevel) < 1f)
        {
            rainPoolLevel = rainPoolTargetLevel;
        }
        rainPool.transform.localPosition = new Vector3(0, -480 + rainPoolLevel / 2, 0);
        rainPool.transform.localScale = new Vector3(1, rainPoolLevel / 960f, 1);

        if (IsToAddWindStone)
        {
            IsToAddWindStone = false;
            windStoneList.Add(Instantiate(windStonePrefab, this.transform));
            windStoneList[windStoneList.Count - 1].transform.localPosition = new Vector3(-330, Random.Range(-300, 300), 0);
        }
        // Walks backwards so RemoveAt does not skip the next stone.
        for (int i = windStoneList.Count; i >= 1; i--)
        {
            windStoneList[i - 1].transform.localPosition += new Vector3(windStoneSpeed * Time.deltaTime, 0, 0);
            if (windStoneList[i - 1].transform.localPosition.x > 330f)
            {
                Destroy(windStoneList[i - 1]);
                windStoneList.RemoveAt(i - 1);
            }
        }
    }
}
