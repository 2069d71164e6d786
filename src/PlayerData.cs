/*
 * Holds a snapshot of player progress and of the current puzzle, and moves it between the game's
 * managers, PlayerPrefs and an XML file. CollectData and CollectPlayerDataOnly send a
 * begin-collection message, then ask the game-state, heart, bank and store managers to write into
 * the snapshot. ApplyData validates the snapshot, then sends begin and end messages that carry it.
 * SavePersistent writes the whole object with XmlSerializer, while SaveSettingsToPlayerPrefs
 * writes only the header and PlayerProgress fields as separate keys. LoadPersistent reads both
 * copies, keeps the one with the later LastPlayTime and repairs word-solved flags before
 * announcing the load.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer writes the public fields of this class and its nested classes, so renaming or
/// retyping them changes the saved file format.
/// </summary>
public class PlayerData
{
	// These hold the information that will be used to verify if a data file can be loaded
	public string GameVersion = null;
	/// <summary>
	/// -1 marks data that was never filled; isValidData treats any value of 0 or more as loaded,
	/// and LoadSettingsFromPlayerPrefs resets it to -1 when no prefs exist.
	/// </summary>
	public int DataVersion = -1;
	
	// Player ID
	public static string INVALID_PLID = "Invalid";
	/// <summary>
	/// Plid keeps this marker until a collection or load supplies an id; hasPlid compares by string
	/// equality against it.
	/// </summary>
	public string Plid = INVALID_PLID;
	public bool isValidData { get { return DataVersion >= 0; } }
	public bool hasPlid { get { return Plid != INVALID_PLID; } }
	
	/// <summary>
	/// The field initializers give a new object non-null progress parts, which
	/// LoadSettingsFromPlayerPrefs relies on when it writes into PProgress.
	/// </summary>
	public PlayerProgress PProgress = new PlayerProgress();
	public PuzzleProgress ZProgress = new PuzzleProgress();
	
	/// <summary>
	/// Applies the saved data.
	/// </summary>
	public void ApplyData()
	{
		// Validation clamps the progress before the messages are created, so when the data version
		// is valid they carry corrected values.
		ValidatePlayerData();
		// The message objects are created and discarded at once, so their constructors are the
		// only work done here.
		new MessagePlayerData_BeginApply(this);
		new MessagePlayerData_EndApply(this);
	}
		
	// Construction

	/// <summary>
	/// Collects data
	/// </summary>
	public void CollectData()
	{
		// New objects are made first, so no value from an earlier collection survives into this
		// snapshot; the managers below fill them.
		PProgress = new PlayerProgress();
		ZProgress = new PuzzleProgress();
		
		// Listeners to the begin message run before the version, id and manager data are filled
		// in.
		new MessagePlayerData_BeginCollection(this);
		
		DataVersion = GameStateManager.instance.DataVersion;
		GameVersion = GameStateManager.instance.GameVersion;
		Plid = GameStateManager.Plid;
		
		GameStateManager.GameFlow.CollectPlayerData(this);
		HeartManager.instance.CollectPlayerData(this);
		BankManager.instance.CollectPlayerData(this);
		StoreManager.instance.CollectPlayerData(this);
		
		// CurFlow adds puzzle data only when a puzzle is showing; otherwise RemainingCluePower of
		// -1 marks ZProgress invalid.
		GameFlow gf = GameStateManager.GameFlow.CurFlow;
				
		// only active puzzles have a puzzle zone
				
		if (gf != null && ChapterManager.PuzzleShowing)
			gf.CollectPlayerData(this);
		else
			ZProgress.RemainingCluePower = -1;
		
		
		new MessagePlayerData_EndCollection(this);
		// Validation runs after the end message, so listeners to that message see the values
		// before clamping.
		ValidatePlayerData();
	}
	
	/// <summary>
	/// Collects the player data only.
	/// </summary>
	public void CollectPlayerDataOnly() 
	{ 
		// Unlike CollectData, the existing objects are kept and only created when null, so values
		// the managers do not rewrite carry over.
		if (PProgress == null)
		    PProgress = new PlayerProgress();

		// ZProgress is marked invalid up front; unlike CollectData, this method does not ask the
		// current flow to fill it.
		if (ZProgress != null) {
			ZProgress.RemainingCluePower = -1;
		}
		
		new MessagePlayerData_BeginCollection(this);

		DataVersion = GameStateManager.instance.DataVersion;
		GameVersion = GameStateManager.instance.GameVersion;
		Plid = GameStateManager.Plid;
			
		GameStateManager.GameFlow.CollectPlayerData(this);
		HeartManager.instance.CollectPlayerData(this);
		BankManager.instance.CollectPlayerData(this);
		StoreManager.instance.CollectPlayerData(this);

		GameFlow gf = GameStateManager.GameFlow.CurFlow;
		
		if (gf != null && PhraseObject.ActivePhrase != null && PhraseObject.ActivePhrase.IsComplete)
		{
			// For example, with FurthestChapterReached and CurrentChapter both 3, CurPuzzleIndex 4
			// and FurthestPuzzleReached 5, the furthest puzzle becomes 6; when the player is
			// replaying an earlier puzzle, the furthest values stay as they are.
			if (PProgress.FurthestChapterReached == PProgress.CurrentChapter && PProgress.FurthestPuzzleReached == (GameStateManager.GameFlow.CurPuzzleIndex + 1)) 
			{
				PProgress.FurthestPuzzleReached++;
			}
			// CurrentChapterResource moves on for every completed phrase, whether it is a replay
			// or not.
			PProgress.CurrentChapterResource++;
		}
		
		// Unlike CollectData, no validation follows, so values are stored as collected.
		new MessagePlayerData_EndCollection(this);
	}
	
	/// <summary>
	/// Saves the settings to player prefs.
	/// </summary>
	public void SaveSettingsToPlayerPrefs()
	{
		// Only the header and PlayerProgress fields are written; ZProgress has no PlayerPrefs copy
		// and exists only in the XML file.
		PlayerProgress p = PProgress;
		
		PlayerPrefs.SetString("GameVersion", GameVersion);
		PlayerPrefs.SetInt("DataVersion", DataVersion);
		PlayerPrefs.SetString("Plid", Plid);
		
		// Dates are stored as text through ToString and read back by ReadDatePref with
		// DateTime.Parse.
		PlayerPrefs.SetString("LastPlayTime", p.LastPlayTime.ToString());
		PlayerPrefs.SetString("HeartRegenTime", p.HeartRegenTime.ToString());
		PlayerPrefs.SetInt("HeartsLeft", p.HeartsLeft);
		PlayerPrefs.SetInt("BankBalance", p.BankBalance);
		// PlayerPrefs has no double setter, so play time is narrowed to float and loses precision.
		PlayerPrefs.SetFloat("TotalPlayTime", (float) p.TotalPlayTime);
		PlayerPrefs.SetInt("FurthestChapterReached", p.FurthestChapterReached);
		PlayerPrefs.SetInt("FurthestPuzzleReached", p.FurthestPuzzleReached);
		PlayerPrefs.SetInt("CurrentChapter", p.CurrentChapter);
		PlayerPrefs.SetInt("CurrentChapterResource", p.CurrentChapterResource);
		PlayerPrefs.SetInt("ChapterPuzzle", p.ChapterPuzzle);
		PlayerPrefs.SetInt("FurthestChapterViewed", p.FurthestChapterViewed);
		PlayerPrefs.SetString("LastStoryResource", p.LastStoryResource);
		
		foreach (StoreUpgrade store in p.Upgrades)
		{
			// Each upgrade is keyed by the name of its power enum, the same key
			// LoadSettingsFromPlayerPrefs reads.
			PlayerPrefs.SetInt(store.Power.ToString(), store.UpgradeLevel);
		}

		// Save writes the prefs to storage now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}
	
	// separate out since they are not player saved
	public static void SaveSoundSettingsToPrefs()
	{
		bool muteSfx = AudioMixer.MuteSfx;
		bool muteMusic = AudioMixer.MuteMusic;
		
		// Values are stored as 1 or 0, and no Save call follows here.
		PlayerPrefs.SetInt("MuteSfx", muteSfx ? 1 : 0);
		PlayerPrefs.SetInt("MuteMusic", muteMusic ? 1 : 0);
	}
	
	/// <summary>
	/// Any stored value above zero reads as true; a missing key gives 0, so sound starts unmuted.
	/// </summary>
	public static void LoadSoundPrefSettings(out bool muteSfx, out bool muteMusic)
	{
		int nMuteSfx = PlayerPrefs.GetInt("MuteSfx", 0);
		int nMuteMusic = PlayerPrefs.GetInt("MuteMusic", 0);
		
		muteSfx = nMuteSfx > 0 ? true : false;
		muteMusic = nMuteMusic > 0 ? true : false;
	}
	
	public static void SaveSessionCount(int sessionCount) 
	{
		PlayerPrefs.SetInt( "SessionCount", sessionCount );
	}
	
	public static int LoadSessionCount() 
	{
		// A missing key yields 1, so the first session counts as session one.
		return PlayerPrefs.GetInt("SessionCount", 1);
	}
	
	public static void SaveReplayPuzzlesToPrefs()
	{
		// Nothing is stored unless the viewer uses the replay check; loading has the same guard.
		if (ChapterManager.Viewer.UseReplayCheck) {
			// In the editor, any setting other than USE_LOADED overrides the preference, so nothing
			// is stored.
			if (Application.isEditor && (GameStateManager.instance.EditorReplayPuzzle !=
				GameStateManager.REPLAY_PUZZLE_EDITOR_STATE.USE_LOADED))
			{
			}
			else
			{
				PlayerPrefs.SetInt("ReplayPuzzles",
					ChapterManager.Viewer.ReplayPuzzlesSetting ? 1 : 0);
			}
		}
	}
		
	public static void LoadReplayPuzzlesFromPrefs()
	{
		if (ChapterManager.Viewer.UseReplayCheck) {
			// In the editor, any setting except USE_LOADED decides the value directly: only
			// FORCE_REPLAY_ON gives true.
			if (Application.isEditor && 
				(GameStateManager.instance.EditorReplayPuzzle !=
				GameStateManager.REPLAY_PUZZLE_EDITOR_STATE.USE_LOADED))
			{
				ChapterManager.Viewer.ReplayPuzzlesSetting = 
					GameStateManager.instance.EditorReplayPuzzle ==
					GameStateManager.REPLAY_PUZZLE_EDITOR_STATE.FORCE_REPLAY_ON;
			}
			else
			{
				// With no stored value, the default of 1 turns replay on.
				int nReplayPuzzles = PlayerPrefs.GetInt("ReplayPuzzles", 1);
				
				ChapterManager.Viewer.ReplayPuzzlesSetting =
					nReplayPuzzles > 0 ? true : false;
			}
		}
	}
	
	public DateTime ReadDatePref(string name)
	{
		// The sentinel separates a missing key from a stored date; a missing key and a string that
		// fails to parse both yield DateTime.MinValue, and the parse failure also logs a warning.
		string s = PlayerPrefs.GetString(name, "x");
		
		if (s == "x")
			return DateTime.MinValue;
		
		try {
			return DateTime.Parse(s);
		}
		catch (Exception e) {
			
			Debug.LogWarning(e);
			return DateTime.MinValue;
		}
	}
	
	public void LoadSettingsFromPlayerPrefs()
	{
		GameVersion = PlayerPrefs.GetString("GameVersion");
		// A missing GameVersion key reads back empty; this is taken to mean nothing was saved, so
		// the object is marked invalid and PProgress is left untouched.
		if (GameVersion == string.Empty)
		{
			Debug.LogWarning("No PlayerPrefs settings");
			
			DataVersion = -1;
			Plid = INVALID_PLID;
			return;
		}

		DataVersion = PlayerPrefs.GetInt("DataVersion");
		
		Plid = PlayerPrefs.GetString("Plid", INVALID_PLID);
		
		PlayerProgress p = PProgress;
		
		p.LastPlayTime = ReadDatePref("LastPlayTime");
		p.HeartRegenTime = ReadDatePref("HeartRegenTime");

		p.HeartsLeft = PlayerPrefs.GetInt("HeartsLeft");
		
		// Only BankBalance falls back to the value already in PProgress when its key is missing;
		// the other ints fall back to 0, and ChapterPuzzle falls back to -1.
		p.BankBalance = PlayerPrefs.GetInt("BankBalance", p.BankBalance);
		
		p.TotalPlayTime = (double) PlayerPrefs.GetFloat("TotalPlayTime");
		p.FurthestChapterReached = PlayerPrefs.GetInt("FurthestChapterReached");
		p.FurthestPuzzleReached = PlayerPrefs.GetInt("FurthestPuzzleReached");
		
		p.CurrentChapter = PlayerPrefs.GetInt("CurrentChapter");
		p.CurrentChapterResource = PlayerPrefs.GetInt("CurrentChapterResource");
		p.ChapterPuzzle = PlayerPrefs.GetInt("ChapterPuzzle", -1);
		p.FurthestChapterViewed = PlayerPrefs.GetInt("FurthestChapterViewed");
		p.LastStoryResource = PlayerPrefs.GetString("LastStoryResource");

		// Upgrades are rebuilt from the equipment list, not from stored keys. The array has one
		// slot fewer than the list, and kk fills slots in order while entries with power NONE are
		// skipped; for example, five entries with one NONE give four upgrades.
		PowerEquipmentType[] eqTypes = PowerManager.Equipment;
		
		int equs = eqTypes.Length - 1;
		p.Upgrades = new StoreUpgrade[equs];
		
		for (int jj=0,kk=0; jj<eqTypes.Length; jj++)
		{
			if (eqTypes[jj].Power == PowerType.NONE)
				continue;

			StoreUpgrade store = new StoreUpgrade();

			store.Power = eqTypes[jj].Power;
			// A power with no stored key reads as level 0.
			store.UpgradeLevel = PlayerPrefs.GetInt(store.Power.ToString());
			p.Upgrades[kk] = store;
			kk++;
		}
	}	
	
	// File management --------------------
	
	public static string PersistentLocation
	{
		get
		{
			string file;
			
			// In the editor, a desktop folder can replace the persistent data path; in both cases
			// the file name comes from GameStateManager.
			if (Application.isEditor && GameStateManager.instance.EditorSaveToDesktop)
				file = "c:\\users\\devuser\\desktop" + Path.DirectorySeparatorChar;
			else
				file = Application.persistentDataPath + Path.DirectorySeparatorChar;
			
			return file + GameStateManager.instance.PlayerDataFileName;
		}
	}
	
	public void SavePersistent()
	{
		// && binds tighter than ||, so the save is skipped either in the editor with saving
		// disabled, or anywhere after an irrecoverable error.
		if (Application.isEditor && !GameStateManager.instance.EditorSavePlayerData ||
			GameStateManager.instance.IrrecoverableError)
		{
			Debug.Log("Ignoring player data save");
			return;
		}

		string file = PersistentLocation;
		
		try {
			XmlSerializer writer = new XmlSerializer(this.GetType());
			// StreamWriter overwrites any existing file at this path.
			TextWriter stream = new StreamWriter(file);
			writer.Serialize(stream, this);
			stream.Close();
			
			Debug.Log(string.Format("SavePersistent successful \"{0}\"", file));
		}
		catch (Exception ex) {
			
			Debug.LogError("Error in SavePersistent \"" + file + "\"");
			Debug.LogError(ex);
		}
	}
	
	// return null if load fails
	public static PlayerData LoadPersistent()
	{
		// Every branch ends at AnalyzeData, so a skipped, missing or unreadable file still yields
		// the PlayerPrefs copy, which may itself be marked invalid.
		string file = PersistentLocation;
		PlayerData pdata = null;
		
		if (Application.isEditor && !GameStateManager.instance.EditorLoadPlayerData) {
			
			Debug.Log("Ignoring player data load");
		}
		else if (! File.Exists(file)) {
		
			Debug.LogWarning("No player data exists.");
		}
		else {
		
			try {
				XmlSerializer reader = new XmlSerializer(typeof(PlayerData));
				TextReader stream = new StreamReader(file);
				pdata = reader.Deserialize(XmlReader.Create(stream)) as PlayerData;
				stream.Close();
			}
			catch (Exception ex) {
			
				pdata = null;
				
				Debug.LogError("Error in LoadPersistent \"" + file + "\"");
				Debug.LogError(ex);
			}
		}
		
		// A new object is loaded from prefs each time, so its defaults fill any keys absent from
		// PlayerPrefs.
		PlayerData pdataPrefs = new PlayerData();
		pdataPrefs.LoadSettingsFromPlayerPrefs();
		
		pdata = AnalyzeData(pdata, pdataPrefs);
		// Solved flags are repaired on whichever copy won.
		pdata.UpdateWordsSolvedFromLists();
		new MessagePlayerDataLoaded(pdata);
		
		return pdata;
	}
	
	/// <summary>
	/// Returns the newer of the .xml and PlayerPrefs data. The .xml is very
	/// slow to write, so at exit time it can miss the last seconds or so of
	/// player progress that PlayerPrefs holds.
	/// </summary>
	public static PlayerData AnalyzeData(PlayerData xmlData, PlayerData prefsData)
	{
		// With no XML copy, the prefs copy wins even when it is invalid.
		if (xmlData == null)
			return prefsData;
		
		// Ties go to the XML copy: equal times of 10:00 return xmlData, while prefs at 10:05
		// against XML at 10:00 return prefsData unless the editor preference for XML is set.
		if (xmlData.PProgress.LastPlayTime >= prefsData.PProgress.LastPlayTime) {
			return xmlData;
		}
		
		if (GameStateManager.instance.EditorPreferXml && Application.isEditor)
			return xmlData;
		
		return prefsData;
	}
	
	// set the solved state of the word to true if the list is solved, to handle saves that happened too early
	private void UpdateWordsSolvedFromLists()
	{
		// Invalid or empty puzzle progress is left alone.
		if (ZProgress == null || !ZProgress.isValid || ZProgress.Words == null)
			return;
		
		foreach (PuzzleWord w in ZProgress.Words) {
			if (!w.Solved) {
				// A word counts as solved when its own text appears in its choice list marked
				// GUESSED_RIGHT; the OR never clears an already solved word.
				w.Solved |= w.ListWordSolved;
			}
		}
	}

	private void ValidatePlayerData()
	{
		// Data that never loaded is not clamped, so an invalid object passes through unchanged.
		if (!isValidData)
			return; 
		
		Asserts.Assert(PProgress.FurthestChapterReached >= PProgress.CurrentChapter);
		Asserts.Assert(PProgress.FurthestChapterReached >= PProgress.FurthestChapterViewed);
		
		// The only state allowed past the last chapter is chapter count + 1 with puzzle 1, which
		// GameComplete reads as a finished game; with 10 chapters, 11 and 1 is kept while 11 and 2
		// is clamped to 10.
		if (PProgress.FurthestChapterReached == ChapterManager.instance.AllChapters.Length + 1 &&
			PProgress.FurthestPuzzleReached == 1) {
		}
		else {
			// cannot exceed max chapter
			PProgress.FurthestChapterReached = Mathf.Clamp(PProgress.FurthestChapterReached,
				1, ChapterManager.instance.AllChapters.Length);
		}
		
		// CurrentChapter is clamped to 1..count with no exception, which keeps the array index
		// below in range.
		PProgress.CurrentChapter = Mathf.Clamp(PProgress.CurrentChapter, 1, ChapterManager.instance.AllChapters.Length);
		
		// heartsleft must not exceed MAX
		Asserts.Assert(PProgress.HeartsLeft <= HeartManager.MAX_HEARTS);
		PProgress.HeartsLeft = Mathf.Min(PProgress.HeartsLeft, HeartManager.MAX_HEARTS);
		
		// TotalPlayTime must be positive
		Asserts.Assert(PProgress.TotalPlayTime >= 0d);
		PProgress.TotalPlayTime = MathUtils.Max(PProgress.TotalPlayTime, 0d);
		
		// LastPlayTime must be <= now
		TimeSpan elapsed = DateTime.UtcNow.Subtract(PProgress.LastPlayTime);
		if (elapsed.TotalSeconds < 0) {
			Asserts.Assert(false);
			PProgress.LastPlayTime = DateTime.UtcNow;
		}
		
		Asserts.Assert(PProgress.BankBalance >= 0 && PProgress.BankBalance <= BankManager.instance.MaximumMoney);
		PProgress.BankBalance = 
			Mathf.Clamp(PProgress.BankBalance, 0, BankManager.instance.MaximumMoney);
		
		// CurrentChapter is 1-based, hence the -1; resources are counted in the chapter the player
		// is currently in.
		ChapterContainer c = ChapterManager.instance.AllChapters[PProgress.CurrentChapter-1];
							
		Asserts.Assert(PProgress.CurrentChapterResource >= 0 &&
			PProgress.CurrentChapterResource <= c.Resources.Count);		
	
		// After clamping, the resource index lies in 1..Resources.Count; for example, 0 becomes 1
		// and Count+2 becomes Count.
		PProgress.CurrentChapterResource = 
		Mathf.Clamp(PProgress.CurrentChapterResource, 1, c.Resources.Count);
				
		// upgrades
		if (PProgress.Upgrades != null) {
			foreach (StoreUpgrade su in PProgress.Upgrades) {
				// Each upgrade clamps its own level against its equipment.
				su.Validate();
			}
		}
	}
	
	// public structures ---------------
	
	public class StoreUpgrade
	{
		/// <summary>
		/// power enum
		/// </summary>
		public PowerType Power;
		
		/// <summary>
		/// level of upgrade
		/// </summary>
		public int UpgradeLevel;
		
		public void Validate()
		{
			// NONE and HEART_PURCHASE are not expected as stored upgrades.
			Asserts.Assert(Power != PowerType.NONE && Power != PowerType.HEART_PURCHASE);
			
			PowerEquipmentType pet = PowerManager.GetEquipment(Power);
			
			Asserts.Assert(pet != null);
			Asserts.Assert(UpgradeLevel <= pet.UpgradeCount);
			Asserts.Assert(UpgradeLevel >= 0);
			
			// The level is kept within 0..UpgradeCount of the matching equipment; for example, 7
			// with an UpgradeCount of 5 becomes 5.
			UpgradeLevel = Mathf.Clamp(UpgradeLevel, 0, pet.UpgradeCount);
		}
	}
	
	// Day by day story data
	public class PlayerProgress
	{
		/// <summary>
		/// AnalyzeData compares this with the prefs copy to pick the newer save, and validation
		/// checks it against UTC now.
		/// </summary>
		public DateTime LastPlayTime;
		
		/// <summary>
		/// the regen time of the last heart
		/// </summary>
		public DateTime HeartRegenTime = DateTime.MinValue;
		
		public int HeartsLeft;
		public int BankBalance;
		public double TotalPlayTime;
		
		// furthest = highest chapter/puzzle reached. Current indicates the
		// actual place where player has stopped.
		
		public int FurthestChapterReached;
		public int FurthestPuzzleReached;
		
		public int CurrentChapter;
		public int CurrentChapterResource;
		/// <summary>
		/// -1 is the default when no value is stored, for this field and for FurthestChapterViewed.
		/// </summary>
		public int ChapterPuzzle = -1;
		
		public int FurthestChapterViewed = -1;
		
		public string LastStoryResource;
		
		public StoreUpgrade[] Upgrades;
		
		public bool GameComplete
		{
			get
			{
				// Without a loaded ChapterManager or chapter list, the game reports not complete.
				if (ChapterManager.instance == null || 
					ChapterManager.instance.AllChapters == null)
					return false;
									
				// This is the same state that ValidatePlayerData exempts from the chapter clamp.
				if (FurthestChapterReached == ChapterManager.instance.AllChapters.Length+1 &&
					FurthestPuzzleReached == 1) {
						
					return true;
				}
				return false;
			}
		}
	}
	
	/// <summary>
	/// Pairs a candidate word with its play state; ListWordSolved needs both the text match and
	/// GUESSED_RIGHT.
	/// </summary>
	public class WordChoice
	{
		public string W;
		public EligibleWordList.PlayState State;
	}
	
	public class ClueOption
	{
		public bool Purchased;
		public int LookupIndex;
		
		public HintType Type;
		public HintType DisplayType = HintType.NONE; // not used except for display
	}
	
	/// <summary>
	/// Text is the word in the phrase, Choices is its candidate list, and Clues holds its hint
	/// options.
	/// </summary>
	public class PuzzleWord
	{
		public string Text;
		public WordChoice[] Choices;
		public ClueOption[] Clues;
		
		public int EligibleWordCount
		{
			get
			{
				if (Choices == null)
					return 0;
				return Choices.Length;
			}
		}
		
		public int ClueCount
		{
			get
			{
				if (Clues == null)
					return 0;
				return Clues.Length;
			}
		}
		
		public HintType ActiveClueType;
		public int ActiveClueIndex;
		
		public bool Revealed;

		// check if a list is solved
		public bool ListWordSolved
		{
			get
			{
				if (Choices == null)
					return false;
				
				foreach (WordChoice wc in Choices) {
					if (wc.State == EligibleWordList.PlayState.GUESSED_RIGHT && wc.W == Text)
						return true;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Validate requires this to hold for every word.
		/// </summary>
		public bool ChoicesContainWord()
		{
			if (Choices == null)
				return false;
			
			foreach (WordChoice c in Choices) {
				if (c.W == Text)
					return true; 
			}
			
			return false;
		}
		
		/// <summary>
		/// Set on load by UpdateWordsSolvedFromLists when the list shows the word guessed;
		/// IsPuzzleSolved reads only this flag.
		/// </summary>
		public bool Solved;
	}
	
	/// <summary>
	/// Encapsulates all data related to the current puzzle
	/// </summary>
	public class PuzzleProgress
	{
		public PuzzleProgress()
		{
			// RemainingCluePower of -1 makes a new instance invalid until something fills it.
			RemainingCluePower = -1;
			Words = null;
			ActiveWordIndex = -1;
			PuzzlePermitsBeginFromLoad = true;
			PuzzleStartHearts = PuzzleStartBankBalance = -1;
		}
		
		/// <summary>
		/// Both the index and the text must match the stored word, so a phrase whose words differ
		/// from the save returns null and logs an error.
		/// </summary>
		public PuzzleWord GetWord(PhraseWord w)
		{
			if (Words == null)
				return null;
			
			// stop if bad word
			if (w.PhraseIndex >= Words.Length) {
				
				Debug.LogError("Invalid phrase index " + w.PhraseIndex);
				return null;
			}
			
			// stop if bad text
			if (Words[w.PhraseIndex].Text != w.Text) {
				
				Debug.LogError("Non-matching text: got " + Words[w.PhraseIndex].Text + " but expected " + w.Text);
				return null;
			}
			
			return Words[w.PhraseIndex];
		}
		
		/// <summary>
		/// Returns eligible word list for a given word
		/// </summary>
		public PlayerData.WordChoice[] GetEligibleWords(PhraseWord w)
		{
			return GetEligibleWords(w.Text, w.PhraseIndex);
		}
		
		public PlayerData.WordChoice[] GetEligibleWords(string wordText, int phraseIndex)
		{
			if (Words == null)
				return null;
			
			int index = 0;
			
			// Positions are counted during the walk, so a match needs both the position and the
			// text; a text mismatch at the right position returns null without logging.
			foreach (PlayerData.PuzzleWord w in Words) {
					
				if (w.Text == wordText && index == phraseIndex) {
					return w.Choices;
				}
				index++;
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns clue options for this word
		/// </summary>
		public PlayerData.ClueOption[] GetClueOptions(PhraseWord w)
		{
			PlayerData.ClueOption[] clues = GetClueOptions(w.Text, w.PhraseIndex);
			// If the word has no canned result for one clue type, the whole array is replaced by
			// null.
			return AreCluesValid(w, clues) ? clues : null;
		}
		
		public PlayerData.ClueOption[] GetClueOptions(string wordText, int phraseIndex)
		{
			if (Words == null)
				return null;
			
			int index = 0;
			
			foreach (PlayerData.PuzzleWord w in Words) {
					
				if (w.Text == wordText && index == phraseIndex) {
					return w.Clues;
				}
				index++;
			}
			
			return null;			
		}
		
		/// <summary>
		/// Check if the given clue options are valid for the given word
		/// </summary>
		public bool AreCluesValid(PhraseWord w, PlayerData.ClueOption[] clues)
		{
			if (clues == null || w == null)
				return false;
			
			// The check stops at the first bad clue; an empty array counts as valid.
			foreach (PlayerData.ClueOption c in clues) {
				
				if (! w.HasCannedResult(c.Type)) {
					
					Debug.LogWarning("Invalid clue type " + c.Type + " for word \"" + w.Text + "\"");
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Validate and if not, invalidate
		/// </summary>
		public void Validate()
		{
			// should have some words
			if (Words == null || Words.Length == 0) {
				Asserts.Assert(false);
				Invalidate();
				return;
			}
			
			// each word should have a choice list containing that word
			foreach (PuzzleWord w in Words) {
				if (! w.ChoicesContainWord()) {
					Debug.LogError("Invalid word choices list for word " + w.Text);
					Invalidate();
					return;
				}
			}
		}
		
		/// <summary>
		/// Invalidate the puzzle progress data - it won't be
		/// saved or restored next session
		/// </summary>
		public void Invalidate()
		{
			// Only RemainingCluePower changes; the words stay, but isValid turns false.
			RemainingCluePower = -1;
		}
		
		/// <summary>
		/// Validity is read from the clue power count, so zero clue power is still valid.
		/// </summary>
		public bool isValid { get { return RemainingCluePower >= 0; } }
		
		public int RemainingCluePower;
		
		public int WordCount
		{
			get
			{
				if (Words == null)
					return 0;
				return Words.Length;
			}
		}
		
		public PuzzleWord[] Words;
		
		public int ActiveWordIndex;
		
		public string ActiveFreezerListName;
		
		public bool IsPuzzleSolved
		{
			get
			{
				// With no words, the puzzle counts as solved.
				if (Words == null)
					return true;
				
				foreach (PuzzleWord w in Words) {
					if (! w.Solved)
						return false;
				}
				
				return true;
			}
		}
		
		public bool IsComplete;
		
		/// <summary>
		/// Hearts available when puzzle started
		/// </summary>
		public int PuzzleStartHearts;
	
		/// <summary>
		/// Payment count when puzzle started
		/// </summary>
		public int PuzzleStartBankBalance;
		
		/// <summary>
		/// See ApplyFromSave
		/// </summary>
		public bool PuzzlePermitsBeginFromLoad;
		
		/// <summary>
		/// current mhChoice (temporary)
		/// </summary>
		public string MhChoice;
		
		/// <summary>
		/// current mhIndex (temporary)
		/// </summary>
		public int MhIndex;
	}
	
}
