/*
 * Checks the shared helper library: fleet files saved and loaded as XML, XML serialization that
 * writes member comments, rising unique ids, and string, GameObject, matrix, quaternion and mesh
 * helpers. It also covers file copying run as coroutines, UnityConnector and CurveViewer. xUnit
 * builds a new instance for every test, so each test gets its own temporary directory and a
 * freshly cleared player loop. Tests that load or copy files advance the loop with
 * PlayerLoop.Frame or Play, so the coroutines doing the work get their frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using CoverageDataManager.Core.Database;
using UnityEngine;
using Utils.IO;
using Xunit;

/// <summary>
/// A sample type whose XmlComment attributes the serializing helpers write as XML comments. The
/// expected texts show an attribute's comment prefixed with note@id:, one comment per attribute on
/// Text, and a comment that starts with a space turned into Element Tag followed by that text.
/// </summary>
[XmlRoot("note")]
public class LibNote
{
    [XmlAttribute("id"), XmlComment("the id")] public int Id;
    [XmlElement("text"), XmlComment("what"), XmlComment("why")] public string Text;
    [XmlElement("tag"), XmlComment(" of tag")] public string Tag { get; set; }
}

public class LibraryTests
{
    /// <summary>
    /// Created whenever xUnit builds the instance, which it does for every test, so tests never
    /// share files.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("lib").FullName;

    /// <summary>
    /// Clears the static loop left behind by other tests.
    /// </summary>
    public LibraryTests() { PlayerLoop.Clear(); }

    string Put(string name, string text) { string p = Path.Combine(dir, name); File.WriteAllText(p, text); return p; }

    /// <summary>
    /// Tolerance of 1e-4 for values that pass through matrices.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 1e-4f, a + " vs " + b); }

    [Fact]
    public void FleetSavesLoadsAndReadsContentWithOrWithoutBom()
    {
        var sat = new Satellite { Longitude = 7f, Informations = new Identity { Title = "SATA" } };
        var fleet = new Fleet { Name = "F", Version = "2", Services = new[] { new Service { Name = "TV" } },
            SatelliteGroups = new[] { new Fleet.SatelliteCollection { Name = "G", Satellites = new[] { sat } } } };
        string path = Path.Combine(dir, "f.cvz");
        fleet.Save(path);
        // The same content must parse whether it comes from a file, from text with a leading byte
        // order mark or from plain text.
        foreach (Fleet f in new[] { Fleet.Load(path), Fleet.LoadFromContent("\uFEFF" + File.ReadAllText(path)), Fleet.LoadFromContent(File.ReadAllText(path)) })
        {
            Assert.Equal("F 2 TV", f.Name + " " + f.Version + " " + f.Services[0].Name);
            // The service's ID survives the round trip rather than being made anew on load.
            Assert.Equal(fleet.Services[0].ID, f.Services[0].ID);
            Assert.Equal("G SATA 7", f.SatelliteGroups[0].Name + " " + f.SatelliteGroups[0].Satellites[0].Informations.Title + " " + f.SatelliteGroups[0].Satellites[0].Longitude);
        }
        // A missing file gives an empty fleet, not null and not an exception.
        Fleet none = Fleet.Load(Path.Combine(dir, "none.cvz"));
        Assert.True(none.Name == null && none.SatelliteGroups == null);
    }

    [Fact]
    public void XmlSerializesWithCommentsAndLoadsBack()
    {
        var note = new LibNote { Id = 3, Text = "hi", Tag = "t" };
        string path = Path.Combine(dir, "n.xml");
        // true asks for the XmlComment texts as comments; the call without it, at the end, writes
        // none.
        note.SerializeToXMLFile(path, true);
        string s = note.SerializeToXMLString(true);
        XmlDocument doc = note.SerializeToXMLDocument(true);
        string[] comments = { "<!--note@id: the id-->", "<!--text: what-->", "<!--text: why-->", "<!--Element Tag of tag-->" };
        foreach (string xml in new[] { File.ReadAllText(path), s, doc.OuterXml })
            foreach (string c in comments) Assert.Contains(c, xml);
        foreach (LibNote n in new[] { UtilsExt.LoadFromXMLFile<LibNote>(path), UtilsExt.LoadFromXMLString<LibNote>(s), UtilsExt.LoadFromXMLDocument<LibNote>(doc) })
            Assert.Equal("3 hi t", n.Id + " " + n.Text + " " + n.Tag);
        Assert.DoesNotContain("<!--", note.SerializeToXMLString());
    }

    [Fact]
    public void XmlLoadsGiveNewOnNothingAndDefaultOnBadContent()
    {
        var log = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(log);
        try
        {
            // A missing file, or a null string or document, gives a new default object.
            Assert.Equal(0, UtilsExt.LoadFromXMLFile<LibNote>(Path.Combine(dir, "none.xml")).Id);
            Assert.NotNull(UtilsExt.LoadFromXMLString<LibNote>(null));
            Assert.NotNull(UtilsExt.LoadFromXMLDocument<LibNote>(null));
            // Malformed XML or the wrong root element gives null instead.
            Assert.Null(UtilsExt.LoadFromXMLFile<LibNote>(Put("bad.xml", "<note")));
            Assert.Null(UtilsExt.LoadFromXMLString<LibNote>("<other/>"));
            var doc = new XmlDocument();
            doc.LoadXml("<other/>");
            Assert.Null(UtilsExt.LoadFromXMLDocument<LibNote>(doc));
        }
        finally { Console.SetOut(was); }
        string[] lines = log.ToString().Split('\n');
        // Exactly two printed lines across these loads start with the serializer's exception, so
        // two of the failing loads report it.
        Assert.Equal(2, lines.Count(l => l.StartsWith("Error: System.InvalidOperationException: There is an error in")));
        // A separate line holds exactly the message with position (1, 2).
        Assert.Contains("There is an error in XML document (1, 2).", lines.Select(l => l.TrimEnd()));
    }

    [Fact]
    public void SetUniqueGivesRisingIds()
    {
        // a is whatever the shared counter gives next; later calls are checked relative to it.
        int a = 0.SetUnique();
        // Passing a value already issued gives the next one.
        Assert.Equal(a + 1, a.SetUnique());
        // A value above the counter is kept and raises the counter to it, so a request with 0 next
        // gives a + 11.
        Assert.Equal(a + 10, (a + 10).SetUnique());
        Assert.Equal(a + 11, 0.SetUnique());
        string s = "n".SetUnique();
        // Drops the n_ prefix to read the number given.
        int k = int.Parse(s.Substring(2));
        Assert.Equal("n_" + (k + 1), "n".SetUnique());
        string big = "dl_beam_" + (k + 100);
        Assert.Equal(big, big.SetUnique(false)); // the parts before the id in their order
        // Asking again for the name that already holds the latest id gives the next one, k + 101.
        Assert.Equal("dl_beam_" + (k + 101), big.SetUnique(false));
        // The same counter serves every name. n_x, whose part after the underscore is not a
        // number, becomes n_ with the next id, k + 102.
        Assert.Equal("n_" + (k + 102), "n_x".SetUnique(false));
    }

    [Fact]
    public void StringHelpers()
    {
        // Only the first or the last match is replaced; with no match the text comes back
        // unchanged.
        Assert.Equal("a+b-c", "a-b-c".ReplaceFirst("-", "+"));
        Assert.Equal("a-b+c", "a-b-c".ReplaceLast("-", "+"));
        Assert.Equal("abc", "abc".ReplaceFirst("-", "+"));
        Assert.Equal("abc", "abc".ReplaceLast("-", "+"));
        // The é survives only if ToStream and SaveToFile write an encoding that the default UTF-8
        // readers decode.
        Assert.Equal("é text", new StreamReader("é text".ToStream()).ReadToEnd());
        string path = Path.Combine(dir, "s.txt");
        "é text".SaveToFile(path);
        Assert.Equal("é text", File.ReadAllText(path));
    }

    [Fact]
    public void GameObjectHelpers()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        var leaf = new GameObject("leaf");
        child.transform.parent = root.transform;
        leaf.transform.parent = child.transform;
        var seen = new List<string>();
        root.Foreach(g => seen.Add(g.name));
        // With true the root itself is skipped. The first call visits root, child and leaf, this
        // one only child and leaf, each parent before its children.
        root.Foreach(g => seen.Add(g.name), true);
        Assert.Equal(new[] { "root", "child", "leaf", "child", "leaf" }, seen);

        new[] { child, leaf }.SetActive(false);
        // Deactivating the listed objects leaves their parent active.
        Assert.False(child.active || leaf.active || !root.active);
        new[] { child, leaf }.SetActive(true);
        var cams = new[] { child.AddComponent<CurveViewer>(), leaf.AddComponent<CurveViewer>() };
        // Disabling the components alone leaves their objects active.
        cams.SetEnabled(false);
        Assert.False(cams[0].enabled || cams[1].enabled || !child.active);
        // With the second argument true, the objects' active state follows as well.
        cams.SetEnabled(true, true);
        Assert.True(cams[0].enabled && child.active);
        cams.SetEnabled(false, true);
        Assert.False(cams[0].enabled || child.active || leaf.active);
        var cols = new Collider[] { root.AddComponent<BoxCollider>() };
        cols.SetEnabled(false);
        Assert.False(cols[0].enabled);
    }

    [Fact]
    public void MatrixAndQuaternionHelpers()
    {
        Quaternion r = Quaternion.Euler(30f, 50f, 10f);
        Matrix4x4 m = Matrix4x4.TRS(new Vector3(1, 2, 3), r, Vector3.one);
        Near(new Vector3(1, 2, 3), m.GetPosition());
        Assert.True(Quaternion.Angle(r, m.GetRotation()) < 0.01f);
        // A half turn, where the rotation's w is zero, is checked on its own.
        Quaternion half = Quaternion.AngleAxis(180f, new Vector3(1, -1, 0));
        Assert.True(Quaternion.Angle(half, Matrix4x4.TRS(Vector3.zero, half, Vector3.one).GetRotation()) < 0.01f);
        // The scale is recovered even with the rotation mixed into the matrix.
        Near(new Vector3(2, 3, 4), Matrix4x4.TRS(Vector3.zero, r, new Vector3(2, 3, 4)).GetScale());
        Matrix4x4 n = m;
        n.Negate();
        // Negate changes n in place and leaves m alone, since Matrix4x4 is a struct copied by
        // assignment.
        for (int i = 0; i < 16; i++) Assert.Equal(-m[i / 4, i % 4], n[i / 4, i % 4]);

        // Scale(float) multiplies every component in place.
        var v4 = new Vector4(1, 2, 3, 4); v4.Scale(2f);
        var v3 = new Vector3(1, 2, 3); v3.Scale(2f);
        var v2 = new Vector2(1, 2); v2.Scale(2f);
        Assert.Equal(new Vector4(2, 4, 6, 8), v4);
        Assert.Equal(new Vector3(2, 4, 6), v3);
        Assert.Equal(new Vector2(2, 4), v2);

        var q = new Quaternion(0, 0, 3, 4);
        Assert.Equal(5f, q.GetMagnitude());
        Assert.Equal(new Quaternion(0, 0, 0.6f, 0.8f), q.GetNormalized());
        // A quaternion too short to normalize gives identity.
        Assert.Equal(Quaternion.identity, new Quaternion(0, 0, 0, 1e-5f).GetNormalized());
        Assert.Equal(new Quaternion(0, 0, -3, 4), q.GetConjuged());
        Assert.Equal(new Vector3(0, 0, 3), q.AsVector3());
        // true leaves w at 0, false sets it to 1.
        Assert.Equal(new Quaternion(1, 2, 3, 0), new Vector3(1, 2, 3).AsQuaternion(true));
        Assert.Equal(1f, new Vector3(1, 2, 3).AsQuaternion(false).w);
    }

    [Fact]
    public void MeshExtrudesAndTubesAroundPoints()
    {
        var mesh = new Mesh();
        var path = new[] { Matrix4x4.identity, Matrix4x4.TRS(Vector3.forward, Quaternion.identity, Vector3.one) };
        // A two-point profile swept along two frames gives one row of vertices per frame, in
        // profile order. The uv v is set by the frame index: 0 for the first frame, 1 for the
        // second.
        mesh.ExtrudeMesh(new[] { Vector3.zero, Vector3.right }, new[] { Vector2.zero, Vector2.right }, path, false);
        Assert.Equal(new[] { Vector3.zero, Vector3.right, Vector3.forward, new Vector3(1, 0, 1) }, mesh.vertices);
        Assert.Equal(new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one }, mesh.uv);
        // Two triangles cover the quad between the two rows.
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, mesh.triangles);
        mesh.ExtrudeMesh(new[] { Vector3.zero, Vector3.right }, new[] { Vector2.zero, Vector2.right }, path, true);
        // Flipping swaps each triangle's first two indices, which reverses its winding.
        Assert.Equal(new[] { 2, 0, 1, 3, 2, 1 }, mesh.triangles);

        var line = new[] { Vector3.zero, new Vector3(0, 0, 2), new Vector3(2, 0, 2), Vector3.zero };
        // A closed line (the last point equals the first) of three segments, with tube radius 0.5
        // and four sides.
        mesh.CreateFromPoints(line, 0.5f, 4);
        Vector3[] v = mesh.vertices;
        // Five vertices per ring, times four points.
        Assert.Equal(20, v.Length);
        // Three segments of four sides, each side two triangles of three indices: 3 x 4 x 6 = 72.
        Assert.Equal(3 * 4 * 6, mesh.triangles.Length);
        for (int i = 0; i < v.Length; i++)
            Assert.Equal(0.5f, (v[i] - line[i / 5]).magnitude, 4);
        Near(new Vector3(0.5f, 0, 0), v[0]); // first ring across the first segment (along z)
        Near(v[0], v[15] - line[3]); // closed line: the last ring like the first
        Near(Quaternion.Euler(0, 45, 0) * v[0], v[5] - line[1]); // a bend of 90 degrees: halfway
    }

    [Fact]
    public void AssetsFilesCopyKeepsOrOverridesWithCallbacks()
    {
        string src = Directory.CreateDirectory(Path.Combine(dir, "src")).FullName, dest = Path.Combine(dir, "out");
        var files = new[] { "a.txt", "b.txt", "c.txt" }.Select(n => new AssetsFilesCopy.FileCopy { source = "file://" + Path.Combine(src, n), dest = dest }).ToList();
        File.WriteAllText(Path.Combine(src, "a.txt"), "A");
        File.WriteAllText(Path.Combine(src, "b.txt"), "B");
        Directory.CreateDirectory(dest);
        File.WriteAllText(Path.Combine(dest, "b.txt"), "old");
        var log = new List<string>();
        // The per-file callback gets a running number and the loader; the second callback runs
        // when all files are done.
        var copy = new AssetsFilesCopy(files, false, (n, us) => log.Add(n + " " + Path.GetFileName(((LoadByteFile)us).url)), () => log.Add("end"));
        copy.Start(() => log.Add("start end"));
        PlayerLoop.Play(0.2f);
        // b.txt is skipped without a callback, since it exists and override is off, while the
        // missing c.txt still gets one, numbered 2. The instance's end callback runs before the
        // one given to Start.
        Assert.Equal(new[] { "1 a.txt", "2 c.txt", "end", "start end" }, log);
        Assert.Equal("A old", File.ReadAllText(Path.Combine(dest, "a.txt")) + " " + File.ReadAllText(Path.Combine(dest, "b.txt")));
        // A missing source writes no file.
        Assert.False(File.Exists(Path.Combine(dest, "c.txt")));

        log.Clear();
        // With the destination gone, both files are copied anew, a.txt with its new content.
        Directory.Delete(dest, true);
        File.WriteAllText(Path.Combine(src, "a.txt"), "A2");
        // The static Start does the same work in a single call.
        AssetsFilesCopy.Start(files.Take(2), true, (n, us) => log.Add(n.ToString()), () => log.Add("end"));
        PlayerLoop.Play(0.2f);
        Assert.Equal(new[] { "1", "2", "end" }, log);
        Assert.Equal("A2 B", File.ReadAllText(Path.Combine(dest, "a.txt")) + " " + File.ReadAllText(Path.Combine(dest, "b.txt")));
    }

    /// <summary>
    /// Logs first on the first step and second after one yield.
    /// </summary>
    IEnumerator Steps(List<string> log) { log.Add("first"); yield return null; log.Add("second"); }

    [Fact]
    public void UnityConnectorInitsAndRunsCoroutines()
    {
        var go = new GameObject("pipe");
        UnityConnector.init(go);
        var other = new GameObject("other");
        // A second init while one is active adds nothing to the other object.
        UnityConnector.init(other);
        Assert.True(UnityConnector.isInited());
        Assert.True(go.GetComponent<UnityConnector>() != null && other.GetComponent<UnityConnector>() == null);
        // Both objects are loop roots, and only the first holds the connector.
        Assert.Equal(new[] { "pipe", "other" }, PlayerLoop.roots.Select(g => g.name));
        var log = new List<string>();
        Assert.NotNull(UnityConnector.doInCoroutine(Steps(log)));
        var load = new LoadByteFile("file://" + Put("x.txt", "xy"), us => log.Add("loaded " + ((LoadByteFile)us).fileContent.Length));
        UnityConnector.start(load);
        // The coroutine ran to its first yield at once; the loader's callback waits for a frame.
        Assert.Equal(new[] { "first" }, log);
        PlayerLoop.Frame();
        // One frame finishes both the coroutine and the 2-byte file load.
        Assert.Equal(new[] { "first", "second", "loaded 2" }, log);

        PlayerLoop.Clear();
        // After clearing, the connector no longer counts as set up.
        Assert.False(UnityConnector.isInited());
        UnityConnector.doInCoroutine(Steps(log));
        // Running a coroutine without one creates an object named UnityConnector that holds a new
        // connector.
        Assert.NotNull(PlayerLoop.roots.Single(g => g.name == "UnityConnector").GetComponent<UnityConnector>());
    }

    [Fact]
    public void CurveViewerAddsAndRemovesCurves()
    {
        var viewer = new GameObject("viewer").AddComponent<CurveViewer>();
        viewer.Scale = 2f;
        PlayerLoop.Frame();
        // After a frame, the projection matrix's m11 equals the Scale.
        Assert.Equal(2f, viewer.ProjectionMatrix.m11);
        // The private curve list, read by reflection to see what AddCurve and RemoveCurve did.
        var curves = (IList<IList<Vector3>>)typeof(CurveViewer).GetField("mCurves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
        var c1 = new List<Vector3> { Vector3.zero };
        var c2 = new List<Vector3> { Vector3.one };
        viewer.AddCurve(c1);
        viewer.AddCurve(c2);
        viewer.RemoveCurve(c1);
        // Removing one list leaves exactly the other one, the same instance.
        Assert.Same(c2, curves.Single());
    }
}
