using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// A player at the start: a fresh data folder (or a saved game in it), scene 0 built by the
/// program's host, frames run unpaced, touches typed as the program takes them.
/// </summary>
class Play
{
    public Host Host;
    StringWriter mOut = new StringWriter();
    List<string> mGuessed = new List<string>();

    public Play(PlayerData saved = null)
    {
        Release();
        World.Fresh();
        if (saved != null)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using (TextWriter w = new StreamWriter(Path.Combine(Application.persistentDataPath, "PlayerData.xml")))
            {
                new XmlSerializer(typeof(PlayerData)).Serialize(w, saved);
            }
        }
        Host = new Host(mOut) { Paced = false };
        Host.Start();
    }

    /// <summary>
    /// The input stand-in keeps its recognizers across the engine's reset, so a game's are let go,
    /// as its objects' OnDisable would, before another test or game starts.
    /// </summary>
    public static void Release()
    {
        foreach (Behaviour b in UnityEngine.Object.FindObjectsOfType(typeof(GestureRecognizer)))
        {
            b.enabled = false;
        }
        foreach (Behaviour b in UnityEngine.Object.FindObjectsOfType(typeof(FingerEventDetector)))
        {
            b.enabled = false;
        }
    }

    /// <summary>
    /// A game saved at the given chapter and resource (1-based, as the save counts them), with
    /// no puzzle under way.
    /// </summary>
    public static PlayerData Saved(int chapter, int resource, int coins = 20)
    {
        PlayerData d = new PlayerData();
        d.GameVersion = StartupScene.GameVersion;
        d.DataVersion = 1;
        d.Plid = "0123456789abcdef0123456789abcdef";
        PlayerData.PlayerProgress p = d.PProgress;
        p.LastPlayTime = DateTime.Now;
        p.HeartsLeft = 5;
        p.BankBalance = coins;
        p.FurthestChapterReached = p.CurrentChapter = p.FurthestChapterViewed = chapter;
        p.FurthestPuzzleReached = 4;
        p.CurrentChapterResource = resource;
        return d;
    }

    /// <summary>
    /// The game as the last run saved it.
    /// </summary>
    public PlayerData SavedGame()
    {
        using (TextReader r = new StreamReader(Path.Combine(Application.persistentDataPath, "PlayerData.xml")))
        {
            return (PlayerData)new XmlSerializer(typeof(PlayerData)).Deserialize(r);
        }
    }

    /// <summary>
    /// Chapter 1's plain puzzle, "Buried Gold" (Hidden Treasure), through the menu paper.
    /// </summary>
    public static Play AtBuriedGold(int coins = 20)
    {
        return At(Saved(1, 9, coins));
    }

    /// <summary>
    /// A saved game started. A word's automatic clue is of a random kind, and an image, with no
    /// image stand-in running, fails to load and turns the freezer to the clue list; so the game
    /// is started again until no word's is an image.
    /// </summary>
    public static Play At(PlayerData saved)
    {
        Play play;
        do
        {
            play = new Play(saved);
            play.Start();
        } while (Array.Exists(PhraseObject.ActivePhrase.Words, w => w.PermittedType(0) == HintType.WORD_IMAGE_SEARCH));
        return play;
    }

    /// <summary>
    /// What the start's "screen" command prints.
    /// </summary>
    public string Screen()
    {
        return Host.Screen();
    }

    /// <summary>
    /// One command; a tap at a text that is not on screen fails the test.
    /// </summary>
    public void Do(string command)
    {
        mOut.GetStringBuilder().Clear();
        Host.Execute(command);
        Assert.True(mOut.ToString().Length == 0, mOut + Screen());
    }

    public void Wait(float seconds)
    {
        Host.Wait(seconds);
    }

    /// <summary>
    /// Rolls out the menu paper into the saved place or the first story panel.
    /// </summary>
    public void Start()
    {
        Wait(6);
        Do("tap 480 320");
        Wait(8);
    }

    /// <summary>
    /// The texts on screen, without their positions.
    /// </summary>
    public List<string> Texts()
    {
        List<string> texts = new List<string>();
        foreach (Match m in Regex.Matches(Screen(), @"^\([^,]*, [^)]*\) (.*)$", RegexOptions.Multiline))
        {
            texts.Add(m.Groups[1].Value.TrimEnd('\r'));
        }
        return texts;
    }

    /// <summary>
    /// The phrase's blanks on the fridge's bottom row (a clue's text can show "?" too).
    /// </summary>
    public int Blanks { get { return Regex.Matches(Screen(), @"^\(\d+, (\d\d|1[01]\d)\) \?\r?$", RegexOptions.Multiline).Count; } }

    public int Hearts { get { return HeartManager.PersistentHeartCount; } }
    public int CluePower { get { return HeartManager.Clues.CurPower; } }
    public int Coins { get { return BankManager.MoneyBalance; } }

    /// <summary>
    /// Where the screen shows a text (the whole line), or fails the test.
    /// </summary>
    public string At(string text, int below = 10000)
    {
        foreach (Match m in Regex.Matches(Screen(), @"^\((-?\d+), (-?\d+)\) " + Regex.Escape(text) + "$", RegexOptions.Multiline))
        {
            if (int.Parse(m.Groups[2].Value) < below)
            {
                return m.Groups[1].Value + " " + m.Groups[2].Value;
            }
        }
        Assert.Fail("no \"" + text + "\" on screen\n" + Screen());
        return null;
    }

    /// <summary>
    /// A tap at the text the screen shows, then time for the game to answer.
    /// </summary>
    public void Tap(string text, int below = 10000)
    {
        Do("tap " + At(text, below));
        Wait(3);
    }

    /// <summary>
    /// The screen height of a text.
    /// </summary>
    public float Height(string text)
    {
        return float.Parse(At(text).Split(' ')[1], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Holds a freezer candidate until the guess is taken: a blank filled or a heart lost.
    /// </summary>
    public void Guess(string word)
    {
        mGuessed.Add(word);
        Do("hold " + At(word));
        Wait(5);
    }

    /// <summary>
    /// Opens the clue list and buys the first clue of the given types that it offers; its name.
    /// The notice is tapped in the freezer column's middle, where its magnet is.
    /// </summary>
    public string BuyClue(params string[] types)
    {
        if (!Screen().Contains("freezer list: WordHints"))
        {
            Tap("Clues");
        }
        List<string> texts = Texts();
        foreach (string type in types)
        {
            if (texts.Contains(type) && ForSale(type))
            {
                Do("tap 300 " + At(type).Split(' ')[1]);
                Wait(3);
                return type;
            }
        }
        return null;
    }

    /// <summary>
    /// Whether the clue list's notice of the type shows its price; a bought one (the automatic
    /// clue's) shows "Clue Found" instead.
    /// </summary>
    bool ForSale(string type)
    {
        int y = int.Parse(At(type).Split(' ')[1]);
        return Regex.Matches(Screen(), @"^\(\d+, (\d+)\) Price:", RegexOptions.Multiline).Any(m => Math.Abs(int.Parse(m.Groups[1].Value) - y) <= 2);
    }

    /// <summary>
    /// The presentation shown on the fridge.
    /// </summary>
    public string ActivePresentation()
    {
        Match m = Regex.Match(Screen(), @"^presentation: (\w+) \(active\)", RegexOptions.Multiline);
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>
    /// The words in the freezer's candidate list.
    /// </summary>
    public List<string> Candidates()
    {
        List<string> words = new List<string>();
        foreach (Match m in Regex.Matches(Screen(), @"^\((2\d\d|3[0-3]\d|-?Infinity), (\d+)\) ([A-Z][a-z]+)$", RegexOptions.Multiline))
        {
            int y = int.Parse(m.Groups[2].Value);
            if (y < 440 && y > 60 && m.Groups[3].Value != "Store" && m.Groups[3].Value != "Clues" && m.Groups[3].Value != "Solve")
            {
                words.Add(m.Groups[3].Value);
            }
        }
        return words;
    }

    /// <summary>
    /// The first freezer candidate that is neither the answer nor guessed before.
    /// </summary>
    public string WrongCandidate(string answer)
    {
        foreach (string word in Candidates())
        {
            if (word != answer && !mGuessed.Contains(word))
            {
                return word;
            }
        }
        throw new InvalidOperationException("no candidate on screen\n" + Screen());
    }
}

/// <summary>
/// Tests that play a game: it is let go after each test.
/// </summary>
public abstract class PlayTests : IDisposable
{
    public void Dispose()
    {
        Play.Release();
    }
}
