using Xunit;

[Collection("game statics")]
public class BagRulesTests
{
    public BagRulesTests()
    {
        DataFilesTests.LoadRepoData();
    }

    [Fact]
    public void CombineRulesAreSymmetricAndMeetItemGroups()
    {
        MapDataItemLib lib = MapDataLib.mdItemLib;
        Assert.Equal((10, CombineHintType.combine), (lib.GetNewItemId(2, 1).c, lib.GetNewItemId(2, 1).hintType));
        Assert.Equal((10, CombineHintType.combine), (lib.GetNewItemId(1, 2).c, lib.GetNewItemId(1, 2).hintType));
        // Without a rule the target stays what it is and only takes the exp.
        Assert.Equal((17, CombineHintType.none), (lib.GetNewItemId(5, 17).c, lib.GetNewItemId(5, 17).hintType));
        // A crystal meets the potions 11 to 13 as their group 10, and a shard (29) counts as 16.
        Assert.Equal(10, lib.GetNewItemId(1, 12).b);
        Assert.Equal((16, 21), (lib.GetNewItemId(29, 37).a, lib.GetNewItemId(29, 37).b));
    }

    [Fact]
    public void ForgePointsCarryOverLevelsUpToTheCap()
    {
        MapDataItemLib lib = MapDataLib.mdItemLib;
        // Level 1 needs 10 and level 2 needs 15; reaching level 2 gives 3 exp.
        ItemNewData up = lib.GetNewItemData(1, 4, 20, 10);
        Assert.Equal((2, 14, 3, 0), (up.level, up.progress, up.getExp, up.overflow));
        ItemNewData capped = lib.GetNewItemData(9, 0, 100, 10);
        Assert.Equal((10, 0, 50), (capped.level, capped.progress, capped.overflow));
        ItemNewData down = lib.GetNewItemData(2, 3, -10, 10);
        Assert.Equal((1, 3), (down.level, down.progress));
        ItemNewData gone = lib.GetNewItemData(1, 2, -5, 10);
        Assert.Equal((0, 0), (gone.level, gone.progress));
    }

    [Fact]
    public void BagExpRaisesTheBagLevelUpToThirty()
    {
        DataBag bag = new DataBag();
        // Level 1 needs 40 and level 2 needs 60.
        bag.BagExp = 110;
        Assert.Equal((3, 10), (bag.bagLevel, bag.BagExp));
        bag.BagEnergy = 10000;
        Assert.Equal(400, bag.BagEnergy);
        bag.BagExp = 100000;
        Assert.Equal(30, bag.bagLevel);
    }
}
