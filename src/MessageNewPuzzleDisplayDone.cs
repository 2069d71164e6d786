using UnityEngine;

//Sent when the new-puzzle display has finished
public class MessageNewPuzzleDisplayDone : Message
{
    /// <summary>
    /// Sent on construction and carries no data.
    /// </summary>
    public MessageNewPuzzleDisplayDone() : base(true) { }
}
