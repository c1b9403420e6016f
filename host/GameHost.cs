// The start: does the engine host's part for the game and no more. It builds the scene objects
// that MainMono's fields and the game's lookups need, adds MainMono as the scene would, runs
// frames through the engine stand-in and reads commands from standard input.
using System;
using System.Linq;
using System.Globalization;
using System.Text;
using proEscapeMasters;
using UnityEngine;
using UnityEngine.UI;

public static class GameHost
{
    public static void Main()
    {
        // Set to UTF-8 so that characters outside ASCII in printed text come out the same,
        // whatever the console's default encoding is.
        Console.OutputEncoding = Encoding.UTF8;
        SetUpScene();
        // One frame before the first prompt sends Start to MainMono and to any other behaviour in
        // the scene, so the game's own setup is finished before commands arrive.
        EngineLoop.RunFrame();
        Console.WriteLine("commands: click <path> | type <path> <text> | key <KeyCode> | mouse <button> <x> <y> [frames] | wait <seconds> | show | quit");
        string line;
        // Ends at the end of input, when ReadLine gives null, or on a line that reads quit once
        // trimmed; every other line goes to Execute, blank ones included.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Execute(line);
    }

    /// <summary>The scene as the engine would load it, with MainMono added; its Start runs in the first frame.</summary>
    public static MainMono SetUpScene()
    {
        // The MainCamera tag is what Camera.main looks for, and CameraHandle takes its camera from
        // Camera.main in SetCom.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        // Created with no components and not kept in a variable, so all it adds is a named object
        // in the scene.
        new GameObject("DirectionalLight1");

        // Sized to Screen.width by Screen.height, which are 720 and 1280 here.
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // The two children are named after the panelLevel members Normal and Tips, and each
        // carries FitSafeArea.
        foreach (var layer in new[] { "Normal", "Tips" })
        {
            var go = new GameObject(layer, typeof(RectTransform), typeof(FitSafeArea));
            // Passing false keeps the child's local position, rotation and scale rather than its
            // world placement under the new parent.
            go.transform.SetParent(canvas.transform, false);
        }

        // Missing art: the colour handler builds a sprite from each palette's wall texture.
        foreach (var path in CommonHandle.m_strsPath)
            Resources.Register(path + "Wall", new Texture2D(4, 4));

        var audio = new GameObject("Audio");
        // MainMono is added and its fields are filled before any frame runs, so its Start, sent in
        // the first RunFrame, finds every field below already set.
        var main = new GameObject("MainMono").AddComponent<MainMono>();
        main.m_tranCanvas = canvas.transform;
        main.m_tranEffectGroup = new GameObject("EffectGroup").transform;
        main.m_matBrush = new Material();
        main.m_texOrigin = new Texture2D(512, 512);
        main.m_texOffset = new Texture2D(512, 512);
        main.m_renGet = new RenderTexture(512, 512, 24);
        main.m_renWin = new RenderTexture(512, 512, 24);
        // All five AudioSources sit on the one Audio object, and each field gets its own
        // component.
        main.m_auBG = audio.AddComponent<AudioSource>();
        main.m_auFront = audio.AddComponent<AudioSource>();
        main.m_auFront2 = audio.AddComponent<AudioSource>();
        main.m_auFront3 = audio.AddComponent<AudioSource>();
        main.m_auFrontLoop = audio.AddComponent<AudioSource>();
        main.defaultHouseBgColor = CommonHandle.m_colsCameraBg;
        // Main ignores the return value; it gives other callers direct access to MainMono.
        return main;
    }

    /// <summary>Runs one command line; what it shows goes to standard output.</summary>
    public static void Execute(string line)
    {
        // Empty entries are dropped, so a run of spaces counts as one: "type a  b" and "type a b"
        // are the same command, and text after the path is joined back with single spaces.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            // Each case guards its word count, and key also guards its parse; a line that fails
            // its guard falls to default, so "click" with no path is reported as unknown.
            case "click" when words.Length == 2:
                Click(words[1]);
                // One frame runs after the handler, so anything it starts is processed before the
                // next command.
                EngineLoop.RunFrame();
                break;
            case "type" when words.Length >= 2:
                var field = FindOnScreen(words[1])?.GetComponents<InputField>().FirstOrDefault();
                // No frame runs after typing, and with no text after the path the field is
                // emptied.
                if (field == null) Console.WriteLine("no input field at " + words[1]);
                else field.text = words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : "";
                break;
            // Enum.TryParse also takes a number, so "key 113" works like "key Q". The key is held
            // for exactly one frame, so GetKeyDown is true during that frame, and it is released
            // afterwards.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Input.SetKey(key, true);
                EngineLoop.RunFrame();
                Input.SetKey(key, false);
                break;
            case "mouse" when words.Length >= 4:
                // int.Parse and float.Parse throw FormatException on words that are not numbers.
                // For example, "mouse 0 100 200 3" holds button 0 at (100, 200) for three frames,
                // then releases it and runs a fourth frame in which GetMouseButtonUp is true.
                int button = int.Parse(words[1]), frames = words.Length > 4 ? int.Parse(words[4]) : 1;
                // InvariantCulture makes "12.5" parse with a dot as the decimal mark under any
                // system locale.
                var at = new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0);
                Input.SetMouse(button, true, at);
                for (int i = 0; i < frames; i++) EngineLoop.RunFrame();
                Input.SetMouse(button, false, at);
                EngineLoop.RunFrame();
                break;
            case "wait" when words.Length == 2:
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("unknown command: " + line.Trim());
                break;
        }
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds times targetFrameRate, rounded: 0.5 s at 60 gives 30 frames,
        // while 0.005 s gives none, and a targetFrameRate of zero or below also gives none.
        int frames = (int)Math.Round(seconds * Application.targetFrameRate);
        for (int i = 0; i < frames; i++) EngineLoop.RunFrame();
    }

    /// <summary>Clicks the Button, or flips the Toggle, of the first active object whose path ends with the given one.</summary>
    public static void Click(string path)
    {
        var go = FindOnScreen(path);
        // Only a Button or a Toggle counts, and other Selectable components on the object are
        // skipped; a missing object also gives null through ?..
        var target = go?.GetComponents<Selectable>().FirstOrDefault(s => s is Button || s is Toggle);
        // A target that is not interactable, or whose component is disabled, is only reported; a
        // Button's onClick is invoked directly, not through pointer events.
        if (target == null)
            Console.WriteLine("nothing to click at " + path);
        else if (!target.interactable || !target.enabled)
            Console.WriteLine(path + " cannot be clicked now");
        else if (target is Button b)
            b.onClick.Invoke();
        else
            ((Toggle)target).isOn = !((Toggle)target).isOn;
    }

    public static GameObject FindOnScreen(string path)
    {
        // Objects come parents first, with roots in the order they were added, so when several
        // objects match, the first in that order wins.
        foreach (var go in EngineLoop.SceneObjects())
        {
            string full = PathOf(go.transform);
            // Matching the suffix after a slash compares whole names only, so "Tips" matches
            // Canvas/Tips but not Canvas/MyTips; inactive objects are passed over.
            if (go.activeInHierarchy && (full == path || full.EndsWith("/" + path))) return go;
        }
        return null;
    }

    /// <summary>
    /// Builds the path from the root down, with names joined by slashes, for example Canvas/Normal.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The active objects under the Canvas, indented, with their text, toggle state and whether a button can be clicked.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        var canvas = GameObject.Find("Canvas");
        // With no object named Canvas, the result is an empty string.
        if (canvas != null) Describe(canvas.transform, 0, sb);
        return sb.ToString();
    }

    static void Describe(Transform t, int depth, StringBuilder sb)
    {
        var go = t.gameObject;
        // Indents two spaces for each level below the Canvas.
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (var c in go.GetComponents<Component>())
        {
            // Empty texts are left out.
            if (c is Text text && text.text != "") sb.Append(" \"").Append(text.text).Append('"');
            if (c is Toggle toggle) sb.Append(toggle.isOn ? " [on]" : " [off]");
            // Uses the same interactable-and-enabled test as Click.
            if (c is Button button) sb.Append(button.interactable && button.enabled ? " [button]" : " [button, disabled]");
        }
        sb.AppendLine();
        // Children whose own active flag is off are skipped along with their whole subtree; the
        // Canvas itself is described even when it is inactive.
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Describe(child, depth + 1, sb);
    }
}
