/*
 * Scrolls two layers of cloud images leftward at separate speeds for a parallax effect, but only
 * during story play while the first scene switch value equals 2. Start caches each cloud's width
 * once, and MoveCloud uses that width to wrap a cloud back to the right side once it has fully
 * left the left side.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;

public class COPlayingBack2 : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> farCloud = new List<GameObject>();
    [SerializeField]
    private List<GameObject> closeCloud = new List<GameObject>();
    [SerializeField]
    private float farSpeed;
    [SerializeField]
    private float closeSpeed;
    private List<int> farCloudWidth = new List<int>();
    private List<int> closeCloudWidth = new List<int>();
    // Start is called before the first frame update
    void Start()
    {
        // Widths are stored by index, so the width lists line up with the cloud lists only for
        // clouds present when Start runs.
        for (int i = 1; i <= farCloud.Count; i++)
        {
            // sizeDelta.x equals the rendered width only when the RectTransform's anchors are not
            // stretched horizontally.
            farCloudWidth.Add(Mathf.RoundToInt(farCloud[i - 1].GetComponent<RectTransform>().sizeDelta.x));
        }
        for (int i = 1; i <= closeCloud.Count; i++)
        {
            closeCloudWidth.Add(Mathf.RoundToInt(closeCloud[i - 1].GetComponent<RectTransform>().sizeDelta.x));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // All three conditions are read from shared static game state on every frame.
        if(GameStatus.CurrentSceneState== SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.story
            && GameSlot.current_mss.scenePrefabSwitchInt[0]==2)
        {
            MoveCloud();
        }
    }
    private void MoveCloud()
    {
        for(int i=1;i<= farCloud.Count; i++)
        {
            farCloud[i-1].transform.localPosition -= new Vector3(farSpeed * Time.deltaTime, 0f, 0f);
            // A cloud wraps once x plus half its width drops below -270; for example, a width of
            // 400 wraps when x < -470 and jumps to x = 670, which puts its left edge at 470, past
            // the right bound of 270.
            if (farCloud[i - 1].transform.localPosition.x+farCloudWidth[i-1]*0.5f < -270f)
            {
                float y = farCloud[i - 1].transform.localPosition.y;
                // The cloud keeps its y, and z is forced to 0.
                farCloud[i - 1].transform.localPosition = new Vector3(270+farCloudWidth[i-1], y,0f);
            }
        }
        for (int i = 1; i <= closeCloud.Count; i++)
        {
            // The close layer follows the same wrap rule with its own speed; the gap between the
            // two speeds produces the depth effect.
            closeCloud[i - 1].transform.localPosition -= new Vector3(closeSpeed * Time.deltaTime, 0f, 0f);
            if (closeCloud[i - 1].transform.localPosition.x + closeCloudWidth[i - 1] * 0.5f < -270f)
            {
                float y = closeCloud[i - 1].transform.localPosition.y;
                closeCloud[i - 1].transform.localPosition = new Vector3(270 + closeCloudWidth[i - 1], y, 0f);
            }
        }
    }
}
