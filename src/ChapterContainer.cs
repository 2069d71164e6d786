/// <summary>
/// A loaded chapter: its data from the chapter file and its register of story panels and puzzles.
/// </summary>
public class ChapterContainer
{
    public StoryChapter Chapter;
    public ChapterResources Resources;

    public ChapterContainer(StoryChapter chapter, ChapterResources resources)
    {
        Chapter = chapter;
        Resources = resources;
    }
}
