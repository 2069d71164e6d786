/*
 * Chapter complete, loaded and started messages; completion and start carry the story chapter,
 * loading carries the chapter's resources, and each is assigned before Send() dispatches the
 * message.
 */
using UnityEngine;

public class MessageChapterComplete : Message 
{
    public StoryChapter Chapter;

    public MessageChapterComplete(StoryChapter c) : base(false)
    {
        Chapter = c;
        Send();
    }
}

public class MessageChapterLoaded : Message
{
    public ChapterResources Chapter;

    public MessageChapterLoaded(ChapterResources c) : base(false)
    {
        Chapter = c;
        Send();
    }
}

public class MessageChapterStarted : Message
{
    public StoryChapter Chapter;

    public MessageChapterStarted(StoryChapter c) : base(false)
    {
        Chapter = c;
        Send();
    }
}
