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
    }
}
