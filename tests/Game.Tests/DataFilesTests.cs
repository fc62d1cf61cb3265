using System.IO;
using Xunit;

[Collection("game statics")]
public class DataFilesTests
{
    /// <summary>
    /// The repo's data folder, Assets/StreamingAssets, found from the test's folder up.
    /// </summary>
    public static string DataFile(string name)
    {
        DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
        {
            dir = dir.Parent;
        }
        return File.ReadAllText(Path.Combine(dir.FullName, "Assets", "StreamingAssets", name));
    }

    /// <summary>
    /// Loads the three data files as LoadManager does.
    /// </summary>
    public static void LoadRepoData()
    {
        SentenceBank.pack = new SentencePack();
        SentenceBank.LoadData(DataFile("chinese_pack.txt"));
        GameSound.musicCount = 4;
        MapDataLib.errorId = 0;
        MapDataLib.Load(DataFile("chinese_mapdata.xml"));
        MapStory.errorId = 0;
        MapStory.Load(DataFile("chinese_story.txt"));
    }

    [Fact]
    public void TheRepoDataLoadsWithoutErrors()
    {
        LoadRepoData();
        Assert.Equal(0, SentenceBank.errorId);
        Assert.Equal(0, MapDataLib.errorId);
        Assert.Equal(0, MapStory.errorId);
        Assert.Equal(36, MapDataLib.storyKnot.knotTitle.Count);
        Assert.Equal(3, MapStory.partStartId.Count);
    }

    [Fact]
    public void ABrokenStoryLineIsAnError()
    {
        LoadRepoData();
        // The last line loses its last two columns.
        string story = DataFile("chinese_story.txt");
        MapStory.Load(story.Remove(story.Length - 4) + "\r\n");
        Assert.True(MapStory.errorId > 0);
        // The second line out of order stops the load there.
        MapStory.errorId = 0;
        MapStory.Load(story.Insert(story.IndexOf('\n') + 3, "3"));
        Assert.True(MapStory.errorId > 0);
    }

    [Fact]
    public void ThePackKeepsCommasInTextAndSkipsBlankLines()
    {
        SentenceBank.pack = new SentencePack();
        SentenceBank.errorId = 0;
        SentenceBank.LoadData("a,b,c\n\nd,e\n");
        Assert.Equal(0, SentenceBank.errorId);
        Assert.Equal(("b,c", "e"), (SentenceBank.pack.sentences["a"], SentenceBank.pack.sentences["d"]));
    }

    [Fact]
    public void AnItemThatDoesNotFitJumpsToItsPartWithoutTheCasesOfTheLineBefore()
    {
        LoadRepoData();
        // Part 1,1 puts in a red crystal; with the bag full it goes to 1,2. Its case, a black
        // crystal, would lead to 1,3.
        string line = "1,1,1,1,1,-1,0,2,1#1,0,#8D7A69,#202020,,{0},60,1200,{1},{1},,,{2},{2},1,2,1,3,8000,32333,,\r\n";
        MapStory.Load(string.Format(line, "a", "1", "9") + string.Format(line, "b", "", "").Replace("1,1,1,", "1,2,4,")
            + string.Format(line, "c", "", "").Replace("1,1,1,", "1,3,4,"));
        GameSlot.dataBag = new DataBag();
        for (int i = 1; i <= 16; i++)
        {
            GameSlot.dataBag.AddNewItem(2, 1, 0);
        }
        Assert.Equal(new UnityEngine.Vector3Int(1, 2, 1), MapStory.GetFirstMissionId(1, 1));
    }
}
