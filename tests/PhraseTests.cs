/*
 * Checks the puzzle phrase through PhraseObject. The constructor builds it from a puzzle with a
 * two-part prompt and three words: Hidden, Wolves (with alternative spellings) and Hidden again,
 * each prepared by the Pword helper. Tests match hint words after punctuation stripping and
 * singularising, count repeated hint words, split punctuation and prompts, require exact guesses,
 * and follow words being solved until the phrase is.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The puzzle's phrase and prompt, matching guesses and hint text to its words,
/// and the phrase solved once every word is.
/// </summary>
public class PhraseTests
{
    PhraseObject mPhrase = new PhraseObject();

    public PhraseTests()
    {
        World.Fresh();
        World.Make<Messenger>();
        World.Make<PhraseLoader>();
        HeartManager.instance = World.Asleep<HeartManager>();
        GameStateManager.instance = World.Asleep<GameStateManager>();
        GameStateManager.instance.GameFlowMgr = World.Asleep<GameFlowManager>();
        StoryChapterPuzzle puzzle = new StoryChapterPuzzle();
        puzzle.prompt = "Pirates bury it:^the prize";
        // Hidden appears twice so that repeated hint words and wrapping to the next unsolved word
        // can both be tested.
        puzzle.pword = new StoryChapterPuzzlePword[] { Pword("Hidden", null), Pword("Wolves", "wolf, werewolf"), Pword("Hidden", null) };
        mPhrase.SetPuzzle(puzzle);
        GameStateManager.GameFlow.CurFlow = World.Asleep<StandardFlow>();
    }

    /// <summary>
    /// OnLoadComplete is called as after loading from file, so the alternative spellings are
    /// derived before the phrase uses them.
    /// </summary>
    static StoryChapterPuzzlePword Pword(string solution, string alternatives)
    {
        StoryChapterPuzzlePword p = new StoryChapterPuzzlePword();
        p.solution = solution;
        p.alternative_spell = alternatives;
        p.OnLoadComplete();
        return p;
    }

    /// <summary>
    /// "(Wolves)." matches once its punctuation is stripped. "werewolves" becomes "werewolf", an
    /// alternative spelling. "hidden!" matches the first Hidden, index 0. "Wolfish" matches
    /// nothing, and matched is then null.
    /// </summary>
    [Theory]
    [InlineData("(Wolves).", 1)]
    [InlineData("werewolves", 1)]
    [InlineData("hidden!", 0)]
    [InlineData("Wolfish", -1)]
    public void HintWordsMatchStrippedSingularTextOrAnAlternateSpelling(string hintWord, int index)
    {
        PhraseWord matched;
        int dup;

        Assert.Equal(index >= 0, mPhrase.CheckHintWord(hintWord, out matched, out dup));
        Assert.Equal(index >= 0 ? mPhrase.Words[index] : null, matched);
    }

    [Fact]
    public void RepeatedHintWordsCountUpUntilReset()
    {
        PhraseWord matched;
        int dup;
        mPhrase.CheckHintWord("hidden", out matched, out dup);
        // The second hit on the same word differs only in case and reports a duplicate count of 1.
        // After the reset, the count is 0 again.
        mPhrase.CheckHintWord("Hidden", out matched, out dup);
        Assert.Equal(1, dup);
        mPhrase.ResetHintWordCounts();
        mPhrase.CheckHintWord("Hidden", out matched, out dup);
        Assert.Equal(0, dup);
    }

    /// <summary>
    /// The rows cover these cases: "ves" gives "f" or "fe", "ies" gives "y" except in "ties",
    /// "sses" loses "es", a possessive is dropped and lowercased, a plain "s" is removed but "bus"
    /// is kept, and "children" becomes "child".
    /// </summary>
    [Theory]
    [InlineData("wolves", "wolf")]
    [InlineData("knives", "knife")]
    [InlineData("babies", "baby")]
    [InlineData("glasses", "glass")]
    [InlineData("David's", "david")]
    [InlineData("birds", "bird")]
    [InlineData("bus", "bus")]
    [InlineData("children", "child")]
    [InlineData("ties", "tie")]
    public void StrippingTrimsPunctuationAndSingularises(string word, string stripped)
    {
        Assert.Equal(stripped, PhraseWord.StripWord(word));
    }

    [Theory]
    [InlineData("(hello)!", "(", "hello", ")!")]
    [InlineData("...", "...", "", "")]
    public void PunctuationIsPulledOffBothEnds(string word, string lead, string bare, string trail)
    {
        string b, l, t;
        PhraseObject.PullPunctuation(word, out b, out l, out t);
        Assert.Equal(new string[] { lead, bare, trail }, new string[] { l, b, t });
    }

    [Fact]
    public void GuessMustMatchExactly()
    {
        Assert.True(mPhrase.Words[1].PerfectMatch("Wolves"));
        // Matching a guess is case-sensitive, unlike matching hint words.
        Assert.False(mPhrase.Words[1].PerfectMatch("wolves"));
    }

    [Fact]
    public void PhraseIsSolvedOnceByItsLastWord()
    {
        Heard heard = Heard.Listen(typeof(MessageWordSolved), typeof(MessagePhraseSolved));

        mPhrase.Words[1].MarkSolved();
        // The search runs forward and wraps: after word 0 the next unsolved one is word 2, and
        // after word 2 it is word 0.
        Assert.Equal(mPhrase.Words[2], mPhrase.GetNextUnsolvedWord(mPhrase.Words[0]));
        Assert.Equal(mPhrase.Words[0], mPhrase.GetNextUnsolvedWord(mPhrase.Words[2]));
        mPhrase.Words[0].MarkSolved();
        Assert.False(mPhrase.IsComplete);
        Assert.Equal(1, mPhrase.UnsolvedCount);
        mPhrase.Words[2].MarkSolved();
        // Marking the last word a second time is expected to send no further message: three
        // WordSolved and one PhraseSolved in all.
        mPhrase.Words[2].MarkSolved();

        Assert.True(mPhrase.IsComplete);
        // With nothing left unsolved, there is no next word.
        Assert.Null(mPhrase.GetNextUnsolvedWord(mPhrase.Words[0]));
        Assert.Equal(new string[] { "WordSolved", "WordSolved", "WordSolved", "PhraseSolved" }, heard.Names.ToArray());
    }

    [Fact]
    public void WordlessPhraseIsNeverComplete()
    {
        StoryChapterPuzzle empty = new StoryChapterPuzzle();
        mPhrase.SetPuzzle(empty);

        // A phrase with no words counts as solved, having no unsolved word, but never as complete.
        Assert.True(mPhrase.IsSolved());
        Assert.False(mPhrase.IsComplete);
    }

    /// <summary>
    /// The caret divides the lead from the subject. Without one, the lead is empty. Two carets, or
    /// an empty prompt, give no prompt at all.
    /// </summary>
    [Theory]
    [InlineData("Pirates bury it:^the prize", "Pirates bury it:", "the prize")]
    [InlineData("the prize", "", "the prize")]
    [InlineData("a^b^c", null, null)]
    [InlineData("", null, null)]
    public void PromptSplitsIntoLeadAndSubject(string prompt, string lead, string subject)
    {
        PhrasePrompt p = PhrasePrompt.ParsePrompt(prompt);

        Assert.Equal(lead, p == null ? null : p.LeadClause);
        Assert.Equal(subject, p == null ? null : p.SubjectClause);
    }
}
