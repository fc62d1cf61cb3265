/*
 * Sets up the GUI text styles and, on every OnGUI pass, draws the scrolling text bullets queued in
 * TextBullet.textBulletList in a flickering colour. Each bullet moves left and is removed once it
 * is off screen. The class also holds a helper that logs letter-shifted variants of a fixed
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainGame : MonoBehaviour
{
    GUIStyle fontBullet = new GUIStyle();
    GUIStyle fontstyleSystem = new GUIStyle();
    GUIStyle fontstyleExp = new GUIStyle();
    GUIStyle fontstyleLightCheck = new GUIStyle();
    GUIStyle fontstyleBalance = new GUIStyle();

    Texture2D texTotal;

    // Use this for initialization
    void Start()
    {
        fontstyleSystem.normal.background = null;
        fontstyleSystem.normal.textColor = new Color(0.30f, 0.10f, 0.10f, 0.80f);
        fontstyleSystem.fontSize = 23;

        fontBullet.normal.background = null;
        fontBullet.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
        fontBullet.fontSize = 24;

        fontstyleExp.normal.background = null;
        fontstyleExp.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
        fontstyleExp.fontSize = 24;

        fontstyleLightCheck.normal.background = null;
        fontstyleLightCheck.normal.textColor = new Color(0.90f, 0.70f, 0.70f);
        fontstyleLightCheck.fontSize = 24;

        fontstyleBalance.normal.background = null;
        fontstyleBalance.normal.textColor = new Color(0.90f, 0.70f, 0.70f);
        fontstyleBalance.fontSize = 24;
    }

    void decode()
    {
        string encoded = "dpohsbuvmbujpo";

        for (int i = 1; i <= 26; i++)
        {
            Debug.Log(decodep(encoded, i));
        }
    }

    /// <summary>
    /// Shifts each character code up by n and wraps back by 26 once it passes 'z'; e.g. 'y' with n
    /// = 3 gives 124, minus 26 is 98, 'b'. With n up to 26, one wrap is enough for lowercase input.
    /// </summary>
    string decodep(string str, int n)
    {
        List<char> cs = new List<char>();

        string result = "";

        for (int i = 1; i <= str.Length; i++)
        {
            int temp = (int)str[i - 1] + n;
            if (temp > (int)'z')
            {
                temp = temp - 26;
            }

            cs.Add((char)temp);

            result = result + ((char)temp).ToString();
        }

        return result;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        ShowBullet();
    }

    void ShowBullet()
    {
        if (TextBullet.textBulletList.Count > 0)
        {
            // Each channel is 0.2 + 0.8·cos of the same time term at 32 rad/s with a different
            // phase, so the colour cycles about five times a second; alpha stays 0.8.
            fontBullet.normal.textColor = new Color(
            0.2f + Mathf.Cos(Time.time * 32.0f + 1.56f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32.0f + 2.34f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32.0f) * 0.8f, 0.80f);

            // Walks backwards so RemoveAt does not shift entries still to be visited.
            for (int i = TextBullet.textBulletList.Count; i >= 1; i--)
            {
                GUI.Label(TextBullet.textBulletList[i - 1].position, TextBullet.textBulletList[i - 1].text, fontBullet);

                TextBullet.textBulletList[i - 1].position.x -= TextBullet.textBulletList[i - 1].speed * Time.deltaTime;

                // Width is estimated as 24 pixels per character; a 10-character bullet at x = −240
                // gives −240 + 240 = 0 and is removed.
                if (TextBullet.textBulletList[i - 1].position.x + TextBullet.textBulletList[i - 1].text.Length * 24 <= 0)
                {
                    TextBullet.textBulletList.RemoveAt(i - 1);
                }
            }
        }
    }
}
