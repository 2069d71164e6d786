/*
 * Loads the real word lists from Resources through TextFileImport and runs a second of frames so
 * the import completes. It then checks what RandomWordChooser built from them and how
 * GameStateManager.MakeListForWord fills a phrase word's candidates. Pword builds a puzzle word
 * and runs its load step, GetSubset turns its ew_algorithm into a word subset, and Choices reads
 * the candidate texts back in list order. Every test shares the chooser, importer and manager made
 * in the constructor.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The word lists read by TextFileImport, the selectors named by a word's ew_algorithm, and
/// the candidate list GameStateManager.MakeListForWord builds for a phrase word.
/// </summary>
public class WordTests
{
    RandomWordChooser mChooser;
    TextFileImport mImport;
    GameStateManager mState;

    public WordTests()
    {
        World.Fresh();
        World.Make<PhraseLoader>();
        mChooser = World.Make<RandomWordChooser>();
        mImport = World.Make<TextFileImport>();
        mImport.Countries = List("Countries");
        mImport.Names = List("Names");
        mImport.States = List("States");
        mImport.US_Cities = List("US_Cities");
        mImport.World_Cities = List("World_Cities");
        mImport.Word_Frequency = List("Word_Frequency");
        mImport.Brands = List("Brands");
        mImport.LazyLoad();
        // LazyLoad starts the import, and twenty frames of 0.05 s give it time to reach COMPLETE,
        // which the first test asserts.
        World.Run(1f);
        mState = World.Make<GameStateManager>();
        // Left inactive; the resumed-puzzle test hangs a flow holding saved data on it.
        mState.GameFlowMgr = World.Asleep<GameFlowManager>();
    }

    static TextAsset List(string name)
    {
        return (TextAsset)Resources.Load("WordLists/" + name, typeof(TextAsset));
    }

    static StoryChapterPuzzlePword Pword(string solution, string pos, string algorithm)
    {
        StoryChapterPuzzlePword p = new StoryChapterPuzzlePword();
        p.solution = solution;
        p.pos = pos;
        p.ew_algorithm = algorithm;
        // The candidates test relies on this step turning "firstletter Help Hollow" into an
        // inclusion list of Help and Hollow.
        p.OnLoadComplete();
        return p;
    }

    PhraseWord Word(StoryChapterPuzzlePword pword)
    {
        PhraseWord w = new PhraseWord();
        w.StoryWord = pword;
        w.Text = pword.solution;
        return w;
    }

    static string[] Choices(PhraseWord w)
    {
        return w.Eligible.Eligible.Select(e => e.Word).ToArray();
    }

    [Fact]
    public void ListsLoadWithoutCommonWordsAndWithRunningWeights()
    {
        Assert.Equal(TextFileImport.LState.COMPLETE, mImport.LoadState);
        WordChoices words = mChooser.words;
        Assert.All(words.Words, ws => Assert.False(string.IsNullOrEmpty(ws.Word)));
        Assert.DoesNotContain(words.Words, ws => PhraseWord.IsCommonLexeme(ws.Word));
        // Frequencies are kept as running totals: the last word's total is the maximum, and each
        // step must rise, so every word adds positive weight.
        Assert.Equal(words.MaxV, words.Words[words.Words.Length - 1].CumulativeFreq);
        Assert.True(words.Words.Zip(words.Words.Skip(1), (a, b) => a.CumulativeFreq < b.CumulativeFreq).All(x => x));

        // Each non-blank brands line is a name and a count separated by a space; the chooser keeps
        // one word per line and the sum of the counts as MaximumValue.
        string[] brandLines = List("Brands").text.Split('\n').Where(l => l.Trim().Length > 0).ToArray();
        Assert.Equal(brandLines.Length, mChooser.brands.Words.Length);
        Assert.Equal(brandLines.Sum(l => long.Parse(l.Split(' ')[1])), mChooser.brands.MaximumValue);
        Assert.NotNull(mChooser.NounSubset);
    }

    [Theory]
    [InlineData("firstletter", "Treasure")]
    [InlineData("lettercount", "Secret")]
    public void SelectorKeepsOnlyMatchingWords(string selector, string solution)
    {
        StoryChapterPuzzlePword p = Pword(solution, "noun", selector);
        WordSelectionSubset subset = RandomWordChooser.GetSubset(p.ew_algorithm, p);
        string[] words = new string[12];
        words[0] = solution;

        // Slot 0 holds the answer and ChooseWords fills from slot 1 on, lower-cased. With
        // "firstletter" and "Treasure" every pick starts with 't', and with "lettercount" and
        // "Secret" every pick has six letters. No pick repeats the answer or another pick.
        mChooser.ChooseWords(words, subset, 1, GameStateManager.Capitalization.LOWER);

        Assert.All(words.Skip(1), w => Assert.True(selector == "firstletter" ? w[0] == 't' : w.Length == 6, w));
        Assert.Equal(12, words.Distinct().Count());
    }

    [Fact]
    public void PartOfSpeechPicksItsSubsetAndUnknownSelectorsGiveNone()
    {
        // Selector names match in any case, as "POS" shows. A pronoun falls to the noun subset and
        // an interjection to the determiner subset, while an unknown or empty selector gives null.
        Assert.Same(mChooser.AdjectiveSubset, RandomWordChooser.GetSubset("pos", Pword("Early", "adjective", "pos")));
        Assert.Same(mChooser.VerbSubset, RandomWordChooser.GetSubset("POS", Pword("Run", "verb", "pos")));
        Assert.Same(mChooser.NounSubset, RandomWordChooser.GetSubset("pos", Pword("They", "pronoun", "pos")));
        Assert.Same(mChooser.DeterminerSubset, RandomWordChooser.GetSubset("pos", Pword("Hello", "interjection", "pos")));
        Assert.Null(RandomWordChooser.GetSubset("rhymes", Pword("Hello", "noun", "rhymes")));
        Assert.Null(RandomWordChooser.GetSubset("", Pword("Hello", "noun", "")));
    }

    [Fact]
    public void CandidatesHoldTheAnswerAndTheInclusionListInTheAnswersCase()
    {
        StoryChapterPuzzlePword p = Pword("Hello", "interjection", "firstletter Help Hollow");
        PhraseWord w = Word(p);

        // The first word of ew_algorithm names the selector and the rest are extra candidates;
        // MATCH_WORD_CASE and the first-letter rule make all six start with a capital H.
        mState.MakeListForWord(w, 6, GameStateManager.Capitalization.MATCH_WORD_CASE, RandomWordChooser.GetSubset(p.ew_algorithm, p), p.EligibleInclusionList);

        string[] words = Choices(w);
        Assert.Equal(6, words.Distinct().Count());
        Assert.Contains("Hello", words);
        Assert.Contains("Help", words);
        Assert.Contains("Hollow", words);
        Assert.All(words, s => Assert.Equal('H', s[0]));
    }

    [Fact]
    public void InclusionListHoldingTheAnswerIsNotDoubled()
    {
        PhraseWord w = Word(Pword("Bird", "noun", null));

        // Bird is both the answer and in the inclusion list but appears once, and the list still
        // reaches four distinct words with no subset given.
        mState.MakeListForWord(w, 4, GameStateManager.Capitalization.LOWER, null, new string[] { "Bird", "Wing" });

        string[] words = Choices(w);
        Assert.Single(words, "Bird");
        Assert.Contains("Wing", words);
        Assert.Equal(4, words.Distinct().Count());
    }

    [Fact]
    public void CommonWordsComeFromTheCommonListWithTheAnswer()
    {
        PhraseWord w = Word(Pword("The", "article", null));
        Assert.True(w.isCommon);

        // An article counts as common, so its candidates all come from the common words and are
        // capitalised like "The".
        mState.MakeListForWord(w, 5);

        string[] words = Choices(w);
        Assert.Contains("The", words);
        Assert.All(words, s => Assert.True(PhraseWord.IsCommonLexeme(s.ToLower()) && char.IsUpper(s[0]), s));
    }

    [Fact]
    public void ResumedPuzzleReusesTheSavedChoicesOfThatWordOnlyWhenTheCountMatches()
    {
        PhraseWord w = Word(Pword("Bird", "noun", null));
        PlayerData saved = new PlayerData();
        PlayerData.PuzzleWord pw = new PlayerData.PuzzleWord();
        pw.Text = "Bird";
        pw.Choices = new PlayerData.WordChoice[3];
        string[] texts = { "Wing", "Bird", "Nest" };
        for (int i = 0; i < 3; i++)
        {
            pw.Choices[i] = new PlayerData.WordChoice();
            pw.Choices[i].W = texts[i];
        }
        pw.Choices[0].State = EligibleWordList.PlayState.GUESSED_WRONG;
        PlayerData.PuzzleWord first = new PlayerData.PuzzleWord();
        first.Text = "Bird";
        first.Choices = new PlayerData.WordChoice[] { pw.Choices[2], pw.Choices[1], pw.Choices[0] };
        // Both saved entries have the text Bird, the first with its choices reversed; PhraseIndex
        // 1 selects pw, so only the saved order Wing, Bird, Nest shows the right entry was used.
        saved.ZProgress.Words = new PlayerData.PuzzleWord[] { first, pw };
        w.PhraseIndex = 1;
        GameFlow flow = World.Asleep<StandardFlow>();
        flow.PData = saved;
        mState.GameFlowMgr.CurFlow = flow;

        // Three requested matches pw's three saved choices, so they are reused with their states
        // and Wing is still guessed wrong.
        mState.MakeListForWord(w, 3);
        Assert.Equal(texts, Choices(w));
        Assert.Equal(EligibleWordList.PlayState.GUESSED_WRONG, w.Eligible.Eligible[0].State);

        pw.Solved = true;
        // With the saved word solved and five asked for, a new list of five is made in which Bird
        // is guessed right and every other word culled.
        mState.MakeListForWord(w, 5);
        Assert.Equal(5, Choices(w).Length);
        Assert.All(w.Eligible.Eligible, e => Assert.Equal(e.Word == "Bird" ? EligibleWordList.PlayState.GUESSED_RIGHT : EligibleWordList.PlayState.CULLED, e.State));
    }

    [Theory]
    [InlineData(GameStateManager.WordSortType.ALPHABETICAL, "Bird Egg Nest Sky Wing")]
    [InlineData(GameStateManager.WordSortType.WORD_LENGTH, "Sky Egg Bird Nest Wing")]
    [InlineData(GameStateManager.WordSortType.ALPHABETICAL_LENGTH, "Egg Sky Bird Nest Wing")]
    public void SortOrdersTheCandidates(GameStateManager.WordSortType sort, string expected)
    {
        // From Sky Egg Bird Nest Wing: by length, Sky and Egg keep their given order among the
        // three-letter words, while length then alphabet puts Egg before Sky.
        mState.SortWords = sort;
        PhraseWord w = Word(Pword("Bird", "noun", null));

        mState.MakeListForWord(w, new string[] { "Sky", "Egg", "Bird", "Nest", "Wing" });

        Assert.Equal(expected, string.Join(" ", Choices(w)));
    }
}
