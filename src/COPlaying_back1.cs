using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;

public class COPlaying_back1 : MonoBehaviour
{
    [SerializeField]
    //ps stars
    private GameObject stars;
    private Image starsImage;
    private float starBrightness;

    // Start is called before the first frame update
    void Start()
    {
        starsImage = stars.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Stars only twinkle while playing in story mode; otherwise they keep their last colour.
        if (GameStatus.CurrentSceneState == SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.story)
        {
            StarShining();
        }
    }

    private void StarShining()
    {
        // Cosine in [-1, 1] maps to 0.6 to 1.0, for example cos = -1 gives 0.6 and cos = 1 gives
        // 1.0; the cycle repeats every 2π seconds.
        starBrightness = (Mathf.Cos(Time.time) + 1f) * 0.2f + 0.6f;
        starsImage.color = new Color(starBrightness, starBrightness, starBrightness, starBrightness);
    }
}
