/*
 * One fight skill, read from and written to a '#'-separated string in the order cooldown, name,
 * skillAtkBonusX100, animation type. The animation enum is stored as its integer value.
 */
using UnityEngine;

public class MapDataSCFightSkill
{
    public float skillCD = 2;
    public string skillName = "普攻";
    public int skillAtkBonusX100 = 0;
    public SCFightSkillAniType skillAniType = SCFightSkillAniType.white_bullet_little;



    void Init()
    {
        skillCD = 2;
        skillName = "普攻";
        skillAtkBonusX100 = 0;
        skillAniType = SCFightSkillAniType.white_bullet_little;
    }
    public MapDataSCFightSkill()
    {
        Init();
    }
    public MapDataSCFightSkill(string data)
    {
        Init();
        string[] skillState = data.Split('#');
        // float.Parse uses the current culture, as does the float-to-string conversion in DataStr,
        // so both sides follow the same decimal format.
        skillCD = float.Parse(skillState[0]);
        skillName = skillState[1];
        skillAtkBonusX100 = int.Parse(skillState[2]);
        skillAniType = (SCFightSkillAniType)(int.Parse(skillState[3]));
    }
    public string DataStr
    {
        get
        {
            string s = "";
            s += skillCD + "#" + skillName + "#" + skillAtkBonusX100 + "#" + (int)skillAniType;
            return s;
        }
    }
}
