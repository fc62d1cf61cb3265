/*
 * Tests abyss mode in two ways. Each test in the first class drives the game with a HostRun script
 * of wait, call and look commands and checks the screen text at each look. The second class sets
 * GameSlot and DataAbyssHero statics directly to check record ranking, backpack dropping and row
 * parsing. That second class shares statics with other classes, so it runs in the serial "game
 * statics" collection.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class AbyssTests
{
    /// <summary>
    /// Starts every UI test at the abyss hero choice: it waits on the title, opens the other-mode
    /// list, then the abyss choose list.
    /// </summary>
    const string ToTheChooseList = "wait 2\ncall COPanelList.OpenOtherModeList\nwait 1\ncall COPanelList.OpenAbyssChooseList\nwait 1\n";

    [Fact]
    public void TheChooseListShowsTheHeroesAndALockedOneRefuses()
    {
        // HeroBar#2 is the hero still locked behind reaching stage 2, so choosing it only brings
        // up the refusal box shown by the second look.
        string[] looks = HostRun.Looks(ToTheChooseList + "look\ncall HeroBar#2.ChooseHero\nwait 1\nlook\n");
        Assert.StartsWith("abyss_choose abyss_setting", looks[0]);
        Assert.Contains("text heroName: 艾琳", looks[0]);
        Assert.Contains("text heroName: 卡尔", looks[0]);
        Assert.Contains("text lockDesc: 解锁条件：深渊最高到达第2层", looks[0]);
        Assert.StartsWith("abyss_choose", looks[1]);
        Assert.Contains("text msgBoxSentence: 还没达到解锁条件", looks[1]);
    }

    [Fact]
    public void ARunEndsInARecordThatUnlocksTheNextHero()
    {
        // Plays one full run with hero 1, waits 120 for it to end on the ranking list, then
        // returns to the choose list to try hero 2 again.
        string[] looks = HostRun.Looks(ToTheChooseList + "call HeroBar#1.ChooseHero\nwait 1\nlook\ncall COAbyss.ConfirmHeroChoosed\nwait 3\nlook\n"
            + "wait 120\nlook\ncall COMsgbox.ConfirmMsgBox 1\nwait 1\ncall COPanelList.FromAbyssRankingListToChooseList\nwait 1\n"
            + "call HeroBar#2.ChooseHero\nwait 1\nlook\n");
        Assert.StartsWith("abyss_hero_choosed", looks[0]);
        Assert.Contains("text confirmBtnStr: 使用这位英雄，从Lv9开始", looks[0]);
        Assert.StartsWith("playing abyss", looks[1]);
        Assert.StartsWith("abyss_ranking_list", looks[2]);
        Assert.Contains("text rankingName: Lv.9 艾琳\\n", looks[2]);
        // A single digit of 2 or more proves the run reached stage 2, the unlock condition that
        // the last look then shows as met.
        Assert.Matches("text rankingStage: [2-9]", looks[2]);
        Assert.DoesNotContain("text rankingTime: 00:00.00", looks[2]);
        Assert.StartsWith("abyss_hero_choosed", looks[3]);
        Assert.Contains("text confirmBtnStr: 使用这位英雄，从Lv5开始", looks[3]);
    }
}

[Collection("game statics")]
public class AbyssRulesTests
{
    /// <summary>
    /// Writes one finished run into the statics and returns the rank CheckNewRecord gives it, 0
    /// when it is not listed. currentAbyssStageId is one past the stage reached, so stageReached 3
    /// is stored as id 4.
    /// </summary>
    static int Record(int heroLv, int stageReached, float time, bool cheat = false)
    {
        GameSlot.dataBag.hero = new DataAbyssHero();
        GameSlot.dataBag.hero.lv = heroLv;
        GameSlot.dataBag.currentAbyssStageId = stageReached + 1;
        GameSlot.currentAbyssRoundResultTime = time;
        GameSlot.abyssHasCheat = cheat;
        GameSlot.CheckNewRecord();
        return GameSlot.currentAbyssRankingId;
    }

    [Fact]
    public void RecordsRankByStageThenLowerLevelThenTime()
    {
        // The record list is static and other tests may have filled it, so the trace below starts
        // from empty.
        GameSlot.abyssRecordList.Clear();
        // Trace: (9,3,50) is rank 1. (9,5,80) has a higher stage, so it takes rank 1. (5,3,90)
        // ties on stage 3, and level 5 beats 9, so it is rank 2. (5,3,60) then wins on time, so it
        // is rank 2. Stage 0 and a cheated run are never listed.
        Assert.Equal(1, Record(9, 3, 50));
        Assert.Equal(1, Record(9, 5, 80));
        Assert.Equal(2, Record(5, 3, 90));
        Assert.Equal(2, Record(5, 3, 60));
        Assert.Equal(0, Record(1, 0, 10));
        Assert.Equal(0, Record(1, 9, 10, cheat: true));
        Assert.Equal(new[] { 5, 3, 3, 3 }, GameSlot.abyssRecordList.Select(r => r.reachedStage));
        Assert.Equal(new[] { 80f, 60f, 90f, 50f }, GameSlot.abyssRecordList.Select(r => r.recordTime));
        // On a full list of 100, a new record keeps its rank unless it is the one that drops out.
        while (GameSlot.abyssRecordList.Count < 100)
        {
            // Stage 2 ranks below every record above, so the filler only extends the tail.
            Record(9, 2, 50);
        }
        Assert.Equal(1, Record(9, 6, 50));
        // Stage 1 would be the 101st entry, so it gets rank 0 and the list stays at 100.
        Assert.Equal(0, Record(9, 1, 50));
        Assert.Equal(100, GameSlot.abyssRecordList.Count);
    }

    [Fact]
    public void AHerosBackpackIsKeptWhenReadAndDropsPastTheStageRates()
    {
        DataFilesTests.LoadRepoData();
        GameSlot.dataBag = new DataBag();
        GameSlot.dataBag.currentAbyssStageId = 1;
        DataAbyssHero archer = new DataAbyssHero();
        archer.id = 2;
        // A sword is neither thrown nor eaten; the bread behind it is eaten.
        archer.hasList.Add(new DataItem(37, 1, 0, 0));
        archer.hasList.Add(new DataItem(48, 1, 0, 0));
        Assert.Equal(ThrowTargetType.self, archer.NowCanThrowType);
        // Reading NowCanThrowType left both items in place, so the read changes nothing.
        Assert.Equal(2, archer.hasList.Count);
        // Ten backpack items, one more than the stage's rates after the five gear slots.
        archer.hasList.AddRange(Enumerable.Range(1, 8).Select(i => new DataItem(48, 1, 0, 0)));
        List<DataItem> dropped = archer.GetDropList(DropItemType.drop);
        // Every item is either kept or dropped, so none is lost or duplicated.
        Assert.Equal(10, archer.hasList.Count + dropped.Count);
    }

    [Fact]
    public void HeroAndStageRowsParse()
    {
        DataFilesTests.LoadRepoData();
        // Index 1 of the hero list holds the hero whose id is 2.
        MapDataAbyssHero archer = MapDataLib.abyss.abyssHeroList[1];
        Assert.Equal((2, "卡尔", AbyssUnlockType.abyssRecordStage, 2, 5), (archer.id, archer.name, archer.unlockCaseType, archer.unlockCaseValue, archer.startLv));
        Assert.Equal("0#40#200#200", archer.chooseUIRectStr);
        Assert.Equal(new[] { WeaponType.throwItem, (WeaponType)3 }, archer.canUseWeaponList);
        Assert.Equal(9, archer.initItemList.Count);
        Assert.Equal(new UnityEngine.Vector2Int(50, 100), archer.initItemList[5]);
        // Index 4 of the stage list holds the boss stage, and its shop item id is drawn from a
        // fixed set.
        MapDataAbyssStage boss = MapDataLib.abyss.stageList[4];
        Assert.Equal((12, AbyssSceneAttributeType.water, 40, 5), (boss.MaxLv, boss.sceneAttriType, boss.sceneAttriValue, boss.monsterId));
        Assert.Contains(boss.GetShopItemId, new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 36 });
    }
}
