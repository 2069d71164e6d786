using UnityEngine;

//Sent when the out-of-hearts display has finished
public class MessageOutOfHeartsDisplayDone : Message
{
    /// <summary>
    /// Sent on construction and carries no data.
    /// </summary>
    public MessageOutOfHeartsDisplayDone() : base(true) { }
}
