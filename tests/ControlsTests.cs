/*
 * Exercises the app's UI controls by building their GameObject hierarchies in code, driving them
 * with PlayerLoop.Frame and PlayerLoop.Play, and feeding them input through SendMessage the way a
 * player's presses, drags and hovers would. Each test then reads back positions, angles, clip
 * ranges, colours, sprite names or label text, and each ends with NoException. The player loop,
 * UICamera's camera, hovered object and current touch are static and shared between tests. So the
 * constructor resets the loop and the hovered object, and every fixture that needs a UI camera
 * sets one up before building. Console output is captured for the whole test and restored in
 * Dispose.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The controls the app scene does not hold, built as a scene would hold them and run through the
// player loop and the messages a player's input sends.
public class ControlsTests : IDisposable
{
    /// <summary>
    /// Receives everything written to the console during a test, so NoException and the warning
    /// check can search it afterwards.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The console writer in place before the test, put back by Dispose so later tests and the
    /// runner write to it again.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public ControlsTests()
    {
        // The loop's roots are static, so objects left from an earlier test would otherwise keep
        // receiving frames here.
        PlayerLoop.Clear();
        // A hovered object left by a hover test would make the next test's buttons behave as if
        // they were under the pointer.
        UICamera.hoveredObject = null;
        Console.SetOut(log);
    }

    public void Dispose() { Console.SetOut(console); }

    /// <summary>
    /// Any exception text that reaches the captured console fails the test, even when it was only
    /// logged during a frame rather than thrown to this code.
    /// </summary>
    void NoException() { Assert.DoesNotContain("Exception:", log.ToString()); }

    static GameObject Go(string name, Component parent = null)
    {
        GameObject go = new GameObject(name);
        // A root object keeps the pose the GameObject constructor gives it.
        if (parent == null) return go;
        go.transform.parent = parent.transform; // a scene holds local values
        // Parenting may keep the world pose by rewriting the locals, so they are reset afterwards
        // to put the child exactly at its parent's origin, with no rotation and unit scale.
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Inclusive tolerance of 0.01 on either side.
    /// </summary>
    static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.01f, expected + 0.01f); }
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }
    /// <summary>
    /// Uses the approximate == (squared difference under 1e-10) instead of exact Equals. Colours
    /// passed here are converted to Vector4 implicitly.
    /// </summary>
    static void Same(Vector4 expected, Vector4 actual) { Assert.True(expected == actual, expected + " != " + actual); }

    // An orthographic UI camera whose world units are screen pixels around the centre (1024 x 768).
    static void UiCamera()
    {
        UICamera.currentCamera = Go("UI Camera").AddComponent<Camera>();
        UICamera.currentCamera.orthographic = true;
        // Half of the 768-pixel height, so the view spans 384 world units above and below the
        // centre: one unit per pixel, which lets tests compare UI positions with pixel offsets.
        UICamera.currentCamera.orthographicSize = 384f;
    }

    [Fact]
    public void DbInfoShowsOneAimedLabelPerValueAndReplacesThePrevious()
    {
        Camera main = Go("Main Camera").AddComponent<Camera>();
        // Ten units behind the origin and looking along +z, so the target at z = 0 is in view.
        main.transform.localPosition = new Vector3(0f, 0f, -10f);
        UiCamera();
        GameObject templates = Go("Templates");
        // An inactive parent keeps the template itself out of play; the items checked below are
        // copies placed under the manager.
        templates.active = false;
        GameObject prefab = Go("dBInfo", templates.transform);
        Go("Pointer", prefab.transform).AddComponent<PointageManager>();
        Go("Label", prefab.transform).AddComponent<UILabel>();
        DBInfoManager manager = Go("dBInfos").AddComponent<DBInfoManager>();
        // With the manager 200 units right of centre, the pointers still have to reach the same
        // screen point, so they must allow for the manager's own position.
        manager.transform.localPosition = new Vector3(200f, 0f, 0f);
        manager.dBInfoPrefab = prefab;
        Vector3 target = new Vector3(1f, 0.5f, 0f);

        // Two values at the same point. The labels expected below pair the first (flag true, 12)
        // with dBW and the second (flag false, -3) with dB/K.
        manager.setdBInfoImage(new[] { new GXTcurve.CurveData(target, 0, 12f, true), new GXTcurve.CurveData(target, 1, -3f, false) });
        PlayerLoop.Frame();

        Transform[] items = manager.transform.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "12 dBW", "-3 dB/K" }, items.Select(t => t.GetComponentInChildren<UILabel>().text));
        // The items are stacked 50 units apart, centred on the manager's height.
        Assert.Equal(new[] { -25f, 25f }, items.Select(t => t.localPosition.y));
        // The main camera's pixel position of the target, minus the 512 x 384 screen centre, is
        // the same point in the UI camera's world, since UiCamera maps one unit to one pixel.
        Vector3 aim = main.WorldToScreenPoint(target) - new Vector3(512f, 384f, 0f);
        aim.z = 0f;
        foreach (Transform item in items)
        {
            Transform pointer = item.GetComponentInChildren<PointageManager>().transform;
            // Each pointer's tip, one x-scale to the left of its pivot along its rotated x axis,
            // is expected to land on that point, so the pointer is both turned and stretched
            // toward the target.
            Near(aim, pointer.position + pointer.rotation * new Vector3(-pointer.localScale.x, 0f, 0f));
        }

        manager.setdBInfoImage(new[] { new GXTcurve.CurveData(target, 0, 7f, true) });
        PlayerLoop.Frame();
        // Destroyed objects compare equal to null under Unity's equality, so both earlier items
        // are gone once the frame has run.
        Assert.True(items[0] == null && items[1] == null);
        // Only the new value's label remains.
        Assert.Equal(new[] { "7 dBW" }, manager.GetComponentsInChildren<UILabel>().Select(l => l.text));
        NoException();
    }

    [Fact]
    public void LoadObjPutsTheModelUnderItsNode()
    {
        Transform node = Go("OBJNode").transform;
        node.localPosition = new Vector3(4f, -2f, 6f);
        node.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // The single frame below runs the loader with this node already set.
        Go("Loader").AddComponent<LoadOBJ>().OBJNode = node;
        PlayerLoop.Frame();
        Transform model = node.FindChild("AB1_Com_Uplink");
        Assert.NotNull(model);
        Near(Vector3.one, model.localScale); // the node's world scale, kept when parented
        // The model's world x axis is the node's half scale with no rotation, so the model sits
        // under the node unrotated and takes the node's scale through the hierarchy.
        Near(new Vector3(0.5f, 0f, 0f), model.localToWorldMatrix.MultiplyVector(Vector3.right));
        NoException();
    }

    // A table of three closed panels (clip 100 x 20, opened 100 x 100) stacked downwards, a child with no panel
    // (Note) after the first if asked.
    static UIRevealablePanel[] Table(out UIRevealableTable table, bool note = false)
    {
        table = Go("Table").AddComponent<UIRevealableTable>();
        table.columns = 1;
        UIRevealablePanel[] panels = new UIRevealablePanel[3];
        for (int i = 0; i < 3; i++)
        {
            panels[i] = Go("Panel" + i, table).AddComponent<UIRevealablePanel>();
            // Clip ranges are (centre x, centre y, width, height). Closed spans y 0 to -20 and
            // open spans y 0 to -100, so the top edge stays at the panel's origin while the bottom
            // moves.
            panels[i].CloseState = new Vector4(50f, -10f, 100f, 20f);
            panels[i].OpenState = new Vector4(50f, -50f, 100f, 100f);
            panels[i].IsOpened = false;
            // The panel's tween component is fetched, not added, so it is expected to come with
            // UIRevealablePanel. At 0.2 s, a play of 0.25 s finishes a reveal.
            panels[i].GetComponent<TweenVector4Property>().duration = 0.2f;
            // The Note object is created right after Panel0, so it lies between Panel0 and Panel1
            // in sibling order.
            if (i == 0 && note) Go("Note", table);
        }
        // One frame lets the table lay its children out before the test reads their positions.
        PlayerLoop.Frame();
        return panels;
    }

    static float[] Heights(UIRevealablePanel[] panels) { return panels.Select(p => p.transform.localPosition.y).ToArray(); }

    [Fact]
    public void RevealableTableOpensAPanelByItsClipRangeAndMovesTheNextDown()
    {
        UIRevealablePanel[] panels = Table(out UIRevealableTable table, true);
        int repositions = 0;
        table.onReposition = () => repositions++;
        // Closed panels are 20 high, so they stack at 0, -20 and -40.
        Assert.Equal(new[] { 0f, -20f, -40f }, Heights(panels));
        // The note, having no panel, is listed through a wrapper object named after it, placed
        // after the three panels.
        Assert.Equal(new[] { "Panel0", "Panel1", "Panel2", "Note-parent" }, table.children.Select(p => p.name));
        Assert.Equal("Note", table.children[3].transform.GetChild(0).name); // wrapped once, listed once, none skipped

        panels[0].RevealOrHide();
        PlayerLoop.Play(0.1f);
        // Halfway through the 0.2 s tween, each part of the clip range is the midpoint of closed
        // and open: centre y (-10 + -50) / 2 = -30 and height (20 + 100) / 2 = 60.
        Same(new Vector4(50f, -30f, 100f, 60f), panels[0].GetComponent<UIPanel>().clipRange);
        PlayerLoop.Play(0.15f);
        Assert.True(panels[0].IsOpened);
        Assert.Equal(panels[0].OpenState, panels[0].GetComponent<UIPanel>().clipRange);
        // With Panel0 open at 100 high, Panel1 moves to -100 and Panel2 to -120.
        Assert.Equal(new[] { 0f, -100f, -120f }, Heights(panels));
        // The table repositions again and again while the clip range tweens, ten times over this
        // play, so the panels below follow the growing panel instead of jumping at the end.
        Assert.Equal(10, repositions);
        NoException();
    }

    [Fact]
    public void RevealablePanelsKeepOneOpenedAndNotAllClosed()
    {
        UIRevealablePanel[] panels = Table(out UIRevealableTable table);
        table.onlyOneOpened = true;
        panels[0].RevealOrHide();
        PlayerLoop.Play(0.25f);
        // Opening a second panel while onlyOneOpened is set closes the first.
        panels[1].RevealOrHide();
        PlayerLoop.Play(0.25f);
        Assert.Equal(new[] { false, true, false }, panels.Select(p => p.IsOpened));
        Assert.Equal(panels[0].CloseState, panels[0].GetComponent<UIPanel>().clipRange);
        // Panel0 is back to 20 high and Panel1 is 100 high: 0, -20, then -20 - 100 = -120.
        Assert.Equal(new[] { 0f, -20f, -120f }, Heights(panels));

        // A request to hide the only opened panel is refused while the table may not have all
        // panels closed.
        panels[1].RevealOrHide();
        PlayerLoop.Play(0.25f);
        Assert.True(panels[1].IsOpened);
        Assert.Equal(panels[1].OpenState, panels[1].GetComponent<UIPanel>().clipRange);

        table.canHaveAllClosed = true;
        // Once all may be closed, the same request closes the panel and the stack returns to the
        // all-closed heights.
        panels[1].RevealOrHide();
        PlayerLoop.Play(0.25f);
        Assert.False(panels[1].IsOpened);
        Assert.Equal(new[] { 0f, -20f, -40f }, Heights(panels));
        NoException();
    }

    // A half-circle pie (radius 100, three visible items a quarter turn apart) of six items.
    static UIPieMenu Pie()
    {
        UiCamera();
        GameObject go = Go("Pie");
        // A 400 x 400 collider around the pie covers the radius-100 circle that Touch presses on.
        go.AddComponent<BoxCollider>().size = new Vector3(400f, 400f, 0f);
        UIPieMenu pie = go.AddComponent<UIPieMenu>();
        pie.ArcMin = 0f;
        pie.ArcMax = 180f;
        pie.Size = 100f;
        // Three visible items over 0 to 180 degrees give 180 / (3 - 1) = 90 degrees between
        // neighbours.
        pie.NbVisibleItem = 3;
        // Six items, so three of them lie outside the visible arc.
        for (int i = 0; i < 6; i++) Go("Item" + i, pie).AddComponent<UIPieMenuItem>();
        PlayerLoop.Frame();
        return pie;
    }

    /// <summary>
    /// Places the touch on a circle of radius 100 pixels around the screen centre at angle a. With
    /// UiCamera's one unit per pixel, this is radius 100 around the pie.
    /// </summary>
    static void Touch(float a) { UICamera.currentTouch.pos = new Vector2(512f + 100f * Mathf.Cos(a * Mathf.Deg2Rad), 384f + 100f * Mathf.Sin(a * Mathf.Deg2Rad)); }

    static void Spin(UIPieMenu pie, params float[] angles)
    {
        // Presses at angle 0, drags through each angle and then releases. The drag delta is the
        // same every time, so the rotation has to follow the touch positions.
        Touch(0f);
        pie.SendMessage("OnPress", true);
        foreach (float a in angles) { Touch(a); pie.SendMessage("OnDrag", new Vector2(1f, 1f)); }
        pie.SendMessage("OnPress", false);
    }

    static float Angle(UIPieMenu pie, int item)
    {
        Vector3 p = pie.transform.GetChild(item).localPosition;
        // Every item is expected on the circle of radius 100.
        Near(100f, p.magnitude);
        return Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg;
    }

    static void Arc(UIPieMenu pie, int first, params float[] angles)
    {
        // Differences are wrapped into [-180, 180) before comparing, so -90 matches an expected
        // 270: -90 - 270 + 180 = -180, Repeat gives 180, and 180 - 180 is 0.
        for (int i = 0; i < angles.Length; i++) Near(0f, Mathf.Repeat(Angle(pie, first + i) - angles[i] + 180f, 360f) - 180f);
    }

    [Fact]
    public void PieMenuPlacesItemsOnTheArcAndADragSpinsThem()
    {
        UIPieMenu pie = Pie();
        Arc(pie, 0, 0f, 90f, 180f);
        // The last item sits one step before the first, at -90, not at 5 x 90.
        Arc(pie, 5, -90f);
        Spin(pie, -20f, -40f);
        // A drag from 0 to -40 degrees turns every item by -40.
        Arc(pie, 0, -40f, 50f, 140f);

        // Fewer items for a while, then all again: the configured three come back; a single item sits at the start.
        pie = Pie();
        Transform[] items = pie.transform.Cast<Transform>().ToArray();
        // With two items left active, they spread over the whole arc, at 0 and 180.
        foreach (Transform item in items.Skip(2)) item.gameObject.active = false;
        pie.Reposition();
        Arc(pie, 0, 0f, 180f);
        foreach (Transform item in items.Skip(2)) item.gameObject.active = true;
        pie.Reposition();
        // With all items active again, the spacing returns to the configured three per arc.
        Arc(pie, 0, 0f, 90f, 180f);
        foreach (Transform item in items.Skip(1)) item.gameObject.active = false;
        pie.Reposition();
        // A single active item sits at the start of the arc.
        Arc(pie, 0, 0f);
        NoException();
    }

    [Fact]
    public void PieMenuCoastsOnWithMomentumAndSpringsBackPastTheStart()
    {
        UIPieMenu pie = Pie();
        Spin(pie, -15f, -30f, -45f);
        // Released after a -45 degree drag, items 1 and 2 have moved from 90 and 180 to 45 and
        // 135.
        Arc(pie, 1, 45f, 135f);
        PlayerLoop.Play(1f);
        // Item 2's angle after one second of coasting in the drag's direction.
        float coasted = Angle(pie, 2);
        Assert.InRange(coasted, 135f - 75f, 135f - 55f); // a 45° drag coasts on some 60°, as with NGUI
        PlayerLoop.Play(1f);
        // A further second moves nothing: the coast has stopped and the spacing is kept.
        Arc(pie, 2, coasted, coasted + 90f);

        pie = Pie();
        // Dragging forward by 30 pushes the first item 30 degrees past the start of the arc.
        Spin(pie, 10f, 20f, 30f);
        Arc(pie, 0, 30f);
        PlayerLoop.Play(0.1f);
        // A tenth of a second later the item is on its way back but not there yet.
        Assert.InRange(Angle(pie, 0), 1f, 29f);
        PlayerLoop.Play(2f);
        // After two seconds the layout is back where it started.
        Arc(pie, 0, 0f, 90f, 180f);
        NoException();
    }

    // A tab panel of two pages (content 100 wide, a header on the right) inside a panel clipped to x in [-200, 200].
    static UITabPanel Tabs(out UITabPage[] pages)
    {
        UIPanel panel = Go("Panel").AddComponent<UIPanel>();
        panel.clipRange = new Vector4(0f, 0f, 400f, 200f);
        UITabPanel tabs = Go("Tabs", panel).AddComponent<UITabPanel>();
        // The drag component is fetched, so UITabPanel is expected to bring it. Pointing it at the
        // tab panel makes drags move the tabs themselves.
        tabs.GetComponent<UIDragObject>().target = tabs.transform;
        tabs.DraggableMode = UITabPanel.DragMode.HORIZONTAL;
        pages = new UITabPage[2];
        for (int i = 0; i < 2; i++)
        {
            pages[i] = Go("Page" + i, tabs).AddComponent<UITabPage>();
            pages[i].Content = Go("Content", pages[i]);
            // A 100-unit content sprite centred on its page spans local x -50 to 50.
            pages[i].Content.AddComponent<UISprite>().transform.localScale = new Vector3(100f, 100f, 1f);
            UITabHeader header = Go("Header", pages[i]).AddComponent<UITabHeader>();
            header.TabWidgets = new UIWidget[] { Go("Title", header).AddComponent<UILabel>() };
            // Headers sit at x 60, one 30 above and one 30 below the middle; as 20 x 40 sprites
            // they span local x 50 to 70.
            header.transform.localPosition = new Vector3(60f, 30f - 60f * i, 0f);
            header.gameObject.AddComponent<UISprite>().transform.localScale = new Vector3(20f, 40f, 1f);
        }
        tabs.opened = false;
        PlayerLoop.Frame();
        return tabs;
    }

    /// <summary>
    /// Only the given page's content is active, and its header sprite and title are white while the
    /// others are grey. The shown page sits at z 0, and each other page is pushed back by 10 per
    /// position (10, 20, ...).
    /// </summary>
    static void Shown(UITabPage[] pages, int page)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            Assert.Equal(i == page, pages[i].Content.activeInHierarchy);
            Assert.Equal(i == page ? Color.white : Color.gray, pages[i].Header.GetComponent<UISprite>().color);
            Assert.Equal(i == page ? Color.white : Color.gray, pages[i].Header.TabWidgets[0].color);
            Assert.Equal(i == page ? 0f : 10f * (i + 1), pages[i].transform.localPosition.z);
        }
    }

    [Fact]
    public void TabPanelShowsTheFirstPageAndToggleOpensItWithASlide()
    {
        UITabPanel tabs = Tabs(out UITabPage[] pages);
        // Closed, 130 + 70 = 200 puts the headers' right edge on the clip's right edge.
        Assert.Equal(130f, tabs.transform.localPosition.x);
        // The first page is shown even while the panel is closed.
        Shown(pages, 0);
        tabs.ToggleTabPanel(pages[0].Header.gameObject);
        PlayerLoop.Play(0.7f);
        // Partway through the slide.
        Assert.InRange(tabs.transform.localPosition.x, -140f, 120f);
        PlayerLoop.Play(0.8f);
        // Open, -150 - 50 = -200 puts the content's left edge on the clip's left edge, so the
        // slide covers 280 units.
        Assert.Equal(-150f, tabs.transform.localPosition.x, 3);
        Shown(pages, 0);
        NoException();
    }

    [Fact]
    public void TabPanelSwitchesClosesAndSnapsAfterADrag()
    {
        UITabPanel tabs = Tabs(out UITabPage[] pages);
        tabs.ToggleTabPanel(pages[0].Header.gameObject);
        PlayerLoop.Play(1.5f);
        // Pressing another page's header while open switches pages at once, with no play needed,
        // and keeps the panel open.
        tabs.ToggleTabPanel(pages[1].Header.gameObject);
        Shown(pages, 1);
        // Pressing the shown page's header again closes the panel.
        tabs.ToggleTabPanel(pages[1].Header.gameObject);
        PlayerLoop.Play(1.5f);
        Assert.Equal(130f, tabs.transform.localPosition.x, 3);

        foreach (float drag in new[] { -100f, -200f })
        {
            tabs.SendMessage("OnPress", true);
            tabs.SendMessage("OnDrag", new Vector2(drag, 0f));
            // While pressed, the tabs follow the horizontal drag exactly.
            Assert.Equal(130f + drag, tabs.transform.localPosition.x, 3);
            tabs.SendMessage("OnPress", false);
            PlayerLoop.Play(1f);
            // On release, a drag of 100 of the 280 units snaps back closed, while one of 200 snaps
            // open.
            Assert.Equal(drag == -100f ? 130f : -150f, tabs.transform.localPosition.x, 3);
        }
        NoException();
    }

    /// <summary>
    /// The colour the toggle buttons are expected to take under the pointer.
    /// </summary>
    static readonly Color hover = new Color(0.6f, 1f, 0.2f, 1f);

    [Fact]
    public void ToggleColoredButtonPressTogglesWithColourTweensAndHovers()
    {
        UISprite sprite = Go("Button").AddComponent<UISprite>();
        UIToggleColoredButton button = sprite.gameObject.AddComponent<UIToggleColoredButton>();
        PlayerLoop.Frame();
        button.SendMessage("OnPress", true);
        // Halfway through a 0.2 s colour tween from white to grey.
        PlayerLoop.Play(0.1f);
        Same(Color.Lerp(Color.white, Color.grey, 0.5f), sprite.color);
        PlayerLoop.Play(0.1f);
        // The press checks the button; checked shows grey and unchecked shows white.
        Assert.True(button.IsChecked);
        Assert.Equal(Color.grey, sprite.color);
        button.SendMessage("OnPress", true);
        PlayerLoop.Play(0.2f);
        Assert.False(button.IsChecked);
        Assert.Equal(Color.white, sprite.color);

        // Hover is expected to count only when UICamera.hoveredObject is this button, so it is set
        // before the message.
        UICamera.hoveredObject = button.gameObject;
        button.SendMessage("OnHover", true);
        PlayerLoop.Play(0.2f);
        Same(hover, sprite.color);
        NoException();
    }

    [Fact]
    public void ToggleColoredButtonColoursItsRendererOrLightElseWarnsAndDisables()
    {
        MeshRenderer renderer = Go("Mesh").AddComponent<MeshRenderer>();
        // A material built from shader source, so the button has a renderer colour to tint.
        renderer.material = new Material("Shader \"Diffuse\" {}");
        Light light = Go("Lamp").AddComponent<Light>();
        UIToggleColoredButton[] buttons = new Component[] { renderer, light, Go("Empty").transform }
            .Select(c => c.gameObject.AddComponent<UIToggleColoredButton>()).ToArray();
        PlayerLoop.Frame();
        // Setting IsChecked applies the checked grey at once, with no frames played.
        foreach (UIToggleColoredButton b in buttons) b.IsChecked = true;
        Assert.Equal(Color.grey, renderer.material.color);
        Assert.Equal(Color.grey, light.color);
        // The object with neither a renderer nor a light logs this warning, and its button is
        // disabled.
        Assert.Contains("Warning: Empty has nothing for UIButtonColor to color", log.ToString());
        Assert.False(buttons[2].enabled);

        UICamera.hoveredObject = light.gameObject;
        light.SendMessage("OnHover", true);
        // Pressing while hovered unchecks the light's button. After the 0.2 s tween it is left in
        // the hover colour rather than white.
        light.SendMessage("OnPress", true);
        PlayerLoop.Play(0.2f);
        Same(hover, light.color);
        Assert.False(buttons[1].IsChecked);
        NoException();
    }

    [Fact]
    public void ButtonSpritePressTogglesTheSpriteAndHoverSwapsIt()
    {
        UIButtonSprite check = Go("Check").AddComponent<UIButtonSprite>();
        check.NormalSprite = "off"; check.CheckedSprite = "on";
        check.HoverNormalSprite = "off-hover"; check.HoverCheckedSprite = "on-hover";
        UISprite sprite = Go("Sprite", check).AddComponent<UISprite>();
        PlayerLoop.Frame();
        // Each input is paired with the sprite name it leaves. Hovering shows the hover variant of
        // the current state, a press toggles and shows the plain sprite of the new state, and
        // leaving keeps it.
        var inputs = new[] { ("OnHover", true), ("OnPress", true), ("OnHover", false), ("OnHover", true), ("OnPress", true) };
        Assert.Equal(new[] { "off-hover", "on", "on", "on-hover", "off" },
            inputs.Select(m => { check.SendMessage(m.Item1, m.Item2); return sprite.spriteName; }).ToArray());
        UICamera.hoveredObject = check.gameObject;
        // Re-enabling with the pointer already on the button picks the hovered unchecked sprite
        // without any hover message.
        check.enabled = false;
        check.enabled = true;
        Assert.Equal("off-hover", sprite.spriteName);
        NoException();
    }

    [Fact]
    public void PropertyTweensDriveTheirComponentsProperty()
    {
        UITable table = Go("Table").AddComponent<UITable>();
        GameObject go = Go("Tweened", table);
        Transform next = Go("Next", table).transform;
        next.gameObject.AddComponent<UISprite>();
        Light light = Go("Lamp").AddComponent<Light>();
        UIDropDownListPanel dropDown = go.AddComponent<UIDropDownListPanel>();
        UISprite sprite = go.AddComponent<UISprite>();
        UIPanel panel = go.AddComponent<UIPanel>();
        // Each Begin takes the object that holds the tween, a duration, the component whose
        // property is driven and that property's name. The light's tween lives on the light's own
        // object.
        TweenFloatProperty.Begin(go, 0.2f, dropDown, "Overture");
        TweenColorProperty.Begin(go, 0.2f, sprite, "color");
        TweenColorProperty.Begin(light.gameObject, 0.2f, light, "color");
        TweenVector3Property row = TweenVector3Property.Begin(go, 0.2f, go.transform, "localScale");
        row.to = new Vector3(2f, 2f, 1f);
        // Lets the scale tween make the parent table lay out again as the row grows.
        row.updateTable = true;
        TweenVector4Property.Begin(go, 0.2f, panel, "clipRange");
        PlayerLoop.Play(0.1f);
        // Halfway through: the float, the scale and the clip range are half way from zero to their
        // end values, and the colours half way from white to black.
        Near(0.5f, dropDown.Overture);
        Same(new Color(0.5f, 0.5f, 0.5f, 1f), sprite.color);
        Same(new Color(0.5f, 0.5f, 0.5f, 1f), light.color);
        Near(new Vector3(1f, 1f, 0.5f), go.transform.localScale);
        Same(new Vector4(0.5f, 0.5f, 0.5f, 0.5f), panel.clipRange);
        PlayerLoop.Play(0.1f);
        Assert.Equal(1f, dropDown.Overture);
        Assert.Equal(Color.black, sprite.color);
        Assert.Equal(Color.black, light.color);
        Near(new Vector3(2f, 2f, 1f), go.transform.localScale);
        Near(-2.5f, next.localPosition.y); // the table stacked the grown row
        Assert.Equal(Vector4.one, panel.clipRange);
        NoException();
    }
}
