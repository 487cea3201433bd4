using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The update from the content server. The server here is the folder tests/data as a file:// address
// (coverage_zones.cvz of version 2.0 and coverage_zones_data/), read by the same WWW loads as an http:// one.
public class ServerTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory("server").FullName;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    public ServerTests() { PlayerLoop.Clear(); Console.SetOut(log); }

    /// <summary>
    /// Puts the no-server address back so later tests in other classes start the same way.
    /// </summary>
    public void Dispose() { Console.SetOut(stdout); SatellitesListManager.rootUrl = "http://127.0.0.1:9"; }

    /// <summary>
    /// CallerFilePath gives the path of this source file, so the data folder is found next to it.
    /// </summary>
    static string Data([CallerFilePath] string source = "") { return Path.Combine(Path.GetDirectoryName(source), "data"); }

    string[] Launch(string rootUrl)
    {
        SatellitesListManager.rootUrl = rootUrl;
        Program.Start(dir);
        Program.Run("wait 1");
        Assert.DoesNotContain("Exception: ", log.ToString());
        // After a launch the Loader is hidden, and the data folder is read back sorted.
        Assert.False(Program.Find("Loader").active);
        return Directory.GetFiles(Path.Combine(dir, "coverage_zones_data")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
    }

    static string Title(string button) { return Program.Find(button).GetComponentInChildren<UILabel>().text; }

    [Fact]
    public void OtherVersionOnServerIsListedAndItsFilesCopiedFromServer()
    {
        string[] files = Launch("file://" + Data());
        Assert.Equal("SATD", Title("bTree1aaTree2"));
        // Only the server's single satellite SATD is listed; the bundled ones are gone.
        Assert.Null(Program.Find("bTree1abTree2"));
        Assert.Null(Program.Find("dTree1aaTree2"));
        Assert.Equal(new[] { "SATD_DL_WAFRICA.gxt", "SATD_DL_WAFRICA.png", "SATD_UL_EUROPE.gxt", "SATD_UL_EUROPE.png" }, files);
        // The server's cvz file is copied byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Data(), "coverage_zones.cvz")), File.ReadAllBytes(Path.Combine(dir, "coverage_zones.cvz")));
    }

    [Fact]
    public void NoServerLogsItsMessageAndBundledDataServes()
    {
        string[] files = Launch("http://127.0.0.1:9");
        // A failed load logs its message, and the three bundled satellites and all 14 bundled
        // files are used.
        Assert.Contains("██████ Message ██████: ", log.ToString());
        Assert.Equal(new[] { "SATA", "SATB", "SATC" }, new[] { "bTree1aaTree2", "bTree1abTree2", "dTree1aaTree2" }.Select(Title));
        string bundled = Path.Combine(Application.streamingAssetsPath, "coverage_zones_data");
        Assert.Equal(Directory.GetFiles(bundled).Select(Path.GetFileName).OrderBy(n => n), files);
        Assert.Equal(14, files.Length);
    }
}
