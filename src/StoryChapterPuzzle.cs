using System.Xml.Serialization;

/// <summary>
/// One puzzle of a chapter: the flow that runs it, its clue and word-list settings, the prompt and
/// one pword per phrase word, in phrase order.
/// </summary>
public class StoryChapterPuzzle
{
    [XmlAttribute]
    public string name;
    /// <summary>
    /// Name of the GameFlow that runs this puzzle (GameFlowManager.GetFlow, case-insensitive).
    /// </summary>
    [XmlAttribute]
    public string flow;
    /// <summary>
    /// Prompt text, "lead^subject" or just the subject (PhrasePrompt.ParsePrompt).
    /// </summary>
    [XmlAttribute]
    public string prompt;
    /// <summary>
    /// Number of clues permitted per word.
    /// </summary>
    [XmlAttribute]
    public int clue_count;
    [XmlAttribute]
    public int clue_power;
    /// <summary>
    /// Size of each word's candidate list; zero or less keeps the flow's EligibleWordCount.
    /// </summary>
    [XmlAttribute]
    public int ew_count;
    [XmlAttribute]
    public int heart_count;
    /// <summary>
    /// Hearts left at the end go to the bank as coins instead of being removed.
    /// </summary>
    [XmlAttribute]
    public bool use_bank;
    /// <summary>
    /// The results menu offers the shop.
    /// </summary>
    [XmlAttribute]
    public bool use_store;

    [XmlElement("pword")]
    public StoryChapterPuzzlePword[] pword;

    /// <summary>
    /// Zero-based position among the chapter's puzzles; set by StoryChapter.OnLoadComplete.
    /// </summary>
    [XmlIgnore]
    public int PuzzleIndex;

    /// <summary>
    /// A puzzle without words (the mouse house, for one) has no phrase and no prompt
    /// presentation.
    /// </summary>
    public bool isEmpty
    {
        get { return pword == null || pword.Length == 0; }
    }

    /// <summary>
    /// The solutions joined with spaces, e.g. "Off with their heads".
    /// </summary>
    public string PhraseString
    {
        get
        {
            if (isEmpty)
                return string.Empty;
            string[] words = new string[pword.Length];
            for (int i = 0; i < pword.Length; i++)
            {
                words[i] = pword[i].solution;
            }
            return string.Join(" ", words);
        }
    }

    public void OnLoadComplete()
    {
        if (pword == null)
            return;
        foreach (StoryChapterPuzzlePword pw in pword)
        {
            pw.OnLoadComplete();
        }
    }

    public override string ToString()
    {
        return string.Format("Puzzle {0} \"{1}\" ({2}): {3}", PuzzleIndex + 1, name, flow, PhraseString);
    }
}
