/*
 * One party's remaining cooldown in seconds, 0.5 by default, counted down and removed by
 * SuperTextBullet.Update.
 */
using UnityEngine;

public class SuperTextBulletPartyCD
{
    public float CDTime;
    public string party = "";

    public SuperTextBulletPartyCD(string key1)
    {
        party = key1;
        CDTime = 0.5f;
    }

    public SuperTextBulletPartyCD(string key1, float startCD)
    {
        party = key1;
        CDTime = startCD;

    }
}
