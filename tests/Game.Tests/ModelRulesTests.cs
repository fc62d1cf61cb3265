/*
 * Tests model rules with no host run: string splitting, DataItem levels and save strings, item and
 * attribute rows, story lines, and state strings read back under another culture. The class sits
 * in the serial "game statics" collection because some tests replace MapDataLib tables.
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;

// The game keeps its data in statics, so the tests that set them run one at a time.
[CollectionDefinition("game statics", DisableParallelization = true)]
public class GameStaticsCollection { }

[Collection("game statics")]
public class ModelRulesTests
{
    [Fact]
    public void SplitsGiveEmptyListsForEmptyStringsAndExpandRanges()
    {
        Assert.Empty(MyStrFunc.GetSplitIntByChar("", '#'));
        Assert.Empty(MyStrFunc.Get2DSplitIntListBy2Char("", '|', '&'));
        Assert.Equal(new List<int> { 1, 2, 3, 7 }, MyStrFunc.GetSplitIntByRangeFormat("1~3#7", '#', '~'));
        List<List<int>> groups = MyStrFunc.Get2DSplitIntListBy2Char("1&2|3", '|', '&');
        Assert.Equal(new List<int> { 1, 2 }, groups[0]);
        Assert.Equal(new List<int> { 3 }, groups[1]);
        // The CSV split keeps quoted commas, gives an empty field for ",,", and turns a doubled
        // quote into one.
        Assert.Equal(new List<string> { "a", "b,c", "", "d\"e" }, MyStrFunc.GetSplitStrByCSVFormat("a,\"b,c\",,\"d\"\"e\""));
    }

    [Fact]
    public void ChangeStrCharCountsKnotsFromOne()
    {
        Assert.Equal("tftf", MyStrFunc.ChangeStrChar("tfff", 3, 't'));
        // Position 4 of "t" pads the missing knots with 'f' before setting the 4th, giving "tfft".
        Assert.Equal("tfft", MyStrFunc.ChangeStrChar("t", 4, 't'));
    }

    [Fact]
    public void DataItemLevelsUpAndFadesByTheLevelTable()
    {
        // Level 1 needs 10 exp, each level 5 more.
        MapDataLib.mdItemLib = new MapDataItemLib("<item><levelUp><startExpNeed>10</startExpNeed><expNeedStep>5</expNeedStep>"
            + "<startExpGot>1</startExpGot><expGotStep>1</expGotStep></levelUp><combineTable/><equipPositionStr/><equipIdRangeStr/>"
            + "<weaponIdRangeStr/><throwPower><basicATKFuncCoef>1</basicATKFuncCoef><canPickList>1</canPickList></throwPower><arrowFade/>"
            + "<itemTable/></item>");
        // Item id 1 at level 1 with 0 exp. Level 1 needs 10, level 2 needs 15, and level 3 needs
        // 20.
        DataItem item = new DataItem(1, 1, 0, 1);
        // Trace: 30 - 10 = 20 reaches level 2, then 20 - 15 = 5 reaches level 3 with 5 exp.
        item.Upgrade(30);
        Assert.Equal((3, 5), (item.lv, item.exp));
        Assert.Equal(20, item.ExpMax);
        // Trace: 5 - 10 = -5 drops to level 2, where 15 - 5 leaves 10 exp.
        item.Fade(10);
        Assert.Equal((2, 10), (item.lv, item.exp));
        item.Fade(100);
        Assert.Equal(0, item.lv);
        // A level 0 item does not rise, even on an Upgrade call.
        item.Upgrade(0);
        Assert.Equal(0, item.lv);
    }

    [Fact]
    public void DataItemDataStrReadsBack()
    {
        // Round-trips all five fields, including a fractional generateCD. It also checks that
        // DataStr contains no comma.
        DataItem item = new DataItem(new DataItem(12, 7, 3, 16, 1.5f));
        DataItem copy = new DataItem(item.DataStr);
        Assert.DoesNotContain(",", item.DataStr);
        Assert.Equal((12, 7, 3, 16, 1.5f), (copy.id, copy.lv, copy.exp, copy.pId, copy.generateCD));
    }

    [Fact]
    public void ItemRowsAndAttributesParse()
    {
        // Trace of the row: 3#4 is the picture list and #FF0000 is numColor, so r is 1. Then come
        // five 0/1 flags, throw level 2, price 50 and generateCD 4.5.
        MapDataItem row = new MapDataItem("8,Copy,Copies items,3#4,#FF0000,#00FF00,0,1,0,1,0,2,50,4.5");
        Assert.Equal((8, "Copy", "Copies items"), (row.id, row.name, row.desc));
        Assert.Equal(new List<int> { 3, 4 }, row.picIdList);
        Assert.Equal(1f, row.numColor.r);
        Assert.Equal((false, true, false, true, false), (row.isFood, row.isPotion, row.isStone, row.isLittle, row.canForge));
        Assert.Equal((2, 50, 4.5f), (row.throwLevel, row.price, row.generateCD));

        MapDataAttriLib lib = new MapDataAttriLib("<attriLib><e>9,attack_target_unit_atk_value,5#2|3</e><e>9,forgeAtk,4</e></attriLib>");
        Assert.Equal(0, lib.errorId);
        Assert.Equal(new List<AttributeType> { AttributeType.attack_target_unit_atk_value, AttributeType.forgeAtk }, lib.GetAttriTypeList(9));
        // At level 3 the "5#2" value gives 11 while the plain 3 stays 3. At level 0 both values
        // are 0.
        Assert.Equal(new List<int> { 11, 3 }, lib.GetValueList(9, AttributeType.attack_target_unit_atk_value, 3));
        Assert.Equal(new List<int> { 0, 0 }, lib.GetValueList(9, AttributeType.attack_target_unit_atk_value, 0));
        // An attribute the item does not have still yields one 0.
        Assert.Equal(new List<int> { 0 }, lib.GetValueList(9, AttributeType.copyItem, 3));
        Assert.Equal(1, new MapDataAttriLib("<attriLib><e>9,no_such_attribute,1</e></attriLib>").errorId);
    }

    [Fact]
    public void AStoryLineWithoutColoursKeepsBlackText()
    {
        // The colour fields are left empty, so both fonts stay black and no error is set.
        MapStorySentence line = new MapStorySentence("1,1,1,1,0,-1,0,2,1#1,0,,#12,a,b,60,1200,,,,,,,0,0,0,0,8000,11111,,", 1);
        Assert.Equal((0, UnityEngine.Color.black, UnityEngine.Color.black), (line.errorId, line.speakerFontColor, line.sentenceFontColor));
    }

    [Fact]
    public void AFightStateAndABagReadBackUnderADecimalCommaCulture()
    {
        AniRole hero = new UnityEngine.GameObject("hero").AddComponent<AniRole>();
        hero.HPMAX = 300;
        hero.HP = 100;
        hero.skillStatusList.Add(new DataSCFightSkillStatus("0.8#a#0#1"));
        hero.skillStatusList[0].CDTime = 0.25f;
        DataBag bag = new DataBag();
        bag.AddNewItem(7, 1, 0);
        bag.item[0].generateCD = 1.5f;
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so the state and bag strings must not follow the
        // current culture. The finally block restores the culture so other tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            hero.LoadState(hero.StateStr);
            bag.LoadSlotData(bag.DataStr);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal((100, 0.25f), (hero.HP, hero.skillStatusList[0].CDTime));
        Assert.Equal((0, 1.5f), (bag.errorId, bag.item[0].generateCD));
    }
}
