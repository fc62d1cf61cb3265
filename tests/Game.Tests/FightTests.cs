/*
 * Tests the stop-change fight through HostRun scripts, covering a won stage and a hero who falls.
 * A serial class then checks how MapDataSCFightStageLib parses the hero forms, stages, rounds and
 * skills.
 */
using System.Linq;
using Xunit;

public class FightTests
{
    [Fact]
    public void BigSkillsWinTheStageAndItEndsInTheVictoryBox()
    {
        // Splices a look into the won-fight script: it runs ToTheForestFight, looks, then runs the
        // rest of ToTheFightWon. This relies on ToTheFightWon starting with ToTheForestFight.
        string[] looks = HostRun.Looks(StoryTests.ToTheForestFight + "wait 1\nlook\n" + StoryTests.ToTheFightWon.Substring(StoryTests.ToTheForestFight.Length) + "look\n");
        Assert.StartsWith("playing_stopchange_fight", looks[0]);
        // These are the stats of hero form 1 (hp 400, atk 15, def 16) that the data test below
        // parses.
        Assert.Contains("/400,atk=15,def=16", looks[0]);
        Assert.StartsWith("playing ", looks[1]);
        Assert.Contains("text msgBoxSentence: 战斗胜利……等级上升……", looks[1]);
    }

    [Fact]
    public void TheHeroFallingEndsInTheGameOverScreenAndBackToTheTitle()
    {
        // Switching to form 3 (hp 250, def 3) and waiting 15 lets the enemies win.
        string[] looks = HostRun.Looks(StoryTests.ToTheForestFight + "wait 1\ncall COPanelList.SwitchSCFight 3\nlook\nwait 15\nlook\n"
            + "call COPanelList.FromGameOverToTitle\nwait 3\nlook\n");
        Assert.Contains("text SCFightInfo: hp=250/250,atk=25,def=3", looks[0]);
        Assert.StartsWith("playing_stopchange_gameover", looks[1]);
        Assert.StartsWith("title", looks[2]);
    }
}

[Collection("game statics")]
public class FightDataTests
{
    [Fact]
    public void TheFightSectionParsesIntoFormsStagesRoundsAndSkills()
    {
        DataFilesTests.LoadRepoData();
        MapDataSCFightStageLib lib = MapDataLib.SCFightStageLib;
        Assert.Equal(3, lib.heroData.Count);
        MapDataSCFightRole form = lib.heroData[1];
        Assert.Equal((400, 15, 16, 2), (form.hp, form.atk, form.def, form.avatarId));
        MapDataSCFightSkill skill = Assert.Single(form.skills);
        Assert.Equal((1f, "重弹", 20, (SCFightSkillAniType)2), (skill.skillCD, skill.skillName, skill.skillAtkBonusX100, skill.skillAniType));
        MapDataSCFightStage stage = Assert.Single(lib.stageList);
        Assert.Equal(("森林之战", 1, UnityEngine.Vector2Int.zero), (stage.stageName, stage.canSwitchFightMode, stage.gameoverJumpTo));
        Assert.Equal(new[] { 1, 2 }, stage.roundList.Select(r => r.enemyList.Count));
        // DataStr writes a stage back exactly as it was read.
        Assert.Equal("空,0,1,2#3", new MapDataSCFightStage("空,0,1,2#3").DataStr);
        // A stage row reading "bad,0" makes the whole library report errorId 1.
        Assert.Equal(1, new MapDataSCFightStageLib("<SCFight><hero>300*20*5*1</hero><stage>bad,0</stage></SCFight>").errorId);
    }
}
