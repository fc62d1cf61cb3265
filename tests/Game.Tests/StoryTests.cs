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
    public static readonly string ToTheForestFight = ToTheFirstChoice + "call COMsgbox.ConfirmMsgBox2 1\nwait 1\n"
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

    /// <summary>
    /// The red crystal forged to Lv2, the forging mission done: the hunter's gifts, among them the
    /// rain bottle in cell 2, and the throwing mission.
    /// </summary>
    public static readonly string ToTheThrowMission = ToTheForgeMission + "tap 90 570\nwait 1\n"
        + Repeat("call COPanelList.Forge\n", 10) + "wait 3\n";

    /// <summary>
    /// The rain bottle thrown away, which jumps to the last part; read up to the guide's line on
    /// the time line.
    /// </summary>
    public static readonly string ToTheTimeLine = ToTheThrowMission + "call COPanelList.CloseInfoPanel\nwait 1\n"
        + "drag 210 570 210 800\nwait 1\ncall COMsgbox.ConfirmMsgBox 1\nwait 2\n" + Repeat("call COPanelList.RushReadStory\nwait 1\n", 2);

    [Fact]
    public void ANewGameReadsToAChoiceThatJumpsToItsPart()
    {
        string[] looks = HostRun.Looks(ToTheFirstChoice + "look\ncall COMsgbox.ConfirmMsgBox2 1\nwait 3\nlook\n"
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
        string[] looks = HostRun.Looks(ToTheForgeMission + "look\n" + ToTheThrowMission.Substring(ToTheForgeMission.Length) + "look\n");
        Assert.Contains("text currentMission: 把红水晶锻造到2级。", looks[0]);
        Assert.Contains("text sentenceText: 锻造成功！这些东西给你。", looks[1]);
    }

    [Fact]
    public void AMissionFailsAtItsTimeLimit()
    {
        string output = HostRun.Run(ToTheForgeMission + "wait 61\nlook\n");
        Assert.Contains("text sentenceText: 时间到了。不过没关系。", output);
    }

    [Theory]
    [InlineData(1, "谢谢你的陪伴。")]
    [InlineData(2, "这就是世界的真面目。")]
    public void EachEndingShowsItsFarewellLineBeforeTheEndingList(int answer, string farewell)
    {
        // The guide's line, then the gallery's time layer and back to play, the last choice, its
        // farewell line and its ending.
        string[] looks = HostRun.Looks(ToTheTimeLine + "look\ncall COPanelList.RushReadStory\nwait 5\nlook\n"
            + "call COPanelList.RushReadStory\nwait 1.5\ncall COMsgbox.ConfirmMsgBox2 " + answer + "\nwait 2\nlook\n"
            + "call COPanelList.RushReadStory\nwait 2\nlook\n");
        Assert.StartsWith("playing ", looks[0]);
        Assert.Contains("text sentenceText: 看，时间线变了。", looks[0]);
        Assert.StartsWith("playing ", looks[1]);
        Assert.StartsWith("playing ", looks[2]);
        Assert.Contains("text sentenceText: " + farewell, looks[2]);
        Assert.StartsWith("endinglist", looks[3]);
        // Knots 2, 3 and 4 stay reached, whichever order closes the story.
        Assert.Contains("text CompletePct: 8.57%", looks[3]);
    }
}
