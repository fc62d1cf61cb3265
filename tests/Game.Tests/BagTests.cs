/*
 * Tests the bag UI once the forge mission is reached. Each test prefixes
 * StoryTests.ToTheForgeMission to its own script, taps or drags at bag-cell screen points, and
 * reads fields out of the look text. Items are counted by their lvStr lines. Field values are
 * taken from the first matching "text name: value" line.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BagTests
{
    // Screen points of bag cells: position 1 at the top left, 4 a row.
    const string Cell1 = "90 570", Cell3 = "330 570", Cell4 = "450 570", Cell5 = "90 450", Cell8 = "450 450";

    /// <summary>
    /// Every script in this class except the refused-dissolve test starts from the forge mission.
    /// </summary>
    static string[] Looks(string commands)
    {
        return HostRun.Looks(StoryTests.ToTheForgeMission + commands);
    }

    /// <summary>
    /// Each shown item has one lvStr line, so the count of those lines is the item count.
    /// </summary>
    static int ItemCount(string look)
    {
        return Regex.Matches(look, "text lvStr: ").Count;
    }

    /// <summary>
    /// Regex gives an empty Groups[1] when nothing matches, so a missing field reads as "" rather
    /// than throwing.
    /// </summary>
    static string Text(string look, string name)
    {
        return Regex.Match(look, "text " + name + ": (.*)").Groups[1].Value;
    }

    [Fact]
    public void TappingAnEmptyCellCreatesACrystalForEnergy()
    {
        // Cell 8 is the last cell of the second row: x 450, y 570 - 120 = 450, since y grows
        // upward from the bottom-left origin.
        string[] looks = Looks("look\ntap " + Cell8 + "\nwait 1\nlook\n");
        Assert.Equal(ItemCount(looks[0]) + 1, ItemCount(looks[1]));
        // Energy falls from 300 to 290, a cost of 10 for the new crystal.
        Assert.Equal("290/300", Text(looks[1], "bagEnergyValue"));
    }

    [Fact]
    public void DraggingAnItemOntoAnotherMakesTheCombineTableResult()
    {
        // The yellow crystal (3) onto the green one (5) makes item 17.
        string[] looks = Looks("look\ncall COPanelList.SwitchCombineMode 2\ndrag " + Cell3 + " " + Cell4 + "\nwait 1\ntap " + Cell4 + "\nwait 1\nlook\n");
        Assert.Equal(ItemCount(looks[0]) - 1, ItemCount(looks[1]));
        Assert.Equal("活性之泉", Text(looks[1], "itemName"));
    }

    [Fact]
    public void ForgeSpendsEnergyOnProgressAndDissolveRefundsIt()
    {
        // Energy also recovers while the panel is open during this mission.
        string[] looks = Looks("tap " + Cell5 + "\n" + string.Concat(Enumerable.Repeat("call COPanelList.Forge\n", 8))
            + "wait 2\nlook\ncall COPanelList.Dissolve\nwait 2\nlook\n");
        Assert.Equal("8/10", Text(looks[0], "itemProgressValue"));
        Assert.Equal("3/10", Text(looks[1], "itemProgressValue"));
        int energyAfterForge = int.Parse(Text(looks[0], "bagEnergyValue").Split('/')[0]);
        // The range rather than one value allows for energy recovering during the waits.
        Assert.InRange(energyAfterForge, 292, 295);
        Assert.InRange(int.Parse(Text(looks[1], "bagEnergyValue").Split('/')[0]), energyAfterForge + 5, 300);
    }

    [Fact]
    public void ADissolveRefusedAtTheTargetLevelLeavesEnergyAndProgress()
    {
        // The red crystal forged to Lv2 by the forging mission; a dissolve would take it to Lv1.
        string[] looks = HostRun.Looks(StoryTests.ToTheThrowMission + "tap " + Cell1 + "\nwait 1\n"
            + string.Concat(Enumerable.Repeat("call COPanelList.AddDissolveTargetLv 1\n", 2))
            + "look\ncall COPanelList.Dissolve\nwait 1\nlook\ntap " + Cell1 + "\nwait 1\nlook\n");
        Assert.Equal("等级\\n2", Text(looks[0], "itemLevel"));
        Assert.StartsWith("playing ", looks[1]);
        // Reopening cell 1 shows the same level, progress and energy, so the refused dissolve
        // changed nothing.
        Assert.Equal((Text(looks[0], "itemLevel"), Text(looks[0], "itemProgressValue"), Text(looks[0], "bagEnergyValue")),
            (Text(looks[2], "itemLevel"), Text(looks[2], "itemProgressValue"), Text(looks[2], "bagEnergyValue")));
    }

    [Fact]
    public void ForgeToEndStopsAtTheTargetLevel()
    {
        // The forge target is lowered by 7, and forging to the end stops at Lv3.
        string[] looks = Looks("tap " + Cell5 + "\nwait 1\ncall COPanelList.AddForgeTargetLv -7\ncall COPanelList.TryForgeToEnd\nwait 1\nlook\n");
        Assert.Equal("等级\\n3", Text(looks[0], "itemLevel"));
    }

    [Fact]
    public void AutoForgeForgesOnItsRhythmUntilItEnds()
    {
        string[] looks = Looks("tap " + Cell5 + "\nwait 1\ncall COPanelList.OpenPanelAutoForge\nwait 2\n"
            + "call COPanelList.CloseInfoPanel\nwait 2\nlook\nwait 2\nlook\n");
        Assert.StartsWith("playing_infopanel", looks[0]);
        Assert.NotEqual(("等级\\n1", "0/10"), (Text(looks[0], "itemLevel"), Text(looks[0], "itemProgressValue")));
        // The two looks are 2 apart and both taken after the panel closed, so their equality shows
        // auto forge has stopped.
        Assert.Equal((Text(looks[0], "itemLevel"), Text(looks[0], "itemProgressValue")), (Text(looks[1], "itemLevel"), Text(looks[1], "itemProgressValue")));
    }

    [Fact]
    public void DraggingAnItemOffTheGridThrowsItAway()
    {
        // Y 800 lies above the top bag row at 570, so the drag ends off the grid.
        string[] looks = Looks("look\ndrag " + Cell5 + " 90 800\nwait 1\nlook\n");
        Assert.Equal(ItemCount(looks[0]) - 1, ItemCount(looks[1]));
    }
}
