/*
 * A message with no payload, dispatched immediately by the base constructor.
 */
using UnityEngine;

public class MessageKillButterflies : Message
{
    public MessageKillButterflies() : base(true) { }
}
