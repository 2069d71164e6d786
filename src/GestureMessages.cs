/*
 * Input-event messages carrying a picked receiver, an equipment inventory or swipe details; the
 * constructors that take arguments store them first and only then call Send(), so listeners
 * receive fully populated fields.
 */
using UnityEngine;

public class MessageEquipmentChange : Message
{
    public EquipmentInventory Inv;

    public MessageEquipmentChange(EquipmentInventory inv) : base (false)
    {
        Inv = inv;
        Send();
    }
}

public class MessageFreezerItemPicked : Message
{
    public GestureReceiver Picked;

    public MessageFreezerItemPicked(GestureReceiver gr) : base(false)
    {
        Picked = gr;
        Send();
    }
}

public class MessageFreezerSwiped: Message
{
    /// <summary>
    /// Freezer swipes carry their input handler, which fridge swipes do not.
    /// </summary>
    public FreezerInputHandler Freezer;
    /// <summary>
    /// FingerIndex and StartPos are stored as given, with no range check.
    /// </summary>
    public int FingerIndex;
    public Vector2 StartPos;
    public FingerGestures.SwipeDirection Direction;
    public float WorldVel;
    
    /// <summary>
    /// The base is told not to send automatically, so dispatch waits until all five fields are
    /// assigned.
    /// </summary>
    public MessageFreezerSwiped(FreezerInputHandler f, int fingerNdx, Vector2 start, FingerGestures.SwipeDirection dir, float wVel) : base(false)
    {
		Freezer = f;
        FingerIndex = fingerNdx;
        StartPos = start;
        Direction = dir;
        WorldVel = wVel;

        Send();
    } 
}

public class MessageFridgeItemPicked: Message
{
    public GestureReceiver Picked;

    public MessageFridgeItemPicked(GestureReceiver gr) : base(false)
    {
        Picked = gr;
        Send();
    }
}

public class MessageFridgeSwiped : Message
{
    public int FingerIndex;
    public Vector2 StartPos;
    public FingerGestures.SwipeDirection Direction;
	public float WorldVel;

    public MessageFridgeSwiped(int fingerNdx, Vector2 start, FingerGestures.SwipeDirection dir, float wVel) : base(false)
    {
        FingerIndex = fingerNdx;
        StartPos = start;
        Direction = dir;
		WorldVel = wVel;

        Send();
    } 
}

public class MessageFridgeTapClear : MessageFridgeTap
{
	public MessageFridgeTapClear() : base (true)
	{
	}
}
