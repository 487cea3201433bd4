// The start: does the host's (Unity's) part for the app's scripts. It builds the app's scene, then reads commands,
// one a line on standard input, plays frames and turns them into a player's input (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The data folder defaults to CoverageZones under the user's local application data, and
        // --data replaces it before Start runs.
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CoverageZones");
        // Arguments are read as flag and value pairs, so a last word without a value is ignored
        // and an unknown flag takes the next word as its value: with "--x --data d" the pair is
        // (--x, --data), d is left over, and the default folder stays.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--server") SatellitesListManager.rootUrl = args[i + 1];
        }
        // The scene has to exist before any command, since Find and the handlers work on the
        // objects Start builds.
        Start(data);
        // Commands run one at a time until standard input ends, when ReadLine gives null.
        for (string line; (line = Console.ReadLine()) != null;) Run(line);
    }

    /// <summary>Sets the paths, as a player build has them, and builds the scene.</summary>
    public static void Start(string dataPath)
    {
        // The folder is made first so that code writing under persistentDataPath finds it.
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        AppScene.Build();
    }

    /// <summary>An object by name, or by a path of names from the top or from any object's name; an active one
    /// first, inactive ones too.</summary>
    public static GameObject Find(string name)
    {
        // A name such as "Panel/Button" is split into steps. The first step may match an object at
        // any depth, inactive ones included. Each later step is taken with FindChild from that
        // match, and a candidate is dropped where a step finds nothing.
        string[] path = name.Split('/');
        GameObject[] found = PlayerLoop.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Transform>(true))
            .Where(t => t.name == path[0])
            .Select(t => { for (int i = 1; t != null && i < path.Length; i++) t = t.FindChild(path[i]); return t; })
            .Where(t => t != null).Select(t => t.gameObject).ToArray();
        // Among all matches the first active one wins, then the first of any kind; with no match
        // the result is null.
        return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under every locale. Text that is not a number
    /// throws, and Run catches and logs that.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command line.</summary>
    public static void Run(string line)
    {
        // Repeated spaces give no empty words, so a blank line or spaces alone do nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // The pointer is read before the command runs. A mouse line therefore moves it only for
        // later lines, and drag, pinch and pan use the position set by an earlier line.
        Vector3 mouse = Input.mousePosition;
        UICamera.currentTouch.pos = mouse;
        // Only these commands name an object. A name that Find cannot resolve prints Not found and
        // skips the command, while other commands get a null object.
        GameObject go = w.Length > 1 && new[] { "click", "press", "release", "hover", "call", "show" }.Contains(w[0]) ? Find(w[1]) : null;
        if (go == null && w.Length > 1 && new[] { "click", "press", "release", "hover", "call", "show" }.Contains(w[0]))
        {
            Console.WriteLine("Not found: " + w[1]);
            return;
        }
        // An exception from a command, such as a bad number or a missing word, is logged and the
        // next line still runs.
        try { Command(w, go, mouse, line); }
        catch (Exception e) { Debug.LogException(e); }
    }

    static void Command(string[] w, GameObject go, Vector3 mouse, string line)
    {
        // A one-word line other than gui falls to the default case, so "click" alone prints
        // Unknown command; a case whose guard fails, such as "hover Panel", ends there too.
        switch (w.Length > 1 || w[0] == "gui" ? w[0] : string.Empty)
        {
            case "wait": PlayerLoop.Play(F(w[1])); break;
            case "click":
                // A click is played as press, release, then click, with the object marked as
                // hovered first, as a real tap on it would be seen.
                UICamera.hoveredObject = go;
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                break;
            case "press": go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver); break;
            case "release": go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver); break;
            case "hover" when w.Length > 2:
                // Any third word other than on counts as leaving the object and clears the hovered
                // object.
                UICamera.hoveredObject = w[2] == "on" ? go : null;
                go.SendMessage("OnHover", w[2] == "on", SendMessageOptions.DontRequireReceiver);
                break;
            case "call" when w.Length > 2:
                // The optional fourth word is tried as a bool, then as a float, else kept as text:
                // "call Slider Set 0.5" sends the float 0.5, "true" sends true, and with three
                // words the message gets null.
                object arg = w.Length < 4 ? null : bool.TryParse(w[3], out bool b) ? b
                    : float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (object)w[3];
                go.SendMessage(w[2], arg);
                break;
            case "mouse" when w.Length > 2:
                Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0f);
                // A fourth word of down holds button 0 and any other word releases it; without one
                // the button keeps its state.
                if (w.Length > 3) Input.SetMouseButton(0, w[3] == "down");
                break;
            case "drag" when w.Length > 2: FingerGestures.RaiseDragMove(mouse, new Vector2(F(w[1]), F(w[2]))); break;
            // Both finger positions given are the pointer position.
            case "pinch": FingerGestures.RaisePinchMove(mouse, mouse, F(w[1])); break;
            case "pan" when w.Length > 2: FingerGestures.RaiseTwoFingerDragMove(mouse, new Vector2(F(w[1]), F(w[2]))); break;
            // Sizes go through F and an int cast, so "screen 800.9 600" sets a width of 800.
            case "screen" when w.Length > 2: Screen.width = (int)F(w[1]); Screen.height = (int)F(w[2]); break;
            case "show": Show(go.transform, 0); break;
            // gui is the only command that works without a second word; it prints the labels kept
            // in GUILayout.labels.
            case "gui": foreach (string label in GUILayout.labels) Console.WriteLine(label); break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
    }

    /// <summary>
    /// Up to two decimals with trailing zeros dropped, in invariant culture: 1.5 prints as 1.5 and
    /// 2 as 2.
    /// </summary>
    static string V(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

    /// <summary>Prints the subtree, an object a line.</summary>
    static void Show(Transform t, int depth)
    {
        GameObject go = t.gameObject;
        // Each level indents two spaces. The state is activeInHierarchy, so a child of an inactive
        // parent reads inactive.
        string s = new string(' ', depth * 2) + go.name + (go.activeInHierarchy ? " active" : " inactive")
            + " pos=" + V(t.localPosition) + " scale=" + V(t.localScale);
        // Newlines are escaped so that each object stays on one output line.
        if (go.GetComponent<UILabel>() is UILabel label) s += " text=\"" + label.text.Replace("\n", "\\n") + "\"";
        if (go.GetComponent<UISprite>() is UISprite sprite) s += " sprite=" + sprite.spriteName;
        // UISprite and UILabel derive from UIWidget, so sprites and labels also get a color entry.
        if (go.GetComponent<UIWidget>() is UIWidget widget) s += " color=" + widget.color;
        if (go.GetComponent<TextMesh>() is TextMesh text) s += " text=\"" + text.text + "\"";
        if (go.renderer != null)
        {
            s += " renderer=" + (go.renderer.enabled ? "on" : "off") + " materials=[";
            // Null material slots are skipped. Each texture shows as width by height, or none when
            // empty, and float values use invariant culture.
            s += string.Join(", ", go.renderer.sharedMaterials.Where(m => m != null).Select(m => m.name
                + string.Concat(m.textures.Select(x => " " + x.Key + "=" + (x.Value == null ? "none" : x.Value.width + "x" + x.Value.height)))
                + string.Concat(m.floats.Select(x => " " + x.Key + "=" + x.Value.ToString(CultureInfo.InvariantCulture))))) + "]";
        }
        if (go.camera is Camera c) s += string.Format(CultureInfo.InvariantCulture, " rect=({0:0.####}, {1:0.####}, {2:0.####}, {3:0.####})", c.rect.x, c.rect.y, c.rect.width, c.rect.height);
        // A light reads on only when it is enabled and its object is active in the hierarchy.
        if (go.light != null) s += " light=" + (go.light.enabled && go.activeInHierarchy ? "on" : "off");
        Console.WriteLine(s);
        // Children are visited depth first, in order, inactive ones included.
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
