/*
 * Round-trips saved game state through its string forms and checks what comes back: a progress
 * slot with its story position, pending mission and bag, a completion string rebuilt from a
 * per-knot key, and a bag's levels and items. The tests write static game state, so they share one
 * collection, which xUnit does not run in parallel with itself.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game statics")]
public class SaveRulesTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts with repository data loaded
    /// and story mode set.
    /// </summary>
    public SaveRulesTests()
    {
        DataFilesTests.LoadRepoData();
        GameStatus.CurrentPlayMode = PlayMode.story;
    }

    [Fact]
    public void AProgressSlotReadsBackItsPlaceAndPendingMission()
    {
        GameSlot.dataBag = new DataBag();
        GameSlot.dataBag.AddNewItem(5, 3, 2);
        GameSlot.currentStoryPartLarge = 2;
        GameSlot.currentStoryPartSmall = 3;
        GameSlot.currentSentenceId = 1;
        // A sentence that shows the bag level.
        MapStory.sentences[MapStory.partStartId[1][2] - 1].sentence += "$BagLv";
        GameSlot.current_mss = MapStory.GetSentence(2, 3, 1);
        GameSlot.toShowMissionList.Clear();
        GameSlot.toShowMissionList.Add(MapStory.GetSentence(2, 1, 4));
        string slot = GameSlot.ProgressSlotStr;

        // The fields are reset to other values, so the asserts below pass only if loading restores
        // them.
        GameSlot.dataBag = new DataBag();
        GameSlot.currentStoryPartLarge = 1;
        GameSlot.currentStoryPartSmall = 1;
        GameSlot.toShowMissionList.Clear();
        GameSlot.LoadProgressSlotStr(slot);

        Assert.Equal((2, 3, 1), (GameSlot.currentStoryPartLarge, GameSlot.currentStoryPartSmall, GameSlot.currentSentenceId));
        Assert.Equal("把红水晶锻造到2级。", Assert.Single(GameSlot.toShowMissionList).sentence);
        Assert.Equal((5, 3, 2), (GameSlot.dataBag.item[0].id, GameSlot.dataBag.item[0].lv, GameSlot.dataBag.item[0].exp));
    }

    [Fact]
    public void AMissingCompletionStringIsRebuiltKnotForKnot()
    {
        string reached = "tft" + new string('f', 33);
        // A fresh prefs file holds only the key set below, so the completion string must come from
        // it.
        PlayerPrefs.FilePath = HostRun.NewPrefsFile();
        PlayerPrefs.SetString("hasReachedStoryKnot3", reached);
        GameSlot.LoadGlobalSlot();
        // The file is deleted before asserting, so it is removed even when the assert fails.
        File.Delete(PlayerPrefs.FilePath);
        Assert.Equal(reached, GameSlot.hasCompleteStoryKnot);
    }

    [Fact]
    public void ABagReadsBackItsLevelsAndItems()
    {
        DataBag bag = new DataBag();
        bag.BagExp = 70;
        bag.BagEnergy = 123;
        bag.AddNewItem(10, 4, 7);
        bag.AddNewItem(36, 1, 0);
        DataBag loaded = new DataBag();
        loaded.LoadSlotData(bag.DataStr);
        Assert.Equal(0, loaded.errorId);
        // The 70 experience set above is expected back as level 2 with 30 remaining.
        Assert.Equal((2, 30, 123), (loaded.bagLevel, loaded.BagExp, loaded.BagEnergy));
        Assert.Equal(bag.DataBriefStr, loaded.DataBriefStr);
    }
}
