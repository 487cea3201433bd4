/*
 * Tests first launch, relaunch and list building. Each run starts the program in a fresh temporary
 * data directory with the satellite list address set to a local port, captures console output, and
 * advances frames with "wait" commands. Each test then checks the loader progress bar, the files
 * written, the log, and the objects under DisplayList and CurvesManager.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    readonly string data = Directory.CreateTempSubdirectory("start").FullName;
    readonly StringWriter log = new StringWriter();

    public StartTests()
    {
        PlayerLoop.Clear();
        // Console output is captured so that tests can search the log text.
        Console.SetOut(log);
        SatellitesListManager.rootUrl = "http://127.0.0.1:9";
        Program.Start(data);
    }

    [Fact]
    public void FirstLaunchInstallsDatabaseAndCopiesDataWithProgress()
    {
        Transform bar = Program.Find("ProgressBar").transform;
        // Takes 40 samples 0.02 apart, recording the bar's x-scale while Loader is active and -1
        // once it is hidden.
        float[] seen = Enumerable.Range(0, 40).Select(i => { Program.Run("wait 0.02"); return Program.Find("Loader").active ? bar.localScale.x : -1f; }).ToArray();
        // At least one sample must fall strictly between empty and the full width of 268.
        Assert.Contains(seen, x => x > 0f && x < 268f);
        // Samples taken while loading must already be in ascending order, so the bar never moves
        // backward.
        Assert.Equal(seen.Where(x => x >= 0f).OrderBy(x => x), seen.Where(x => x >= 0f));
        Assert.False(Program.Find("Loader").active);
        Assert.Equal(268f, bar.localScale.x, 3);
        Assert.True(File.Exists(Path.Combine(data, "coverage_zones.cvz")));
        Assert.Equal(14, Directory.GetFiles(Path.Combine(data, "coverage_zones_data")).Length);
        Assert.Contains("██████ Message ██████: Connection refused", log.ToString());
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void NextLaunchKeepsTheInstalledDatabaseAndData()
    {
        Program.Run("wait 1");
        string kept = Path.Combine(data, "coverage_zones_data", "kept");
        File.WriteAllText(kept, string.Empty);
        // The first run's objects are removed so the second Start begins without them.
        foreach (GameObject root in PlayerLoop.roots.ToArray()) UnityEngine.Object.Destroy(root);
        PlayerLoop.Frame();
        // Only the log written after this point is checked, so messages from the first launch are
        // ignored.
        int from = log.ToString().Length;
        Program.Start(data);
        Program.Run("wait 1");
        string next = log.ToString().Substring(from);
        Assert.DoesNotContain("INSTALL", next);
        Assert.DoesNotContain("Exception", next);
        Assert.True(File.Exists(kept));
        Assert.Equal(3, Program.Find("DisplayList").GetComponentsInChildren<SatelliteButton>().Length);
    }

    [Fact]
    public void ListShowsGroupsSatellitesAndCurves()
    {
        Program.Run("wait 1");
        Transform list = Program.Find("DisplayList").transform;
        Assert.Equal(new[] { "aTree1", "bTree1", "bTree1aaTree2", "bTree1abTree2", "cTree1", "dTree1", "dTree1aaTree2", "eTree1" },
            list.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { "Northern Series", "Atlantic Series" }, new[] { "bTree1", "dTree1" }.Select(n => list.FindChild(n).GetComponentInChildren<UILabel>().text));
        Assert.Equal(new[] { "SATA", "SATB", "SATC" }, list.GetComponentsInChildren<SatelliteButton>().Select(b => b.Satellite.Informations.Title));
        Transform curves = Program.Find("CurvesManager").transform;
        // Passing true also counts curves on inactive children.
        Assert.Equal(7, curves.GetComponentsInChildren<GXTcurve>(true).Length);
        Assert.Equal("SATB_UL_EUROPE.gxt", curves.FindChild("SATB_UL_EUROPE").GetComponent<GXTcurve>().Filename);
    }
}
