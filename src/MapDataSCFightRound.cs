/*
 * Holds the enemies of one fight round and serializes them as role strings joined by '|'. The copy
 * constructor rebuilds each enemy from its DataStr, so the copy holds new role and skill objects
 * built from text rather than the source's objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataSCFightRound
{
    public System.Collections.Generic.List<MapDataSCFightRole> enemyList = new System.Collections.Generic.List<MapDataSCFightRole>();



    void Init()
    {
        enemyList.Clear();
    }
    public MapDataSCFightRound()
    {
        Init();
    }
    public MapDataSCFightRound(MapDataSCFightRound round)
    {
        Init();
        for (int i = 1; i <= round.enemyList.Count; i++)
        {
            enemyList.Add(new MapDataSCFightRole(round.enemyList[i - 1].DataStr));
        }
    }
    public MapDataSCFightRound(string data)
    {
        Init();
        string[] enemyStrArray = data.Split('|');
        for (int i = 1; i <= enemyStrArray.Length; i++)
        {
            enemyList.Add(new MapDataSCFightRole(enemyStrArray[i - 1]));
        }
    }
    public string DataStr
    {
        get
        {
            string s = "";
            int count = enemyList.Count;
            // '|' goes only between entries, with none after the last, so two enemies give "a|b"
            // and an empty list gives an empty string.
            for (int i = 1; i <= count - 1; i++)
            {
                s += enemyList[i - 1].DataStr + "|";
            }
            if (count >= 1)
            {
                s += enemyList[count - 1].DataStr;
            }
            return s;
        }
    }
}
