/*
 * Drives the camera, overlays and screen scripts through Program commands and checks the results.
 * CameraManipulation keeps ideal yaw, pitch, distance and pan offset, which gestures change at
 * once and the real camera follows over time. Gestures are dropped over the left and bottom bands
 * and while an overlay is open; full-screen catalog mode frees the left band. The tests also check
 * the viewport after a resize, the reset broadcast, the scroll zone limits, the curve buttons, the
 * layout and the fps label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The camera, the overlays and the screen scripts, driven through the example's scene as a player would.
public class ScreenTests
{
    readonly CameraManipulation orbit;

    public ScreenTests()
    {
        PlayerLoop.Clear();
        SatellitesListManager.rootUrl = "http://127.0.0.1:9";
        Program.Start(Directory.CreateTempSubdirectory("screen").FullName);
        Program.Run("wait 1");
        orbit = Program.Find("EarthCamera").GetComponent<CameraManipulation>();
    }

    static T Get<T>(string name) where T : Component { return Program.Find(name).GetComponent<T>(); }

    /// <summary>
    /// Captures the four ideal values so a whole set of gestures can be checked as having changed
    /// nothing.
    /// </summary>
    float[] Ideal() { return new[] { orbit.IdealYaw, orbit.IdealPitch, orbit.IdealDistance, orbit.IdealPanOffset.magnitude }; }

    [Fact]
    public void CameraOrbitsByDragPinchAndPan()
    {
        Program.Run("mouse 600 400");
        Program.Run("drag 10 5");
        // A drag of 10 by 5 pixels turns 1.6 degrees per pixel: yaw 16, and pitch -8 with the sign
        // flipped.
        Assert.Equal(16f, orbit.IdealYaw, 3);
        Assert.Equal(-8f, orbit.IdealPitch, 3);
        Program.Run("drag 0 -100");
        // Dragging up by 100 would add 160 to -8, but pitch stops at 80.
        Assert.Equal(80f, orbit.IdealPitch, 3);
        Program.Run("pinch 2");
        // A pinch of 2 takes 4 off the starting distance of 10; a pinch of -50 would add 100 but
        // stops at 20.
        Assert.Equal(6f, orbit.IdealDistance, 3);
        Program.Run("pinch -50");
        Assert.Equal(20f, orbit.IdealDistance, 3);
        Program.Run("wait 3");
        // After 3 s the real camera has reached the ideal distance and pitch.
        Assert.Equal(20f, (orbit.transform.position - orbit.target.position).magnitude, 1);
        Assert.Equal(80f, orbit.transform.eulerAngles.x, 0);

        Program.Run("pan 10 0");
        // Panning does nothing until allowPanning is set.
        Assert.Equal(Vector3.zero, orbit.IdealPanOffset);
        orbit.allowPanning = true;
        Program.Run("pan 10 0");
        // A 10-pixel pan moves 0.2, at 0.02 per pixel, sideways to the view so it has no forward
        // part.
        Assert.Equal(0.2f, orbit.IdealPanOffset.magnitude, 3);
        Assert.Equal(0f, Vector3.Dot(orbit.IdealPanOffset, orbit.transform.forward), 3);
        Program.Run("wait 1");
        Assert.Equal(0.2f, orbit.PanOffset.magnitude, 2);
        Program.Run("call EarthCamera ResetPanning");
        Assert.Equal(Vector3.zero, orbit.IdealPanOffset);
    }

    [Fact]
    public void CameraIgnoresGesturesOverTheBandsAndOverlays()
    {
        orbit.allowPanning = true;
        float[] start = Ideal();
        // The first point is over the left band and the second is over the bottom band; nothing
        // changes at either.
        foreach (string at in new[] { "mouse 100 400", "mouse 600 20" })
        {
            Program.Run(at);
            Program.Run("drag 10 5");
            Program.Run("pinch 2");
            Program.Run("pan 10 10");
            Assert.Equal(start, Ideal());
        }

        Program.Run("mouse 600 400");
        Program.Run("pan 10 0");
        // A drag right after a pan is ignored; after 0.3 s a drag turns the camera again.
        Program.Run("drag 10 0");
        Assert.Equal(start[0], orbit.IdealYaw);
        Program.Run("wait 0.3");
        Program.Run("drag 10 0");
        Assert.Equal(start[0] + 16f, orbit.IdealYaw, 3);
        Program.Run("call EarthCamera ResetPanning");

        Program.Run("click ButtonCatalog");
        Assert.True(Get<ButtonCatalog>("ButtonCatalog").isFullScreen);
        Program.Run("mouse 100 400");
        Program.Run("drag 10 0");
        Program.Run("pinch 2");
        Program.Run("pan 10 0");
        // In full-screen catalog mode the left band takes gestures: yaw adds a second 16, distance
        // drops by 4 and the pan gives 0.2.
        Assert.Equal(start[0] + 32f, orbit.IdealYaw, 3);
        Assert.Equal(start[2] - 4f, orbit.IdealDistance, 3);
        Assert.Equal(0.2f, orbit.IdealPanOffset.magnitude, 3);
        // The bottom band still blocks gestures in full-screen mode.
        Program.Run("mouse 100 20");
        Program.Run("wait 0.3");
        float[] full = Ideal();
        Program.Run("drag 10 5");
        Program.Run("pinch 2");
        Program.Run("pan 10 10");
        Assert.Equal(full, Ideal());

        Program.Run("click HelpButton");
        // With help open, even the free area ignores gestures.
        Assert.True(orbit.hasOverlay);
        Program.Run("mouse 600 400");
        Program.Run("drag 10 5");
        Program.Run("pinch 2");
        Program.Run("pan 10 10");
        Assert.Equal(full, Ideal());
    }

    [Fact]
    public void ViewportLeavesTheLeftAndBottomMenusFree()
    {
        Camera camera = Program.Find("EarthCamera").camera;
        // The viewport leaves 332 pixels on the left and 39 at the bottom of a 1024 by 768 screen.
        Assert.Equal(new Rect(332f / 1024f, 39f / 768f, 1f - 332f / 1024f, 1f - 39f / 768f), camera.rect);
        Program.Run("screen 800 600");
        Program.Run("wait 0.02");
        // After a resize the rect keeps its old fractions until RescaleNow asks for a rescale on
        // the next frame.
        Assert.Equal(1f - 332f / 1024f, camera.rect.width);
        Get<CameraZoneScale>("EarthCamera").RescaleNow = true;
        Program.Run("wait 0.02");
        Assert.Equal(new Rect(332f / 800f, 39f / 600f, 1f - 332f / 800f, 1f - 39f / 600f), camera.rect);
    }

    static bool[] Overlays()
    {
        return new[] { "EarthCamera", "BottomMenu", "LeftMenu" }
            .SelectMany(n => Program.Find(n).GetComponentsInChildren<InteractionZone>()).Select(z => z.hasOverlay).ToArray();
    }

    [Fact]
    public void CreditsOpenBehindAnOverlayThenHelpDoesNothing()
    {
        Assert.All(Overlays(), Assert.False);
        Program.Run("click CreditButton");
        Assert.True(Program.Find("CreditWindow").activeInHierarchy);
        Assert.True(Program.Find("CreditPage").activeInHierarchy);
        bool[] overlays = Overlays();
        // Opening the credits sets the overlay on all six interaction zones under the three
        // objects, but not on the catalog button.
        Assert.Equal(6, overlays.Length);
        Assert.All(overlays, Assert.True);
        Assert.False(Get<ButtonCatalog>("ButtonCatalog").hasOverlay);
        Program.Run("click HelpButton");
        // Help does not open while another overlay is shown.
        Assert.False(Program.Find("HelpWindow").activeInHierarchy);
    }

    [Fact]
    public void WebsiteOpensTheOperatorsAddressUnlessBehindAnOverlay()
    {
        Assert.Equal("OpenURL: http://www.satellite-operator.example/", Player.Log("click WebsiteButton").Trim());
        Program.Run("click HelpButton");
        // Behind the help overlay the website button opens nothing, so nothing is logged.
        Assert.Equal(string.Empty, Player.Log("click WebsiteButton"));
    }

    /// <summary>
    /// Receives the messages the reset sends to the scroll content's objects.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public List<string> calls = new List<string>();
        void Deplier(bool open) { calls.Add("Deplier " + open); }
        void Cache() { calls.Add("Cache"); }
    }

    [Fact]
    public void ResetBroadcastsToTheScrollZone()
    {
        GameObject item = new GameObject("Item");
        item.transform.parent = Program.Find("ScrollContent").transform;
        Receiver receiver = item.AddComponent<Receiver>();
        GameObject hidden = new GameObject("Hidden");
        hidden.transform.parent = item.transform;
        Receiver inactive = hidden.AddComponent<Receiver>();
        hidden.active = false;
        Program.Run("click ResetButton");
        // Reset sends Deplier(false), Cache and Deplier(true) in that order.
        Assert.Equal(new[] { "Deplier False", "Cache", "Deplier True" }, receiver.calls);
        Assert.Empty(inactive.calls); // messages reach active objects only
        Program.Run("click CreditButton");
        Program.Run("click ResetButton");
        // With the credits overlay open, reset sends nothing more.
        Assert.Equal(3, receiver.calls.Count);
    }

    [Fact]
    public void ScrollZoneFollowsTheHeldMouseWithinItsBounds()
    {
        Transform content = Program.Find("ScrollContent").transform;
        Func<float> y = () => content.localPosition.y;
        foreach (string c in new[] { "mouse 100 300 down", "wait 0.02", "mouse 100 400", "wait 0.02" }) Program.Run(c);
        // Holding the mouse at 300 and moving to 400 moves the content to 6.
        Assert.Equal(6f, y());
        foreach (string c in new[] { "mouse 100 100", "wait 0.02" }) Program.Run(c);
        // Moving down to 100 brings it to -94.
        Assert.Equal(-94f, y());
        foreach (string c in new[] { "mouse 500 600", "wait 0.02" }) Program.Run(c);
        // A move outside the zone does not move it.
        Assert.Equal(-94f, y());
        for (int i = 0; i < 2; i++)
            foreach (string c in new[] { "mouse 100 50 down", "wait 0.02", "mouse 100 660", "wait 0.02", "mouse 100 660 up", "wait 0.02" })
                Program.Run(c);
        // Two full-height drags push the content to its upper limit, 2000 - 768 - 136 = 1096.
        Assert.Equal(2000f - 768f - 136f, y());
    }

    [Fact]
    public void CourbeBoutonHidesAndShowsTheCurvesWhileZoneBoutonIsOn()
    {
        Transform node = Program.Find("CurvesManager").transform;
        Renderer[] curves = node.Cast<Transform>().Select(t => t.renderer).ToArray();
        GameObject deeper = new GameObject("Deeper");
        deeper.transform.parent = node.GetChild(0);
        Renderer inner = deeper.AddComponent<MeshRenderer>();
        UISprite sprite = Program.Find("CourbeBouton").GetComponentInChildren<UISprite>();
        // The seven curve objects are the direct children of CurvesManager.
        Assert.Equal(7, curves.Length);

        Player.Log("click CourbeBouton");
        Assert.All(curves, r => Assert.False(r.enabled));
        // Only the direct children's renderers are switched, so a renderer one level deeper stays
        // enabled.
        Assert.True(inner.enabled);
        Assert.Equal("courbeButton", sprite.spriteName);
        Program.Run("click CourbeBouton");
        Assert.All(curves, r => Assert.True(r.enabled));
        Assert.Equal("courbeButtonClick", sprite.spriteName);
        Program.Run("click ZoneBouton");
        Program.Run("click CourbeBouton");
        // After ZoneBouton is clicked, CourbeBouton no longer hides the curves.
        Assert.All(curves, r => Assert.True(r.enabled));
        Assert.Equal("courbeButtonClick", sprite.spriteName);

        ButtonCatalog catalog = Get<ButtonCatalog>("ButtonCatalog");
        Program.Run("click ButtonCatalog");
        Assert.True(catalog.isFullScreen);
        Program.Run("click ButtonCatalog");
        Assert.False(catalog.isFullScreen);
    }

    [Fact]
    public void DepliageBoutonTurnsOnAndClickTestLogs()
    {
        Program.Run("click DepliageBouton");
        Assert.Equal("Bouton_depliant_on", Program.Find("DepliageBouton").GetComponentInChildren<UISprite>().spriteName);
        Assert.Equal("Click", Player.Log("click ClickTest").Trim());
    }

    [Fact]
    public void LayoutFollowsTheScreen()
    {
        Vector3 background = Program.Find("Anchor").transform.FindChild("Background").localScale;
        Assert.Equal(1024f, background.x, 3);
        Assert.Equal(768f, background.y, 3);
        Program.Run("click HelpButton");
        Program.Run("screen 800 600");
        Program.Run("wait 0.02");
        // With help open and the screen at 800 by 600, the help window's parts are placed and
        // scaled from the new width and height.
        Assert.Equal(new Vector3(800f, 600f, 0f), Program.Find("FondNoir").transform.localScale);
        Assert.Equal(new Vector3(792f, -8f, 0f), Program.Find("BoutonDone").transform.localPosition);
        Assert.Equal(new Vector3(400f, -11f, 0f), Program.Find("Titre").transform.localPosition);
        Transform fond = Program.Find("Fond").transform;
        Assert.Equal(new Vector3(400f, -44f, 0f), fond.localPosition);
        Assert.Equal(new Vector3(800f, 556f, 1f), fond.localScale);
        Assert.Equal(new Vector3(400f, 300f, 0f), Program.Find("CadreCharact").transform.localPosition);
        Assert.Equal(new Vector3(692f, -740f, 0f), Program.Find("ButtonCatalog").transform.localPosition);
        Assert.Equal(-670f, Program.Find("DropDownButton").transform.localPosition.y);
    }

    [Fact]
    public void FpsShowsFramesPerSecond()
    {
        Program.Run("wait 1");
        string label = Assert.Single(GUILayout.labels);
        Assert.Matches(new Regex(@"^\d+\.\d\d fps$"), label);
        // The label is printed with two decimals and reads 50 fps, within 0.5.
        Assert.Equal(50f, float.Parse(label.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 0);
    }
}
