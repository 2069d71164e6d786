using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// One chapter, read from its XML file with XmlSerializer. The panels and puzzles are kept in
/// file order in Items, which ChapterResources turns into the chapter's register; OnLoadComplete
/// must run after deserializing to fill puzzle and the puzzles' runtime fields.
/// </summary>
[XmlRoot("StoryChapter")]
public class StoryChapter
{
    [XmlAttribute]
    public string chptr_name;
    /// <summary>
    /// One-based: Chapter 1 has index 1.
    /// </summary>
    [XmlAttribute]
    public int chptr_index;
    [XmlAttribute]
    public string chptr_title;

    /// <summary>
    /// Story panels (StoryChapterPanel) and puzzles (StoryChapterPuzzle) in the order they are
    /// shown.
    /// </summary>
    [XmlElement("panel", typeof(StoryChapterPanel))]
    [XmlElement("puzzle", typeof(StoryChapterPuzzle))]
    public object[] Items;

    /// <summary>
    /// The puzzles alone, in order; filled by OnLoadComplete.
    /// </summary>
    [XmlIgnore]
    public StoryChapterPuzzle[] puzzle;

    public int PuzzleCount
    {
        get { return puzzle == null ? 0 : puzzle.Length; }
    }

    /// <summary>
    /// Gathers the puzzles from Items, numbers them from 0 and completes each one.
    /// </summary>
    public void OnLoadComplete()
    {
        List<StoryChapterPuzzle> puzzles = new List<StoryChapterPuzzle>();
        if (Items != null)
        {
            foreach (object item in Items)
            {
                StoryChapterPuzzle p = item as StoryChapterPuzzle;
                if (p != null)
                {
                    p.PuzzleIndex = puzzles.Count;
                    p.OnLoadComplete();
                    puzzles.Add(p);
                }
            }
        }
        puzzle = puzzles.ToArray();
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(chptr_name).Append(" (").Append(chptr_index).Append(") \"").Append(chptr_title).Append("\": ");
        sb.Append(PuzzleCount).Append(" puzzles");
        if (puzzle != null)
        {
            foreach (StoryChapterPuzzle p in puzzle)
            {
                sb.Append("\n  ").Append(p.ToString());
            }
        }
        return sb.ToString();
    }
}
