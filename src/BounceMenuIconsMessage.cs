/*
 * Six message types with no payload except a bounce count; the first two call Send() in their
 * constructors, and the other four are dispatched by the base constructor as soon as they are
 * built.
 */
using UnityEngine;

public class MessageBounceCostHearts : Message
{
    public MessageBounceCostHearts() : base(false)
    {
        Send();
    }
}

public class MessageBounceCluePower : Message
{
    public int Bounces;
    /// <summary>
    /// Bounces defaults to 1 when no count is given, and is set before Send() dispatches the
    /// message.
    /// </summary>
    public MessageBounceCluePower(int nBounces = 1) : base(false)
    {
        Bounces = nBounces;
        Send();
    }
}

public class MessageBounceCoins : Message
{
    public MessageBounceCoins() : base(true) { }
}

public class MessageBounceSoundIcons : Message
{
    public MessageBounceSoundIcons() : base(true) { }
}

public class MessageBounceSfxIcon : Message
{
    public MessageBounceSfxIcon() : base (true) { }
}

public class MessageBounceMusicIcon : Message
{
    public MessageBounceMusicIcon() : base ( true ) { }
}
