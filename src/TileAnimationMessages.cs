/*
 * Start and completion messages for a tile texture animation; both store the animation reference
 * before calling Send(), so listeners can tell which animation fired.
 */
using UnityEngine;

public class MessageTileAnimationStart : Message
{
    public AnimatedTileTexture Anim;
    public MessageTileAnimationStart(AnimatedTileTexture att) : base(false)
    {
        Anim = att;
        Send();
    }
}

public class MessageTileAnimationComplete : Message
{
    public AnimatedTileTexture Anim;
    public MessageTileAnimationComplete(AnimatedTileTexture att) : base(false)
    {
        Anim = att;
        Send();
    }
}
