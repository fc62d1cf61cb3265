/*
 * Tests pausing, saving and the story gallery. Each restart is a second HostRun.Run or Looks call
 * given the same prefs file from NewPrefsFile, so only what was stored in PlayerPrefs carries over
 * between runs.
 */
using Xunit;

public class SaveAndGalleryTests
{
    /// <summary>
    /// Into the town of knot 2, saved there.
    /// </summary>
    static readonly string SavedInTheTown = StoryTests.ToTheFirstChoice + "call COMsgbox.ConfirmMsgBox2 2\nwait 2\ncall COPanelList.ClickPauseBtn\nwait 1\n"
        + "call COPanelList.OpenSaveMenuInPlaying\nwait 1\ncall COPanelList.TrySaveOrLoadInSlot 1\nwait 1\n";

    [Fact]
    public void PauseHoldsTheStoryUntilResumed()
    {
        string[] looks = HostRun.Looks("wait 2\ncall COPanelList.FromTitleToPlaying_newgame\nwait 2\n"
            + "call COPanelList.ClickPauseBtn\nwait 1\nlook\ncall COPanelList.ExitPausePlaying\nwait 1\nlook\nkey Escape\nwait 1\nlook\n");
        Assert.StartsWith("playing_pause", looks[0]);
        Assert.StartsWith("playing ", looks[1]);
        Assert.StartsWith("playing_pause", looks[2]);
    }

    [Fact]
    public void ASavedSlotLoadsBackAfterARestart()
    {
        string prefs = HostRun.NewPrefsFile();
        // The first run saves into slot 1, and the second run reads that slot from the shared
        // prefs file.
        string saved = HostRun.Run(StoryTests.NewGameReadOn(7) + "look\ncall COPanelList.ClickPauseBtn\nwait 1\n"
            + "call COPanelList.OpenSaveMenuInPlaying\nwait 1\ncall COPanelList.TrySaveOrLoadInSlot 1\nwait 1\n", prefs);
        string[] looks = HostRun.Looks("wait 2\ncall COPanelList.OpenLoadMenuInTitle\nwait 1\nlook\ncall COPanelList.TrySaveOrLoadInSlot 1\nwait 3\nlook\n", prefs);
        Assert.Contains("text sentenceText: 拖动水晶可以合成新的物品。", saved);
        Assert.Contains("text btnSaveLoadSlotBrief[1]: 序章", looks[0]);
        Assert.Contains("text sentenceText: 拖动水晶可以合成新的物品。", looks[1]);
        // Splitting on "text lvStr: 1" gives one more part than there are matches, so 5 means five
        // items at level 1.
        Assert.Equal(5, looks[1].Split("text lvStr: 1").Length - 1);
    }

    [Fact]
    public void TheGalleryShowsAKnotReachedBeforeARestartAndStartsFromIt()
    {
        string prefs = HostRun.NewPrefsFile();
        HostRun.Run(SavedInTheTown, prefs);
        // Opens the load list, the gallery, and a start from knot 2, confirming its box before the
        // last look.
        string[] looks = HostRun.Looks("wait 2\ncall COPanelList.OpenLoadMenuInTitle\nwait 1\nlook\ncall COPanelList.CloseSaveOrLoadList\nwait 1\n"
            + "call COPanelList.OpenEndingList\nwait 2\nlook\n"
            + "call COPanelList.TryStartGameFromKnot 2\nwait 1\nlook\ncall COMsgbox.ConfirmMsgBox 1\nwait 3\nlook\n", prefs);
        // Knot 2 is a dream point: reading on there saved slot 0 by itself.
        Assert.Contains("text btnSaveLoadSlotBrief[0]: 第一章 森林", looks[0]);
        Assert.Contains("text CompletePct: 2.85%", looks[1]);
        // Knot 3 is not reached.
        Assert.Contains("text Place02: ???", looks[1]);
        // Starting from a knot first asks for confirmation.
        Assert.Contains("text msgBoxSentence: 要从这一章的开头开始吗？", looks[2]);
        Assert.Contains("text sentenceText: 第一章 森林", looks[3]);
    }

    [Fact]
    public void AKnotUnlockedByTheStoryIsKeptAfterARestart()
    {
        string prefs = HostRun.NewPrefsFile();
        // Order 85 unlocks knot 4 once the forest fight is won.
        HostRun.Run(StoryTests.ToTheForgeMission, prefs);
        // The second run only opens the gallery, so all it shows comes from the prefs written by
        // the first run.
        string output = HostRun.Run("wait 2\ncall COPanelList.OpenEndingList\nwait 2\nlook\n", prefs);
        // Two knots besides the prologue: 2 and 4, whose place is named.
        Assert.Contains("text CompletePct: 5.71%", output);
        Assert.Contains("text Place03: 地点：2", output);
    }

    [Fact]
    public void AClearedGalleryStaysClearedAfterARestart()
    {
        string prefs = HostRun.NewPrefsFile();
        HostRun.Run(SavedInTheTown, prefs);
        // Clearing asks twice, so both boxes are confirmed before the run ends.
        HostRun.Run("wait 2\ncall COPanelList.OpenEndingList\nwait 2\ncall COPanelList.ClearStoryKnots\nwait 1\n"
            + "call COMsgbox.ConfirmMsgBox 1\nwait 1\ncall COMsgbox.ConfirmMsgBox 1\nwait 1\n", prefs);
        string output = HostRun.Run("wait 2\ncall COPanelList.OpenEndingList\nwait 2\nlook\n", prefs);
        Assert.Contains("text Place02: ???", output);
        Assert.Contains("text CompletePct: 0%", output);
    }
}
