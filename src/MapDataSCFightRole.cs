/*
 * Holds one fighter's stats and skills, and converts them to and from a '*'-separated string. The
 * string holds four integers (hp, atk, def, avatarId), then zero or more skill strings, each
 * parsed by MapDataSCFightSkill. DataStr writes fields in the same order the string constructor
 * reads them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataSCFightRole
{
    public int hp = 100;
    public int atk = 10;
    public int def = 0;
    public int avatarId = 4;
    public List<MapDataSCFightSkill> skills = new List<MapDataSCFightSkill>();



    void Init()
    {
        hp = 100;
        atk = 10;
        def = 0;
        avatarId = 4;
        skills.Clear();
    }
    public MapDataSCFightRole()
    {
        Init();
    }
    public MapDataSCFightRole(string data)
    {
        Init();
        string[] roleState = data.Split('*');
        hp = int.Parse(roleState[0]);
        atk = int.Parse(roleState[1]);
        def = int.Parse(roleState[2]);
        avatarId = int.Parse(roleState[3]);
        if (roleState.Length > 4)
        {
            // Every field from index 4 onward is a skill. For example, "100*10*0*4*s1*s2" has
            // Length 6, so i runs 1..2 and reads roleState[4] and roleState[5].
            for (int i = 1; i <= roleState.Length - 4; i++)
            {
                skills.Add(new MapDataSCFightSkill(roleState[i + 4 - 1]));
            }
        }
    }
    public string DataStr
    {
        get
        {
            string s = "";
            s += hp + "*" + atk + "*" + def + "*" + avatarId;
            for (int i = 1; i <= skills.Count; i++)
            {
                s += "*" + skills[i - 1].DataStr;
            }
            return s;
        }
    }
}
