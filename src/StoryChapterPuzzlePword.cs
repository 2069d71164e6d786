using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One phrase word of a puzzle: the answer, how its candidate list is built, its overrides and the
/// clues recorded for it. The members after the XML ones are worked out by OnLoadComplete, except
/// PuzzleFirstClue, which the running flow sets, and PermittedClues, which asks the running flow.
/// </summary>
public class StoryChapterPuzzlePword
{
    /// <summary>
    /// The answer word.
    /// </summary>
    [XmlAttribute]
    public string solution;
    /// <summary>
    /// Part of speech, e.g. "noun" or "verb" (PhraseLoader.PoSpeech).
    /// </summary>
    [XmlAttribute]
    public string pos;
    /// <summary>
    /// Candidate-list selector "&lt;name&gt; [words…]": name is firstletter, pos or lettercount; any
    /// words after it always go into the candidate list.
    /// </summary>
    [XmlAttribute]
    public string ew_algorithm;
    /// <summary>
    /// Search terms used instead of the solution.
    /// </summary>
    [XmlAttribute]
    public string over_search;
    /// <summary>
    /// Clue type (a HintType name) run instead of the one the player picks.
    /// </summary>
    [XmlAttribute]
    public string over_clue;
    /// <summary>
    /// Other accepted spellings, comma separated, lowercase and singular.
    /// </summary>
    [XmlAttribute]
    public string alternative_spell;
    /// <summary>
    /// The first clue is given without being asked for.
    /// </summary>
    [XmlAttribute]
    public bool auto_clue;
    /// <summary>
    /// Clue type (a HintType name) that must come first in the word's clue list.
    /// </summary>
    [XmlAttribute]
    public string first_clue;

    [XmlElement("ctwitter")]
    public TwitterClueXml[] ctwitter;
    [XmlElement("cweb")]
    public WebClueXml[] cweb;
    [XmlElement("cimage")]
    public ImageClueXml[] cimage;
    [XmlElement("cnews")]
    public NewsClueXml[] cnews;

    [XmlIgnore]
    public HintType OverrideClue = HintType.NONE;
    [XmlIgnore]
    public HintType FirstClueType = HintType.NONE;
    /// <summary>
    /// The first clue this puzzle uses; the flow copies FirstClueType here when it builds the
    /// permitted clues.
    /// </summary>
    [XmlIgnore]
    public HintType PuzzleFirstClue = HintType.NONE;
    /// <summary>
    /// How many clues are recorded, of all types.
    /// </summary>
    [XmlIgnore]
    public int CannedClueCount;
    /// <summary>
    /// The distinct types of the recorded clues, in the order ctwitter, cweb, cimage, cnews.
    /// </summary>
    [XmlIgnore]
    public HintType[] CannedClueTypes;
    [XmlIgnore]
    public string[] AlternateSpellings;
    [XmlIgnore]
    public string[] EligibleInclusionList;

    /// <summary>
    /// The clue types the running flow may offer for this word: the types of its recorded clues
    /// that the flow has equipped (all of them when no flow runs).
    /// </summary>
    [XmlIgnore]
    public HintType[] PermittedClues
    {
        get
        {
            List<HintType> permitted = new List<HintType>();
            if (CannedClueTypes == null)
                return permitted.ToArray();
            GameFlow flow = GameStateManager.instance == null ? null : GameStateManager.GameFlow.CurFlow;
            foreach (HintType t in CannedClueTypes)
            {
                if (flow == null || flow.IsClueEquipped(t))
                    permitted.Add(t);
            }
            return permitted.ToArray();
        }
    }

    public string SearchTerms
    {
        get { return string.IsNullOrEmpty(over_search) ? solution : over_search; }
    }

    public void OnLoadComplete()
    {
        OverrideClue = ParseHintType(over_clue);
        FirstClueType = ParseHintType(first_clue);
        PuzzleFirstClue = FirstClueType;

        List<HintType> types = new List<HintType>();
        CannedClueCount = 0;
        if (ctwitter != null)
        {
            CannedClueCount += ctwitter.Length;
            if (ctwitter.Length > 0)
                AddType(types, HintType.WORD_TWITTER_SEARCH);
        }
        if (cweb != null)
        {
            CannedClueCount += cweb.Length;
            foreach (WebClueXml w in cweb)
            {
                AddType(types, w.HType);
            }
        }
        if (cimage != null)
        {
            CannedClueCount += cimage.Length;
            if (cimage.Length > 0)
                AddType(types, HintType.WORD_IMAGE_SEARCH);
        }
        if (cnews != null)
        {
            CannedClueCount += cnews.Length;
            if (cnews.Length > 0)
                AddType(types, HintType.WORD_NEWS_HINT);
        }
        CannedClueTypes = types.Count > 0 ? types.ToArray() : null;

        if (string.IsNullOrEmpty(alternative_spell))
        {
            AlternateSpellings = new string[0];
        }
        else
        {
            string[] spells = alternative_spell.Split(',');
            for (int i = 0; i < spells.Length; i++)
            {
                spells[i] = spells[i].Trim();
            }
            AlternateSpellings = spells;
        }

        // Words after the selector name are the inclusion list: "firstletter Apple Avocado".
        EligibleInclusionList = null;
        if (!string.IsNullOrEmpty(ew_algorithm))
        {
            string[] parts = StringUtils.StandardSplit(ew_algorithm);
            if (parts != null && parts.Length > 1)
            {
                EligibleInclusionList = new string[parts.Length - 1];
                Array.Copy(parts, 1, EligibleInclusionList, 0, parts.Length - 1);
            }
        }
    }

    private static void AddType(List<HintType> types, HintType t)
    {
        if (!types.Contains(t))
            types.Add(t);
    }

    /// <summary>
    /// An empty value is NONE; an unknown name logs an error and is NONE too.
    /// </summary>
    private HintType ParseHintType(string s)
    {
        if (string.IsNullOrEmpty(s))
            return HintType.NONE;
        HintType t;
        if (Enum.TryParse<HintType>(s.Trim(), true, out t))
            return t;
        Debug.LogError("Unknown clue type \"" + s + "\" on word " + solution);
        return HintType.NONE;
    }
}
