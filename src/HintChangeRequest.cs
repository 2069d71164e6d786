/*
 * Hint changes are kept as request objects, each with a precedence, that apply themselves to a
 * FridgeHintListener by calling one of its Prv_ methods or setting its fields. CompareTo orders
 * them by Precedence alone. The clear, clear-and-suspend and override requests use 2, type targets
 * and store items use 1, and next, previous, specific presentations and the low-priority clear use
 * 0. Two messages that send themselves when constructed carry store icon selection.
 */
using System;
using UnityEngine;

/// <summary>
/// handles stacking open hints (keeps track of queue, precedence, etc.)
/// </summary>
public abstract class HintChangeRequest : IComparable
{
    public HintType ToShow;
    public int ChangeDirection;
    public int Precedence;

    public int IndexOfType;     //Just for things like frog3. If the list is frog1, frog2, frog3, there might be multiple frogs

    public bool IsOverride;

    public abstract void Apply( FridgeHintListener listener );

    protected HintChangeRequest()
	{
	}

    /// <summary>
    /// Lower precedence sorts first, and equal precedence gives 0, so the container decides ties. A
    /// non-request argument, including null, is logged and ranked as smaller.
    /// </summary>
    public int CompareTo( object obj )
    {
        HintChangeRequest HChange = obj as HintChangeRequest;
        if( HChange == null )
        {
            // Logs null itself, or else the argument's type.
            Debug.Log( obj == null ? obj : obj.GetType() );
            return 1;
        }

        if( Precedence < HChange.Precedence )
        {
            return -1;
        }
        else if( Precedence > HChange.Precedence )
        {
            return 1;
        }
        return 0;
    }
}

/// <summary>
/// Shows a hint type at an index, with precedence 1; the two-argument constructor uses a random
/// sink direction.
/// </summary>
public class HRequest_RequestTo : HintChangeRequest
{
    public SinkDir Dir;

    public HRequest_RequestTo( HintType request, int indexOfType )
    {
        ToShow = request;
        ChangeDirection = 0;
        Precedence = 1;
        IndexOfType = indexOfType;
        Dir = SinkDir.SINK_RANDOM;
    }

    public HRequest_RequestTo( HintType request, int indexOfType, SinkDir sDir )
    {
        ToShow = request;
        ChangeDirection = 0;
        Precedence = 1;
        IndexOfType = indexOfType;
        Dir = sDir;
    }

    public override void Apply ( FridgeHintListener listener )
    {
        listener.Prv_SetHintTo( ToShow, IndexOfType, Dir );
    }
}

/// <summary>
/// Precedence is never assigned, so it keeps the default of 0, below the type-targeted request.
/// </summary>
public class Hrequest_RequestSpecific : HintChangeRequest
{
    public RootHintPresentation Preso;
    public SinkDir Dir;

    public Hrequest_RequestSpecific( RootHintPresentation presentation, SinkDir dir = SinkDir.SINK_RANDOM )
    {
        Preso = presentation;
        ChangeDirection = 0;
        Dir = dir;
    }

    public override void Apply( FridgeHintListener listener )
    {
        listener.Prv_ShowPresentation( Preso, Dir );
    }
}

/// <summary>
/// Precedence 2. It records the presentation as the listener's override before showing it, so
/// HandleSwipeLeftRight stops changing hints until the override is cleared.
/// </summary>
public class HRequest_RequestOverride : HintChangeRequest
{
    public RootHintPresentation Preso;
    public SinkDir Dir;

    public HRequest_RequestOverride( RootHintPresentation presentation, SinkDir dir = SinkDir.SINK_RANDOM )
    {
        Preso = presentation;
        ChangeDirection = 0;
        Precedence = 2;
        Dir = dir;
    }

    public override void Apply( FridgeHintListener listener )
    {
        listener.OverridePresentation = Preso;
        listener.Prv_ShowPresentation( Preso, Dir );
    }
}

/// <summary>
/// Precedence 0, direction +1; it carries no target and just steps to the next hint.
/// </summary>
public class HRequest_RequestNext : HintChangeRequest
{
    public HRequest_RequestNext()
    {
        ToShow = HintType.NONE;
        ChangeDirection = 1;
        Precedence = 0;
    }

    public override void Apply( FridgeHintListener listener )
    {
            listener.Prv_NextHint();
    }
}


public class HRequest_RequestPrev : HintChangeRequest
{
    public HRequest_RequestPrev()
    {
        ToShow = HintType.NONE;
        ChangeDirection = -1;
        Precedence = 0;
    }

    public override void Apply( FridgeHintListener listener )
    {
            listener.Prv_PrevHint();
    }
}

/// <summary>
/// Precedence 2. It always passes true as the first argument to Prv_Clear and its own flag as the
/// second.
/// </summary>
public class HRequest_RequestClear : HintChangeRequest
{
    public bool ClearPrompt = true;

    public HRequest_RequestClear( bool clearPrompt )
    {
        ToShow = HintType.NONE;
        ChangeDirection = -1;
        Precedence = 2;
        ClearPrompt = clearPrompt;
    }

    public override void Apply( FridgeHintListener listener )
    {
        listener.Prv_Clear( true, ClearPrompt );
    }
}

/// <summary>
/// Precedence 0. It passes its own flag first and true second, the reverse of the high-priority
/// clear.
/// </summary>
public class HRequest_RequestClearLowPriority : HintChangeRequest
{
    private bool mClearPending;

    public HRequest_RequestClearLowPriority( bool clearPending )
    {
        ToShow = HintType.NONE;
        ChangeDirection = -1;
        Precedence = 0;
        mClearPending = clearPending;
    }

    public override void Apply( FridgeHintListener listener )
    {
        listener.Prv_Clear( mClearPending, true );
    }
}

/// <summary>
/// Same call as the low-priority clear but at precedence 2, and it also sets Suspend, which
/// _EndCurrentGame sets back to false.
/// </summary>
public class HRequest_RequestClearAndSuspend : HintChangeRequest
{
    public bool ClearPending;

    public HRequest_RequestClearAndSuspend( bool clearPending )
    {
        ToShow = HintType.NONE;
        ChangeDirection = -1;
        Precedence = 2;
        ClearPending = clearPending;
    }

    public override void Apply(FridgeHintListener listener)
	{
		listener.Prv_Clear( ClearPending, true );
		listener.Suspend = true;
		UnityEngine.Debug.Log("HRequest_RequestClearAndSuspend Apply");
	}
}

public class MessagePurchaseIconSelector : Message
{
    public PurchaseIcon Icon;

    /// <summary>
    /// Sends itself in the constructor, so creating one is the whole act.
    /// </summary>
    public MessagePurchaseIconSelector( PurchaseIcon pi ) : base( false )
    {
        Icon = pi;
        Send();
    }
}

public class MessagePurchaseIconClear : Message
{
    public MessagePurchaseIconClear() : base( false )
    {
        Send();
    }
}

/// <summary>
/// Precedence 1. Apply ignores the listener and only sends the icon selection message.
/// </summary>
public class HRequest_StoreItemSelected : HintChangeRequest
{
    public PurchaseIcon Icon;

    public HRequest_StoreItemSelected( PurchaseIcon pi )
    {
        ChangeDirection = -1;
        Precedence = 1;
        Icon = pi;
    }

    public override void Apply( FridgeHintListener listener )
    {
        new MessagePurchaseIconSelector( Icon );
    }
}

/// <summary>
/// Precedence 1. Apply only sends the icon clear message.
/// </summary>
public class HRequest_StoreItemCleared : HintChangeRequest
{
    public HRequest_StoreItemCleared()
    {
        ChangeDirection = -1;
        Precedence = 1;
    }

    public override void Apply( FridgeHintListener listener )
    {
        new MessagePurchaseIconClear();
    }
}
