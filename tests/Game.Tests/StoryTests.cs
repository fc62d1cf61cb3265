using System.Linq;
using Xunit;

public class StoryTests
{
    static string Repeat(string commands, int times)
    {
        return string.Concat(Enumerable.Repeat(commands, times));
    }

    /// <summary>
    /// A new game read on with taps on the rush button, message boxes confirmed.
    /// </summary>
    public static string NewGameReadOn(int taps)
    {
        return "wait 2\ncall COPanelList.FromTitleToPlaying_newgame\nwait 2\n"
            + Repeat("call COPanelList.RushReadStory\ncall COMsgbox.ConfirmMsgBox 1\nwait 1.5\n", taps);
    }

    public static readonly string ToTheFirstChoice = NewGameReadOn(8);

    /// <summary>
    /// Then into the forest and its side fight.
    /// </summary>
    public static readonly string ToTheForestFight = ToTheFirstChoice + "call COMsgbox.ConfirmMsgBox 1\nwait 1\n"
        + Repeat("call COPanelList.RushReadStory\nwait 1.5\n", 3);

    /// <summary>
    /// The fight won with a big skill in each of its two rounds, each cast once its ball shows: the
    /// charge takes 15 s of fighting, and the cast's own 6 s do not count.
    /// </summary>
    public static readonly string ToTheFightWon = ToTheForestFight + "wait 15\ncall COPanelList.CastSCFightBigSkill\n"
        + "wait 22\ncall COPanelList.CastSCFightBigSkill\nwait 8\n";

    /// <summary>
    /// Then on to the forging mission.
    /// </summary>
    public static readonly string ToTheForgeMission = ToTheFightWon + "call COMsgbox.ConfirmMsgBox 1\n"
        + Repeat("call COPanelList.RushReadStory\nwait 2\n", 3);

    [Fact]
    public void ANewGameReadsToAChoiceThatJumpsToItsPart()
    {
        string[] looks = HostRun.Looks(ToTheFirstChoice + "look\ncall COMsgbox.ConfirmMsgBox 1\nwait 3\nlook\n"
            + "call COPanelList.OpenHistorySentences\nwait 1\nlook\ncall COPanelList.CloseHistorySentences\nwait 1\nlook\n");
        Assert.Contains("text chooseListTitle: 你想去哪里？", looks[0]);
        Assert.Contains("text sentenceText: 第一章 森林", looks[1]);
        Assert.StartsWith("playing_historySentences", looks[2]);
        Assert.Contains("拖动水晶可以合成新的物品。", looks[2].Split("historySentencePara: ")[1]);
        Assert.StartsWith("playing ", looks[3]);
    }

    [Fact]
    public void AMissionSucceedsWhenItsItemReachesTheLevel()
    {
        string[] looks = HostRun.Looks(ToTheForgeMission + "look\ntap 90 570\nwait 1\n"
            + Repeat("call COPanelList.Forge\n", 10) + "wait 3\nlook\n");
        Assert.Contains("text currentMission: 把红水晶锻造到2级。", looks[0]);
        Assert.Contains("text sentenceText: 锻造成功！这些东西给你。", looks[1]);
    }

    [Fact]
    public void AMissionFailsAtItsTimeLimit()
    {
        string output = HostRun.Run(ToTheForgeMission + "wait 61\nlook\n");
        Assert.Contains("text sentenceText: 时间到了。不过没关系。", output);
    }
}
