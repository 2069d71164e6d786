/*
 * Two messages with no payload, each dispatched immediately by the base constructor.
 */
using UnityEngine;

public class MessageSoundsLoaded : Message
{
    public MessageSoundsLoaded() : base(true) { }
}

public class MessageSoundsUnloaded : Message
{
    public MessageSoundsUnloaded() : base(true) { }
} 
