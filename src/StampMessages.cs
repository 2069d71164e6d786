/*
 * Stamp request, hit and release messages; the hit and release messages carry the stamp action.
 */
using UnityEngine;

public class MessageRequestStamp : Message
{
    public float Delay;
    /// <summary>
    /// Without a delay argument, the base constructor sends the message at once and Delay stays 0.
    /// </summary>
    public MessageRequestStamp() : base(true) { }
    public MessageRequestStamp(float delay) : base(false)
    {
        Delay = delay;
        Send();
    }
}

public class MessageStampHit : Message
{
    public StampAction Stamp;

    public MessageStampHit(StampAction stamp) : base(false)
    {
        Stamp = stamp;
        Send();
    }
}

public class MessageStampRelease : Message
{
    public StampAction Stamp;

    public MessageStampRelease(StampAction stamp) : base(false)
    {
        Stamp = stamp;
        Send();
    }
}
