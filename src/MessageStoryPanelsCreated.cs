using UnityEngine;

//Sent once a story frame has created and set up its panels
public class MessageStoryPanelsCreated : Message
{
    public StoryFrame Frame;

    /// <summary>
    /// Carries the frame whose panels were created.
    /// </summary>
    public MessageStoryPanelsCreated(StoryFrame frame) : base(false)
    {
        Frame = frame;
        Send();
    }
}
