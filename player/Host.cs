/*
 * Drives the headless game from typed commands. Start builds the scene and runs one frame; then
 * Execute splits each line into words, with quoted phrases kept whole, and dispatches on the first
 * word. Tap, hold, swipe and drag become finger down, move and up calls on finger 0, with a frame
 * after each. Time only advances through Frame, which steps the engine by a fixed 1/30 s and,
 * while Paced, sleeps until the wall clock catches up with the summed game time. Screen lists the
 * visible texts by projected position, top row first, then adds the scene's own description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part for the headless game: runs frames at a steady rate, turns typed
/// commands into touches for the FingerGestures stand-in and prints the texts on screen.
/// Screen coordinates are Unity's: pixels, origin at the bottom left.
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 30f;
    public const float HoldTime = 2f;

    /// <summary>
    /// When set, frames are paced to the wall clock, so that network waits and game timers agree.
    /// </summary>
    public bool Paced = true;

    private TextWriter mOut;
    private Stopwatch mClock = new Stopwatch();
    /// <summary>
    /// Game time summed from fixed steps, compared with mClock to decide how long Frame sleeps.
    /// </summary>
    private double mGameSeconds;

    public Host(TextWriter output)
    {
        mOut = output;
    }

    /// <summary>
    /// Builds scene 0 and lets it run its first frame.
    /// </summary>
    public void Start()
    {
        Engine.LevelLoader = StartupScene.Load;
        StartupScene.Build();
        mClock.Start();
        Frame();
    }

    public void Frame()
    {
        Engine.Frame(FrameTime);
        mGameSeconds += FrameTime;
        if (Paced)
        {
            // Example: after 30 frames game time is 1.0 s; if 0.4 s of wall time has passed, Frame
            // sleeps 0.6 s. When the game is behind, no sleep happens.
            double ahead = mGameSeconds - mClock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }
    }

    public void Wait(float seconds)
    {
        // Runs about seconds/FrameTime frames, so 0.5 s gives roughly 15 (the float sum can add
        // one). Zero or a negative time runs none.
        for (float t = 0f; t < seconds; t += FrameTime)
        {
            Frame();
        }
    }

    /// <summary>
    /// Runs one command; false once the game has quit.
    /// </summary>
    public bool Execute(string line)
    {
        List<string> words = Split(line);
        // Blank lines and lines whose first word starts with # are skipped and count as still
        // running.
        if (words.Count == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            return Run(words);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException)
        {
            mOut.WriteLine(e.Message);
            return true;
        }
    }

    private bool Run(List<string> words)
    {
        switch (words[0])
        {
            case "screen":
                mOut.Write(Screen());
                break;
            case "wait":
                Wait(Number(words[1]));
                break;
            case "tap":
                // Down and up at the same point. "tap 100 200" uses coordinates; "tap Play" looks
                // up on-screen text.
                Touch(At(words, 1), At(words, 1), 0.1f);
                break;
            case "hold":
                Touch(At(words, 1), At(words, 1), HoldTime);
                break;
            case "swipe":
                // words[1] is the direction; optional x y in words 2 and 3 give the start, else
                // the screen centre. The length is a third of the screen width, e.g. 320 px on a
                // 960 px screen, even for up and down.
                Vector2 from = words.Count > 3 ? new Vector2(Number(words[2]), Number(words[3])) : new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
                Touch(from, from + Direction(words[1]) * (UnityEngine.Screen.width / 3f), 0.15f);
                break;
            case "drag":
                Touch(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), 0.6f);
                break;
            case "pause":
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                break;
            case "quit":
                Engine.Quit();
                return false;
            default:
                mOut.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Finger down at one point, moving to the other over the given time, then up.
    /// </summary>
    public void Touch(Vector2 from, Vector2 to, float seconds)
    {
        FingerGestures.FingerDown(0, from);
        Frame();
        // Example: 0.1 s gives 3 moves and HoldTime gives 60. Each move lerps a further step, so
        // the last one lands exactly on to.
        int steps = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
        for (int i = 1; i <= steps; i++)
        {
            FingerGestures.FingerMove(0, Vector2.Lerp(from, to, (float)i / steps));
            Frame();
        }
        FingerGestures.FingerUp(0, to);
        // Half a second of frames after the finger lifts.
        Wait(0.5f);
    }

    /// <summary>
    /// Every active, visible text with its screen position, top to bottom.
    /// </summary>
    public string Screen()
    {
        List<KeyValuePair<Vector3, string>> texts = new List<KeyValuePair<Vector3, string>>();
        foreach (TextMesh mesh in VisibleTexts())
        {
            // Newlines become " / " so each text prints on one line.
            texts.Add(new KeyValuePair<Vector3, string>(ScreenPoint(mesh), mesh.text.Replace("\n", " / ")));
        }
        // Higher y first, since Unity's y grows upward. Equal y sorts left to right.
        texts.Sort((a, b) => a.Key.y != b.Key.y ? b.Key.y.CompareTo(a.Key.y) : a.Key.x.CompareTo(b.Key.x));
        StringWriter screen = new StringWriter();
        foreach (KeyValuePair<Vector3, string> text in texts)
        {
            screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0}) {2}", text.Key.x, text.Key.y, text.Value));
        }
        StartupScene.Describe(screen);
        return screen.ToString();
    }

    private static IEnumerable<TextMesh> VisibleTexts()
    {
        foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
        {
            Renderer renderer = mesh.GetComponent<Renderer>();
            // A mesh without a Renderer still counts as visible. Empty, inactive or
            // disabled-renderer texts are left out.
            if (!string.IsNullOrEmpty(mesh.text) && mesh.gameObject.activeInHierarchy && (renderer == null || renderer.enabled))
            {
                yield return mesh;
            }
        }
    }

    /// <summary>
    /// The text's centre; scrolling text is longer than the magnet it scrolls on, so the magnet's.
    /// </summary>
    private static Vector3 ScreenPoint(TextMesh mesh)
    {
        Renderer renderer = mesh.GetComponent<Renderer>();
        Vector3 world = renderer != null ? renderer.bounds.center : mesh.transform.position;
        MagnetFadeTextContents scrolling = mesh.GetComponent<MagnetFadeTextContents>();
        if (scrolling != null && scrolling.ParentMagnet != null)
        {
            world = scrolling.ParentMagnet.transform.position;
        }
        return Camera.main.WorldToScreenPoint(world);
    }

    private Vector2 At(List<string> words, int index)
    {
        // Two words from index on are read as x y. A single word, even a number, is a text search.
        if (words.Count > index + 1)
        {
            return new Vector2(Number(words[index]), Number(words[index + 1]));
        }
        // Case-insensitive substring match with runs of whitespace collapsed. The first match in
        // FindObjectsOfType order wins.
        string wanted = Regex.Replace(words[index], "\\s+", " ").ToLowerInvariant();
        foreach (TextMesh mesh in VisibleTexts())
        {
            if (Regex.Replace(mesh.text, "\\s+", " ").ToLowerInvariant().Contains(wanted))
            {
                return ScreenPoint(mesh);
            }
        }
        throw new ArgumentException("no text on screen matches \"" + words[index] + "\"");
    }

    private static Vector2 Direction(string name)
    {
        switch (name)
        {
            case "left": return new Vector2(-1f, 0f);
            case "right": return new Vector2(1f, 0f);
            case "up": return new Vector2(0f, 1f);
            // Any name other than left, right or up, "down" included, points down.
            default: return new Vector2(0f, -1f);
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        // A quoted run becomes one word without its quotes, e.g. tap "New Game"; otherwise words
        // are runs of non-space.
        foreach (Match match in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
        {
            words.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
        }
        return words;
    }
}
