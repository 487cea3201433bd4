/*
 * Exercises the frame-driven file loads: a single LoadByteFile that calls back on success or on a
 * WWW error, and LinkedLoads, which runs a queue of loads one after another and counts each one.
 * Nothing loads until PlayerLoop advances a frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoadsTests
{
    readonly string dir = Directory.CreateTempSubdirectory("loads").FullName;

    /// <summary>
    /// Clears the shared frame loop so loads left by another test do not run here.
    /// </summary>
    public LoadsTests() { PlayerLoop.Clear(); }

    string File(string name, string text) { string p = Path.Combine(dir, name); System.IO.File.WriteAllText(p, text); return "file://" + p; }

    [Fact]
    public void LoadByteFileLoadsOrGivesWwwError()
    {
        var log = new List<string>();
        LoadByteFile ok = new LoadByteFile(File("a.txt", "abc"), us => log.Add("ctor"));
        ok.start(us => log.Add("loaded " + ((LoadByteFile)us).fileContent.Length), (us, msg) => log.Add("error"));
        new LoadByteFile("file://" + dir + "/none.txt").start(us => log.Add("loaded?"), (us, msg) => log.Add("error " + msg));
        // Starting only queues the loads, so nothing has been logged before the first frame.
        Assert.Empty(log);
        PlayerLoop.Frame();
        // The constructor's callback runs before the one given to start, and the missing file
        // gives "Couldn't open file" followed by its path.
        Assert.Equal(new[] { "ctor", "loaded 3", "error Couldn't open file " + dir + "/none.txt" }, log);
    }

    [Fact]
    public void LinkedLoadsRunInOrderWithCounts()
    {
        var log = new List<string>();
        var queue = new Queue<UnityStreaming>();
        foreach (string n in new[] { "1", "2", "3" })
            queue.Enqueue(new LoadByteFile(n == "2" ? "file:///missing" : File(n, n), us => log.Add("file " + n)));
        var links = new LinkedLoads(queue, (done, us) => log.Add("each " + done), () => log.Add("end ctor"));
        Assert.Equal(3, links.totalStep);
        links.Start(() => log.Add("end start"));
        // File 2 fails, so there is no "file 2" entry, yet it still counts as step 2; the
        // constructor's end callback runs before the one given to Start.
        PlayerLoop.Play(0.2f);
        Assert.Equal(new[] { "file 1", "each 1", "each 2", "file 3", "each 3", "end ctor", "end start" }, log);
    }
}
