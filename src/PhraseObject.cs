using System.Collections.Generic;

/// <summary>
/// The phrase being played: one PhraseWord per word of the puzzle, the prompt and its prompt clue.
/// GameFlowManager keeps one and the flows refill it with SetPuzzle for each puzzle.
/// </summary>
public class PhraseObject
{
    /// <summary>
    /// The phrase on the fridge.
    /// </summary>
    public static PhraseObject ActivePhrase;
    /// <summary>
    /// Prompt box of the latest prompt presentation.
    /// </summary>
    public static PromptBox PBox;

    public StoryChapterPuzzle Puzzle;
    public PhraseWord[] Words;
    public PhrasePrompt Prompt;
    /// <summary>
    /// The prompt as a clue result, new for each puzzle; its Presentation is made by
    /// CreatePromptPresentation and cleared when a game ends.
    /// </summary>
    public PromptResult PromptClue;
    /// <summary>
    /// Clue about the whole phrase; none in the chapter puzzles.
    /// </summary>
    public HintResult Hint;
    public string CompleteHint = string.Empty;
    public List<string> Guesses = new List<string>();

    /// <summary>
    /// Times each word was matched since ResetHintWordCounts, by word index.
    /// </summary>
    protected int[] mHintWordCounts;

    public PhraseObject()
    {
        Words = new PhraseWord[0];
        mHintWordCounts = new int[0];
        PromptClue = new PromptResult();
    }

    /// <summary>
    /// Every word is solved. A phrase without words (the mouse house) is never complete; its flow
    /// ends the puzzle itself.
    /// </summary>
    public bool IsComplete
    {
        get { return Words.Length > 0 && IsSolved(); }
    }

    /// <summary>
    /// No word is left unsolved; true for a phrase without words.
    /// </summary>
    public bool IsSolved()
    {
        foreach (PhraseWord w in Words)
        {
            if (!w.IsSolved)
                return false;
        }
        return true;
    }

    public int SolvedCount
    {
        get
        {
            int n = 0;
            foreach (PhraseWord w in Words)
            {
                if (w.IsSolved)
                    n++;
            }
            return n;
        }
    }

    public int UnsolvedCount
    {
        get { return Words.Length - SolvedCount; }
    }

    /// <summary>
    /// Builds the words from the puzzle's pwords, in order, and parses its prompt. Each word's
    /// StoryWord is set before its text, because setting the text asks the running flow for the
    /// word's permitted clues.
    /// </summary>
    public void SetPuzzle(StoryChapterPuzzle puzzle)
    {
        Puzzle = puzzle;
        Prompt = PhrasePrompt.ParsePrompt(puzzle.prompt);
        PromptClue = new PromptResult();
        Guesses.Clear();

        int n = puzzle.isEmpty ? 0 : puzzle.pword.Length;
        Words = new PhraseWord[n];
        mHintWordCounts = new int[n];
        for (int i = 0; i < n; i++)
        {
            StoryChapterPuzzlePword pw = puzzle.pword[i];
            PhraseWord w = new PhraseWord();
            w.Parent = this;
            w.PhraseIndex = i;
            w.StoryWord = pw;
            w.AssembleCannedResults();
            w.PartOfSpeech = pw.pos;
            Words[i] = w;
            w.Text = pw.solution;
        }
    }

    /// <summary>
    /// Asks the running flow again for the permitted clues of each word of the current puzzle.
    /// </summary>
    public void UpdatePermittedHints()
    {
        if (Puzzle == null)
            return;
        foreach (PhraseWord w in Words)
        {
            w.GeneratePermittedHints();
        }
    }

    /// <summary>
    /// Makes the prompt presentation for the prompt and announces it with MessagePromptCreated.
    /// </summary>
    public void CreatePromptPresentation()
    {
        if (Prompt == null)
            return;
        PromptPresentation pp = PromptPresentation.CreateInstance(Prompt);
        PromptClue.Presentation = pp;
        PBox = pp.Prompt;
        new MessagePromptCreated(PromptClue);
    }

    /// <summary>
    /// Called by a word as it becomes solved; true when that solve completes the phrase.
    /// </summary>
    public bool OnWordSolved(PhraseWord word)
    {
        return IsSolved();
    }

    /// <summary>
    /// The first unsolved word after the given one, going round to the start; null when all are
    /// solved.
    /// </summary>
    public PhraseWord GetNextUnsolvedWord(PhraseWord word)
    {
        int n = Words.Length;
        int start = word == null ? -1 : word.PhraseIndex;
        for (int k = 1; k <= n; k++)
        {
            PhraseWord w = Words[(start + k + n) % n];
            if (!w.IsSolved)
                return w;
        }
        return null;
    }

    public void AddGuess(MessagePlayerGuess msg)
    {
        Guesses.Add(msg.Guess);
    }

    public void ResetHintWordCounts()
    {
        for (int i = 0; i < mHintWordCounts.Length; i++)
        {
            mHintWordCounts[i] = 0;
        }
    }

    /// <summary>
    /// Finds the first word that a word of hint text stands for. dupIndex counts earlier matches of
    /// that word since ResetHintWordCounts: 0 for the first.
    /// </summary>
    public bool CheckHintWord(string hintWord, out PhraseWord matched, out int dupIndex)
    {
        for (int i = 0; i < Words.Length; i++)
        {
            if (Words[i].MatchesText(hintWord))
            {
                matched = Words[i];
                dupIndex = mHintWordCounts[i];
                mHintWordCounts[i]++;
                return true;
            }
        }
        matched = null;
        dupIndex = 0;
        return false;
    }

    /// <summary>
    /// Splits leading and trailing punctuation off a word: "(hello)!" gives lead "(", bare "hello"
    /// and trail ")!". A word of punctuation only is all lead.
    /// </summary>
    public static void PullPunctuation(string str, out string bare, out string lead, out string trail)
    {
        int start = 0;
        while (start < str.Length && char.IsPunctuation(str[start]))
        {
            start++;
        }
        int end = str.Length;
        while (end > start && char.IsPunctuation(str[end - 1]))
        {
            end--;
        }
        lead = str.Substring(0, start);
        bare = str.Substring(start, end - start);
        trail = str.Substring(end);
    }
}
