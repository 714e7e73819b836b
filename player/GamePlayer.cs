// The start: a console stand-in of the Unity player. It loads the first scene, runs frames of a fixed
// time, and carries out typed commands (see Run) on the running game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed partial class GamePlayer
{
    public const float FrameTime = 1f / 30f;

    private readonly TextWriter output;

    public GamePlayer(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Loads the first scene, as the Unity player does at launch.</summary>
    public void Start(string scene = "StartGame")
    {
        // The game's scripts are loaded before the first scene, as the Unity player loads them.
        RuntimeHelpers.RunModuleConstructor(typeof(DataCenter).Module.ModuleHandle);
        PlayerLoop.Reset();
        SceneManager.LoadScene(scene);
        Step();
    }

    public void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001));
        for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++) Step();
    }

    // The scene on screen since the last frame, its Texts as it came, and the scenes that came and went
    // since the last show (a loading scene may last a frame or two): "name: path: text" as last drawn.
    private string scene = "";
    private List<KeyValuePair<string, Text>> sceneTexts = new List<KeyValuePair<string, Text>>();
    private readonly List<string> passed = new List<string>();
    private bool shownSinceChange = true;

    /// <summary>One frame, noting the scenes that come and go.</summary>
    private void Step()
    {
        PlayerLoop.Frame(FrameTime);
        string now = SceneManager.GetActiveScene().name;
        if (now == scene) return;
        if (!shownSinceChange)
            foreach (KeyValuePair<string, Text> t in sceneTexts) passed.Add(scene + ": " + t.Key + ": " + t.Value.text);
        scene = now;
        shownSinceChange = false;
        sceneTexts = new List<KeyValuePair<string, Text>>();
        Walk((path, t) =>
        {
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled) sceneTexts.Add(new KeyValuePair<string, Text>(path, text));
        });
    }

    /// <summary>Carries out one command line; false once the game should stop.</summary>
    public bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "tap":
                if (!TapCell(words)) Tap(string.Join(" ", words.Skip(1)));
                break;
            case "swipe":
                Swipe(words);
                break;
            case "drag":
                Drag(words);
                break;
            case "pause":
            case "resume":
                PlayerLoop.Pause(words[0] == "pause");
                Step();
                break;
            case "key":
                if (words.Length > 1 && words[1] == "escape") Input.SimulateKeyPress(KeyCode.Escape);
                Settle();
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "show":
                output.Write(Show());
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
        if (!PlayerLoop.QuitRequested) return true;
        output.WriteLine("the game quit");
        return false;
    }

    /// <summary>A finger on the active object at a scene path: a Button's click, a Toggle's switch, else touch down and up on it.</summary>
    public void Tap(string path)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            output.WriteLine("no active object at " + path);
            return;
        }
        Button button = target.GetComponent<Button>();
        Toggle toggle = target.GetComponent<Toggle>();
        if (button != null && button.enabled) button.onClick.Invoke();
        else if (toggle != null && toggle.enabled) toggle.isOn = !toggle.isOn;
        else
        {
            Camera cam = Camera.main;
            Vector3 p = cam != null ? cam.WorldToScreenPoint(target.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            EventSystem.SetRaycastHits(target);
            Input.SimulatePointerDown(new Vector2(p.x, p.y));
            Input.SimulatePointerUp(new Vector2(p.x, p.y));
        }
        Settle();
    }

    /// <summary>"drag X1 Y1 X2 Y2": a finger down at screen point (x1, y1), moved to (x2, y2), lifted, over no object.</summary>
    private void Drag(string[] words)
    {
        float[] p = new float[4];
        if (words.Length != 5 || !words.Skip(1).Select((x, k) => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out p[k])).All(ok => ok))
        {
            output.WriteLine("usage: drag X1 Y1 X2 Y2");
            return;
        }
        EventSystem.SetRaycastHits();
        Input.SimulatePointerDown(new Vector2(p[0], p[1]));
        Input.SimulatePointerMove(new Vector2(p[2], p[3]));
        Input.SimulatePointerUp(new Vector2(p[2], p[3]));
        Settle();
    }

    private void Settle()
    {
        do Step(); while (Input.UnprocessedEvents > 0 && !PlayerLoop.QuitRequested);
    }

    /// <summary>The active object at a path that starts with a root's name; "name[k]" is the k-th (from 0)
    /// of the objects of that name side by side, as show writes them.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        foreach (GameObject root in PlayerLoop.Roots())
        {
            if (RootName(root) != parts[0] && root.name != parts[0] || !root.activeInHierarchy) continue;
            Transform t = root.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
                t = t.Cast<Transform>().FirstOrDefault(c => ChildName(c) == parts[i] || c.name == parts[i]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    private static string Indexed(string name, IEnumerable<GameObject> sameLevel, GameObject me)
    {
        GameObject[] same = sameLevel.Where(g => g.name == name).ToArray();
        return same.Length < 2 ? name : name + "[" + Array.IndexOf(same, me) + "]";
    }

    private static string RootName(GameObject root)
    {
        return Indexed(root.name, PlayerLoop.Roots(), root);
    }

    private static string ChildName(Transform t)
    {
        return Indexed(t.name, t.parent.Cast<Transform>().Select(c => c.gameObject), t.gameObject);
    }

    /// <summary>The scene name; every active Text as "path: text" and Button as "path: [button]"; "fade" while
    /// the screen fades; on the level map each entry; then the scenes passed since the last show.</summary>
    public string Show()
    {
        StringWriter w = new StringWriter();
        w.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        Walk((path, t) =>
        {
            Text text = t.GetComponent<Text>();
            if (text != null && text.enabled) w.WriteLine(path + ": " + text.text);
            Button button = t.GetComponent<Button>();
            if (button != null && button.enabled) w.WriteLine(path + ": [button]");
        });
        Camera cam = Camera.main;
        if (cam != null && cam.GetComponent<FadeScreenManager>() != null) w.WriteLine("fade");
        ShowMap(w);
        ShowBoard(w);
        foreach (string line in passed) w.WriteLine("passed " + line);
        passed.Clear();
        shownSinceChange = true;
        return w.ToString();
    }

    /// <summary>Visits every active object of the scene with its path, as show writes it.</summary>
    private static void Walk(Action<string, Transform> visit)
    {
        foreach (GameObject root in PlayerLoop.Roots()) Walk(root.transform, RootName(root), visit);
    }

    private static void Walk(Transform t, string path, Action<string, Transform> visit)
    {
        if (!t.gameObject.activeInHierarchy) return;
        visit(path, t);
        foreach (Transform child in t) Walk(child, path + "/" + ChildName(child), visit);
    }

    /// <summary>The level map's entries, one a line: "map: level N: portal" (the level to play next),
    /// "open, K stars" or "locked"; then "camera: x X", the map camera's x.</summary>
    private static void ShowMap(TextWriter w)
    {
        MapRootManager map = MapRootManager.Instance;
        Transform levels = map == null ? null : map.transform.Cast<Transform>().Select(c => c.Find("LayerNear/level")).FirstOrDefault(l => l != null);
        if (levels == null) return;
        Transform[] entries = levels.Cast<Transform>().Where(e => e.gameObject != map.CurrentActiveLevelPortal).ToArray();
        for (int i = 0; i < entries.Length; i++)
        {
            Transform entry = entries[i];
            SpriteRenderer sr = entry.GetComponent<SpriteRenderer>();
            int stars = entry.Cast<Transform>().SelectMany(c => c.Cast<Transform>()).Count(s => s.name.StartsWith("star") && s.gameObject.activeSelf);
            string state = !entry.gameObject.activeSelf ? "portal" : sr != null && sr.sprite != null && sr.sprite == map.levelUnlock ? "open, " + stars + " stars" : "locked";
            w.WriteLine("map: level " + (map.StartLevel + i) + ": " + state);
        }
        if (MoveCamera.Instance != null) w.WriteLine("camera: x " + MoveCamera.Instance.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture));
    }
}
