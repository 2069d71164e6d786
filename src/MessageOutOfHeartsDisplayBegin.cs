using UnityEngine;

//Sent when the fridge starts showing the out-of-hearts display
public class MessageOutOfHeartsDisplayBegin : Message
{
    /// <summary>
    /// Sent on construction and carries no data.
    /// </summary>
    public MessageOutOfHeartsDisplayBegin() : base(true) { }
}
