/*
 * Holds a static list of floating text bullets and a static list of per-party cooldowns. Each
 * bullet carries text, size, color, position, a motion type (rise by default), a party key and a
 * collision value. GetSuperTextBulletCDByParty reads the remaining cooldown for a party, and the
 * static Update counts every cooldown down and drops finished ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperTextBullet
{
    public static List<SuperTextBullet> superTextBulletList = new List<SuperTextBullet>();
    public static List<SuperTextBulletPartyCD> superBulletPartyCD = new List<SuperTextBulletPartyCD>();

    public string text = "";
    public int size = 22;
    public Color color;
    public Vector3 position;

    public SuperTextBulletType bType;
    public string party = "";
    public float collision;

    public SuperTextBullet()
    {
        bType = SuperTextBulletType.rise;
        text = "";
        size = 22;
        color = new Color(0.2f, 0.2f, 0.2f);
        position = Vector3.zero;
    }

    public SuperTextBullet(string text1, int size1, Color color1, Vector3 position1, string party1 = "", float collision1 = 0.5f)
    {
        bType = SuperTextBulletType.rise;
        text = text1;
        size = size1;
        color = color1;
        position = position1;
        party = party1;
        collision = collision1;
    }

    public SuperTextBullet(SuperTextBulletType bType1, string text1, int size1, Color color1, Vector3 position1, string party1 = "", float collision1 = 0.5f)
    {
        bType = bType1;
        text = text1;
        size = size1;
        color = color1;
        position = position1;
        party = party1;
        collision = collision1;
    }

    /// <summary>
    /// The copy carries over type, text, size, color and position.
    /// </summary>
    public SuperTextBullet(SuperTextBullet stb)
    {
        bType = stb.bType;
        text = stb.text;
        size = stb.size;
        color = stb.color;
        position = stb.position;
    }

    public static float GetSuperTextBulletCDByParty(string key)
    {
        // Linear search that returns the first entry whose party matches. A party with no entry
        // returns 0, the same as an expired cooldown.
        for(int i = 1; i <= superBulletPartyCD.Count; i++)
        {
            if(key == superBulletPartyCD[i - 1].party)
            {
                return superBulletPartyCD[i - 1].CDTime;
            }
        }
        return 0.0f;
    }

    public static void Update()
    {
        // Goes backward so that RemoveAt does not shift entries the loop has yet to visit. Each
        // call subtracts one frame's deltaTime, so it must run once per frame for cooldowns to
        // last real seconds.
        for(int i = superBulletPartyCD.Count; i>= 1; i--)
        {
            superBulletPartyCD[i-1].CDTime -= Time.deltaTime;
            if(superBulletPartyCD[i-1].CDTime <= 0)
            {
                superBulletPartyCD.RemoveAt(i-1);
            }
        }
    }
}
