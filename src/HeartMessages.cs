using UnityEngine;

public class MessageHeartDeposited : Message
{
    public FallApartHeart Heart;
    public int DepositValue;

    /// <summary>
    /// Carries the heart and the value it adds.
    /// </summary>
    public MessageHeartDeposited(FallApartHeart h, int value) : base(false)
    {
        Heart = h;
        DepositValue = value;
        Send();
    }
}

//This comes from the heart manager when the quadrant hearts have had a chance to calculate their positions
public class MessageHeartPositionsCalculated : Message
{
    /// <summary>
    /// Sent on construction.
    /// </summary>
    public MessageHeartPositionsCalculated() : base(true) { }
}

//This comes from the FreezerHeartManager when the hearts are re-spawned after the
//hearts are used and the ui is in the freezer
public class MessageHeartRegenBegin : Message
{
    public MessageHeartRegenBegin() : base (true) {}
}

//This comes from the FreezerHeartManager when the hearts are re-spawned after the
//hearts are used and the ui is in the freezer and the spawning is complete
public class MessageHeartRegenerated : Message
{
    public MessageHeartRegenerated() : base(true) { }
}

//The no-heart icon has been displayed because the player wants a feature
//when they have no hearts left. Game state shouldn't advance until after NoHeartInterruptEnd,
//which happens when said icon has been hit.
public class MessageNoHeartInterruptBegin : Message
{
    public MessageNoHeartInterruptBegin() : base(true) { }
}

//This message has a few responses. It either tells the player they are to mobilize the no-heart icon (popup)
//and go on their merry way, or, it tells that the no-heart icon has been hit and that the hinter should
//resurface.
public class MessageNoHeartInterruptEnd : Message
{
    public MessageNoHeartInterruptEnd() : base(true) { }
}

public class MessageHeartUsed : Message
{
    public int HeartsRemaining;
    /// <summary>
    /// Carries the count left after use.
    /// </summary>
    public MessageHeartUsed(int heartsRemaining) : base(false)
    {
        HeartsRemaining = heartsRemaining;
        Send();
    }
}

//After the centerpiece user action, X hearts are regained from the
//centerpiece user action. Based on number of words crossed off.
public class MessageHeartsAdded : Message
{
    public int NumHearts;
    /// <summary>
    /// Carries the number of hearts regained.
    /// </summary>
    public MessageHeartsAdded(int nHearts) : base(false)
    {
        NumHearts = nHearts;
        Send();
    }
}

//This happens upon completion of the clear-board action
public class MessageHeartsMerged : Message
{
    /// <summary>
    /// Has no payload, but is still sent explicitly.
    /// </summary>
    public MessageHeartsMerged() : base(false)
    {
        Send();
    }
}

//This happens upon completion of the clear-board action
public class MessageHeartsSplit : Message
{
    public MessageHeartsSplit() : base(false)
    {
        Send();
    }
}

//This happens upon use of the purchase-heart stamp
public class MessageHeartPurchased : Message
{
    public MessageHeartPurchased() : base(false)
    {
        Send();
    }
}

public class MessagePersistentHeartsChanged : Message
{
    public int OldHeartCount, NewHeartCount;
    /// <summary>
    /// Both counts are sent, so receivers can compute the change.
    /// </summary>
    public MessagePersistentHeartsChanged(int oldCount, int newCount) : base (false)
    {
        OldHeartCount = oldCount;
        NewHeartCount = newCount;
        Send();
    }
}

public class MessageHeartFromCenterAdded : Message
{
    public FallApartHeart Fah;
    /// <summary>
    /// Carries the heart that was added.
    /// </summary>
    public MessageHeartFromCenterAdded(FallApartHeart fah) : base(false)
    {
        Fah = fah;
        Send();
    }
}
