/*
 * Animates the playing-screen sky from a clock t in hours. Each frame in normal play mode it moves
 * the sun and moon along arcs, sets the brightness of the sky, stars, foreground and clouds from
 * the hour and the weather, and scrolls the clouds. Other code requests a new hour through
 * GameSlot.newDayNightTime, given in thousandths of an hour. The request is applied at once when
 * instantTimeChange is set, and is otherwise reached by the ChangeT coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CODayNight : MonoBehaviour
{
    [SerializeField]
    private GameObject sky, star, front;
    [SerializeField]
    private GameObject sun, moon;
    [SerializeField]
    private GameObject[] cloud = new GameObject[2];
    [SerializeField]
    private float cloudSpeed = 50f;

    private Image skyImage, starImage, frontImage;
    private Image[] cloudImage = new Image[2];

    /// <summary>
    /// t normally lies in 0 to 24, and it goes negative while a transition runs through midnight.
    /// </summary>
    private float t = 18f; // 当前时钟
    private Vector3 weatherDarkCoef = Vector3.one; // 天气调整系数


    void Start()
    {
        skyImage = sky.GetComponent<Image>();
        starImage = star.GetComponent<Image>();
        frontImage = front.GetComponent<Image>();

        for (int i = 1; i <= 2; i++)
        {
            cloudImage[i-1] = cloud[i - 1].GetComponent<Image>();
        }
    }


    void Update()
    {
        // The sky changes only in the playing states and in normal play mode.
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_story ||
            GameStatus.CurrentSceneState == SceneState.playing_chapter || GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            if (GameStatus.CurrentPlayMode == PlayMode.normal)
            {
                ChangeBright();
                MoveCloud();
                CheckNewDayNightTime();
            }
        }
    }


    private void CheckNewDayNightTime()
    {
        if (GameSlot.instantTimeChange)
        {
            GameSlot.instantTimeChange = false;
            // A transition still running would carry t back toward its old target.
            StopCoroutine("ChangeT");
            // 6500 becomes hour 6.5, and 99999 marks that no request is pending.
            t = GameSlot.newDayNightTime * 0.001f;
            GameSlot.newDayNightTime = 99999;
            ChangeBright();
        }
        else
        {
            if (GameSlot.newDayNightTime != 99999)
            {
                StopCoroutine("ChangeT");
                StartCoroutine("ChangeT");
            }
        }
    }


    private IEnumerator ChangeT()
    {

        // The request is read and cleared at once, so the next frame does not restart this
        // coroutine.
        int newTime = GameSlot.newDayNightTime;
        GameSlot.newDayNightTime = 99999;

        // A target earlier than now is reached by moving forward through midnight: t drops by 24
        // and climbs back up. A stopped transition may have left t negative, so it is brought
        // back into 0..24 first.
        t = T;
        // For example, t 22 with a target of 3000 drops to -2 and then climbs to 3.
        if (newTime * 0.001f < t)
        {
            t -= 24f;
        }

        while (t < newTime * 0.001f)
        {
            // The clock advances one hour per real second plus RealReadRushPower each frame, and
            // stops exactly on the target.
            t += Time.deltaTime + GameSlot.RealReadRushPower;
            if (t > newTime * 0.001f)
            {
                t = newTime * 0.001f;
            }
            yield return 0;
        }
    }


    /// <summary>
    /// Maps a negative t back into the day: -2 reads as 22.
    /// </summary>
    public float T
    {
        get
        {
            if (t < 0f)
            {
                return t + 24f;
            }
            return t;
        }
    }


    private void ChangeBright()
    {
        // The weather tint eases toward its target at a rate of 5*dt per frame: darker and bluer
        // in rain or snow, red in heat, neutral otherwise.
        if (GameStatus.CurrentPlayMode == PlayMode.normal)
        {
            if (GameSlot.IsInWaterWeather || GameSlot.IsInSnowWeather)
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(0.5f, 0.5f, 0.6f), 5f * Time.deltaTime);
            }
            else if (GameSlot.IsInHotWeather)
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(1f, 0.5f, 0.5f), 5f * Time.deltaTime);
            }
            else
            {
                weatherDarkCoef = Vector3.Lerp(weatherDarkCoef, new Vector3(1f, 1f, 1f), 5f * Time.deltaTime);
            }
        }

        // 移动太阳和月亮
        if (T < 4f)
        {
            sun.transform.localPosition = new Vector3(300f, -400f, 0f);
        }
        else if (T < 20f)
        {
            // From hour 4 to 20, the sun's angle runs from 0 to π. At hour 12 it sits at the top,
            // at (0, 400). At other times it is parked at (300, -400).
            float y = Mathf.Sin((T - 4f) / 16f * Mathf.PI) * 800f;
            float x = Mathf.Cos((T - 4f) / 16f * Mathf.PI) * 400f;
            sun.transform.localPosition = new Vector3(x, -400f + y, 0f);
        }
        else
        {
            sun.transform.localPosition = new Vector3(300f, -400f, 0f);
        }

        if (T < 8f)
        {
            // The moon rises at hour 16 and sets at hour 8, peaking at midnight: hour 0 gives an
            // angle of π/2.
            float y = Mathf.Sin((T + 8f) / 16f * Mathf.PI) * 800f;
            float x = Mathf.Cos((T + 8f) / 16f * Mathf.PI) * 400f;
            moon.transform.localPosition = new Vector3(x, -400f + y, 0f);
        }
        else if (T < 16f)
        {
            moon.transform.localPosition = new Vector3(300f, -400f, 0f);
        }
        else
        {
            float y = Mathf.Sin((T - 16f) / 16f * Mathf.PI) * 800f;
            float x = Mathf.Cos((T - 16f) / 16f * Mathf.PI) * 400f;
            moon.transform.localPosition = new Vector3(x, -400f + y, 0f);
        }



        Color col = Color.white;
        if (T < 4f)
        {
            col = new Color(0.2f * weatherDarkCoef.x, 0.2f * weatherDarkCoef.y, 0.2f * weatherDarkCoef.z);
            skyImage.color = col;
            starImage.color = new Color(1f, 1f, 1f, 1f);
            frontImage.color = col;
            cloudImage[0].color = col;
            cloudImage[1].color = col;
        }
        else if (T < 8f)
        {
            // Brightness is 0.2 at night, rises to 1 between hours 4 and 8, and falls back between
            // 16 and 20. At hour 6 it is 0.6 and the stars are half visible.
            col = new Color((0.2f + (T - 4f) / 4f * 0.8f) * weatherDarkCoef.x, (0.2f + (T - 4f) / 4f * 0.8f) * weatherDarkCoef.y, (0.2f + (T - 4f) / 4f * 0.8f) * weatherDarkCoef.z);
            skyImage.color = col;
            starImage.color = new Color(1f, 1f, 1f, 1f - (T - 4f) / 4f);
            frontImage.color = col;
            cloudImage[0].color = col;
            cloudImage[1].color = col;
        }
        else if (T < 16f)
        {
            col = new Color(1f * weatherDarkCoef.x, 1f * weatherDarkCoef.y, 1f * weatherDarkCoef.z);
            skyImage.color = col;
            starImage.color = new Color(1f, 1f, 1f, 0f);
            frontImage.color = col;
            cloudImage[0].color = col;
            cloudImage[1].color = col;
        }
        else if (T < 20f)
        {
            col = new Color((1f - (T - 16f) / 4f * 0.8f) * weatherDarkCoef.x, 
                (1f - (T - 16f) / 4f * 0.8f) * weatherDarkCoef.y,
                (1f - (T - 16f) / 4f * 0.8f) * weatherDarkCoef.z
                );
            skyImage.color = col;
            starImage.color = new Color(1f, 1f, 1f, (T - 16f) / 4f);
            frontImage.color = col;
            cloudImage[0].color = col;
            cloudImage[1].color = col;
        }
        else
        {
            col = new Color(0.2f * weatherDarkCoef.x, 0.2f * weatherDarkCoef.y, 0.2f * weatherDarkCoef.z);
            skyImage.color = col;
            starImage.color = new Color(1f, 1f, 1f, 1f);
            frontImage.color = col;
            cloudImage[0].color = col;
            cloudImage[1].color = col;
        }
    }


    private void MoveCloud()
    {
        for(int i = 1; i <= 2; i++)
        {
            // Each cloud slides left and wraps forward 810 pixels after passing -405, so at 50
            // pixels per second a loop takes 16.2 seconds.
            cloud[i - 1].transform.localPosition -= new Vector3(cloudSpeed * Time.deltaTime, 0f, 0f);
            if (cloud[i - 1].transform.localPosition.x < -405f)
            {
                cloud[i - 1].transform.localPosition += new Vector3(810f, 0f, 0f);
            }
        }

    }

}
