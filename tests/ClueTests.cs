/*
 * Checks a word's recorded clues as read from one inline pword element. The constructor
 * deserializes that element, calls OnLoadComplete and wraps the result in a PhraseWord whose text
 * is the solution. The tests read the derived clue types, spellings and inclusion list, and fetch
 * canned results by type and index, including clamping and the skipping of used ones. They also
 * check that saved clue options are dropped when a type has no recording, that SortPermittedHints
 * puts the first clue in front, and that HintCache reuses one slot per type and index and pages
 * only over successful slots.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// A word's recorded clues read from the chapter file, the canned result picked for
/// a clue, the permitted clue put first, and the clue slots paged on the fridge.
/// </summary>
public class ClueTests
{
    /// <summary>
    /// The element holds two twitter clues, one wiki and one web clue, and one news clue. The
    /// alternative spellings carry stray spaces, and the inclusion list has a leading token before
    /// its words.
    /// </summary>
    const string Xml = "<pword solution='Hidden' pos='adjective' ew_algorithm='firstletter Hide Hood' first_clue='word_news_hint' alternative_spell=' hid , hiding'>"
        + "<ctwitter twit_fu='a' twit_text='one' twit_time='2013-06-01 14:00:00'/><ctwitter twit_fu='b' twit_text='two' twit_time='2013-06-02 14:00:00'/>"
        + "<cweb ctype='wiki' title='w' url='u'/><cweb ctype='web' title='x' url='v'/><cnews title='n' url='n' date='2013-06-02'/></pword>";

    StoryChapterPuzzlePword mPword;
    PhraseWord mWord;

    public ClueTests()
    {
        World.Fresh();
        World.Make<PhraseLoader>();
        GameStateManager.instance = World.Asleep<GameStateManager>();
        GameStateManager.instance.GameFlowMgr = World.Asleep<GameFlowManager>();
        // The root attribute is needed because the element is named pword, not after the class.
        mPword = (StoryChapterPuzzlePword)new XmlSerializer(typeof(StoryChapterPuzzlePword), new XmlRootAttribute("pword")).Deserialize(new StringReader(Xml));
        // Called straight after deserializing, since the lists checked below are expected to be
        // derived from the loaded attributes here.
        mPword.OnLoadComplete();
        mWord = new PhraseWord();
        mWord.StoryWord = mPword;
        mWord.Text = mPword.solution;
    }

    [Fact]
    public void RecordedCluesGiveTypesSpellingsInclusionsAndFirstClue()
    {
        // Types come in order of first appearance, with the two twitter elements merged into one
        // entry. The count on the next line still counts all 5 elements.
        Assert.Equal(new HintType[] { HintType.WORD_TWITTER_SEARCH, HintType.WORD_WIKI_SEARCH, HintType.WORD_WEB_SEARCH, HintType.WORD_NEWS_HINT },
            mPword.CannedClueTypes);
        Assert.Equal(5, mPword.CannedClueCount);
        // " hid , hiding" is split on the comma and trimmed to two clean words.
        Assert.Equal(new string[] { "hid", "hiding" }, mPword.AlternateSpellings);
        // The leading "firstletter" token is dropped, leaving only the listed words.
        Assert.Equal(new string[] { "Hide", "Hood" }, mPword.EligibleInclusionList);
        Assert.Equal(HintType.WORD_NEWS_HINT, mPword.FirstClueType);
        // With nothing else limiting them, the permitted clues equal the recorded types.
        Assert.Equal(mPword.CannedClueTypes, mPword.PermittedClues);
    }

    [Fact]
    public void CannedResultIndexIsClampedToTheRecordedOnes()
    {
        Assert.False(mWord.HasCannedResult(HintType.WORD_IMAGE_SEARCH));
        Assert.True(mWord.HasCannedResult(HintType.WORD_WIKI_SEARCH));

        // Only two twitter results are recorded, so index 7 is clamped to the last one, index 1.
        ResultsCan second = mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH, 7);
        Assert.Equal(1, second.XmlLookupIndex);
        // The third argument turns clamping off, so an index past the recorded ones gives null.
        Assert.Null(mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH, 7, false));
        Assert.Null(mWord.GetCannedResult(HintType.WORD_IMAGE_SEARCH, 0));

        ResultsCan first = mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH, 0);
        // Once the first result is used, both the plain lookup and the ChooseElimination lookup
        // skip to the second. When both are used, elimination finds nothing.
        first.Used = true;
        Assert.Same(second, mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH));
        Assert.Same(second, mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH, new ChooseElimination()));
        second.Used = true;
        Assert.Null(mWord.GetCannedResult(HintType.WORD_TWITTER_SEARCH, new ChooseElimination()));
    }

    [Fact]
    public void CommonWordAlwaysHasItsCommonClue()
    {
        // "the" has no StoryWord at all, yet it has the common clue. "Hidden" does not.
        PhraseWord the = new PhraseWord();
        the.Text = "the";

        Assert.True(the.HasCannedResult(HintType.WORD_COMMON_HINT));
        Assert.False(mWord.HasCannedResult(HintType.WORD_COMMON_HINT));
    }

    [Fact]
    public void SavedCluesOfATypeWithoutRecordingAreDropped()
    {
        // The saved word matches mWord by text. While both saved clue types are recorded, the
        // saved array itself is returned.
        PlayerData.PuzzleProgress z = new PlayerData.PuzzleProgress();
        PlayerData.PuzzleWord w = new PlayerData.PuzzleWord();
        w.Text = "Hidden";
        w.Clues = new PlayerData.ClueOption[] { new PlayerData.ClueOption(), new PlayerData.ClueOption() };
        w.Clues[0].Type = HintType.WORD_NEWS_HINT;
        w.Clues[1].Type = HintType.WORD_WIKI_SEARCH;
        z.Words = new PlayerData.PuzzleWord[] { w };

        Assert.Same(w.Clues, z.GetClueOptions(mWord));
        w.Clues[1].Type = HintType.WORD_IMAGE_SEARCH;
        // One unrecorded type, image search, makes the whole saved list null, not just that entry.
        Assert.Null(z.GetClueOptions(mWord));
    }

    [Fact]
    public void FirstClueIsPutInFrontWhateverTheShuffle()
    {
        HintFactory.instance = World.Asleep<HintFactory>();
        // The flow is started before sorting, with the HintFactory instance set first.
        StandardFlow flow = World.Asleep<StandardFlow>();
        flow.Start();
        mPword.PuzzleFirstClue = HintType.WORD_NEWS_HINT;
        // Repeated 20 times because the permitted order may be shuffled. The news clue, set as
        // PuzzleFirstClue, must come first on every run.
        for (int i = 0; i < 20; i++)
        {
            mWord.PermittedHints = new ClueEquipmentType[] { Clue(HintType.WORD_WEB_SEARCH), Clue(HintType.WORD_TWITTER_SEARCH), Clue(HintType.WORD_NEWS_HINT) };
            flow.SortPermittedHints(mWord, mPword);
            Assert.Equal(HintType.WORD_NEWS_HINT, mWord.PermittedType(0));
        }

        PhraseWord the = new PhraseWord();
        the.Text = "the";
        the.PermittedHints = new ClueEquipmentType[] { Clue(HintType.WORD_TWITTER_SEARCH), Clue(HintType.WORD_COMMON_HINT) };
        // With no puzzle first clue, the common word's common clue is still put in front.
        mPword.PuzzleFirstClue = HintType.NONE;
        flow.SortPermittedHints(the, mPword);
        Assert.Equal(HintType.WORD_COMMON_HINT, the.PermittedType(0));
    }

    /// <summary>
    /// Builds clue equipment carrying only its type, which is all the sort reads in these tests.
    /// </summary>
    static ClueEquipmentType Clue(HintType t)
    {
        ClueEquipmentType c = new ClueEquipmentType();
        c.ClueT = t;
        return c;
    }

    [Fact]
    public void CacheKeepsOneSlotPerTypeAndIndex()
    {
        HintCache cache = mWord.Hints;

        // The same type and index give the same object, and a new index gives a new slot.
        Assert.Same(cache.TwitterResult(0), cache.TwitterResult(0));
        Assert.NotSame(cache.TwitterResult(0), cache.TwitterResult(1));
        cache.WebResult(0);
        // Two twitter slots plus one web slot make 3 in all.
        Assert.Equal(2, cache.HintsOfType(HintType.WORD_TWITTER_SEARCH));
        Assert.Equal(3, cache.HintCount);
        Assert.Same(cache, cache.WebResult(0).ParentCache);
    }

    [Fact]
    public void PagingPassesOverUnusedSlotsAndWrapsBothWays()
    {
        HintCache cache = mWord.Hints;
        HintResult tweet = cache.TwitterResult(0), web = cache.WebResult(0), news = cache.NewsResult(0), wiki = cache.WikiResult(0);
        tweet.Result = news.Result = wiki.Result = HintResult.ResultValue.SUCCESS;

        // The web slot has no success, so activating it leaves no active result.
        cache.ActivateHintResult(HintType.WORD_WEB_SEARCH, 0);
        Assert.Null(cache.ActiveResult);
        cache.ActivateHintResult(HintType.WORD_TWITTER_SEARCH, 0);
        Assert.Same(tweet, cache.ActiveResult);
        Assert.Same(news, cache.NextResult);
        // From the first slot, previous wraps round to the last successful one (wiki), passing
        // over the web slot.
        Assert.Same(wiki, cache.PrevResult);
        cache.ActivateHintResult(wiki);
        // From wiki, next wraps to the twitter slot and previous is news.
        Assert.Same(tweet, cache.NextResult);
        Assert.Same(news, cache.PrevResult);
    }
}
