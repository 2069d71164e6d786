/*
 * Static text helpers: splitting on whitespace or URL punctuation, counting characters, splitting
 * camel case, trimming punctuation, and quick checks for URLs and all-caps text. SplitInternetWord
 * builds on SplitCamelCase, and both fill lists and a StringBuilder passed in by the caller,
 * clearing them first, so the caller owns these buffers and each call overwrites what the last one
 * left.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;

public class StringUtils
{
	/// <summary>
	/// Runs of separators give no empty entries: "a  b\n" becomes ["a", "b"].
	/// </summary>
	public static string[] StandardSplit(string text)
	{
		return text.Split(new char[]{' ', '\t', '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Also splits on URL punctuation: "foo.bar/baz_qux-x:y" becomes foo, bar, baz, qux, x, y.
	/// </summary>
	public static string[] InternetSplit(string text)
	{
		return text.Split(new char[]{' ', '\t', '\n', '\r', '.', '/', '_', '-', ':'}, StringSplitOptions.RemoveEmptyEntries);
	}

	public static int CharacterCount(string text, char c)
	{
		int count = 0;
		foreach(char i in text)
		{
			if (i == c)
			{
				count++;
			}
		}
		return count;
	}

	public static int CharacterCountIgnoreCase(string text, char c)
	{
		int count = 0;
		// Both sides are lowercased with the current culture before comparing.
		text = text.ToLower();
		c = char.ToLower(c);
		foreach(char i in text)
		{
			if (i == c)
			{
				count++;
			}
		}
		return count;
	}

	public static bool ContainsDescendingCharacter(string text)
	{
		char [] descendingChars = new char[] {'J', 'Q', 'g', 'j', 'p', 'q', 'y', ',', ';', '@', '{', '}', '(', ')'};
		return (text.IndexOfAny(descendingChars) != -1);
	}

	public static int CountCharacterOccurences(string text, char c)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		return CountCharacterOccurences(text, c, 0, text.Length);
	}

	/// <summary>
	/// Counts in the half-open range [startIndex, endIndex), clamped to the string: "a,b,c" with
	/// ',' from 2 to 99 clamps the end to 5, checks indices 2 to 4 and returns 1. A start past the
	/// end returns 0.
	/// </summary>
	public static int CountCharacterOccurences(string text, char c, int startIndex, int endIndex)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}

		startIndex = Mathf.Max(startIndex, 0);
		endIndex = Mathf.Min(endIndex, text.Length);

		int count = 0;
		for (int i = startIndex; i < endIndex; i++)
		{
			if (text[i] == c)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The first pass breaks before a capital-then-lowercase pair that follows any non-lowercase
	/// char, the second between a lowercase and a capital: "XMLHttpRequest" becomes "XML
	/// HttpRequest", then "XML Http Request".
	/// </summary>
	public static string SplitCamelCaseRegex(string str)
	{
		return Regex.Replace(
			Regex.Replace(
				str,
				@"(\P{Ll})(\p{Lu}\p{Ll})",
				"$1 $2"
				),
			@"(\p{Ll})(\p{Lu})",
			"$1 $2");
	}

	/// <summary>
	/// Str is either a run of word characters or a run of separators, and IsSeparator tells which.
	/// </summary>
	public struct SplitResult
	{
		public SplitResult(string str, bool isSep)
		{
			IsSeparator = isSep;
			Str = str;
		}

		public bool IsSeparator;
		public string Str;
	}

	/// <summary>
	/// Splits each camel-case piece into alternating word runs and separator runs, keeping adjacent
	/// separators together, and returns how many were found. "fooBar.baz" gives pieces "foo" and
	/// "Bar.baz", then foo, Bar, ".", baz, a count of 4.
	/// </summary>
	public static int SplitInternetWord(string stringToSplit, List<SplitResult> result, List<string> tmp, StringBuilder sb)
	{
		SplitCamelCase(stringToSplit, tmp, sb);

		char[] separators = new char[] {'.', '/', '_', '-', ':'};

		// Reset because SplitCamelCase left the last piece's text in the same builder.
		sb.Length = 0;
		result.Clear();
		bool lastWasSeparator = false;
		foreach(string str in tmp)
		{
			foreach(char c in str)
			{
				bool isSep = false;
				foreach(char sep in separators)
				{
					if (c == sep)
					{
						isSep = true;
						break;
					}
				}

				if(isSep)
				{
					if (!lastWasSeparator)
					{
						if (sb.Length > 0)
						{
							result.Add(new SplitResult(sb.ToString(), false));
							sb.Length = 0;
						}
					}
					sb.Append(c);
					lastWasSeparator = true;
				}
				else
				{
					if (lastWasSeparator)
					{
						if (sb.Length > 0)
						{
							result.Add(new SplitResult(sb.ToString(), true));
							sb.Length = 0;
						}
						sb.Append(c);
						lastWasSeparator = false;
					}
					else
					{
						sb.Append(c);
						lastWasSeparator = false;
					}
				}
			}

			if (sb.Length > 0)
			{
				result.Add(new SplitResult(sb.ToString(), lastWasSeparator));
				sb.Length = 0;
			}
		}

		return result.Count;
	}

	/// <summary>
	/// A capital after a lowercase starts a new piece; when a run of capitals meets a lowercase,
	/// its last capital moves to the new piece, so "HTMLParser" gives "HTML" and "Parser".
	/// Non-letters stay in the current piece, and a capital right after one does not start a new
	/// piece.
	/// </summary>
	public static void SplitCamelCase(string stringToSplit, List<string> result, StringBuilder sb)
	{
		result.Clear();
		sb.Length = 0;
		bool wasUpper = false;
		bool wasNonLetter = false;
		int lowerCount = 0;
		int upperRunLength = 0;

		foreach(char c in stringToSplit)
		{
			if (char.IsUpper(c))
			{
				if (wasUpper || wasNonLetter)
				{
					sb.Append(c);
				}
				else
				{
					if (sb.Length > 0)
					{
						result.Add(sb.ToString());
						sb.Length = 0;
						lowerCount = 0;
						upperRunLength = 0;
					}
					sb.Append(c);
				}
				wasUpper = true;
				wasNonLetter = false;
				upperRunLength++;
			}
			else if (char.IsLower(c))
			{
				if (wasUpper)
				{
					if (sb.Length > 1)
					{
						// With a capital run of one, "aB" followed by a lowercase splits only when
						// lowercase letters came before in this piece; otherwise the single
						// capital stays as the head of the piece.
						if (upperRunLength > 1 || lowerCount > 0 || char.IsUpper(sb[sb.Length - 2]))
						{
							char toMove = sb[sb.Length - 1];
							sb.Length--;
							result.Add(sb.ToString());
							sb.Length = 0;
							lowerCount = 0;
							upperRunLength = 0;
							sb.Append(toMove);
						}
					}
				}
				wasUpper = false;
				wasNonLetter = false;
				lowerCount++;
				sb.Append(c);
			}
			else
			{
				wasUpper = false;
				wasNonLetter = true;
				sb.Append(c);
			}
		}
		if (sb.Length > 0)
		{
			result.Add(sb.ToString());
		}
	}

	/// <summary>
	/// Trims leading and trailing char.IsPunctuation characters and lowercases: "(Hello!)" gives
	/// "hello". An empty or all-punctuation string gives "", since Substring then gets a length of
	/// 0.
	/// </summary>
	public static string FastStripLower(string str)
	{
		int first = 0;
		for (first = 0; first < str.Length; first++)
		{
			if (!System.Char.IsPunctuation(str[first]))
			{
				break;
			}
		}
		int last = str.Length - 1;
		for (; last > first; last--)
		{
			if (!System.Char.IsPunctuation(str[last]))
			{
				break;
			}
		}

		return str.Substring(first, last - first + 1).ToLower();
	}

	public static bool FastContainsUrl(string text)
	{
		bool hasUrl = false;
		bool sawPeriod = false;
		int charsSincePeriod = 0;
		bool sawColon = false;
		bool sawSlash = false;
		bool firstSlashAfterSomething = false;

		foreach (char c in text)
		{
			if (!hasUrl)
			{
				charsSincePeriod++;

				if (c == '.')
				{
					if (sawPeriod && charsSincePeriod > 1)
					{
						hasUrl = true;
						break;
					}
					sawPeriod = true;
					charsSincePeriod = 0;
				}
				else if (c == '/')
				{
					if (sawPeriod)
					{
						hasUrl = true;
						break;
					}
					else if (sawSlash)
					{
						hasUrl = true;
						break;
					}
					else if (sawColon)
					{
						sawSlash = true;
						firstSlashAfterSomething = true;
					}
				}
				else if (char.IsWhiteSpace(c))
				{
					charsSincePeriod = 0;
					sawPeriod = false;
				}
				else if (c == ':')
				{
					sawColon = true;
					firstSlashAfterSomething = true;
				}

				sawColon &= firstSlashAfterSomething;
				sawSlash &= firstSlashAfterSomething;

				if (charsSincePeriod > 3)
				{
					sawPeriod = false;
				}
			}
		}
		return hasUrl;
	}

	/// <summary>
	/// Same URL test, plus a count of chars below 128 and of '@' over the whole text. Words are
	/// counted only when whitespace follows them, and only until a URL is found; shouting is set
	/// when over three words are counted and over three of them are all-caps and at least two
	/// characters long, so "STOP THIS NOW OK then" is shouting, with the last word not counted.
	/// </summary>
	public static bool FastContainsUrl(string text, out int asciiChars, out int atCount, out bool shouting)
	{
		bool hasUrl = false;
		asciiChars = 0;
		atCount = 0;
		bool sawPeriod = false;
		int charsSincePeriod = 0;
		bool sawColon = false;
		bool sawSlash = false;
		bool firstSlashAfterSomething = false;
		int wordCount = 0;
		int lastCharCount = 0;
		int lastUpperCount = 0;
		int shoutingCount = 0;

		foreach (char c in text)
		{
			int i = (int)c;
			if (i < 128)
			{
				asciiChars++;
			}
			if (c == '@')
			{
				atCount++;
			}
			if (!hasUrl)
			{
				charsSincePeriod++;

				if (c == '.')
				{
					if (sawPeriod && charsSincePeriod > 1)
					{
						hasUrl = true;
					}
					sawPeriod = true;
					charsSincePeriod = 0;
				}
				else if (c == '/')
				{
					if (sawPeriod)
					{
						hasUrl = true;
					}
					else if (sawSlash)
					{
						hasUrl = true;
					}
					else if (sawColon)
					{
						sawSlash = true;
						firstSlashAfterSomething = true;
					}
				}
				else if (c == ':')
				{
					sawColon = true;
					firstSlashAfterSomething = true;
				}

				if (char.IsWhiteSpace(c))
				{
					charsSincePeriod = 0;
					sawPeriod = false;
					if (lastCharCount > 0)
					{
						wordCount++;
						if (lastUpperCount == lastCharCount && lastCharCount > 1)
						{
							shoutingCount++;
						}
					}
					lastCharCount = 0;
					lastUpperCount = 0;
				}
				else
				{
					lastCharCount++;
				}

				if (char.IsUpper(c))
				{
					lastUpperCount++;
				}
				else
				{
					lastUpperCount = 0;
				}

				sawColon &= firstSlashAfterSomething;
				sawSlash &= firstSlashAfterSomething;

				if (charsSincePeriod > 3)
				{
					sawPeriod = false;
				}
			}
		}

		if (wordCount > 3 && shoutingCount > 3)
		{
			shouting = true;
		}
		else
		{
			shouting = false;
		}

		return hasUrl;
	}
}
