/*
 * Messages carrying a rolling paper reference; the roll message also records whether a roll in or
 * out is beginning or ending.
 */
using UnityEngine;

public class MessagePaperRoll : Message 
{
    public enum BeginEnd { BEGIN_IN, END_IN, BEGIN_OUT, END_OUT };

    public BeginEnd State;
    public RollingPaper Paper;
    public MessagePaperRoll(BeginEnd be, RollingPaper p) : base(false)
    {
        State = be;
        Paper = p;
        Send();
    }
}

public class MessagePaperSetup : Message
{
    public RollingPaper Paper;
    public MessagePaperSetup(RollingPaper p) : base(false)
    {
        Paper = p;
        Send();
    }
}
