/*
 * Turns a line of text into an array of DisplayableWord items for display. Each token from
 * StringUtils.StandardSplit becomes a plain, newline or tab word, or, when it matches, a heart
 * icon, a clue-power icon or a HintWord tied to a PhraseWord. Every method returns an empty array
 * for null or empty text and sets its out counter to the number of special words it produced. The
 * hint methods test either one given PhraseWord or PhraseObject.ActivePhrase, and produce only
 * plain words when neither is available. The internet variants also break long tokens into parts
 * with StringUtils.SplitInternetWord, so their result can hold more items than there are tokens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class AnalyzeHintText {
	/// <summary>
	/// Compares against the two-character sequences backslash-n and backslash-t as written in the
	/// text, not real control characters; any other token becomes a PresentationWord.
	/// </summary>
	public static DisplayableWord ParsePresoWord(string hw) {
		if (hw == "\\n") return default(NewlineWord);
		if (hw == "\\t") return default(TabWord);
		return new PresentationWord(hw);
	}
	/// <summary>
	/// One output item per token, in order, with no matching at all.
	/// </summary>
	public static DisplayableWord[] GeneratePresentationWords(string text) {
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new DisplayableWord[split.Length];
		int iter = 0;
		foreach (var hw in split) {
			ret[iter] = ParsePresoWord(hw);
			iter++;
		}
		return ret;
	}
	
	/// <summary>
	/// Tokens exactly "heart", "heart." or "hearts" take the next unused entry of hearts in order,
	/// so hearts must hold at least as many entries as such tokens; with hearts null every token
	/// stays plain. Example: "lose a heart or two hearts" uses hearts[0] and hearts[1] and returns
	/// iconCount 2.
	/// </summary>
	public static DisplayableWord[] GenerateHeartWords(string text, FallApartHeart[] hearts, out int iconCount, float heartScale = 1f) {
		iconCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new DisplayableWord[split.Length];
		int iter = 0;
		if (hearts == null) {
			foreach (var hw in split) {
				ret[iter] = ParsePresoWord(hw);
				iter++;
			}
		} else {
			foreach (var hw in split) {
				if (hw.Length >= 5 && (hw == "heart" || hw == "heart." || hw == "hearts")) {
					var word = new HeartWord(hearts[iconCount], heartScale);
					iconCount++;
					ret[iter] = word;
				} else {
					ret[iter] = ParsePresoWord(hw);
				}
				iter++;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Same scheme as GenerateHeartWords for "cluepower" and "cluepower.", with each icon sized
	/// from HeartManager.HEART_SIZE.x times iconScale; icons needs one entry per such token.
	/// </summary>
	public static DisplayableWord[] GenerateCluePowerWords(string text, Transform[] icons, out int iconCount, float iconScale = 1f) {
		iconCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new DisplayableWord[split.Length];
		int iter = 0;
		if (icons == null) {
			foreach (var hw in split) {
				ret[iter] = ParsePresoWord(hw);
				iter++;
			}
		} else {
			foreach (var hw in split) {
				if (hw.Length >= 9 && (hw == "cluepower" || hw == "cluepower.")) {
					var word = new CluePowerWord(icons[iconCount], HeartManager.HEART_SIZE.x * iconScale);
					iconCount++;
					ret[iter] = word;
				} else {
					ret[iter] = ParsePresoWord(hw);
				}
				iter++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Every token that individualWord.MatchesText accepts becomes a HintWord and the rest stay
	/// plain, so the output length equals the token count.
	/// </summary>
	public static DisplayableWord[] AnalyzeTextString(string text, PhraseWord individualWord, out int hintCount) {
		hintCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new DisplayableWord[split.Length];
		int iter = 0;
		if (individualWord == null) {
			foreach (var hw in split) {
				ret[iter] = ParsePresoWord(hw);
				iter++;
			}
		} else {
			foreach (var hw in split) {
				if (individualWord.MatchesText(hw)) {
					var hint = new HintWord();
					// Fills the hint's bare word and its leading and trailing punctuation fields
					// from the token.
					PhraseObject.PullPunctuation(hw, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
					// Matches against a single PhraseWord always record duplicate index 0; only
					// the active-phrase methods take the index from CheckHintWord.
					hint.DuplicateIndex = 0;
					hint.Corresponding = individualWord;
					hint.AssociatedMagnet = null;
					++hintCount;
					ret[iter] = hint;
				} else {
					ret[iter] = ParsePresoWord(hw);
				}
				++iter;
			}
		}
		return ret;
	}

	/// <summary>
	/// Same as the overload above, but each token is checked against the active phrase through
	/// CheckHintWord, which also reports which PhraseWord matched and a duplicate index.
	/// </summary>
	public static DisplayableWord[] AnalyzeTextString(string text, out int hintCount) {
		hintCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new DisplayableWord[split.Length];
		int iter = 0;
		if (PhraseObject.ActivePhrase == null) {
			foreach (var hw in split) {
				ret[iter] = ParsePresoWord(hw);
				iter++;
			}
		} else {
			var phrase = PhraseObject.ActivePhrase;
			// The phrase's hint-word counts are reset once, before any CheckHintWord call of this
			// scan.
			phrase.ResetHintWordCounts();
			PhraseWord matched;
			int dupIndex;
			foreach (var hw in split) {
				if (phrase.CheckHintWord(hw, out matched, out dupIndex)) {
					var hint = new HintWord();
					PhraseObject.PullPunctuation(hw, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
					hint.DuplicateIndex = dupIndex;
					hint.Corresponding = matched;
					hint.AssociatedMagnet = null;
					++hintCount;
					ret[iter] = hint;
				} else {
					ret[iter] = ParsePresoWord(hw);
				}
				++iter;
			}
		} 
		return ret;
	}

	/// <summary>
	/// With a null individualWord the whole job goes to the active-phrase overload. Tokens no
	/// longer than individualWord.Text are tested whole; longer ones are split into parts first,
	/// and parts may be joined back together to find the word.
	/// </summary>
	public static DisplayableWord[] AnalyzeInternetText(string text, PhraseWord individualWord, out int hintCount) {
		hintCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		if (individualWord == null) {
			return AnalyzeInternetText(text, out hintCount);
		}

		var split = StringUtils.StandardSplit(text);
		var ret = new List<DisplayableWord>(split.Length);
		var buffer = new StringBuilder(64);
		var f = new List<StringUtils.SplitResult>();
		var l = new List<string>();
		foreach (var hw in split) {
			// Short tokens skip splitting and are tested whole.
			if (hw.Length <= individualWord.Text.Length) {
				if (individualWord.MatchesText(hw)) {
					var hint = new HintWord();
					PhraseObject.PullPunctuation(hw, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
					hint.DuplicateIndex = 0;
					hint.Corresponding = individualWord;
					hint.AssociatedMagnet = null;
					hintCount += 1;
					ret.Add(hint);
				} else {
					ret.Add(ParsePresoWord(hw));
				}
			} else {
				// SplitInternetWord fills f with the token's parts, each flagged as separator or
				// not; a count above 1 means the token broke into several parts.
				int count = StringUtils.SplitInternetWord(hw, f, l, buffer);
				if (count > 1) {
					// The builder was just passed to SplitInternetWord, so it is emptied before
					// collecting the text that lies between hint matches.
					buffer.Length = 0;
					// In this overload sep is also set false after a separator, so any
					// non-matching part that follows buffered text is appended and the whole
					// buffer is retried as a match.
					bool sep = false;
					foreach (var strp in f) {
						if (strp.IsSeparator) {
							buffer.Append(strp.Str);
							sep = false;
						} else {
							// A part that matches on its own first flushes any buffered text as
							// one plain word, then becomes a hint, so output order follows the
							// order of parts in the token.
							if (individualWord.MatchesText(strp.Str)) {
								if (buffer.Length > 0) {
									ret.Add(ParsePresoWord(buffer.ToString()));
									buffer.Length = 0;
								}
								var hint = new HintWord();
								PhraseObject.PullPunctuation(strp.Str, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
								hint.DuplicateIndex = 0;
								hint.Corresponding = individualWord;
								hint.AssociatedMagnet = null;
								hintCount += 1;
								ret.Add(hint);
							} else if (!sep && buffer.Length > 0) {
								buffer.Append(strp.Str);
								if (individualWord.MatchesText(buffer.ToString())) {
									var hint = new HintWord();
									PhraseObject.PullPunctuation(buffer.ToString(), out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
									hint.DuplicateIndex = 0;
									hint.Corresponding = individualWord;
									hint.AssociatedMagnet = null;
									hintCount += 1;
									ret.Add(hint);
									buffer.Length = 0;
								}
							} else {
								buffer.Append(strp.Str);
							}
						}
					}
					// Whatever is left after the last part is added as one plain word.
					if (buffer.Length > 0) {
						ret.Add(ParsePresoWord(buffer.ToString()));
					}
				} else {
					if (individualWord.MatchesText(hw)) {
						var word = new HintWord();
						PhraseObject.PullPunctuation(hw, out word.BareWord, out word.LeadPunctuation, out word.TrailPunctuation);
						word.DuplicateIndex = 0;
						word.Corresponding = individualWord;
						word.AssociatedMagnet = null;
						hintCount += 1;
						ret.Add(word);
					} else {
						ret.Add(ParsePresoWord(hw));
					}
				}
			}
		}
		return ret.ToArray();
	}

	/// <summary>
	/// Active-phrase form of the internet scan: every token goes through SplitInternetWord with no
	/// length shortcut, and parts are checked with CheckHintWord, so hints carry the matched
	/// PhraseWord and its duplicate index.
	/// </summary>
	public static DisplayableWord[] AnalyzeInternetText(string text, out int hintCount) {
		hintCount = 0;
		if (string.IsNullOrEmpty(text)) return new DisplayableWord[0];
		
		var split = StringUtils.StandardSplit(text);
		var ret = new List<DisplayableWord>(split.Length);
		if (PhraseObject.ActivePhrase == null) {
			foreach (var hw in split) {
				ret.Add(ParsePresoWord(hw));
			}
		} else {
			var phrase = PhraseObject.ActivePhrase;
			phrase.ResetHintWordCounts();
			PhraseWord matched;
			int dupIndex;
			var buffer = new StringBuilder(64);
			var f = new List<StringUtils.SplitResult>();
			var l = new List<string>();
			foreach (var hw in split) {
				int count = StringUtils.SplitInternetWord(hw, f, l, buffer);
				if (count > 1) {
					buffer.Length = 0;
					// sep turns true at the first separator and stays true for the rest of the
					// token, so joining and retrying happens only before any separator. Example:
					// for parts X, Y, "-", Z, Y can be joined to X and "XY" retried, but Z after
					// the dash is only appended.
					bool sep = false;

					foreach (var strp in f) {
						if (strp.IsSeparator) {
							buffer.Append(strp.Str);
							sep = true;
						} else {
							if (phrase.CheckHintWord(strp.Str, out matched, out dupIndex)) {
								if (buffer.Length > 0) {
									ret.Add(ParsePresoWord(buffer.ToString()));
									buffer.Length = 0;
								}
								var hint = new HintWord();
								PhraseObject.PullPunctuation(strp.Str, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
								hint.DuplicateIndex = dupIndex;
								hint.Corresponding = matched;
								hint.AssociatedMagnet = null;
								hintCount += 1;
								ret.Add(hint);
							} else if (!sep && buffer.Length > 0) {
								buffer.Append(strp.Str);
								if (phrase.CheckHintWord(buffer.ToString(), out matched, out dupIndex)) {
									var hint = new HintWord();
									PhraseObject.PullPunctuation(buffer.ToString(), out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
									hint.DuplicateIndex = dupIndex;
									hint.Corresponding = matched;
									hint.AssociatedMagnet = null;
									hintCount += 1;
									ret.Add(hint);
									buffer.Length = 0;
								}
							} else {
								buffer.Append(strp.Str);
							}
						}
					}
					if (buffer.Length > 0) {
						ret.Add(ParsePresoWord(buffer.ToString()));
					}
				} else {
					if (phrase.CheckHintWord(hw, out matched, out dupIndex)) {
						var hint = new HintWord();
						PhraseObject.PullPunctuation(hw, out hint.BareWord, out hint.LeadPunctuation, out hint.TrailPunctuation);
						hint.DuplicateIndex = dupIndex;
						hint.Corresponding = matched;
						hint.AssociatedMagnet = null;
						hintCount += 1;
						ret.Add(hint);
					} else {
						ret.Add(ParsePresoWord(hw));
					}
				}
			}
		}
		return ret.ToArray();
	}
}
