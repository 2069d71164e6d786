/*
 * Boots GameStateManager the way the scene does, from an inactive object whose fields are set
 * first, to check how the saved game is read from PlayerPrefs and the XML file. Build wires the
 * singletons the load needs and a version table of two entries. Saved makes a known save whose
 * values the assertions repeat, and Boot activates the manager so its Awake loads PData. Other
 * tests call ApplyData, the version parsers and the chapter table directly. Each test starts from
 * the fresh data folder World.Fresh gives it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The saved game through PlayerPrefs and the XML file, the newer copy kept, the
/// loaded values clamped, and the version table behind the new-chapter offer.
/// </summary>
public class SavedGameTests
{
    /// <summary>
    /// The manager under test; Build replaces it and also makes it GameStateManager.instance.
    /// </summary>
    GameStateManager mState;

    public SavedGameTests()
    {
        World.Fresh();
        // Build is kept apart from the constructor so the restart test can rebuild the scene after
        // Engine.Reset without also emptying the data folder.
        Build();
    }

    /// <summary>
    /// What loading and validating the saved game needs.
    /// </summary>
    void Build()
    {
        World.Make<Messenger>();
        World.Powers();
        HeartManager.instance = World.Asleep<HeartManager>();
        BankManager.instance = World.Asleep<BankManager>();
        World.Make<ChapterManager>();
        // Made inactive so the file name, versions and chapter table below are in place before
        // Boot runs its Awake.
        mState = World.Asleep<GameStateManager>();
        mState.PlayerDataFileName = "PlayerData.xml";
        mState.GameVersion = "1.1.0";
        mState.DataVersion = 1;
        // Version 1.0 has one chapter and 1.1 has two; the start-up test saves at 1.0.x and 1.1.x
        // against the game's 1.1.0.
        mState.VersionChapters = new GameStateManager.VersionChapterCount[] { Version(1, 0, 1), Version(1, 1, 2) };
        GameStateManager.instance = mState;
    }

    static GameStateManager.VersionChapterCount Version(int major, int minor, int chapters)
    {
        GameStateManager.VersionChapterCount v = new GameStateManager.VersionChapterCount();
        v.MajorVersion = major;
        v.MinorVersion = minor;
        v.ChapterCount = chapters;
        return v;
    }

    static PlayerData Saved(int bank, DateTime lastPlay)
    {
        PlayerData d = new PlayerData();
        d.GameVersion = "1.0.0";
        d.DataVersion = 1;
        // A plid of 32 hex digits, which the start-up test shows is kept on load; that test also
        // swaps in one that is replaced.
        d.Plid = "0123456789abcdef0123456789abcdef";
        PlayerData.PlayerProgress p = d.PProgress;
        p.LastPlayTime = lastPlay;
        // Five minutes before the last play, so a save made at Now(0) is expected to load with a
        // regen time of Now(-300).
        p.HeartRegenTime = lastPlay.AddMinutes(-5);
        p.HeartsLeft = 3;
        p.BankBalance = bank;
        p.FurthestChapterReached = 2;
        p.FurthestPuzzleReached = 2;
        p.CurrentChapter = 2;
        p.CurrentChapterResource = 3;
        p.ChapterPuzzle = 1;
        p.FurthestChapterViewed = 2;
        p.LastStoryResource = "2_1";
        p.Upgrades = new PlayerData.StoreUpgrade[] { Upgrade(PowerType.PART_OF_SPEECH, 1), Upgrade(PowerType.EXTRA_CLUE_POWER, 2) };
        return d;
    }

    static PlayerData.StoreUpgrade Upgrade(PowerType pt, int level)
    {
        PlayerData.StoreUpgrade u = new PlayerData.StoreUpgrade();
        u.Power = pt;
        u.UpgradeLevel = level;
        return u;
    }

    static DateTime Now(int addSeconds)
    {
        DateTime now = DateTime.Now;
        // Cut to whole seconds so values compared after a round trip carry no fraction, and moved
        // an hour back so even Now(60) stays before the present; the clamp test shows ApplyData
        // pulls a future LastPlayTime back to now.
        return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddSeconds(addSeconds - 3600);
    }

    /// <summary>
    /// The boot: GameStateManager.Awake loads the saved game.
    /// </summary>
    PlayerData Boot()
    {
        // Clears the instance Build set before the activation runs Awake; PData is read once that
        // load is done.
        GameStateManager.instance = null;
        mState.gameObject.SetActive(true);
        return mState.PData;
    }

    [Fact]
    public void PrefsCopyAloneRestoresProgressAndUpgradesAfterARestart()
    {
        Saved(42, Now(0)).SaveSettingsToPlayerPrefs();
        // Drops the scene built by the constructor while the prefs copy, written first, still
        // supplies the data; Build then makes the manager a restarted game would have.
        Engine.Reset();
        Build();

        PlayerData d = Boot();

        Assert.True(GameStateManager.UseLoadedPlayerData);
        Assert.Equal("0123456789abcdef0123456789abcdef", d.Plid);
        PlayerData.PlayerProgress p = d.PProgress;
        // Expected and read values sit in the same order; Now(-300) is the regen time five minutes
        // before Now(0).
        Assert.Equal(new object[] { 3, 42, 2, 2, 2, 3, 1, 2, "2_1", Now(0), Now(-300) },
            new object[] { p.HeartsLeft, p.BankBalance, p.FurthestChapterReached, p.FurthestPuzzleReached, p.CurrentChapter,
                p.CurrentChapterResource, p.ChapterPuzzle, p.FurthestChapterViewed, p.LastStoryResource, p.LastPlayTime, p.HeartRegenTime });
        Assert.Equal(2, p.Upgrades.Length);
        Assert.Equal(1, Array.Find(p.Upgrades, u => u.Power == PowerType.PART_OF_SPEECH).UpgradeLevel);
        Assert.Equal(2, Array.Find(p.Upgrades, u => u.Power == PowerType.EXTRA_CLUE_POWER).UpgradeLevel);
    }

    [Theory]
    [InlineData(0, 10)]
    [InlineData(60, 20)]
    public void NewerCopyWinsAndTiesGoToXml(int prefsLater, int expectedBank)
    {
        // Both copies hold the same save but the bank: 10 in the XML, 20 in prefs. With prefsLater
        // 0 the times tie and the XML's 10 loads; with 60 the prefs copy is a minute newer and its
        // 20 wins.
        Saved(10, Now(0)).SavePersistent();
        Saved(20, Now(prefsLater)).SaveSettingsToPlayerPrefs();

        Assert.Equal(expectedBank, Boot().PProgress.BankBalance);
    }

    [Fact]
    public void UnreadableXmlFallsBackToPrefs()
    {
        Saved(20, Now(0)).SaveSettingsToPlayerPrefs();
        // An opened tag that never closes cannot be parsed, so the boot takes the bank of 20 from
        // the prefs copy.
        File.WriteAllText(PlayerData.PersistentLocation, "<PlayerData><PProgress>");

        Assert.Equal(20, Boot().PProgress.BankBalance);
    }

    [Fact]
    public void NoSaveGivesInvalidDataThatIsNotUsed()
    {
        // Nothing was saved into this test's fresh folder, so the loaded data has no plid and is
        // flagged as not to be used.
        PlayerData d = Boot();

        Assert.False(d.isValidData);
        Assert.False(d.hasPlid);
        Assert.False(GameStateManager.UseLoadedPlayerData);
    }

    [Fact]
    public void IrrecoverableErrorBlocksTheXmlSave()
    {
        // Set on the manager Build made the singleton; SavePersistent then writes no file.
        mState.IrrecoverableError = true;
        Saved(10, Now(0)).SavePersistent();

        Assert.False(File.Exists(PlayerData.PersistentLocation));
    }

    [Fact]
    public void RightGuessOfItsOwnWordMarksSavedWordSolved()
    {
        PlayerData d = Saved(10, Now(0));
        d.ZProgress.RemainingCluePower = 2;
        // Each word's last choice is the one guessed right: "Hello" is also the first word's text,
        // so it loads solved, while "Wild" is not "World".
        d.ZProgress.Words = new PlayerData.PuzzleWord[] {
            Word("Hello", "Help", "Hello"), Word("World", "Word", "Wild")
        };
        d.SavePersistent();

        PlayerData.PuzzleWord[] words = Boot().ZProgress.Words;

        Assert.True(words[0].Solved);
        Assert.False(words[1].Solved);
    }

    /// <summary>
    /// A saved word whose last choice was guessed right.
    /// </summary>
    static PlayerData.PuzzleWord Word(string text, params string[] choices)
    {
        PlayerData.PuzzleWord w = new PlayerData.PuzzleWord();
        w.Text = text;
        w.Choices = new PlayerData.WordChoice[choices.Length];
        for (int i = 0; i < choices.Length; i++)
        {
            w.Choices[i] = new PlayerData.WordChoice();
            w.Choices[i].W = choices[i];
            w.Choices[i].State = i == choices.Length - 1 ? EligibleWordList.PlayState.GUESSED_RIGHT : EligibleWordList.PlayState.INITIAL;
        }
        return w;
    }

    [Fact]
    public void ApplyClampsLoadedValuesIntoRange()
    {
        // Every value here is out of range, and ApplyData is expected to pull each in: chapter 9
        // to 3, current chapter 0 to 1, resource 99 to 10, hearts 8 to 5, play time -4 to 0, bank
        // 20000 to 9999, and a last play a day ahead back to now.
        PlayerData d = Saved(20000, DateTime.UtcNow.AddDays(1));
        PlayerData.PlayerProgress p = d.PProgress;
        p.FurthestChapterReached = 9;
        p.CurrentChapter = 0;
        p.CurrentChapterResource = 99;
        p.HeartsLeft = 8;
        p.TotalPlayTime = -4;
        // EXTRA_CLUE_POWER has three purchase levels in World.Powers, so level 7 is expected back
        // as 3.
        p.Upgrades[1].UpgradeLevel = 7;

        d.ApplyData();

        Assert.Equal(new object[] { 3, 1, 10, 5, 0d, 9999, 3 },
            new object[] { p.FurthestChapterReached, p.CurrentChapter, p.CurrentChapterResource, p.HeartsLeft,
                p.TotalPlayTime, p.BankBalance, p.Upgrades[1].UpgradeLevel });
        Assert.True(p.LastPlayTime <= DateTime.UtcNow);

        // A second save at chapter 4, puzzle 1 keeps chapter 4 and is reported complete, while a
        // bank of -5 rises to 0 and resource 0 to 1.
        PlayerData done = Saved(-5, Now(0));
        done.PProgress.FurthestChapterReached = 4;
        done.PProgress.FurthestPuzzleReached = 1;
        done.PProgress.CurrentChapterResource = 0;
        done.ApplyData();

        Assert.Equal(new int[] { 4, 0, 1 }, new int[] { done.PProgress.FurthestChapterReached, done.PProgress.BankBalance, done.PProgress.CurrentChapterResource });
        Assert.True(done.PProgress.GameComplete);
    }

    [Fact]
    public void InvalidDataIsLeftAlone()
    {
        PlayerData d = Saved(20000, Now(0));
        // A data version of -1 marks the save invalid, so ApplyData leaves even the 20000 bank
        // unclamped.
        d.DataVersion = -1;

        d.ApplyData();

        Assert.Equal(20000, d.PProgress.BankBalance);
    }

    /// <summary>
    /// "1.4.2" splits into its three numbers. " 1.4 ", padded and with two parts, gives -1 for all
    /// three. Parsing stops at the first part that is not a number, so "2.x.0" keeps 2 and loses
    /// the readable 0 as well.
    /// </summary>
    [Theory]
    [InlineData("1.4.2", 1, 4, 2)]
    [InlineData(" 1.4 ", -1, -1, -1)]
    [InlineData("2.x.0", 2, -1, -1)]
    [InlineData(null, -1, -1, -1)]
    public void VersionStringsSplitIntoParts(string version, int major, int minor, int sub)
    {
        int a, b, c;
        GameStateManager.ReadVersionParts(version, out a, out b, out c);

        Assert.Equal(new int[] { major, minor, sub }, new int[] { a, b, c });
    }

    [Fact]
    public void ChapterCountMatchesMajorAndMinorOnly()
    {
        // The sub-version is ignored, so 1.1.7 finds the 1.1 entry's two chapters; 1.2 is not in
        // the table and x is not a number, and both give -1.
        Assert.Equal(2, GameStateManager.ChapterCount("1.1.7"));
        Assert.Equal(-1, GameStateManager.ChapterCount("1.2.0"));
        Assert.Equal(-1, GameStateManager.ChapterCount("x.1.0"));
    }

    [Theory]
    [InlineData("1.0.3", "0123456789abcdef0123456789abcdef", true)]
    [InlineData("1.1.3", "Invalid", false)]
    public void StartFlagsNewChaptersAndKeepsAValidPlayerId(string savedVersion, string savedPlid, bool newChapters)
    {
        // A save from 1.0.3 meets game 1.1.0, whose table entry has two chapters against 1.0's
        // one, so new chapters are flagged; 1.1.3 matches the game's own entry and flags none. A
        // plid of "Invalid" is replaced by a valid one, while a valid one is kept.
        PlayerData d = Saved(10, Now(0));
        d.GameVersion = savedVersion;
        d.Plid = savedPlid;
        d.SaveSettingsToPlayerPrefs();
        // Left inactive; it only has to receive HasNewChapters.
        mState.GameFlowMgr = World.Asleep<GameFlowManager>();

        Boot();
        // The flag and the plid are read one frame after the boot, not straight after Awake.
        Engine.Frame(0.05f);

        Assert.Equal(newChapters, mState.GameFlowMgr.HasNewChapters);
        Assert.True(PlayerAnalytics.isValidPlayerId(GameStateManager.Plid));
        Assert.Equal(savedPlid == "Invalid", GameStateManager.Plid != savedPlid);
    }
}
