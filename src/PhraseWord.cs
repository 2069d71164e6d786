/*
 * Models one word of a puzzle phrase: its text and lemma, solved state, hint cache, permitted hint
 * types, and canned clue results built from its story data. Setting Text recomputes the lemma and
 * the common or standard rarity, which needs PhraseLoader.instance. It regenerates permitted hints
 * only when a current game flow exists. Guesses are compared through StripWord, which trims
 * punctuation and reduces plurals to a lowercase singular using suffix rules and a table of
 * irregular forms. One static selection is shared by all words. The file also holds a player-typed
 * word with an optional lemma and a lookup set of blocked words.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class PhraseWord : DisplayableWord {
	public static int MaxWordLength = 25;
	/// <summary>
	/// Recomputed by LookupWordRarity on every Text assignment. Only COMMON or STANDARD are
	/// assigned in this class.
	/// </summary>
	public WordRarity Rarity = WordRarity.STANDARD;

	public string Text {
		get { return mText; }
		// Order matters: SetText runs first so the rarity lookup and hint generation see the new
		// text. Calling SetText alone updates the text and lemma without either.
		set { SetText(value); LookupWordRarity(); GeneratePermittedHints(); }
	}

	public string ActualText {
		get { return mText; }
	}

	public string VisibleText {
		// Shows a single question mark, not one per letter, until the word is solved.
		get { return IsSolved ? mText : "?"; }
	}

	public bool isPhraseWord {
		get { return true; }
	}

	public string SearchTerms {
		get {
			// Uses the story's search terms when story data is attached, otherwise the raw text.
			if (StoryWord == null) {
				return Text;
			}
			return StoryWord.SearchTerms;
		}
	}

	public bool HasClueOverride {
		get {
			if (StoryWord == null) {
				return false;
			}
			return (! string.IsNullOrEmpty(StoryWord.over_clue));
		}
	}

	public bool isIconWord {
		get { return false; }
	}

	public bool isNewline {
		get { return false; }
	}

	public bool isCommon {
		get { return Rarity == WordRarity.COMMON; }
	}

	public int ReadIndex {
		// PhraseIndex is zero-based, so index 0 reads as position 1.
		get { return PhraseIndex+1; }
	}

	public Vector3 EligibleWord_SpringRestorePosition {
		get { return mEligibleWord_SpringRestorePosition; }
		set { mEligibleWord_SpringRestorePosition = value; }
	}

	public bool RequiresSelectionCheck {
		get {
			// True until the hint cache reports a showing result.
			return (Hints.FirstShowingResult == null);
		}
	}

	public bool IsPermitted(HintType hType) {
		if (PermittedHints == null) {
			return false;
		}
		foreach (ClueEquipmentType el in PermittedHints) {
			if (el.ClueT == hType) {
				return true;
			}
		}
		return false;
	}

	public HintType PermittedType(int index) {
		// Returns NONE for a missing array, an index at or past its end, or a null slot.
		if (PermittedHints == null) {
			return HintType.NONE;
		}
		if (PermittedHints.Length > index) {
			return PermittedHints[index] != null ? PermittedHints[index].ClueT : HintType.NONE;
		}
		return HintType.NONE;
	}

	public int PermittedClueCount {
		get {
			if (PermittedHints == null) {
				return 0;
			}
			return PermittedHints.Length;
		}
	}

	public bool MultiplePermitted(HintType ht) {
		if (PermittedHints == null) {
			return false;
		}
		// Counts matching entries: [WORD_IMAGE_SEARCH, WORD_IMAGE_SEARCH, WORD_NEWS_HINT] gives
		// true for the image type and false for the news type.
		int ctr = 0;
		foreach (ClueEquipmentType el in PermittedHints) {
			if (el.ClueT == ht) {
				ctr++;
			}
		}
		return (ctr > 1);
	}

	public HintResult[] AllResultsOfType(HintType ht) {
		// Makes two passes over the cached results. The first sizes the array and the second fills
		// it in cache order. With no match the array is empty.
		int ctr = 0;
		foreach (HintResult hr in Hints.Results) {
			if (hr.HType == ht) {
				ctr++;
			}
		}
		HintResult[] result = new HintResult[ctr];
		ctr = 0;
		foreach (HintResult hr in Hints.Results) {
			if (hr.HType == ht) {
				result[ctr] = hr;
				ctr++;
			}
		}

		return result;
	}

	public string PermittedHintNames {
		get {
			if (PermittedHints == null) {
				return "NULL";
			}
			// Debug text: the count, then each type name or NULL run together without separators,
			// e.g. "2: WORD_IMAGE_SEARCHNULL".
			string s = PermittedHints.Length + ": ";
			foreach (ClueEquipmentType el in PermittedHints) {
				if (el == null) {
					s += "NULL";
				} else {
					s += el.ClueT;
				}
			}
			return s;
		}
	}

	//
	//
	// SELECTION SYSTEM
	//
	public static PhraseWord SelectedWord {
		// Every PhraseWord shares this one selection. The setter goes through SelectWord, and
		// deselecting just clears it.
		get {
			return selectedInstance;
		}
		set {
			SelectWord(value);
		}
	}

	public static bool NonEmptySelectedWord {
		get {
			return selectedInstance != null && (! string.IsNullOrEmpty(selectedInstance.Text));
		}
	}

	public static void DeselectCurrentWord() {
		selectedInstance = null;
	}

	public static bool IsSelected(PhraseWord word) {
		return selectedInstance == word;
	}

	public static bool IsSelected(string word) {
		if (selectedInstance == null) {
			return false;
		}
		// Compares with the selected word's Text exactly, with no stripping or case folding.
		return string.Equals(word, selectedInstance.Text);
	}

	public bool IsSelected() {
		return IsSelected(this);
	}

	protected static void SelectWord(PhraseWord word) {
		selectedInstance = word;
	}

	public static string RarityString(WordRarity rarity) {
		switch (rarity) {
		case WordRarity.COMMON:
			return "Common";
		case WordRarity.STANDARD:
			return "Standard";
		case WordRarity.RARE:
			return "Rare";
		}
		return "Unknown";
	}

	public static bool IsCommon(string word) {
		// Normalizes with StripWord before the common-word lookup. IsCommonLexeme skips that step
		// and expects an already-normalized lemma.
		return PhraseLoader.instance.CommonWords.IsCommonLower(StripWord(word));
	}

	public static bool IsCommonLexeme(string word) {
		return (PhraseLoader.instance.CommonWords.IsCommonLower(word));
	}

	public void AddHintWord(HintWord hw) {
		// Keeps CorrespondingHints free of duplicates, as judged by List.Contains.
		if (!ContainsHint(hw)) {
			CorrespondingHints.Add (hw);
		}
	}

	public bool ContainsHint(HintWord hw) {
		return (CorrespondingHints.Contains(hw));
	}

	public bool RemoveHint(HintWord hw) {
		return CorrespondingHints.Remove(hw);
	}

	public bool MatchesText(string str) {
		// Matching uses the lemma, so "Wolves!" becomes "wolf" and matches a word whose text is
		// "wolf". Alternate spellings are compared with the stripped guess as stored, without
		// being normalized themselves.
		string str2 = StripWord(str);
		if (SingularLowercaseText == str2) {
			return true;
		}
		if (StoryWord != null && StoryWord.alternative_spell != null) {
			string[] alt_spells = StoryWord.AlternateSpellings;
			foreach (string s in alt_spells) {
				if (s == str2) {
					return true;
				}
			}
			return false;
		}
		return false;
	}

	public bool PerfectMatch(string str) {
		// An exact, case-sensitive comparison with Text, unlike MatchesText.
		return (string.Equals(str, Text));
	}

	public void SetText(string str) {
		mText = str;
		SingularLowercaseText = StripWord(str);
	}

	public void MarkSolved() {
		// Repeat calls do nothing. IsSolved is set before the parent is told, so a re-entrant call
		// also returns here.
		if (IsSolved) {
			return;
		}
		IsSolved = true;
		// The parent reports whether this word completed the phrase. The word message is sent
		// first either way. Then come either the phrase message and puzzle analytics, or the
		// word-solved sound.
		bool phraseSolved = Parent.OnWordSolved(this);
		new MessageWordSolved() { Word = this }.Send();
		if (phraseSolved) {
			new MessagePhraseSolved() { Phrase = Parent }.Send();
			GameFlow gf = GameStateManager.GameFlow.CurFlow;
			AnalyticEvents.LogPuzzleSolved(GameStateManager.GameFlow.PlayTime, gf.IncorrectGuesses, gf.CluesSearched,
			                               HeartManager.PersistentHeartCount);
		} else {
			AudioMixer.Play("WordSolved");
		}
	}

	public void PerformSelectionClueCheck() {
		// Acts only when story data exists, auto clues are enabled globally and the story word
		// allows them. It then either requests a clue at once or, when nothing is showing yet,
		// creates a hint-applied message for each cached non-prompt result with its per-type
		// index.
		if (StoryWord != null && PlayAreaConstants.instance.AutoProvideClues 
		    && StoryWord.auto_clue) {
			if (ShouldAutoRequestClue) {
				AutoRequestClue();
			} else if (Hints.FirstShowingResult == null) {
				foreach (HintResult hr in Hints.Results) {
					if (hr.HType != HintType.PROMPT) {
						new MessageHintApplied(this, hr.HType,StoryWord.OverrideClue,false,hr.IndexOfType,false);
					}
				}
			}
		}
	}

	public void AutoRequestClue() {
		// Precondition: StoryWord is set and PermittedHints has at least one entry. It always asks
		// for the first permitted type at index 0.
		new MessageHintApplied(this, PermittedHints[0].ClueT, StoryWord.OverrideClue, true, 0, true );
	}

	public bool ShouldAutoRequestClue {
		get {
			// True when at least one hint type is permitted and the cache holds no more than one
			// hint.
			if (PermittedHints != null && PermittedHints.Length > 0 &&
			    Hints.HintCount <= 1) {
				return true;
			}
			return false;
		}
	}

	protected void LookupWordRarity() {
		// Looks up the stripped lemma of Text, so "Cats" is checked as "cat".
		if (IsCommon(Text)) {
			Rarity = WordRarity.COMMON;
		} else {
			Rarity = WordRarity.STANDARD;
		}
	}

	public bool IsHintInUse(HintType hType,int indexOfType) {
		HintResult hr = Hints.GetExistingResult(hType, indexOfType);
		// A result that was never created counts as not in use.
		if (hr == null) {
			return false;
		}
		return hr.inUse;
	}

	public bool EquivalentPermitted(PhraseWord pw) {
		if (pw == null) {
			return false;
		}
		// Entries are compared by reference, position by position, over this word's length only.
		// This [A, B] against [A, B, C] is true, and the reverse is false. Two null arrays count
		// as equivalent.
		if (PermittedHints == null && pw.PermittedHints == null) {
			return true;
		}
		if (PermittedHints == null || pw.PermittedHints == null) {
			return false;
		}
		if (PermittedHints.Length > pw.PermittedHints.Length) {
			return false;
		}
		for (int i = 0; i < PermittedHints.Length; i++) {
			if (PermittedHints[i] != pw.PermittedHints[i]) {
				return false;
			}
		}
		return true;
	}

	public bool TypesContainsAllPermitted(HintType[] types) {
		if (PermittedHints == null && types == null) {
			return true;
		}
		if (PermittedHints == null || types == null) {
			return false;
		}
		// types may be longer than PermittedHints only if its extra slots are NONE. Permitted
		// [WORD_IMAGE_SEARCH] matches [WORD_IMAGE_SEARCH, NONE] but not [WORD_IMAGE_SEARCH,
		// WORD_NEWS_HINT], and order must agree.
		if (PermittedHints.Length > types.Length) {
			return false;
		}
		for (int i = 0; i < PermittedHints.Length; i++) {
			if (PermittedHints[i].ClueT != types[i]) {
				return false;
			}
		}
		for (int i = PermittedHints.Length; i < types.Length; i++) {
			if (types[i] != HintType.NONE) {
				return false;
			}
		}
		return true;
	}

	public void GeneratePermittedHints(GameFlow flow) {
		// Both overloads hand this word and its story data to a flow. Without a flow the permitted
		// hints stay as they were.
		if (flow != null) {
			flow.GeneratePermittedHints(this,StoryWord);
		}
	}

	public void GeneratePermittedHints() {
		if (GameStateManager.GameFlow.CurFlow != null) {
			GameStateManager.GameFlow.CurFlow.GeneratePermittedHints(this,StoryWord);
		}
	}

	//
	//
	// static stuff follows:
	//

	public static void TestSingularize() {
		// Logs each sample beside its StripWord result, e.g. "David's david".
		string[] test = { "David's", "bus", "tests", "buses", "love", "wolves", "glaSSes", "slickers",
			"wOmen", "children", "less", "plus", "giants", "oxen", "yes", "geese", "Lives",
			"babies", "puppies", "halves", "tastes", "carves", "genies" };
		for (int i = 0; i < test.Length; i++) {
			Debug.Log(test[i] + " " + PhraseWord.StripWord(test[i]));
		}
	}

	static public string StripWord(string str) {
		// Trims punctuation from both ends. An empty or all-punctuation string yields an empty
		// substring: "!!!" gives start 3, end 2 and length 0.
		int start = 0;
		for (start = 0; start < str.Length; start++) {
			if ( ! Char.IsPunctuation(str[start])) {
				break;
			}
		}
		int end = str.Length-1;
		// Stops at start, since the character there is already known not to be punctuation.
		for (; end > start; end--) {
			if ( ! Char.IsPunctuation(str[end])) {
				break;
			}
		}
		string s1 = str.Substring(start,end-start+1);
		// "David's" keeps its inner apostrophe here and becomes "david" through the possessive
		// rule.
		return GetSingularLowerCase(s1);
	}

	static public string GetSingularLowerCase(string str) {
		// Rules run in order and the first match wins: -ves, -ies, -ses, 's, a plain trailing s,
		// then the irregular table, which only matches whole words.
		string s = str.ToLower ();

		if (s.Length > 4) {
			string end = s.Substring (s.Length - 3, 3);
			// "lives" has i before -ves and gives "life", while "wolves" gives "wolf".
			if (end == "ves") {
				// may not be thorough enough
				if (s [s.Length - 4] == 'i') {
					return s.Substring (0, s.Length - 3) + "fe";
				} else {
					return s.Substring (0, s.Length - 3) + "f";
				}
			}
			if (end == "ies") {
				// "babies" gives "baby". Words of four letters or fewer skip both rules, so "ties"
				// falls through to the trailing-s rule and gives "tie".
				return s.Substring (0, s.Length - 3) + "y";
			}
		}

		if (s.Length > 3) {
			string end = s.Substring (s.Length - 2, 2);
			// "buses" gives "bus" and "glasses" gives "glass". A word in the singular list such as
			// "molasses" keeps its ending.
			if (end == "es" && s [s.Length - 3] == 's') {
				// get the exceptions first, otherwise removing "causes" to "cause" might cause trouble
				//	 removing "glasses" to "glass" not a problem
				if (IsSingularSEnding (s)) {
					// no op
				} else {
					return s.Substring (0, s.Length - 2);
				}
			} else if (end == "'s") {
				return s.Substring (0, s.Length - 2);
			}
		}

		// "tests" gives "test". Words ending in ss, such as "less", and listed words, such as
		// "bus", are kept.
		if (s.Length > 2 && s [s.Length - 1] == 's' && !IsSingularSEnding (s)) {
			return s.Substring (0, s.Length - 1);
		}

		// irregular stuff follows

		if (s == "feet") {
			return "foot";
		}
		if (s == "children") {
			return "child";
		}
		if (s == "geese") {
			return "goose";
		}
		if (s == "lice") {
			return "louse";
		}
		if (s == "men") {
			return "man";
		}
		if (s == "mice") {
			return "mouse";
		}
		if (s == "teeth") {
			return "tooth";
		}
		if (s == "women") {
			return "woman";
		}

		if (s == "alumnae") {
			return "alumna";
		}
		if (s == "alumni") {
			return "alumnus";
		}
		if (s == "automata") {
			return "automaton";
		}
		if (s == "criteria") {
			return "criterion";
		}
		if (s == "phenomena") {
			return "phenomenon";
		}
		if (s == "polyhedra") {
			return "polyhedron";
		}
		if (s == "data") {
			return "datum";
		}
		if (s == "media") {
			return "medium";
		}
		if (s == "millennia") {
			return "millennium";
		}
		if (s == "spectra") {
			return "spectrum";
		}
		if (s == "foci") {
			return "focus";
		}
		if (s == "radii") {
			return "radius";
		}
		if (s == "fungi") {
			return "fungus";
		}
		if (s == "oxen") {
			return "ox";
		}

		return s;
	}

	public static bool IsSingularSEnding(string lc) {
		// Needs at least two characters, and both callers pass only longer words. Returns true for
		// any word ending in ss and for a fixed list of singular words ending in s.
		if (lc [lc.Length - 2] == 's' || lc == "alas" || lc == "bias" || lc == "bus" 
			|| lc == "cactus"	
			|| lc == "diabetes"
			|| lc == "dias"
			|| lc == "dialysis"
			|| lc == "emphasis"
			|| lc == "famous"
			|| lc == "gas"
			|| lc == "has"
			|| lc == "hippopotamus"
			|| lc == "iris"
			|| lc == "lens"
			|| lc == "mantis"
			|| lc == "massachusetts"
			|| lc == "measles"
			|| lc == "minus"
			|| lc == "molasses"
			|| lc == "mumps"
			|| lc == "news"
			|| lc == "octopus"
			|| lc == "pants"
			|| lc == "papyrus"
			|| lc == "physics"
			|| lc == "platypus"
			|| lc == "plus"
			|| lc == "pus"
			|| lc == "stylus"
			|| lc == "walrus"
			|| lc == "yes") {
			return true;
		}
		return false;
	}

	public static bool IsVowel(char c) {
		// Checks lowercase vowels only, so 'A' returns false.
		if (c == 'a' || c == 'e' || c == 'i' || c == 'o' || c == 'u') {
			return true;
		}
		return false;
	}

	public bool HasCannedResults {
		get {
			return (mCannedResults != null && mCannedResults.Count > 0);
		}
	}

	public void AssembleCannedResults(bool force = false) {
		if (StoryWord == null) {
			// this can be permitted
			return;
		}
		// Skips the work once the list has entries. force bypasses this check.
		if (mCannedResults != null && mCannedResults.Count > 0 && !force) {
			return;
		}
		if (mCannedResults == null) {
			mCannedResults = new List<ResultsCan>(StoryWord.CannedClueCount);
		}
		// Entries are appended in a fixed order: twitter, web, image, news. The index lookups
		// below count within a type in this list order.
		if (StoryWord.ctwitter != null) {
			for (int i = 0; i < StoryWord.ctwitter.Length; i++) {
				mCannedResults.Add(CreateCan(StoryWord.ctwitter[i]));
			}
		}
		if (StoryWord.cweb != null) {
			for (int i = 0; i < StoryWord.cweb.Length; i++) {
				mCannedResults.Add(CreateCan(StoryWord.cweb[i]));
			}
		}
		if (StoryWord.cimage != null) {
			for (int i = 0; i < StoryWord.cimage.Length; i++) {
				mCannedResults.Add(CreateCan(StoryWord.cimage[i]));
			}
		}
		if (StoryWord.cnews != null) {
			for (int i = 0; i < StoryWord.cnews.Length; i++) {
				mCannedResults.Add(CreateCan(StoryWord.cnews[i]));
			}
		}
	}

	public bool HasCannedResult(HintType t) {
		// A common word always reports having the common-word hint without consulting the list.
		// Otherwise the list is built on first use and stays null without story data.
		if (t == HintType.WORD_COMMON_HINT && isCommon) {
			return true;
		}
		if (mCannedResults == null) {
			AssembleCannedResults();
			if (mCannedResults == null) {
				return false;
			}
		}
		foreach (ResultsCan r in mCannedResults) {
			if (r.HType == t) {
				return true;
			}
		}
		return false;
	}

	public ResultsCan GetCannedResult(HintType t, int xmlIndex, bool clampXmlIndex = true) {
		if (mCannedResults == null) {
			return null;
		}
		// xmlIndex counts only results of type t, from 0 in list order. With three image results,
		// index 1 returns the second and records 1 in XmlLookupIndex.
		int ctr = 0;
		int valid = 0;
		foreach (ResultsCan r in mCannedResults) {
			if (r.HType == t) {
				valid++;
				if (ctr == xmlIndex) {
					r.XmlLookupIndex = ctr;
					return r;
				} else {
					ctr++;
				}
			}
		}
		if (clampXmlIndex) {
			// try a fallback
			ctr = 0;
			Debug.LogWarning("Invalid xmlIndex " + xmlIndex + " for hint " + t + " valid = (0 - " + (valid - 1) + ")");
			// valid now equals the number of results of type t. xmlIndex 5 with three results is
			// clamped to 2 and returns the last one. With no results of the type, null is
			// returned.
			xmlIndex = Mathf.Clamp(xmlIndex, 0, valid - 1);
			foreach (ResultsCan r in mCannedResults) {
				if (r.HType == t) {
					if (ctr == xmlIndex) {
						r.XmlLookupIndex = ctr;
						return r;
					} else {
						ctr++;
					}
				}
			}
		}
		return null;
	}

	public ResultsCan GetCannedResult(HintType t) {
		if (mCannedResults == null) {
			return null;
		}
		// Returns the first result of the type not yet marked Used, or null.
		foreach (ResultsCan r in mCannedResults) {
			if (r.HType == t && ! r.Used) {
				return r;
			}
		}
		return null;
	}

	public List<ResultsCan> AllUsedResults(HintType t) {
		List<ResultsCan> results = new List<ResultsCan>();
		if (mCannedResults == null) {
			// Null when nothing has been assembled, otherwise a list that may be empty.
			return null;
		}
		foreach (ResultsCan r in mCannedResults) {
			if (r.HType == t && r.Used) {
				results.Add(r);
			}
		}
		return results;
	}

	public ResultsCan GetCannedResult(HintType t,ChooseElimination chooser) {
		if (mCannedResults == null) {
			return null;
		}
		// Counts unused results of the type, lets the chooser pick an index from that count, then
		// walks to that unused result. XmlLookupIndex receives the position among unused results,
		// not among all results of the type.
		int ctr = 0;
		foreach (ResultsCan r in mCannedResults) {
			if (r.HType == t && ! r.Used) {
				ctr++;
			}
		}
		if (ctr <= 0) {
			return null;
		}

		chooser.Reset(ctr);
		int index;
		chooser.Choose(out index);

		// now we want to pick the index 'th one
		ctr = 0;
		for (int i = 0; i < mCannedResults.Count; i++) {
			if (mCannedResults[i].HType == t && ! mCannedResults[i].Used) {
				if (ctr == index) {
					mCannedResults[i].XmlLookupIndex = ctr;
					return mCannedResults[i];
				}
				ctr++;
			}
		}
		// Reached only if the chooser returns an index outside 0 to count - 1.
		Asserts.Assert(false);
		return null;
	}

	/// <summary>
	/// Each overload copies the XML fields into a new result object wrapped with a fixed hint type
	/// and index 0. The web overload takes its type from the XML instead.
	/// </summary>
	static public CannedClueResult<Tweet> CreateCan(TwitterClueXml x) {
		Tweet t = new Tweet();
		t.from_user_name = x.twit_fun;
		t.from_user = x.twit_fu;
		t.created_at = x.Time;
		t.text = x.twit_text;
		return new CannedClueResult<Tweet>(HintType.WORD_TWITTER_SEARCH,t,0,null);
	}

	static public CannedClueResult<Web_BingResults> CreateCan(WebClueXml x) {
		Web_BingResults w = new Web_BingResults();
		w.Title = x.title;
		w.DisplayUrl = x.url;
		w.Description = x.descrip;
		w.HiddenUrl = x.HiddenUrl;
		return new CannedClueResult<Web_BingResults>(x.HType,w,0,null);
	}

	static public CannedClueResult<ImageClueXml> CreateCan(ImageClueXml x) {
		// CAREFUL - not actually clones
		return new CannedClueResult<ImageClueXml>(HintType.WORD_IMAGE_SEARCH,x,0,null);
	}

	static public CannedClueResult<BingNewsResults> CreateCan(NewsClueXml x) {
		BingNewsResults b = new BingNewsResults();
		b.Date = x.date;
		b.Source = x.source;
		b.Description = x.descrip;
		b.Title = x.title;
		b.Url = x.url;
		b.HiddenUrl = x.HiddenUrl;
		return new CannedClueResult<BingNewsResults>(HintType.WORD_NEWS_HINT, b,0,null);
	}

	/// <summary>
	/// Backing text for Text and ActualText. Write it through SetText so SingularLowercaseText
	/// stays in step.
	/// </summary>
	protected string mText;
	/// <summary>
	/// The StripWord lemma of mText, used by MatchesText.
	/// </summary>
	public string SingularLowercaseText;
	public bool IsSolved;
	public PhraseObject Parent;
	public string PartOfSpeech;
	public int PhraseIndex;
	public HintCache Hints;
	public List<HintWord> CorrespondingHints;
	public EligibleWordList Eligible;
	public float	PlayTime;
	public int		IncorrectGuesses;

	public bool EligibleWord_RestorePositionsSet;
	protected Vector3 mEligibleWord_SpringRestorePosition;
	public Vector3 EligibleWord_FreezerRestorePosition;
	public bool Hints_RestorePositionSet;
	public Vector3 Hints_SpringRestorePosition;
	public Vector3 Hints_FreezerRestorePosition;

	/// <summary>
	/// Filled by the game flow in GeneratePermittedHints. Its order matters to PermittedType,
	/// AutoRequestClue and the two equivalence checks.
	/// </summary>
	public ClueEquipmentType[]	PermittedHints;
	private static PhraseWord selectedInstance;

	public StoryChapterPuzzlePword	StoryWord;
	protected List<ResultsCan>	mCannedResults;
	
	public PhraseWord() {
		IsSolved = false;
		CorrespondingHints = new List<HintWord> ();
		PhraseIndex = 0;
		// The hint cache receives this word, so it is created in the constructor rather than in a
		// field initializer.
		Hints = new HintCache(this);
	}

}

/// <summary>
/// Equality and hashing use Word only, so instances with equal text are equal whatever their
/// lemmas.
/// </summary>
public class PlayerMadeWord {
	public string Word;
	public string Lemma;			// Lemma = stripped, lower-case, singular version of string

	public PlayerMadeWord() {
		Word = string.Empty;
		Lemma = string.Empty;
	}

	public PlayerMadeWord(string s,bool constructLemma) {
		Word = s;
		// The lemma is computed with StripWord only on request. Otherwise it stays empty.
		if (constructLemma) {
			Lemma = PhraseWord.StripWord(s);
		} else {
			Lemma = string.Empty;
		}
	}

	public override bool Equals(System.Object obj) {
		PlayerMadeWord pmw = obj as PlayerMadeWord;
		if (pmw != null) {
			return string.Equals(Word,pmw.Word);
		}
		return false;
	}
	public bool Equals(string s) {
		return string.Equals(Word,s);
	}
	public override int GetHashCode() {
		return Word.GetHashCode();
	}

	public override string ToString() {
		// Gives the text and its lemma, e.g. "Wolves (wolf)" when built with constructLemma.
		return Word + " (" + Lemma + ")";
	}
}

/// <summary>
/// Blocked words are stored as dictionary keys. Every value is 0, and only key presence is checked.
/// </summary>
public class BadWordDictionary {
	public Dictionary<string,int> Words;

	public BadWordDictionary() {
		// The dictionary is filled through a local of the same name and assigned to the field at
		// the end. Add throws on a repeated key, so each entry must be unique.
		Dictionary<string,int>	Words = new Dictionary<string, int>();
		Words.Add("ahole",0);
		Words.Add("anus",0);
		Words.Add("asholes",0);
		Words.Add("ass",0);
		Words.Add("asses",0);
		Words.Add("assface",0);
		Words.Add("asshole",0);
		Words.Add("assholes",0);
		Words.Add("asswipe",0);
		Words.Add("bastard",0);
		Words.Add("bastards",0);
		Words.Add("basterds",0);
		Words.Add("basterdz",0);
		Words.Add("biatch",0);
		Words.Add("bitch",0);
		Words.Add("b*tch",0);
		Words.Add("bitches",0);
		Words.Add("blow job",0);
		Words.Add("butthole",0);
		Words.Add("buttwipe",0);
		Words.Add("cnts",0);
		Words.Add("cock",0);
		Words.Add("cockhead",0);
		Words.Add("cock-head",0);
		Words.Add("cocks",0);
		Words.Add("cocksucker",0);
		Words.Add("cum",0);
		Words.Add("cunt",0);
		Words.Add("cunts",0);
		Words.Add("cuntz",0);
		Words.Add("dick",0);
		Words.Add("dicks",0);
		Words.Add("dickhead",0);
		Words.Add("dickheads",0);
		Words.Add("dildo",0);
		Words.Add("dildos",0);
		Words.Add("enema",0);
		Words.Add("fag",0);
		Words.Add("faggit",0);
		Words.Add("faggot",0);
		Words.Add("faggots",0);
		Words.Add("fags",0);
		Words.Add("fagz",0);
		Words.Add("fuck",0);
		Words.Add("fucker",0);
		Words.Add("fckin",0);
		Words.Add("fcking",0);
		Words.Add("fuckin",0);
		Words.Add("fucking",0);
		Words.Add("fucks",0);
		Words.Add("fucka",0);
		Words.Add("fuk",0);
		Words.Add("gayboy",0);
		Words.Add("gayz",0);
		Words.Add("god-damned",0);
		Words.Add("goddamn",0);
		Words.Add("goddamned",0);
		Words.Add("jackoff",0);
		Words.Add("jerk-off",0);
		Words.Add("jizm",0);
		Words.Add("jizz",0);
		Words.Add("kunt",0);
		Words.Add("kunts",0);
		Words.Add("mother-fucker",0);
		Words.Add("murder",0);
		Words.Add("murderer",0);
		Words.Add("paki",0);
		Words.Add("penis",0);
		Words.Add("penis-breath",0);
		Words.Add("pussy",0);
		Words.Add("queer",0);
		Words.Add("queers",0);
		Words.Add("rape",0);
		Words.Add("rapist",0);
		Words.Add("rectum",0);
		Words.Add("retard",0);
		Words.Add("schlong",0);
		Words.Add("shit",0);
		Words.Add("shits",0);
		Words.Add("shitter",0);
		Words.Add("shitty",0);
		Words.Add("shity",0);
		Words.Add("skank",0);
		Words.Add("skankey",0);
		Words.Add("skanks",0);
		Words.Add("skanky",0);
		Words.Add("slut",0);
		Words.Add("sluts",0);
		Words.Add("slutty",0);
		Words.Add("slutz",0);
		Words.Add("herpes",0);
		Words.Add("son-of-a-bitch",0);
		Words.Add("tit",0);
		Words.Add("tits",0);
		Words.Add("turd",0);
		Words.Add("vagina",0);
		Words.Add("vulva",0);
		Words.Add("whore",0);
		Words.Add("whores",0);
		Words.Add("hoe",0);
		Words.Add("hoes",0);
		Words.Add("blowjob",0);
		Words.Add("blowjobs",0);
		Words.Add("clit",0);
		Words.Add("clits",0);
		Words.Add("fatass",0);
		Words.Add("fcuk",0);
		Words.Add("fux0r",0);
		Words.Add("jism",0);
		Words.Add("motherfucker",0);
		Words.Add("s.o.b.",0);
		Words.Add("mofo",0);
		Words.Add("nazi",0);
		Words.Add("nigga",0);
		Words.Add("niggah",0);
		Words.Add("niggas",0);
		Words.Add("nigger",0);
		Words.Add("niggers",0);
		Words.Add("nutsack",0);
		Words.Add("nutsacks",0);
		Words.Add("phuck",0);
		Words.Add("phucks",0);
		Words.Add("phucka",0);
		Words.Add("phuckas",0);
		Words.Add("phucker",0);
		Words.Add("scrotum",0);
		Words.Add("shemale",0);
		Words.Add("sex",0);
		Words.Add("teets",0);
		Words.Add("boobs",0);
		Words.Add("b00bs",0);
		Words.Add("testical",0);
		Words.Add("testicle",0);
		Words.Add("wank",0);
		Words.Add("damn",0);
		Words.Add("butt-pirate",0);
		Words.Add("buttpirate",0);
		Words.Add("cabron",0);
		Words.Add("dupa",0);
		Words.Add("ejackulate",0);
		Words.Add("ejaculate",0);
		Words.Add("ejaculant",0);
		Words.Add("foreskin",0);
		Words.Add("gook",0);
		Words.Add("lesbo",0);
		Words.Add("porn",0);
		Words.Add("p0rn",0);
		Words.Add("pr0n",0);
		Words.Add("queef",0);
		Words.Add("spic",0);
		Words.Add("splooge",0);
		Words.Add("abortion",0);
		Words.Add("drug",0);
		Words.Add("drugs",0);
		Words.Add("marijuana",0);
		Words.Add("cocaine",0);
		Words.Add("heroin",0);
		Words.Add("meth",0);
		Words.Add("methamphetamine",0);
		Words.Add("lsd",0);
		Words.Add("opium",0);
		Words.Add("shrooms",0);
		Words.Add("pcp",0);
		Words.Add("arab",0);
		Words.Add("jew",0);
		Words.Add("christian",0);
		Words.Add("christ",0);
		Words.Add("religion",0);
		Words.Add("Mohamad",0);
		Words.Add("Mohamed",0);
		Words.Add("Muhammad",0);

		this.Words = Words;
	}

	public bool IsBad(string word) {
		int val;
		// Lowercases the word before lookup, with keys compared case-sensitively. IsBadLower skips
		// the lowercasing for callers that already hold lowercase text.
		return Words.TryGetValue(word.ToLower(), out val);
	}

	public bool IsBadLower(string word) {
		int val;
		return Words.TryGetValue(word, out val);
	}
}
