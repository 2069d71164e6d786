/*
 * Carries the activated list, which is assigned before Send() dispatches the message.
 */
using UnityEngine;

public class MessageListActivated : Message
{
    public FreezerScrollableList List;
    
    public MessageListActivated(FreezerScrollableList list) : base (false)
    {
        List = list;
        Send();
    }
}
