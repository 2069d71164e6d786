using UnityEngine;

//Sent when the fridge starts showing the new-puzzle display
public class MessageNewPuzzleDisplayBegin : Message
{
    /// <summary>
    /// Sent on construction and carries no data.
    /// </summary>
    public MessageNewPuzzleDisplayBegin() : base(true) { }
}
