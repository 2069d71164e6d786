using UnityEngine;

//Base of the messages raised by a tap on the fridge
public class MessageFridgeTap : Message
{
    /// <summary>
    /// Sent on construction unless autoSend is false.
    /// </summary>
    public MessageFridgeTap(bool autoSend = true) : base(autoSend)
    {
    }
}
