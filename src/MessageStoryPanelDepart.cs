using UnityEngine;

//Sent when a story panel starts to leave the screen
public class MessageStoryPanelDepart : Message
{
    public StoryPanel Panel;

    /// <summary>
    /// Carries the panel that is leaving.
    /// </summary>
    public MessageStoryPanelDepart(StoryPanel panel) : base(false)
    {
        Panel = panel;
        Send();
    }
}
