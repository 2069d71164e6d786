using UnityEngine;

//Sent when a lazy-load resource has finished loading
public class MessageLazyLoadEnd : Message
{
    public LazyLoadResource Resource;

    /// <summary>
    /// Carries the resource whose load is complete.
    /// </summary>
    public MessageLazyLoadEnd(LazyLoadResource res) : base(false)
    {
        Resource = res;
        Send();
    }
}
