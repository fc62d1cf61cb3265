/*
 * Parses one stage from comma-separated text: name, hero bonus, mode-switch flag, a game-over jump
 * written as "x#y", then one field per round handed to MapDataSCFightRound. The round count is the
 * field count minus four, so "S,2,1,3#4,r1,r2" yields two rounds. There is no try here, so a bad
 * field throws to the caller. Because of the split, neither the name nor any round text can
 * contain a comma.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataSCFightStage
{
    public string stageName = "";
    public int heroBonus = 0;
    public int canSwitchFightMode = 0;

    public Vector2Int gameoverJumpTo;

    public List<MapDataSCFightRound> roundList = new List<MapDataSCFightRound>();

    void Init()
    {
        stageName = "";
        heroBonus = 0;

        canSwitchFightMode = 0;

        gameoverJumpTo = Vector2Int.zero;

        roundList.Clear();
    }

    public MapDataSCFightStage(string data)
    {
        Init();
        string[] stringArray = data.Split(',');
        stageName = stringArray[0];
        heroBonus = int.Parse(stringArray[1]);
        canSwitchFightMode = int.Parse(stringArray[2]);

        string[] jumpDataStringArray = stringArray[3].Split('#');
        gameoverJumpTo = new Vector2Int(int.Parse(jumpDataStringArray[0])
            ,int.Parse(jumpDataStringArray[1]));

        int count = stringArray.Length - 4;
        for(int i=1;i<=count;i++)
        {
            roundList.Add(new MapDataSCFightRound(stringArray[i + 3]));
        }
    }

    public string DataStr
    {
        get
        {
            string tempStr = "";
            // The same format the constructor reads, rounds included, none or many.
            tempStr += stageName + "," + heroBonus + "," + canSwitchFightMode + "," + gameoverJumpTo.x + "#" + gameoverJumpTo.y;
            int count = roundList.Count;
            for (int i = 1; i <= count; i++)
            {
                tempStr += "," + roundList[i - 1].DataStr;
            }
            return tempStr;
        }

    }
}
