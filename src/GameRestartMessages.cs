using UnityEngine;

//Replacing the clear ui with a message to be used by both the fridge and freezer items
public class MessageClearPhraseSpotlight : Message
{
    /// <summary>
    /// Sent on construction and carries no data.
    /// </summary>
    public MessageClearPhraseSpotlight() : base(true)
    {
    }
}

//Message that the story should end
public class MessageEndCurrentGame : Message
{
    /// <summary>
    /// Constructing this sends it immediately.
    /// </summary>
    public MessageEndCurrentGame() : base(true) { }
}

//Message for the game to move on to the next chapter when it sees fit
public class MessageContinueStory : Message
{
    public MessageContinueStory() : base(true) { }
}

//Message for when the user has told the system to move on
public class MessageContinueStoryPressed : Message
{
    public MessageContinueStoryPressed() : base (true) { }
}
