/*
 * Models one fighter in a fight. Init scales its stats from role data and builds a cooldown clock
 * for each skill. Each frame, Update advances every clock, turns each finished cooldown into a
 * ReadySkill carrying its scaled attack, plays the hit and damage animations and resizes the HP
 * bar. RemoveHP applies damage from outside. StateStr and LoadState save and restore HP, cooldowns
 * and ready skills as text, and LoadState relies on Init having built the skill list first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AniRole : MonoBehaviour
{

    [SerializeField]
    private GameObject avatar;
    [SerializeField]
    private GameObject HPBar;

    public Animator ani;
    public int HPMAX, HP, atk, def;
    public List<DataSCFightSkillStatus> skillStatusList = new List<DataSCFightSkillStatus>();
    public List<ReadySkill> readyList = new List<ReadySkill>();
    public int radius;
    public float animationCD;


    public void Init(MapDataSCFightRole role, int multipleX100 = 0)
    {
        // multipleX100 is a percent bonus on all three stats: hp 1000 with 50 gives 1500, and the
        // default 0 keeps them unchanged.
        HPMAX = Mathf.RoundToInt(role.hp * (1f + multipleX100 / 100f));
        atk = Mathf.RoundToInt(role.atk * (1f + multipleX100 / 100f));
        def = Mathf.RoundToInt(role.def * (1f + multipleX100 / 100f));
        HP = HPMAX;
        // Clearing both lists lets the same component be set up again for another role.
        skillStatusList.Clear();
        readyList.Clear();
        for(int i = 1; i <= role.skills.Count; i++)
        {
            skillStatusList.Add(new DataSCFightSkillStatus(role.skills[i - 1].DataStr));
        }
        // The radius is a quarter of the RectTransform's width plus height: 120 by 80 gives 50.
        var sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        radius = Mathf.RoundToInt((sizeDelta.x + sizeDelta.y) * 0.25f);
    }

    void Start()
    {
        // ani is looked up only here, so RemoveHP and Update depend on Start having run.
        ani = avatar.GetComponent<Animator>();
    }


    public void Update()
    {
        // The animation timer runs before the skills, so a flag set later in this frame lasts a
        // full 0.5 seconds.
        UpdateAnimationCD();
        for(int i = 1; i <= skillStatusList.Count; i++)
        {
            skillStatusList[i - 1].Update();

            // Clearing the ready flag here means each finished cooldown yields exactly one
            // ReadySkill.
            if (skillStatusList[i-1].readyToBullet)
            {
                skillStatusList[i - 1].readyToBullet = false;

                // Attack grows by the skill's percent bonus: atk 200 with bonus 50 gives 300.
                int skillAtk = Mathf.RoundToInt(atk * (1f + skillStatusList[i - 1].skillAtkBonusX100 * 0.01f));

                readyList.Add(new ReadySkill(skillStatusList[i - 1].skillAniType, skillAtk));

                ani.SetBool("isHit", true);
                // Hits and damage share this single timer, so each new one restarts the 0.5
                // seconds for both animation flags.
                animationCD = 0.5f;
            }
        }

        // The bar's width is the HP fraction, floored at zero once HP drops below it: 30 of 120
        // gives 0.25.
        HPBar.transform.localScale = new Vector3(Mathf.Max(0f, HP * 1f / HPMAX), 1f, 1f);
    }

    /// <summary>
    /// Counts the shared timer down; when it crosses zero, the hit and damage flags are cleared
    /// together.
    /// </summary>
    private void UpdateAnimationCD()
    {
        if (animationCD > 0f)
        {
            animationCD -= Time.deltaTime;
            if (animationCD <= 0f)
            {
                ani.SetBool("isDamage", false);
                ani.SetBool("isHit", false);
            }
        }
    }


    public void RemoveHP(int damage)
    {
        // HP can go below zero here; only the bar's display is floored.
        HP -= damage;
        ani.SetBool("isDamage", true);
        animationCD = 0.5f;
    }


    public string StateStr
    {
        get
        {
            // Format: HP,skillCount,readyCount[,cd#ready*cd#ready...][,type#atk*type#atk...];
            // LoadState reads the fields back in this exact order. The cooldowns are written with a
            // '.' whatever the device's culture, so no decimal comma splits a field.
            string str = HP + "," + skillStatusList.Count + "," + readyList.Count;
            if (skillStatusList.Count > 0)
            {
                str += ",";
                for (int i = 1; i <= skillStatusList.Count; i++)
                {

                    str += skillStatusList[i - 1].CDTime.ToString(CultureInfo.InvariantCulture) + "#" + skillStatusList[i - 1].readyToBullet;
                    if (i < skillStatusList.Count)
                    {
                        str += "*";
                    }
                }

                if (readyList.Count > 0)
                {
                    str += ",";
                }

                for (int i = 1; i <= readyList.Count; i++)
                {
                    str += (int)readyList[i - 1].skillAniType + "#" + readyList[i - 1].atk;
                    if (i < readyList.Count)
                    {
                        str += "*";
                    }
                }

            }

            return str;
        }
    }

    /// <summary>
    /// Cooldowns are written into the existing trackers by index, so Init must already have built
    /// at least the saved number of skills. HPMAX also comes from Init and caps the restored HP.
    /// </summary>
    public void LoadState(string stateStr)
    {
        string[] stateFields = stateStr.Split(',');
        HP = Mathf.Min(HPMAX, int.Parse(stateFields[0]));
        int skillStatusListCount = int.Parse(stateFields[1]);
        int readyListCount = int.Parse(stateFields[2]);

        if (skillStatusListCount > 0)
        {
            // Field 3 holds the '*'-joined cooldown entries, each written as "cd#ready".
            string[] skillEntries = stateFields[3].Split('*');
            for (int i = 1; i <= skillStatusListCount; i++)
            {
                string[] skillFields = skillEntries[i - 1].Split('#');
                skillStatusList[i - 1].CDTime = float.Parse(skillFields[0], CultureInfo.InvariantCulture);
                skillStatusList[i - 1].readyToBullet = bool.Parse(skillFields[1]);
            }
        }

        if (readyListCount > 0)
        {
            // When skills exist, field 4 holds the ready entries, each written as "type#atk" with
            // the type as its enum integer.
            string[] readyEntries = stateFields[4].Split('*');
            for (int i = 1; i <= readyListCount; i++)
            {
                string[] readyFields = readyEntries[i - 1].Split('#');
                readyList.Add(new ReadySkill((SCFightSkillAniType)int.Parse(readyFields[0]), int.Parse(readyFields[1])));
            }
        }
    }


    /// <summary>
    /// Gives a readable summary such as hp=80/120,atk=30,def=10,skillCD1=0.5/2. Unlike StateStr,
    /// its numbers use the device's culture.
    /// </summary>
    public string OutputStr
    {
        get
        {
            string str = "";
            str += "hp=" + HP +"/" +HPMAX +",atk="+atk +",def="+def;
            for (int i = 1; i <= skillStatusList.Count; i++)
            {
                str +=",skillCD" + i+"=" + skillStatusList[i - 1].OutputStr;
            }

            return str;
        }
    }

}


/// <summary>
/// Adds a running cooldown clock and a ready flag to one skill's data.
/// </summary>
public class DataSCFightSkillStatus : MapDataSCFightSkill
{
    public float CDTime;
    public bool readyToBullet;

    /// <summary>
    /// These are defaults, and the constructor replaces all of them except CDTime and
    /// readyToBullet.
    /// </summary>
    private void Init()
    {
        skillCD = 2f;
        skillName = "普攻";
        skillAtkBonusX100 = 0;
        skillAniType = SCFightSkillAniType.white_bullet_little;
        CDTime = 1f;
        readyToBullet = false;
    }


    /// <summary>
    /// data is '#'-separated: cooldown seconds, name, attack bonus in percent, and animation type
    /// as an integer. The cooldown is parsed with the device's culture. CDTime keeps its starting
    /// value of 1, so a 2-second skill fires first after about 1 second.
    /// </summary>
    public DataSCFightSkillStatus(string data)
    {
        Init();
        string[] sArray = data.Split('#');
        skillCD = float.Parse(sArray[0]);
        skillName = sArray[1];
        skillAtkBonusX100 = int.Parse(sArray[2]);
        skillAniType = (SCFightSkillAniType)int.Parse(sArray[3]);
    }


    public void Update()
    {
        // The overshoot is kept rather than zeroed, so shots keep an even rhythm: with skillCD 2
        // and CDTime 2.1, the clock restarts at 0.1. At most one shot is flagged per call, however
        // long the frame.
        CDTime += Time.deltaTime;
        if (CDTime > skillCD)
        {
            readyToBullet = true;
            CDTime -= skillCD;
        }
    }


    public string OutputStr
    {
        get
        {
            return CDTime +"/"+skillCD;
        }
    }

}



/// <summary>
/// A fired skill waiting in AniRole.readyList, with its animation type and an attack already scaled
/// by the skill's bonus.
/// </summary>
public class ReadySkill
{
    public int atk;
    public SCFightSkillAniType skillAniType;

    public ReadySkill(SCFightSkillAniType type1, int atk1) 
    {
        skillAniType = type1;
        atk = atk1;
    }
}
