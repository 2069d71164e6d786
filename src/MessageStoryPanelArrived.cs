using UnityEngine;

//Sent when a story panel has arrived on screen
public class MessageStoryPanelArrived : Message
{
    public StoryPanel Panel;

    /// <summary>
    /// Carries the panel that arrived.
    /// </summary>
    public MessageStoryPanelArrived(StoryPanel panel) : base(false)
    {
        Panel = panel;
        Send();
    }
}
