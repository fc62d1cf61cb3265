/*
 * Runs the game host on a scripted wait-and-look input and checks the state it reports. A normal
 * start reaches the title with its version text, while a data folder holding only the pack and map
 * files ends in loadingFailed.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheSceneReachesTheTitle()
    {
        string output = HostRun.Run("wait 2\nlook\n");
        Assert.StartsWith("state title", output);
        Assert.Contains("text currentVersion: 版本：1.0", output);
    }

    [Fact]
    public void AMissingStoryFileFailsTheLoad()
    {
        // A unique temp folder keeps separate runs from sharing data.
        string data = Path.Combine(Path.GetTempPath(), "game-test-data-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(data, "StreamingAssets"));
        foreach (string name in new[] { "chinese_pack.txt", "chinese_mapdata.xml" })
        {
            File.WriteAllText(Path.Combine(data, "StreamingAssets", name), DataFilesTests.DataFile(name));
        }
        string output = HostRun.Run("wait 2\nlook\n", dataDir: data);
        Directory.Delete(data, true);
        Assert.StartsWith("state loadingFailed", output);
        Assert.Contains("gui load story outside failed", output);
    }
}
