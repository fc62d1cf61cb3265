using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the start program, as `dotnet run --project host` does, on commands given one a line, with
/// a PlayerPrefs file of the test's own; gives what it printed.
/// </summary>
public static class HostRun
{
    public static string NewPrefsFile()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N") + ".txt");
    }

    /// <summary>
    /// What each `look` printed, in order.
    /// </summary>
    public static string[] Looks(string commands, string prefsFile = null)
    {
        return Run(commands, prefsFile).Split("state ").Skip(1).ToArray();
    }

    public static string Run(string commands, string prefsFile = null, string dataDir = null)
    {
        string prefs = prefsFile ?? NewPrefsFile();
        string args = "\"" + typeof(Host).Assembly.Location + "\" --prefs \"" + prefs + "\"";
        if (dataDir != null)
        {
            args += " --data \"" + dataDir + "\"";
        }
        ProcessStartInfo start = new ProcessStartInfo("dotnet", args)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using Process host = Process.Start(start);
        host.ErrorDataReceived += (sender, e) => { };
        host.BeginErrorReadLine();
        host.StandardInput.Write(commands);
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        if (prefsFile == null)
        {
            File.Delete(prefs);
        }
        return output;
    }
}
