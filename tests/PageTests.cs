/*
 * Drives the example scene through Player command lines and checks what a user sees. It covers the
 * satellite page filling and sliding in, sections opening item by item, coverages drawing curves
 * and zone textures, the GXT reader's errors and units, the reset and the display toggles. Each
 * test starts from a fresh scene built in its own temp folder, loaded from bundled data because
 * the root address has no server.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CoverageDataManager.Core.Database;
using UnityEngine;
using Xunit;

// The satellite page, the coverages and their curves, the reset and the display toggles, run through the example's
// scene as a player would.
public class PageTests
{
    readonly string dir = Directory.CreateTempSubdirectory("page").FullName;

    public PageTests()
    {
        PlayerLoop.Clear();
        // Nothing answers at this address, so the load falls back to the bundled data, as
        // ServerTests checks.
        SatellitesListManager.rootUrl = "http://127.0.0.1:9";
        Program.Start(dir);
        // One second of frames lets the initial loads finish and build the fleet buttons.
        Run("wait 1");
    }

    /// <summary>Runs command lines; fails on any exception the scripts log. Returns the log.</summary>
    static string Run(params string[] lines)
    {
        string log = Player.Log(lines);
        Assert.DoesNotContain("Exception:", log);
        return log;
    }

    static GameObject Go(string name) { return Program.Find(name); }
    static Transform Page(string path) { return Go("UIRoot/Anchor/SatellitePage/ScrollArea/Table/" + path).transform; }
    static string Text(string path) { return Go(path).GetComponent<UILabel>().text; }
    static string Check(string path) { return Go(path + "/Checkbox/Check").GetComponent<UISprite>().spriteName; }
    static string[] Labels(GameObject curve)
    {
        // Labels include inactive TextMesh children and are sorted, so the check does not depend
        // on child order or on whether labels are shown.
        return curve.GetComponentsInChildren<TextMesh>(true).Select(t => t.text).OrderBy(s => s).ToArray();
    }

    [Fact]
    public void SelectSatelliteFillsPageSlidesInAndTurnsCamera()
    {
        Run("click bTree1aaTree2", "wait 1");
        Assert.Equal("SATA", Go("SatellitePage/Title").GetComponent<UILabel>().text);
        Assert.StartsWith("Made-up satellite covering Europe", Text("Table/Description"));
        Transform infos = Page("Informations");
        Assert.Equal(4, infos.childCount);
        Transform first = infos.FindChild("2-Characteristic");
        Assert.Equal("Launch : ", Text("2-Characteristic/Label"));
        Assert.Equal("2010", Text("2-Characteristic/Value"));
        // The value label sits at x 82, that is 10 plus 4.5 times 16.
        Assert.Equal(10f + 4.5f * 16f, first.FindChild("Value").localPosition.x);
        Transform down = Page("Downlink");
        Assert.Equal(new[] { "Europe", "North Africa" }, new[] { Text("Downlink/2-CoupleCurves/First/Label"), Text("Downlink/2-CoupleCurves/Second/Label") });
        Assert.Equal("West Africa", Text("Downlink/3-CoupleCurves/First/Label"));
        // Europe and North Africa share row 2; row 3 holds West Africa alone and has no Second
        // child.
        Assert.Null(down.FindChild("3-CoupleCurves").FindChild("Second"));
        // SATA has no uplinks, so its Uplink section stays hidden.
        Assert.False(Page("Uplink").gameObject.activeInHierarchy);
        Assert.Equal(Vector3.zero, Go("SatellitePage").transform.localPosition);
        Assert.False(Go("FleetPage").activeInHierarchy);
        // The camera yaw follows the selected satellite: 353 degrees for SATA and 347 for the
        // second one.
        Assert.Equal(353f, Go("EarthCamera").transform.eulerAngles.y, 1);

        // Another satellite: the page is refilled, with its uplinks.
        Run("click bTree1abTree2", "wait 1");
        // Refilling replaces the rows: three information rows, and no third downlink row left over
        // from SATA.
        Assert.Equal(3, Page("Informations").childCount);
        Assert.Null(Page("Downlink").FindChild("3-CoupleCurves"));
        Assert.Equal("Middle East", Text("Downlink/2-CoupleCurves/First/Label"));
        Assert.True(Page("Uplink").gameObject.activeInHierarchy);
        Assert.Equal("Middle East", Text("Uplink/2-CoupleCurves/Second/Label"));
        Assert.Equal(347f, Go("EarthCamera").transform.eulerAngles.y, 1);
    }

    [Fact]
    public void SectionOpensItemByItemAndCloses()
    {
        Run("click bTree1aaTree2", "wait 1");
        Transform infos = Page("Informations"), header = Page("DownlinkHeader");
        float closedY = header.localPosition.y;
        // After 0.2 s only part of the four rows is active, because items are revealed one by one.
        Run("call Informations RevealOrHide", "wait 0.2");
        int shown = infos.Cast<Transform>().Count(t => t.gameObject.active);
        Assert.InRange(shown, 2, 3);
        Run("wait 0.5");
        // After 0.7 s all four rows stand 30 units apart from 0 down to -90; an inactive row would
        // show as 1 and fail the check.
        Assert.Equal(new[] { 0f, -30f, -60f, -90f }, infos.Cast<Transform>().Select(t => t.gameObject.active ? t.localPosition.y : 1f));
        Transform background = Page("InformationsBackground");
        // The background follows the section's top and grows to cover the rows, and the next
        // header moves down by more than their height.
        Assert.Equal(infos.localPosition.y, background.localPosition.y);
        Assert.True(background.localScale.y > 90f);
        Assert.True(header.localPosition.y < closedY - 90f);
        Run("call Informations RevealOrHide", "wait 0.7");
        // Closing leaves one row active and puts the header back exactly where it was.
        Assert.Equal(1, infos.Cast<Transform>().Count(t => t.gameObject.active));
        Assert.Equal(closedY, header.localPosition.y);
    }

    [Fact]
    public void CoverageShowsThenHidesOnSecondClick()
    {
        const string europe = "Downlink/2-CoupleCurves/First";
        // The Downlink section has to be opened before its curve row can be clicked.
        Run("click bTree1aaTree2", "wait 1", "call Downlink RevealOrHide", "wait 1", "click " + europe, "wait 0.02");
        GameObject curve = Go("CurvesManager/SATA_DL_EUROPE");
        Assert.True(curve.activeInHierarchy);
        Mesh mesh = curve.GetComponent<MeshFilter>().mesh;
        // The curve mesh is built from the contour points, and three level labels are added to it.
        Assert.True(mesh.vertices.Length > 100);
        Assert.Equal(new[] { "24 dBW", "27 dBW", "30 dBW" }, Labels(curve));
        Renderer zones = Go("ZonesSphere").renderer;
        // The zone sphere gets one material per shown coverage, named after the coverage's image,
        // 64 by 32, with _Angle set to -7.
        Material zone = Assert.Single(zones.sharedMaterials);
        Assert.StartsWith("SATA_DL_EUROPE.png", zone.name);
        Texture texture = zone.GetTexture("_Tex1");
        Assert.Equal(new[] { 64, 32 }, new[] { texture.width, texture.height });
        Assert.Equal(-7f, zone.floats["_Angle"]);
        Assert.Equal("operational-check-on", Check(europe));
        // Showing a coverage checks both its row and the satellite's fleet button.
        Assert.Equal("operational-check-on", Check("bTree1aaTree2"));

        Run("click " + europe, "wait 0.02");
        Assert.False(curve.activeInHierarchy);
        Assert.Empty(zones.sharedMaterials);
        // The texture is destroyed on hide, so Unity's overloaded == reports it as null.
        Assert.True(texture == null);
        Assert.Equal("operational-check-off", Check(europe));
        Assert.Equal("operational-check-off", Check("bTree1aaTree2"));
    }

    /// <summary>Writes a GXT text into the data folder and lets a GXTcurve read it, as CurvesManager does.</summary>
    static (GameObject curve, string log) Read(string name, string text, bool mode2D = false)
    {
        // The file goes where CurvesManager looks for coverage data, named after the curve so Go
        // can find the object it creates.
        File.WriteAllText(Path.Combine(SatellitesListManager.defaultDataPath, SatellitesListManager.dataxmlFolderName, name + ".gxt"), text);
        CurvesManager.Instance.LoadGXTcurve(new Coverage { GxtPath = name + ".gxt" });
        GameObject curve = Go("CurvesManager/" + name);
        curve.GetComponent<GXTcurve>().Mode2D = mode2D;
        // Mode2D is set before the object is activated and a frame runs, so the read happens in
        // that mode.
        curve.active = true;
        return (curve, Run("wait 0.02"));
    }

    /// <summary>
    /// Indices matter to the cases below: 0 [FormatInfo], 3 [GeoMain], 9 [COHeader], 17 [B1], 21
    /// [C1] with gain at 22, n_point at 23 and points at 24 to 28, 30 [C2].
    /// </summary>
    static readonly string[] Valid = ("[FormatInfo]|format_ver=1|creator=x|[GeoMain]|beam_name=B|sat_name=S|long_nom=13|share_info=0|pola_std=L|"
        + "[COHeader]|unit=dBK|emi_rcp=R|rep=1|env_type=0|n_bore=1|n_cont=2|moy_chp=0|[B1]|longi=12|lati=42||"
        + "[C1]|gain=2|n_point=5|p1=12;48|p2=4;42|p3=12;36|p4=20;42|p5=12;48||"
        + "[C2]|gain=-1.5|n_point=4|p1=12;50|p2=0;42|p3=12;34|p4=24;42").Split('|');

    [Fact]
    public void GxtReaderRefusesEachPartWithItsMessage()
    {
        // Each case replaces one line of Valid and expects the message the reader logs for it; in
        // some messages only the part after "expected" changes.
        var cases = new (int line, string text, string message)[]
        {
            (0, "FormatInfo", "Wrong format -- [FormatInfo] part expected insteadof : FormatInfo"),
            (1, "format_ver=2", "Wrong format number -- 1 expected "),
            (3, "[Geo]", "Wrong format -- [GeoMain] part expected "),
            (6, "long=13", "Wrong format -- [GeoMain]/long_nom subpart expected "),
            (9, "[Header]", "Wrong format -- [COHeader] part expected "),
            (11, "emi=R", "Wrong format -- [COHeader]/emi_rcp subpart expected : emi"),
            (14, "bore=1", "Wrong format -- [COHeader]/n_bore subpart expected "),
            (15, "cont=2", "Wrong format -- [COHeader]/n_cont subpart expected "),
            (17, "[B2]", "Wrong format -- [B1] part expected "),
            (30, "[C3]", "Wrong format -- [C2] part expected "),
            (22, "gains=2", "Wrong format -- [C1]/gain subpart expected "),
            (23, "points=5", "Wrong format -- [C1]/n_point subpart expected "),
            (23, "n_point=0", "Wrong format -- wrong [C1]/n_point value"),
            // A wrong point line: the message names the point's number (here p3) as a curve, and "gain".
            (26, "q3=12;36", "Wrong format -- [C3]/gain subpart expected "),
        };
        for (int i = 0; i < cases.Length; i++)
        {
            string[] lines = (string[])Valid.Clone();
            lines[cases[i].line] = cases[i].text;
            var (curve, log) = Read("bad" + i, string.Join("\n", lines));
            // Every error is logged on its own line with the "Error: [GXT Reader]" prefix.
            Assert.Contains("Error: [GXT Reader] " + cases[i].message + Environment.NewLine, log);
            // A refused file leaves the curve with no labels and no mesh.
            Assert.Equal(0, curve.transform.childCount);
            Assert.Null(curve.GetComponent<MeshFilter>().mesh);
        }
    }

    [Fact]
    public void GxtReaderLabelsUplinkInDbPerKelvinAndClosesAnOpenContour()
    {
        // With emi_rcp=R the levels read in dB/K, sorted as text, so "-1.5" comes first.
        var (curve, log) = Read("uplink", string.Join("\r\n", Valid));
        Assert.DoesNotContain("Error", log);
        Assert.Equal(new[] { "-1.5 dB/K", "2 dB/K" }, Labels(curve));
        Assert.True(curve.GetComponent<MeshFilter>().mesh.vertices.Length > 0);

        // An open contour from the visible disc's edge (east, on the equator) to its edge again (the pole): closed along the edge.
        string[] open = Valid.Take(22).Concat("gain=30|n_point=4|p1=103;0|p2=70;40|p3=30;60|p4=13;90".Split('|')).ToArray();
        open[15] = "n_cont=1";
        // With emi_rcp=T the label unit is dBW even though unit=dBK is unchanged.
        open[11] = "emi_rcp=T";
        (curve, log) = Read("open", string.Join("\n", open));
        Assert.Equal(new[] { "30 dBW" }, Labels(curve));
        var proj = (IList<IList<Vector2>>)typeof(GXTcurve).GetField("mCurvesProj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(curve.GetComponent<GXTcurve>());
        IList<Vector2> line = Assert.Single(proj);
        // The projected line keeps the 4 read points and adds 44 to 47 points along the disc's
        // edge.
        Assert.InRange(line.Count, 4 + 44, 4 + 47);
        Assert.Equal(line[0], line[line.Count - 1]);
        // From the fourth point on, every point lies on the unit circle, the visible disc's edge.
        Assert.All(line.Skip(3), p => Assert.Equal(1f, p.magnitude, 3));

        // In 2D mode the contour is read flat (longitude / 180, latitude / 90): its labels and mesh are built as in 3D.
        (curve, log) = Read("flat", string.Join("\n", Valid), true);
        Assert.Equal(new[] { "-1.5 dB/K", "2 dB/K" }, Labels(curve));
        Assert.True(curve.GetComponent<MeshFilter>().mesh.vertices.Length > 0);
    }

    [Fact]
    public void ResetIhmGoesBackToTheFleetAndClosesAll()
    {
        // Two coverages are shown, so the sphere holds two materials before the reset.
        Run("click bTree1aaTree2", "wait 1", "click Downlink/2-CoupleCurves/First", "click Downlink/3-CoupleCurves/First", "wait 0.02");
        Assert.Equal(2, Go("ZonesSphere").renderer.sharedMaterials.Length);
        Run("call SatellitesListManager ResetIHM", "wait 1");
        // The reset slides the page back out to x 335, shows the fleet again, empties both tables,
        // unchecks the button and hides every curve.
        Assert.Equal(335f, Go("SatellitePage").transform.localPosition.x);
        Assert.True(Go("FleetPage").activeInHierarchy);
        Assert.Equal(0, Page("Informations").childCount + Page("Downlink").childCount);
        Assert.Equal("operational-check-off", Check("bTree1aaTree2"));
        Assert.Empty(Go("ZonesSphere").renderer.sharedMaterials);
        Assert.DoesNotContain(Go("CurvesManager").transform.Cast<Transform>(), t => t.gameObject.active);
    }

    [Fact]
    public void ResetDataOnlyAfterALongPress()
    {
        GameObject button = Go("bTree1aaTree2");
        string cvz = Path.Combine(dir, SatellitesListManager.cvzFileName);
        File.Delete(cvz);
        // A press released after 1.9 s changes nothing: the button survives and no cvz file is
        // written.
        Run("call SatellitesListManager DownResetData", "wait 1.9", "call SatellitesListManager UpResetData", "wait 1");
        Assert.True(button != null);
        Assert.False(File.Exists(cvz));

        Run("call SatellitesListManager DownResetData", "wait 2.1", "call SatellitesListManager UpResetData", "wait 1");
        // After 2.1 s the data is reset: the old button is destroyed, the cvz file is written
        // again and the list is rebuilt with 8 entries.
        Assert.True(button == null);
        Assert.True(File.Exists(cvz));
        Assert.Equal("SATA", Go("bTree1aaTree2/Name").GetComponent<UILabel>().text);
        Assert.Equal(8, Go("DisplayList").transform.childCount);
    }

    [Fact]
    public void SunCloudsAndBoundariesToggle()
    {
        // The materials are fetched once; the toggles change these same instances.
        Material[] earth = Go("Earth").renderer.materials;
        Run("call SatellitesListManager ToggleSun", "call SatellitesListManager ToggleClouds", "call SatellitesListManager ToggleBoundaries");
        Assert.False(Go("SunLight").active);
        Assert.True(Go("DefaultLight").active);
        // With the sun off, the default light is used and every Earth material gets _FullDay 1 and
        // _Cloud 0.
        Assert.All(earth, m => Assert.Equal((1f, 0f), (m.floats["_FullDay"], m.floats["_Cloud"])));
        Assert.False(Go("Boundaries").renderer.enabled);
        Run("call SatellitesListManager ToggleSun", "call SatellitesListManager ToggleClouds", "call SatellitesListManager ToggleBoundaries");
        Assert.True(Go("SunLight").active);
        Assert.False(Go("DefaultLight").active);
        Assert.All(earth, m => Assert.Equal((0f, 1f), (m.floats["_FullDay"], m.floats["_Cloud"])));
        Assert.True(Go("Boundaries").renderer.enabled);
    }

    [Fact]
    public void CurveDisplayTogglesFollowTheButtons()
    {
        Run("click bTree1aaTree2", "wait 1", "click Downlink/2-CoupleCurves/First", "wait 0.02");
        GameObject curve = Go("CurvesManager/SATA_DL_EUROPE");
        Renderer zones = Go("ZonesSphere").renderer;
        Run("call CurvesManager ToggleLabelCurve");
        // Toggling the labels hides every child of the curve, and toggling again shows them all.
        Assert.DoesNotContain(curve.transform.Cast<Transform>(), t => t.gameObject.activeInHierarchy);
        Run("call CurvesManager ToggleLabelCurve");
        Assert.All(curve.transform.Cast<Transform>(), t => Assert.True(t.gameObject.activeInHierarchy));

        // Each button is clicked and then its toggle is called, so the manager sees the button's
        // new state.
        Run("click CurvesButton", "call CurvesManager ToggleCurves");
        Assert.False(curve.renderer.enabled);
        Run("click ZonesButton", "call CurvesManager ToggleZones");  // not both hidden: the zones stay
        Assert.True(zones.enabled);
        Run("click CurvesButton", "call CurvesManager ToggleCurves", "click ZonesButton", "call CurvesManager ToggleZones");
        // With both buttons pressed again, the curves come back and the zones are hidden.
        Assert.True(curve.renderer.enabled);
        Assert.False(zones.enabled);
        Run("click CurvesButton", "call CurvesManager ToggleCurves");  // now the curves stay
        Assert.True(curve.renderer.enabled);
    }
}
