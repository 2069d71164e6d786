/*
 * Small hint helpers: HintSpecifier names one hint slot of a word, with an optional override type
 * used for display, and HintTypeUtils converts clue names to HintType values, gives display names
 * and sorts types into word and phrase groups.
 */
using System.Collections.Generic;
using UnityEngine;

public struct HintSpecifier {
	public PhraseWord Word;
	public HintType Type;
	public int IndexOfType;
	public HintType OverrideType;
	/// <summary>
	/// The override, when set, wins over Type.
	/// </summary>
	public HintType TypeToShow {
		get {
			if(OverrideType == HintType.NONE) {
				return Type;
			} else {
				return OverrideType;
			}
		}
	}

	/// <summary>
	/// IndexOfType -1 marks no index; InUse only looks at Type, so a reset specifier reads as
	/// unused.
	/// </summary>
	public void Reset() {
		Word = null;
		Type = HintType.NONE;
		OverrideType = HintType.NONE;
		IndexOfType = -1;
	}

	public bool InUse {
		get {
			return Type != HintType.NONE;
		}
	}
}

public class HintTypeUtils {
	/// <summary>
	/// Matching is exact and case-sensitive; "wiki" and "wikipedia" both map to the Wikipedia type,
	/// and any other name logs an error and returns NONE.
	/// </summary>
	public static HintType MatchingClue(string clueName) {
		switch(clueName) {
			case "twitter":
				return HintType.WORD_TWITTER_SEARCH;
			case "web":
				return HintType.WORD_WEB_SEARCH;
			case "image":
				return HintType.WORD_IMAGE_SEARCH;
			case "wiki":
			case "wikipedia":
				return HintType.WORD_WIKI_SEARCH;
			case "news":
				return HintType.WORD_NEWS_HINT;
			case "hacker":
				return HintType.WORD_HACKER_HINT;
			default:
				Debug.LogError("Cannot find matching clue for name " + clueName);
				break;
		}

		return HintType.NONE;
	}

	public static string GetName(HintType hint) {
		switch(hint) {
			case HintType.NONE:
				return "Empty Clue";
			case HintType.PHRASE_WEB_SEARCH:
				return "BAD!!!!!";
			case HintType.PROMPT:
				return "Puzzle Prompt";
			case HintType.WORD_COMMON_HINT:
				return "Common Word";
			case HintType.WORD_HACKER_HINT:
				return "Hacker's Dictionary";
			case HintType.WORD_IMAGE_SEARCH:
				return "Image Clue";
			case HintType.WORD_NEWS_HINT:
				return "News Clue";
			case HintType.WORD_TWITTER_SEARCH:
				return "Twitter Clue";
			case HintType.WORD_WEB_SEARCH:
				return "Web Search Clue";
			case HintType.WORD_WIKI_SEARCH:
				return "Wikipedia Clue";
		}

		return "UNKNOWN";
	}

	public static bool IsCommonHintType(HintType ht) {
		switch(ht) {
			case HintType.WORD_COMMON_HINT:
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true for every type passed.
	/// </summary>
	public static bool ContainsPromptBox(HintType ht) {
		return true;
	}

	/// <summary>
	/// NONE, PROMPT and PHRASE_WEB_SEARCH are not word types; the last two are the phrase types
	/// below.
	/// </summary>
	public static bool IsWordHintType(HintType ht) {
		switch(ht) {
			case HintType.WORD_IMAGE_SEARCH:
			case HintType.WORD_WIKI_SEARCH:
			case HintType.WORD_TWITTER_SEARCH:
			case HintType.WORD_WEB_SEARCH:
			case HintType.WORD_NEWS_HINT:
			case HintType.WORD_HACKER_HINT:
			case HintType.WORD_COMMON_HINT:
				return true;
		}

		return false;
	}

	public static bool IsPhraseHintType(HintType ht) {
		switch(ht) {
			case HintType.PHRASE_WEB_SEARCH:
			case HintType.PROMPT:
				return true;
		}

		return false;
	}
}
