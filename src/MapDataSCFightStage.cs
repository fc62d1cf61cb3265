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

    /// <summary>
    /// Format is "name,heroBonus,switchMode,x#y,round,..."; fields after the fourth are rounds, and
    /// any number including none is accepted.
    /// </summary>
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
            // Vector2Int prints in its own format rather than "x#y", so this text cannot be parsed
            // back by the constructor.
            tempStr += stageName + "," + heroBonus + "," + canSwitchFightMode + "," + gameoverJumpTo + ",";
            int count = roundList.Count;
            for (int i = 1; i <= count - 1; i++)
            {
                tempStr += roundList[i - 1].DataStr + ",";
            }
            // Expects at least one round; with an empty roundList the index is -1 and it throws.
            tempStr += roundList[count-1].DataStr;
            return tempStr;
        }

    }
}
