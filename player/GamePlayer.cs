// The start: a console stand-in of the Unity player. It loads the first scene, runs frames of a fixed
// time, and carries out typed commands (see Run) on the running game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class GamePlayer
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
        PlayerLoop.Reset();
        SceneManager.LoadScene(scene);
        PlayerLoop.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 0.001));
        for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++) PlayerLoop.Frame(FrameTime);
    }

    /// <summary>Carries out one command line; false once the game should stop.</summary>
    public bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "tap":
                Tap(string.Join(" ", words.Skip(1)));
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
        return !PlayerLoop.QuitRequested;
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

    private static void Settle()
    {
        do PlayerLoop.Frame(FrameTime); while (Input.UnprocessedEvents > 0 && !PlayerLoop.QuitRequested);
    }

    /// <summary>The active object at a path that starts with a root's name.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        foreach (GameObject root in PlayerLoop.Roots())
        {
            if (root.name != parts[0] || !root.activeInHierarchy) continue;
            Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    /// <summary>The scene name and every active Text as "path: text".</summary>
    public string Show()
    {
        StringWriter w = new StringWriter();
        w.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (GameObject root in PlayerLoop.Roots()) ShowTexts(root.transform, root.name, w);
        return w.ToString();
    }

    private static void ShowTexts(Transform t, string path, TextWriter w)
    {
        if (!t.gameObject.activeInHierarchy) return;
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled) w.WriteLine(path + ": " + text.text);
        foreach (Transform child in t) ShowTexts(child, path + "/" + child.name, w);
    }
}
