/*
 * Keeps one persistent game-state object that loads saved player data in Awake and, in Start,
 * compares the saved version's chapter count with the current one and makes sure a usable player
 * id exists. It decides whether loaded player and puzzle progress may be used, and saves on pause,
 * on quit or on request once the heart and flow managers are ready. On game begin it builds,
 * recases and sorts the candidate word list for each phrase word. Most static properties read
 * through the single instance, so they need Awake to have run first.
 */
using UnityEngine;
using System;

public class GameStateManager : MonoBehaviour
{
	public static GameStateManager		instance;

	public int			EditorStartChapter;
	public int			EditorStartPuzzle;
	public bool			EditorStartOnStory;
	public bool			EditorLoadPlayerData;
	public bool			EditorSavePlayerData;
	public bool			EditorSaveOnQuit;

	public enum REPLAY_PUZZLE_COIN_VALUE
	{
		LOW_VALUE = 0,
		FULL_VALUE = 1
	}

	public enum REPLAY_PUZZLE_EDITOR_STATE
	{
		USE_LOADED = 0,
		FORCE_REPLAY_ON = 1,
		FORCE_REPLAY_OFF = 2
	}

	[System.Serializable]
	public class VersionChapterCount
	{
		/// <summary>
		/// One row maps a major.minor version to its chapter count; ChapterCount matches rows on
		/// exact major and minor and ignores the third part.
		/// </summary>
		public int MajorVersion;
		public int MinorVersion;
		public int ChapterCount;
	}

	public REPLAY_PUZZLE_EDITOR_STATE EditorReplayPuzzle = REPLAY_PUZZLE_EDITOR_STATE.USE_LOADED;
	public REPLAY_PUZZLE_COIN_VALUE ReplayCoinValue;

	public string			PlayerDataFileName;
	public bool				EditorSaveToDesktop = true;
	public bool				EditorPreferXml = true;
	
	public string[]			GameKey0 = new string[] {"KEY0","KEY1","KEY2","KEY3"};
	
	public string			GameVersion;	// this is the code release version
	public int				DataVersion;	// this is the saved data version

	public bool				ShowMainMenu = true;
	public bool				HideSoundIcons;

	public VersionChapterCount[]	VersionChapters;
	
	public string			mPlid;
	/// <summary>
	/// Reads and writes go through instance, so using this before Awake assigns it throws a null
	/// reference.
	/// </summary>
	public static string	Plid
	{
		get
		{
			return instance.mPlid;
		}
		set
		{
			instance.mPlid = value;
		}
	}
	
	public bool ValidPlid
	{
		// A valid id must differ from the saved-data invalid marker and also pass the analytics id
		// check.
		get { return Plid != PlayerData.INVALID_PLID && PlayerAnalytics.isValidPlayerId(Plid); }
	}
	
	public int mSessionCount = 1;
	public static int SessionCount
	{
		get
		{
			return instance.mSessionCount;
		}
		set
		{ 
			Asserts.Assert(value > 0);
			instance.mSessionCount = value;
		}
	}
	
	public int WordListSize = 100;
	
	public enum WordSortType
	{
		NONE = 0,
		ALPHABETICAL,
		WORD_LENGTH,
		ALPHABETICAL_LENGTH,
		RANDOMIZE
	}
	
	public int StartupSceneIndex = -1;
	public WordSortType SortWords = WordSortType.RANDOMIZE;
	
	public bool IrrecoverableError { get; set; }
	
	public int DeviceStartChapter = -1;
	public int DeviceStartPuzzle = -1;
	
	protected bool				mPlayerDataLoaded = false;
	public static bool			PlayerDataLoaded { get { return instance.mPlayerDataLoaded; } }
	
	protected bool				mPuzzleDataDisposed = false;
	public static bool			PuzzleDataDisposed { get { return instance.mPuzzleDataDisposed; } set { instance.mPuzzleDataDisposed = value; } }
	
	protected bool				mLookForCluesShown = false;
	public  static bool			LookForCluesShown { get { return instance.mLookForCluesShown; } set { instance.mLookForCluesShown = value; } }
	
	public GameFlowManager		GameFlowMgr;
	public static GameFlowManager GameFlow { get { return instance.GameFlowMgr; } }
	
	public PlayerData			PData;
	public static PlayerData	PlayerData { get { return instance.PData; } }

	void Awake()
	{
		// The first instance wins; later copies destroy their game object and return before
		// loading, so player data is read only by the first instance.
		if (instance == null) {
			instance = this;
		} else {
			Destroy(this.gameObject);
			return;
		}
		
		PData = PlayerData.LoadPersistent();
		
		mPuzzleDataDisposed = false;
		
		DontDestroyOnLoad(this);
	}
	
	public static bool ReplayFullCoins { get { return instance.ReplayCoinValue == REPLAY_PUZZLE_COIN_VALUE.FULL_VALUE; } }

	/// <summary>
	/// Parses a dotted version such as "1.4.2" into 1, 4 and 2. Every output starts at -1 and stays
	/// there on null or empty input or fewer than three parts; a non-numeric part stops parsing, so
	/// "1.x.2" gives major 1 with minor and subMinor -1.
	/// </summary>
	public static void ReadVersionParts(string gameVersion, out int major, out int minor, out int subMinor)
	{
		major = -1;
		minor = -1;
		subMinor = -1;

		if (String.IsNullOrEmpty(gameVersion))
		{
			return;
		}
		
		gameVersion = gameVersion.Trim();
		string[] parts = gameVersion.Split(new char[]{'.'});
		if (parts.Length < 3)
		{
			Debug.LogError("Illegal version string "+gameVersion);
			return;
		}
		
		try
		{
			major = Int32.Parse(parts[0]);
			minor = Int32.Parse(parts[1]);
			subMinor = Int32.Parse(parts[2]);
		}
		catch(Exception)
		{
		}
	}
	
	/// <summary>
	/// For example "2.1.7" returns the ChapterCount of the row with major 2 and minor 1; an
	/// unparsable version or no matching row gives -1.
	/// </summary>
	public static int ChapterCount(string gameVersion)
	{
		int major, minor, submin;

		ReadVersionParts(gameVersion, out major, out minor, out submin);
		
		if (major >= 0)
		{
			foreach(VersionChapterCount v in instance.VersionChapters)
			{
				if (v.MajorVersion == major && v.MinorVersion == minor)
				{
					return v.ChapterCount;
				}
			}
		}
		
		return -1;
	}
	
	public int CurChapterCount { get { return ChapterCount(GameVersion); } }

	void Start()
	{
		Messenger.Register(typeof(MessageGameBegin), gameObject);
		Messenger.Register(typeof(MessageVictory), gameObject);
		Messenger.Register(typeof(MessageStorePurchase), gameObject);
		Messenger.Register(typeof(MessageHeartPurchased), gameObject);
		
		mPlayerDataLoaded = false;
		
		if (PData != null && PData.isValidData)
		{
			// A saved version that resolves to no row gives -1, so it also counts as different
			// unless the current version is unresolved too, which flags new chapters.
			int c = ChapterCount(PData.GameVersion);
			if (c != CurChapterCount)
			{
				GameFlow.HasNewChapters = true;
			}

			Plid = PData.Plid;
		}
		
		// Keeps the saved id when it passes ValidPlid; otherwise, including when there is no valid
		// saved data, a new id is built.
		if (!ValidPlid)
		{
			Plid = PlayerAnalytics.BuildPlayerId();
		}

		// The startup scene is loaded only when the initialization monitor exists, scene 0 is
		// loaded and the monitor has no target scene to return to.
		if (InitiailizationMonitor.instance != null &&
			Application.loadedLevel == 0 &&
			InitiailizationMonitor.targetLevel <= 0)
		{
			StartCoroutine(LoadStartupScene());
		}
	}

	public static bool UseLoadedPlayerData
	{
		get
		{
			if (instance == null || instance.PData == null) {
				return false;
			}
			
			PlayerData d = instance.PData;

			if (d.isValidData)
			{
				// In the editor and Windows player the EditorLoadPlayerData flag decides; on other
				// platforms valid data is always used.
				if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				{
					return instance.EditorLoadPlayerData;
				}
				
				return true;
			}

			return false;
		}
	}
	
	public static bool UseLoadedPuzzleData
	{
		get
		{
			// Puzzle progress also requires that it has not been marked disposed and that its
			// ZProgress reports valid.
			if (UseLoadedPlayerData && !PuzzleDataDisposed && instance.PData.ZProgress.isValid)
			{
				return true;
			}

			return false;
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			DoSave();
		}
	}

	void OnApplicationQuit()
	{
		bool doSave = true;

		// In the editor, quitting saves only when EditorSaveOnQuit is set; builds always attempt a
		// save, which DoSave may still skip.
		if (Application.isEditor && !instance.EditorSaveOnQuit)
		{
			doSave = false;
		}

		if (doSave)
		{
			DoSave();
		}
	}

	public bool SaveReady
	{
		get {
			bool save = true;
			
			// Saving waits until the heart manager exists and is set up and the flow manager has a
			// furthest chapter of zero or more.
			if (HeartManager.instance == null || !HeartManager.instance.isSetup) {
				save = false;
			}
			if (GameFlowMgr == null || GameFlowMgr.FurthestChapter < 0) {
				save = false;
			}
			
			return save;
		}
	}

	public void SaveProgress()
	{
		DoSave();
	}
	
	public void DelayedSave()
	{
		StartCoroutine(DoDelayedSave());		
	}
	
	System.Collections.IEnumerator DoDelayedSave()
	{
		yield return new WaitForEndOfFrame();
		
		DoSave();
	}

	void DoSave()
	{
		bool save = SaveReady;
		
		if (!save)
		{
			Debug.LogWarning("Not yet started. Skipping save.");
			return;
		}
		
		// Saves a fresh PlayerData filled by CollectData, not the PData loaded at startup.
		PlayerData d = new PlayerData();
		
		d.CollectData();
		d.SavePersistent();
	}
	
	public static void SavePlayerPrefs()
	{
		bool save = instance != null && instance.SaveReady;
		
		if (!save)
		{
			Debug.LogWarning("Not yet started. Skipping save.");
			return;
		}

		ProfileStruct p = new ProfileStruct();
		
		PlayerData d = new PlayerData();
			
		// Collects only the player portion and writes settings to player prefs; no persistent save
		// is made here.
		d.CollectPlayerDataOnly();	
		d.SaveSettingsToPlayerPrefs();
		
		p.Report();
	}
	
	System.Collections.IEnumerator LoadStartupScene()
	{
		Asserts.Assert(Application.isEditor);
		yield return new WaitForEndOfFrame();
		// The index must point past scene 0 and inside the build's scene count.
		Asserts.Assert((StartupSceneIndex>0) && (StartupSceneIndex<Application.levelCount));
		Application.LoadLevel(StartupSceneIndex);
	}
	
	public void _GameBegin(MessageGameBegin message)
	{
		CreateWordLists();
	}
	
	public void _Victory(MessageVictory message)
	{
	}
	
	void _StorePurchase(MessageStorePurchase msg)
	{
		// Purchases save player prefs at the end of the frame rather than making the full progress
		// save.
		StartCoroutine(DelayedSavePlayerPrefs());
	}
	
	void _HeartPurchased(MessageHeartPurchased msg)
	{
	}
	
	System.Collections.IEnumerator DelayedSavePlayerPrefs()
	{
		yield return new WaitForEndOfFrame();
		SavePlayerPrefs();
	}
	
	/// <summary>
	/// Counts every word of every phrase first so the shared array is sized exactly, then gives
	/// each word its own list of WordListSize candidates while copying its text into the array,
	/// which is sorted and handed to the random word chooser.
	/// </summary>
	void CreateWordLists()
	{
		int	totalWords = 0;
		foreach(PhraseObject phrase in PhraseLoader.instance.Phrases)
		{
			totalWords += phrase.Words.Length;
		}

		string[]	words = new string[totalWords];
		
		int wIndex = 0;
		
		foreach(PhraseObject phrase in PhraseLoader.instance.Phrases)
		{
			foreach(PhraseWord w in phrase.Words)
			{
				MakeListForWord(w, WordListSize);
				words[wIndex] = w.Text;
				wIndex++;
			}
		}
		
		SortWordList(words);
		RandomWordChooser.instance.GameWords = words;
			
		new MessageWordsCreated();
	}
	
	public void MakeListForWord(PhraseWord w, string[] wordList)
	{
		// Sorts the caller's array in place with the current SortWords mode, so the caller sees
		// the new order.
		SortWordList(wordList);
		
		w.Eligible = new EligibleWordList(wordList, w);
	}

	bool ListContains(string[] inclusionList, PhraseWord w)
	{
		foreach(string s in inclusionList)
		{
			if (s == w.Text)
			{
				return true;
			}
		}
		
		// check that there's no case-insensitive matches either

		foreach(string s in inclusionList)
		{
			// A match that differs only in case is logged as an error naming the current puzzle,
			// but the method still returns false.
			if (String.Compare(s, w.Text, true) == 0)
			{
				Debug.LogError("Illegal case-insensitive match "+w.Text+" in puzzle "+GameFlow.CurPuzzle);
				break;
			}
		}
		
		return false;

	}

	public enum Capitalization
	{
		RANDOM = 0,
		MATCH_WORD_CASE = 1,
		LOWER = 2,
		UPPER = 3
	}

	public void MakeListForWord(PhraseWord w, int wordCount, Capitalization capType = Capitalization.MATCH_WORD_CASE, WordSelectionSubset subset=null, string[] inclusionList=null)
	{
		// Saved progress is reused when the current flow allows starting from load and holds
		// exactly wordCount choices; a saved list of another size is logged and rebuilt from
		// scratch.
		Asserts.Assert(wordCount > 0);

		// Check for loaded PuzzleProgress and use that if it's relevant
		PlayerData.PuzzleProgress loaded = null;
		{
			GameFlow f = GameFlow.CurFlow;
			if (f != null && f.PData != null && f.PermitBeginFromLoad)
			{
				loaded = f.PData.ZProgress;
				PlayerData.WordChoice[] l = loaded.GetEligibleWords(w);
				if (l != null)
				{
					if (l.Length == wordCount)
					{
						SetupEligibleFromExisting(w, l);
						return;
					}

					Debug.LogError("Wrong number of choices for loaded PuzzleProgress word "+w.Text);
				}
			}
		}

		// Use case of pathword if capType = MATCH_WORD_CASE
		if (capType == Capitalization.MATCH_WORD_CASE) {
			// For example "Paris" turns MATCH_WORD_CASE into UPPER so other candidates get a
			// capital first letter, while "river" gives LOWER.
			capType = char.IsUpper(w.Text[0]) ? Capitalization.UPPER : Capitalization.LOWER;
		}

		string[] words;
		
		if (w.isCommon) {
			string wLower = w.Text.ToLower();
			
			words = PhraseLoader.instance.CommonWords.ChooseWords (wordCount, wLower, inclusionList);
			
			bool found = false;
			int matchIndex = 0;
			int replaceIndex = 0;
			
			// check if it's on the list and set capitalization
			foreach (string s in words) {
				// The answer keeps its own first-letter case, a lone "i" becomes "I", and other
				// words follow UPPER or LOWER; RANDOM leaves them as chosen here.
				if (string.Equals (wLower, s)) {
					if (char.IsUpper (w.Text [0])) {
						words [replaceIndex] = char.ToUpper (words [replaceIndex] [0]) + words [replaceIndex].Substring (1);
					}

					found = true;
					matchIndex = replaceIndex;

				} else if (s.Equals("i"))
				{
					words[replaceIndex] = "I";	// Always uppercase I pronoun
				} else if (capType == Capitalization.UPPER)
				{
					words[replaceIndex] = char.ToUpper (words[replaceIndex] [0]) + words[replaceIndex].Substring (1);
				}
				else if (capType == Capitalization.LOWER)
				{
					words[replaceIndex] = char.ToLower (words[replaceIndex] [0]) + words[replaceIndex].Substring (1);
				}
				
				replaceIndex++;
			}

			// When the pool did not return the answer, slot 0 is overwritten with the word's exact
			// text so the answer is in the list.
			if (!found) {
				matchIndex = 0;
				words [0] = w.Text;
			}
			
			// Capitalize Randomly
			if (capType == Capitalization.RANDOM)
			{
				for (int i = 0; i < words.Length; i++) {
					if (i != matchIndex && UnityEngine.Random.value < RandomWordChooser.instance.CommonCapPercentage) {
						words [i] = char.ToUpper (words [i] [0]) + words [i].Substring (1);
					}
				}
			}
		} else {
			words = new string[wordCount];
			int wordIndex = 1;
			
			words[0] = w.Text;
			
			if (inclusionList != null)
			{
				// If the word is itself in the list, the list is written from slot 0 over the
				// answer, since the list carries it. Otherwise, with wordCount 5 and list {a,b},
				// slots 1 and 2 take a and b and filling starts at 3.
				if (ListContains(inclusionList, w))
				{
					wordIndex = 0;
				}
				for(int i=0; i<inclusionList.Length && wordIndex<words.Length; i++, wordIndex++)
				{
					words[wordIndex] = inclusionList[i];
				}
			}
			
			// With wordCount 1 the answer alone is the list; otherwise the chooser fills from
			// wordIndex, using subset when given.
			if (wordCount > 1) {
				if (subset != null) {
					RandomWordChooser.instance.ChooseWords(words, subset, wordIndex, capType);
				} else {
					RandomWordChooser.instance.ChooseWords(words, wordIndex, capType);
				}
			}
		}
		
		SortWordList(words);
		
		w.Eligible = new EligibleWordList(words, w);
		
		if (loaded != null)
		{
			PlayerData.PuzzleWord ldata = loaded.GetWord(w);
			// A word already solved in the saved progress is marked solved on the new list.
			if (ldata != null && ldata.Solved)
			{
				w.Eligible.ForceToSolved();
			}
		}
	}

	protected void SetupEligibleFromExisting(PhraseWord w, PlayerData.WordChoice[] choices)
	{
		EligibleWordList l = new EligibleWordList(w);
		EligibleWordList.EligibleWord[] words = new EligibleWordList.EligibleWord[choices.Length];
		
		for(int i=0; i<choices.Length; i++)
		{
			words[i] = new EligibleWordList.EligibleWord(choices[i].W);
			// Saved order becomes ListIndex and each saved state is restored, so no new candidates
			// are chosen.
			words[i].ListIndex = i;
			words[i].State = choices[i].State;
		}

		l.SetWordList(words);
		w.Eligible = l;
	}
	
	//
	// WARNING: You cannot sort string[] in Unity-IOS using Array.sort() !!
	//
	private void SortWordList(string[] words)
	{
		// NONE leaves the order unchanged. ALPHABETICAL_LENGTH sorts alphabetically and then by
		// length; the sort is stable, so {pear, fig, apple, kiwi} becomes {fig, kiwi, pear,
		// apple}.
		if (SortWords == WordSortType.ALPHABETICAL)
		{
			InsertionSort(words, delegate(string x, string y) {return String.Compare(x, y); });
		}
		else if (SortWords == WordSortType.WORD_LENGTH)
		{
			InsertionSort(words, delegate(string x, string y) { int xl = x.Length; int yl = y.Length; return xl-yl; });
		}
		else if (SortWords == WordSortType.ALPHABETICAL_LENGTH)
		{
			InsertionSort(words, delegate(string x, string y) {return String.Compare(x, y); });
			InsertionSort(words, delegate(string x, string y) { int xl = x.Length; int yl = y.Length; return xl-yl; });
		}
		else if (SortWords == WordSortType.RANDOMIZE)
		{
			ChooseElimination chooser = new ChooseElimination(words.Length);
			// Two passes of Length/2 swaps between index pairs taken from the chooser; for example
			// 7 words give 3 swaps per pass, 6 in all.
			int pairCount = words.Length/2;
			int pass;
			for(pass=0; pass<2; pass++)
			{
				for(int c=0; c<pairCount; c++)
				{
					int i0, i1;

					chooser.Choose(out i0);
					chooser.Choose(out i1);
					
					string s0 = words[i0];
					words[i0] = words[i1];
					words[i1] = s0;
				}
			}
		}
	}

	private delegate int strDel(string x, string y);
	/// <summary>
	/// Stable in-place insertion sort: an element moves only past neighbours that compare strictly
	/// greater. A null list or comparer throws MissingReferenceException.
	/// </summary>
	static void InsertionSort(string[] list, strDel del)
	{
		if (list == null) {
			throw new MissingReferenceException();
		}
		if (del == null) {
			throw new MissingReferenceException();
		}
		
		int n = list.Length;
		for (int j = 1; j < n; ++j) {
			string key = list[j];
			int i = j - 1;
			while ((i >= 0) && (del(list[i], key) > 0)) {
				list [i + 1] = list [i];
				--i;
			}
			list [i + 1] = key;
		}
	}
}
