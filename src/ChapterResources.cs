using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ordered register of one chapter's story panels and puzzles, and the position in it. Story
/// indices count story panels only and puzzle indices puzzles only (both from 0); a register
/// index counts every entry. One lives on a child of ChapterManager named after its chapter.
/// </summary>
public class ChapterResources : MonoBehaviour
{
    [System.Serializable]
    public class StoryResource
    {
        /// <summary>
        /// Image name, loaded from Resources/&lt;chptr_name&gt;/&lt;AssetName&gt; when StoryPanel is
        /// not set.
        /// </summary>
        public string AssetName;
        public Texture2D StoryPanel;
        public bool IsPuzzle;
        /// <summary>
        /// One-based number of the puzzle in its chapter; 0 for story panels.
        /// </summary>
        public int PuzzleNumber;
        /// <summary>
        /// Panel name, or puzzle name, for logs and analytics.
        /// </summary>
        public string ResourceName;
        /// <summary>
        /// A puzzle already played; moving through the story passes over it.
        /// </summary>
        public bool Used;

        public bool IsStory
        {
            get { return !IsPuzzle; }
        }
    }

    public StoryResource[] Register;

    protected int mCurIndex;

    /// <summary>
    /// Builds the register from the chapter's panels and puzzles, in file order, and goes to the
    /// first entry.
    /// </summary>
    public void Setup(StoryChapter chapter)
    {
        List<StoryResource> reg = new List<StoryResource>();
        if (chapter.Items != null)
        {
            foreach (object item in chapter.Items)
            {
                StoryResource r = new StoryResource();
                StoryChapterPuzzle p = item as StoryChapterPuzzle;
                if (p != null)
                {
                    r.IsPuzzle = true;
                    r.PuzzleNumber = p.PuzzleIndex + 1;
                    r.ResourceName = p.name;
                }
                else
                {
                    StoryChapterPanel panel = (StoryChapterPanel)item;
                    r.AssetName = panel.name;
                    r.ResourceName = panel.name;
                }
                reg.Add(r);
            }
        }
        Register = reg.ToArray();
        JumpToFirst();
    }

    public int Count
    {
        get { return Register.Length; }
    }

    public int PuzzleCount
    {
        get
        {
            int n = 0;
            foreach (StoryResource r in Register)
            {
                if (r.IsPuzzle)
                    n++;
            }
            return n;
        }
    }

    public int StoryPanelCount
    {
        get { return Count - PuzzleCount; }
    }

    /// <summary>
    /// Register index of the current entry.
    /// </summary>
    public int CurIndex
    {
        get { return mCurIndex; }
    }

    public StoryResource CurResource
    {
        get { return ResourceAt(mCurIndex); }
    }

    public StoryResource ResourceAt(int index)
    {
        if (index < 0 || index >= Register.Length)
            return null;
        return Register[index];
    }

    /// <summary>
    /// Story index of the current entry when it is a story panel, otherwise of the story panel
    /// before it; -1 when there is none.
    /// </summary>
    public int CurStoryIndex
    {
        get
        {
            int storyNdx = -1;
            for (int i = 0; i <= mCurIndex && i < Register.Length; i++)
            {
                if (Register[i].IsStory)
                    storyNdx++;
            }
            return storyNdx;
        }
    }

    /// <summary>
    /// Register index of the last story panel before the current entry; -1 when there is none.
    /// </summary>
    public int PrevStoryIndex
    {
        get
        {
            for (int i = mCurIndex - 1; i >= 0; i--)
            {
                if (Register[i].IsStory)
                    return i;
            }
            return -1;
        }
    }

    public bool HasPrevStory
    {
        get { return PrevStoryIndex >= 0; }
    }

    /// <summary>
    /// Register index of the chapter's last puzzle; -1 without puzzles.
    /// </summary>
    public int LastPuzzleIndex
    {
        get
        {
            for (int i = Register.Length - 1; i >= 0; i--)
            {
                if (Register[i].IsPuzzle)
                    return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// A story panel after the chapter's last puzzle.
    /// </summary>
    public bool IsEndOfChapterPanel
    {
        get
        {
            StoryResource r = CurResource;
            return r != null && r.IsStory && mCurIndex > LastPuzzleIndex;
        }
    }

    /// <summary>
    /// Name of the current story panel, or of the story panel before the current puzzle; empty
    /// when there is none.
    /// </summary>
    public string CurOrPrevStoryName
    {
        get
        {
            StoryResource r = CurResource;
            if (r != null && r.IsStory)
                return r.ResourceName;
            int prev = PrevStoryIndex;
            if (prev >= 0)
                return Register[prev].ResourceName;
            return string.Empty;
        }
    }

    public void JumpToFirst()
    {
        mCurIndex = 0;
    }

    /// <summary>
    /// Goes to the puzzle with this puzzle index; false, and no move, when there is none.
    /// </summary>
    public bool JumpToPuzzle(int puzzleIndex)
    {
        for (int i = 0; i < Register.Length; i++)
        {
            if (Register[i].IsPuzzle && Register[i].PuzzleNumber == puzzleIndex + 1)
            {
                mCurIndex = i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Goes to the story panel with this story index; false, and no move, when there is none.
    /// </summary>
    public bool JumpToStory(int storyIndex)
    {
        int storyNdx = -1;
        for (int i = 0; i < Register.Length; i++)
        {
            if (Register[i].IsStory)
            {
                storyNdx++;
                if (storyNdx == storyIndex)
                {
                    mCurIndex = i;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Goes back to the story panel before the current entry; no move when there is none.
    /// </summary>
    public void ToPrevStoryResource()
    {
        int prev = PrevStoryIndex;
        if (prev >= 0)
            mCurIndex = prev;
    }

    /// <summary>
    /// Register index of the entry after the current one, passing over used puzzles, and over all
    /// puzzles when skipPuzzles is set; -1 at the end of the chapter.
    /// </summary>
    public int NextIndex(bool skipPuzzles)
    {
        for (int i = mCurIndex + 1; i < Register.Length; i++)
        {
            StoryResource r = Register[i];
            if (r.IsPuzzle && (r.Used || skipPuzzles))
                continue;
            return i;
        }
        return -1;
    }

    /// <summary>
    /// Moves to NextIndex; false, and no move, at the end of the chapter.
    /// </summary>
    public bool ToNextResource(bool skipPuzzles)
    {
        int next = NextIndex(skipPuzzles);
        if (next < 0)
            return false;
        mCurIndex = next;
        return true;
    }

    /// <summary>
    /// Turns a register index into the story or puzzle index of that entry and its type. An index
    /// out of range is clamped to the register.
    /// </summary>
    public void GetSpecificResource(int registerIndex, out int index, out StoryResourceType type)
    {
        registerIndex = Mathf.Clamp(registerIndex, 0, Register.Length - 1);
        StoryResource r = Register[registerIndex];
        int n = 0;
        for (int i = 0; i < registerIndex; i++)
        {
            if (Register[i].IsPuzzle == r.IsPuzzle)
                n++;
        }
        index = n;
        type = r.IsPuzzle ? StoryResourceType.PUZZLE : StoryResourceType.STORY;
    }

    /// <summary>
    /// Marks puzzles 1 to puzzleNumber as played.
    /// </summary>
    public void MarkUsed(int puzzleNumber)
    {
        foreach (StoryResource r in Register)
        {
            if (r.IsPuzzle && r.PuzzleNumber <= puzzleNumber)
                r.Used = true;
        }
    }

    /// <summary>
    /// Clears the played mark of every puzzle after the current entry, so they are offered again.
    /// </summary>
    public void MarkUnusedAfterCurrent()
    {
        for (int i = mCurIndex + 1; i < Register.Length; i++)
        {
            Register[i].Used = false;
        }
    }

    /// <summary>
    /// Number of the last puzzle marked played; 0 when none is.
    /// </summary>
    public int LastUsedPuzzleIndex()
    {
        int last = 0;
        foreach (StoryResource r in Register)
        {
            if (r.IsPuzzle && r.Used && r.PuzzleNumber > last)
                last = r.PuzzleNumber;
        }
        return last;
    }
}
