using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of error or debug text that MainGame draws with OnGUI, running from the right edge of
/// the screen to the left until it is gone.
/// </summary>
public class TextBullet
{
    public static List<TextBullet> textBulletList = new List<TextBullet>();

    public Rect position;
    public string text;
    public float speed = 120f;

    /// <summary>
    /// Bullets shown at the same time are stacked in rows of 30 pixels.
    /// </summary>
    public static void printErrorInfoBullet(string s)
    {
        TextBullet bullet = new TextBullet();
        bullet.text = s;
        bullet.position = new Rect(540, 60 + (textBulletList.Count % 20) * 30, s.Length * 24, 30);
        textBulletList.Add(bullet);
    }
}
