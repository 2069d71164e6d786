/*
 * Each test starts from World.Fresh and a ChapterManager made from the chapter files, then works
 * on chapter 1's resources: a register of ten entries, four of them puzzles. The tests move
 * through that register with the jump, next and previous calls and check the indices, names and
 * flags that result. The jump calls count from zero among their own kind, while chapter numbers,
 * saved resource numbers and MarkUsed count from one. The last two tests also build asleep
 * game-flow and game-state objects, so that saving progress and the replay-puzzles preference can
 * be checked through static fields.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The chapter files read into registers of story panels and puzzles, and
/// moving through them. Chapter 1 is panels 1_1 1_2, puzzle 1, 1_3, puzzle 2, 1_4, puzzle 3, 1_5,
/// puzzle 4, 1_6.
/// </summary>
public class ChapterTests
{
    ChapterManager mChapters;
    ChapterResources mRes;

    public ChapterTests()
    {
        World.Fresh();
        mChapters = World.Make<ChapterManager>();
        mRes = mChapters.AllChapters[0].Resources;
    }

    [Fact]
    public void ChapterFileGivesRegisterInFileOrder()
    {
        Assert.Equal(new string[] { "Chapter 1", "Chapter 2", "Chapter 3" }, mChapters.ChapterNames);
        Assert.Equal(10, mRes.Count);
        Assert.Equal(4, mRes.PuzzleCount);
        // Puzzles sit at register entries 2, 4, 6 and 8 and are numbered 1 to 4; every story panel
        // has puzzle number 0.
        Assert.Equal(new int[] { 0, 0, 1, 0, 2, 0, 3, 0, 4, 0 }, System.Array.ConvertAll(mRes.Register, r => r.PuzzleNumber));
        Assert.Equal("Buried Gold", mChapters.AllChapters[0].Chapter.puzzle[3].name);
        Assert.Equal(3, mChapters.AllChapters[0].Chapter.puzzle[3].PuzzleIndex);
    }

    [Fact]
    public void NextPassesOverUsedPuzzlesOrAllPuzzlesAndStopsAtTheEnd()
    {
        // Story 1 is register entry 1 (panel 1_2), and the unused puzzle at entry 2 is next. After
        // MarkUsed(1) marks that puzzle, next skips to entry 3.
        mRes.JumpToStory(1);
        Assert.Equal(2, mRes.NextIndex(false));
        mRes.MarkUsed(1);
        Assert.Equal(3, mRes.NextIndex(false));
        Assert.True(mRes.ToNextResource(false));
        // From entry 3, passing over all puzzles skips the puzzle at entry 4 and gives story entry
        // 5.
        Assert.Equal(5, mRes.NextIndex(true));

        // Story 5 is the last panel, entry 9, so moving on fails and the index stays put.
        mRes.JumpToStory(5);
        Assert.False(mRes.ToNextResource(false));
        Assert.Equal(9, mRes.CurIndex);
        Assert.True(mRes.IsEndOfChapterPanel);
    }

    [Fact]
    public void JumpsCountTheirOwnTypeAndMissesDoNotMove()
    {
        // Puzzle 2 counted from zero is entry 6, which carries puzzle number 3; the nearest story
        // at or before it is 1_4.
        Assert.True(mRes.JumpToPuzzle(2));
        Assert.Equal(6, mRes.CurIndex);
        Assert.Equal("1_4", mRes.CurOrPrevStoryName);
        Assert.False(mRes.IsEndOfChapterPanel);
        // There are only puzzles 0 to 3 and stories 0 to 5, so both jumps fail and leave entry 6
        // current.
        Assert.False(mRes.JumpToPuzzle(4));
        Assert.False(mRes.JumpToStory(6));
        Assert.Equal(6, mRes.CurIndex);
        Assert.True(mRes.JumpToStory(3));
        Assert.Equal(5, mRes.CurIndex);

        int index;
        StoryResourceType type;
        mRes.GetSpecificResource(6, out index, out type);
        Assert.Equal(2, index);
        Assert.Equal(StoryResourceType.PUZZLE, type);
        // An index past the register's end still gives an answer: story 5, the last panel.
        mRes.GetSpecificResource(99, out index, out type);
        Assert.Equal(5, index);
        Assert.Equal(StoryResourceType.STORY, type);
    }

    [Fact]
    public void BackGoesToThePreviousPanelButNotBeforeTheFirst()
    {
        // Puzzle 1 is entry 4. Going back lands on story entry 3, and from entry 0 it stays at 0.
        mRes.JumpToPuzzle(1);
        mRes.ToPrevStoryResource();
        Assert.Equal(3, mRes.CurIndex);
        mRes.JumpToFirst();
        mRes.ToPrevStoryResource();
        Assert.Equal(0, mRes.CurIndex);
        Assert.False(mRes.HasPrevStory);
    }

    [Fact]
    public void ReplayMarksAreClearedAfterTheCurrentEntry()
    {
        // After marking puzzle 3 and standing on entry 4 (puzzle number 2), clearing the marks
        // after the current entry leaves 2 as the last used puzzle.
        mRes.MarkUsed(3);
        Assert.Equal(3, mRes.LastUsedPuzzleIndex());
        mRes.JumpToPuzzle(1);
        mRes.MarkUnusedAfterCurrent();
        Assert.Equal(2, mRes.LastUsedPuzzleIndex());
    }

    [Fact]
    public void ChapterAndResourceAreClampedToTheFiles()
    {
        int chapter = 0, resource = 0;
        // Chapter and resource are numbered from one. Zeros rise to 1 and 1, and values too large
        // fall to chapter 3 and that chapter's resource count.
        mChapters.ClampChapterAndResource(ref chapter, ref resource);
        Assert.Equal(new int[] { 1, 1 }, new int[] { chapter, resource });
        chapter = 9;
        resource = 99;
        mChapters.ClampChapterAndResource(ref chapter, ref resource);
        Assert.Equal(new int[] { 3, mChapters.AllChapters[2].Resources.Count }, new int[] { chapter, resource });
    }

    [Fact]
    public void NextPuzzleFollowsTheCurrentOrRollsIntoTheNextChapter()
    {
        int chapter, puzzle;
        // From story 3 (entry 5), the next puzzle is chapter 1, puzzle 3. From puzzle 3 counted
        // from zero, which is puzzle number 4 and the chapter's last, it rolls into chapter 2,
        // puzzle 1.
        mRes.JumpToStory(3);
        mChapters.GetNextPuzzleIndices(out chapter, out puzzle);
        Assert.Equal(new int[] { 1, 3 }, new int[] { chapter, puzzle });
        mRes.JumpToPuzzle(3);
        mChapters.GetNextPuzzleIndices(out chapter, out puzzle);
        Assert.Equal(new int[] { 2, 1 }, new int[] { chapter, puzzle });
    }

    [Fact]
    public void LoadingAnotherChapterStartsAtItsFirstEntryButReloadingKeepsThePlace()
    {
        mRes.JumpToPuzzle(2);
        // Loading the chapter already current keeps entry 6 and shows its puzzle. Loading chapter
        // 2 starts at entry 0 even though its resources were moved to puzzle 1.
        mChapters.LoadChapter("Chapter 1");
        Assert.Equal(6, ChapterManager.CurResourceIndex);
        Assert.True(ChapterManager.PuzzleShowing);

        mChapters.AllChapters[1].Resources.JumpToPuzzle(1);
        mChapters.LoadChapter("Chapter 2");
        Assert.Equal(2, ChapterManager.CurChapterIndex);
        Assert.Equal(0, ChapterManager.CurResourceIndex);
        // An unknown chapter name gives null and leaves the current chapter at 2.
        Assert.Null(mChapters.LoadChapter("Chapter 9"));
        Assert.Equal(2, ChapterManager.CurChapterIndex);
    }
    /// <summary>
    /// Row 1: puzzle 1 counted from zero (number 2) is solved while the furthest is (1, 2), so the
    /// furthest becomes (1, 3). Row 2: solving puzzle number 1 leaves a further mark of (1, 3)
    /// unchanged. Row 3: solving the last puzzle (number 4) at furthest (1, 4) moves the mark to
    /// (2, 1).
    /// </summary>
    [Theory]
    [InlineData(1, 1, 2, 1, 3)]
    [InlineData(0, 1, 3, 1, 3)]
    [InlineData(3, 1, 4, 2, 1)]
    public void FurthestMarkMovesPastTheSolvedFurthestPuzzle(int puzzle, int furthestChapter, int furthestPuzzle, int savedChapter, int savedPuzzle)
    {
        World.Make<PhraseLoader>();
        BankManager.instance = World.Asleep<BankManager>();
        GameFlowManager flows = World.Asleep<GameFlowManager>();
        GameStateManager.instance = World.Asleep<GameStateManager>();
        GameStateManager.instance.GameFlowMgr = flows;
        flows.CurChapterIndex = 1;
        flows.FurthestChapter = furthestChapter;
        flows.FurthestPuzzle = furthestPuzzle;
        mRes.JumpToPuzzle(puzzle);
        PhraseObject.ActivePhrase = new PhraseObject();
        PhraseObject.ActivePhrase.SetPuzzle(mChapters.AllChapters[0].Chapter.puzzle[puzzle]);
        foreach (PhraseWord w in PhraseObject.ActivePhrase.Words)
        {
            w.IsSolved = true;
        }
        PlayerData d = new PlayerData();

        flows.CollectPlayerData(d);

        // The saved current resource is the register index plus one, so it counts from one.
        Assert.Equal(new int[] { savedChapter, savedPuzzle, 1, mRes.CurIndex + 1 },
            new int[] { d.PProgress.FurthestChapterReached, d.PProgress.FurthestPuzzleReached, d.PProgress.CurrentChapter, d.PProgress.CurrentChapterResource });
    }
    [Fact]
    public void UntickedReplayIsSavedAndSkipsPuzzlesBeforeTheFurthestChapterViewed()
    {
        StoryViewer viewer = World.Asleep<StoryViewer>();
        viewer.UseReplayCheck = true;
        viewer.ReplayCheck = World.Asleep<Checkbox>();
        mChapters.Story = viewer;
        GameFlowManager flows = World.Asleep<GameFlowManager>();
        GameStateManager.instance = World.Asleep<GameStateManager>();
        GameStateManager.instance.GameFlowMgr = flows;
        flows.CurChapterIndex = 1;
        flows.FurthestChapterViewed = 2;
        mRes.JumpToStory(1);

        // Loading before this test saves anything gives a ticked setting and makes a puzzle the
        // next step.
        PlayerData.LoadReplayPuzzlesFromPrefs();
        Assert.True(viewer.ReplayPuzzlesSetting);
        Assert.True(ChapterManager.isNextPuzzle);

        // The setting is set back to true before loading, so the false read afterwards can only
        // come from the saved preference.
        viewer.ReplayPuzzlesSetting = false;
        PlayerData.SaveReplayPuzzlesToPrefs();
        viewer.ReplayPuzzlesSetting = true;
        PlayerData.LoadReplayPuzzlesFromPrefs();
        Assert.False(viewer.ReplayPuzzlesSetting);
        Assert.True(ChapterManager.isNextStory);

        // Chapter 2 is not before the furthest chapter viewed (2), so puzzles are not skipped even
        // with replay unticked.
        flows.CurChapterIndex = 2;
        Assert.False(viewer.SkipPuzzles);
    }
}
