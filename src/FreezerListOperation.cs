using UnityEngine;

public class FreezerListOperation : System.IComparable
{
    public QueueOpDelegate Operation;
    public object OpParam;

    public QueueOpPrecedence Precedence = QueueOpPrecedence.MEDIUM;

    //argumentless operation constructor
    public FreezerListOperation(QueueOpDelegate op)
    {
        Operation = op;
        OpParam = null;
    }
    //version with an argument
    public FreezerListOperation(QueueOpDelegate op, object opParam)
    {
        Operation = op;
        OpParam = opParam;
    }


    /// <summary>
    /// Deriveds using this must assign Operation themselves, or Apply calls a null delegate.
    /// </summary>
    protected FreezerListOperation() { } //empty constructor for strange deriveds - not usable directly

    //apllies operation
    public virtual void Apply()
    {
        Operation(OpParam);
    }


    public int CompareTo(object obj)
    {
        // obj must be a FreezerListOperation; any other object makes other null and the next line
        // throws.
        FreezerListOperation other = obj as FreezerListOperation;
        // Operations are ranked by Precedence only; two with equal precedence compare as equal, so
        // a sort keeps no order between them.
        if (this.Precedence < other.Precedence)
            return -1;

        if (this.Precedence > other.Precedence)
            return 1;

        return 0;
    }

}



public class ChangeOrderName : FreezerListOperation
{

    public string OrderName;

    public ChangeOrderName(string orderName)
    {
        OrderName = orderName;
        Operation = ChangeOrder;
        // Order changes are ranked HIGH so a sorted queue puts them apart from the MEDIUM list
        // moves.
        Precedence = QueueOpPrecedence.HIGH;

    }

    public void ChangeOrder(object p)
    {
        FreezerInputHandler.PrvSetOrder(OrderName);
    }
}


public class ChangeOrderObj : FreezerListOperation
{
    public FreezerOrder Order;

    public ChangeOrderObj(FreezerOrder o)
    {
        Order = o;
        Operation = ChangeOrder;
        Precedence = QueueOpPrecedence.HIGH;
    }

    public void ChangeOrder(object p)
    {
        FreezerInputHandler.PrvSetOrder(Order);
    }
}

public class OrderToListOperation : FreezerListOperation
{
    public string ListName;

    public SinkDir Dir = SinkDir.SINK_RANDOM;

    public OrderToListOperation(string listName)
    {
        ListName = listName;
        Operation = OrderTo;
    }

    public OrderToListOperation(string listName, SinkDir dir)
    {
        ListName = listName;
        Dir = dir;
        Operation = OrderTo;
    }

    public void OrderTo(object p)
    {

        // With no current order the move is skipped with a warning instead of throwing.
        if (FreezerInputHandler.CurOrder == null)
        {
            Debug.LogWarning("No cur order");
            return; //whatever
        }


        //move the current order into the named list

        if (Dir == SinkDir.SINK_RANDOM)
            FreezerInputHandler.CurOrder.OrderTo(ListName, FreezerOrder.ItemAppearance.RESTORE, SinkDir.SINK_CHOOSE);
        else
            FreezerInputHandler.CurOrder.OrderTo(ListName, FreezerOrder.ItemAppearance.RESTORE, Dir);



    }
}


public class OrderLeftOperation : FreezerListOperation
{
    public OrderLeftOperation()
    {
        Operation = OrderLeft;
    }

    public void OrderLeft(object p)
    {
        // Like the clear and bounce operations, this checks for a current order first.
        if (FreezerInputHandler.CurOrder == null)
        {
            Debug.LogWarning("No cur order");
            return;
        }
        FreezerInputHandler.CurOrder.OrderLeft(FreezerOrder.ItemAppearance.RESTORE);
    }
}

public class OrderRightOperation : FreezerListOperation
{
    public OrderRightOperation()
    {
        Operation = OrderRight;
    }

    public void OrderRight(object p)
    {
        if (FreezerInputHandler.CurOrder == null)
        {
            Debug.LogWarning("No cur order");
            return;
        }
        FreezerInputHandler.CurOrder.OrderRight(FreezerOrder.ItemAppearance.RESTORE);
    }
}

public class OrderClearOperation : FreezerListOperation
{
    public OrderClearOperation()
    {
        Operation = OrderClear;
    }

    public void OrderClear(object p)
    {
        if (FreezerInputHandler.CurOrder != null)
            FreezerInputHandler.CurOrder.OrderOut();
    }
}





public class OrderBounceOperation : FreezerListOperation
{
    public SinkDir BounceDir;

    public OrderBounceOperation(SinkDir dir)
    {
        BounceDir = dir;
        Operation = OrderBounce;
        // LOW precedence ranks bounces apart from the default MEDIUM list operations.
        Precedence = QueueOpPrecedence.LOW;
    }

    public void OrderBounce(object p)
    {

        if (FreezerInputHandler.CurOrder != null)
            FreezerInputHandler.CurOrder.OrderBounce(BounceDir);
    }
}




/// PARAMETER CLASSES FOLLOW


[System.Serializable]
public class SinkAnimationParams //class to wire all the necessary animation parameters to
{
    public float AverageAnimationVelocity;

    public bool ReverseOrientation;

    public float TransitOutTime = 1.25f;
    public float TransitInTime = 1.25f;

    public iTween.EaseType VerticalOutEase = iTween.EaseType.linear;
    public iTween.EaseType VerticalInEase = iTween.EaseType.easeOutQuad;

    public iTween.EaseType PlanarOutEase = iTween.EaseType.linear;
    public iTween.EaseType PlanarInEase = iTween.EaseType.easeOutCubic;

    public float RoundDistance = 0.035f;
    public float DoorScale = 15; //how big the door opening sprite is along the motion direction

    public float GapDistance = 0.0157f; //changind this can be hellish

    public float InitialOffset = 1.5f;
    public float BeginOffset = 0.75f;

    public float ExtraCurveTimeCoeff = 1;
    public float ExtraBusyWait = 0.05f;

    public bool DeactivateIfNotVisible_AtTransitOutStart = true;
    public bool Deactivate_AtTransitOutComplete = true;
    public bool Activate_AtTransitInStart = true;
    public bool GrayOnTransition = true;

    public float PlanarOffsetSh = 150;
}



[System.Serializable]
public class SinkSoundParams
{
    //these are set from title names in prepare hooks
    public string InSoundName;
    public string OutSoundName;

    public float SoundLeadTime; //how much earlier should we start the sound on between-state trasitions?
    public float FirstSoundLeadTime; //same thing but for first transition (momentary delay push will apply in all these anyway)
    public float PlanarInSoundTime; // how much later after fire animation to start the in-sound
    public float PlanarOutSoundTime; //how much towards start of fire animation the out-sound should be played
}
