/*
 * Start, completion and ping-pong messages for a texture-array animation; each carries the
 * animation reference and is dispatched after its fields are set.
 */
using UnityEngine;

public class MessageArrayAnimationStart : Message
{
    public AnimatedTextureArray Anim;
    public MessageArrayAnimationStart(AnimatedTextureArray att) : base(false)
    {
        Anim = att;
        Send();
    }
}

public class MessageArrayAnimationComplete : Message
{
    public AnimatedTextureArray Anim;
    public MessageArrayAnimationComplete(AnimatedTextureArray att) : base(false)
    {
        Anim = att;
        Send();
    }
}

public class MessageArrayAnimationPingPong : Message
{
    public AnimatedTextureArray Anim;
    /// <summary>
    /// Records whether the forward pass has finished or the reverse pass is starting.
    /// </summary>
    public enum PingPongState { FORWARD_COMPLETE, REVERSE_START };

    public PingPongState PingPong;
    public MessageArrayAnimationPingPong(AnimatedTextureArray att, PingPongState pps) : base(false)
    {
        Anim = att;
        PingPong = pps;
        Send();
    }
}
