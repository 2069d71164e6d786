using UnityEngine;

//Sent when a lazy-load resource begins loading
public class MessageLazyLoadStart : Message
{
    public LazyLoadResource Resource;

    /// <summary>
    /// Carries the resource whose load has just begun.
    /// </summary>
    public MessageLazyLoadStart(LazyLoadResource res) : base(false)
    {
        Resource = res;
        Send();
    }
}
