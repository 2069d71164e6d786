/*
 * Messages for clue-power changes, applied hints and hint presentation steps; each constructor
 * fills its fields and then calls Send(), and the message reaches the handler named by an
 * underscore plus the type name without its Message prefix.
 */
using UnityEngine;

//This is broadcast when the hint system receives positive feedback
//from the web.
public class MessageCluePowerChange : Message
{
    public int OldCluePower; 
    public int NewCluePower;
    /// <summary>
    /// Both old and new values are kept so a listener can derive the change; for example, 2 then 5
    /// gives +3.
    /// </summary>
    public MessageCluePowerChange(int o, int n) : base (false)
    {
        OldCluePower = o; NewCluePower = n;
        Send();
    }
}

public class MessageHintApplied : Message
{
    public PhraseWord Word;
    public HintType Hint, OverrideType;
    public int IndexOfType;

    public bool IsNewPurchase, IsAutoClue;
    public MessageHintApplied(PhraseWord w, HintType h, bool isNewPurchase, int indexOfType, bool autoClue) : base(false)
    {
        Word = w;
        Hint = h;
        // This overload takes no override, so OverrideType is set to HintType.NONE to show that
        // none applies.
        OverrideType = HintType.NONE;
        IsNewPurchase = isNewPurchase;
        IndexOfType = indexOfType;
        IsAutoClue = autoClue;
        Send();
    }

    /// <summary>
    /// Same as above, but the caller supplies the override type.
    /// </summary>
    public MessageHintApplied(PhraseWord w, HintType h, HintType overrideType, bool isNewPurchase, int indexOfType, bool autoClue) : base(false)
    {
        Word = w;
        Hint = h;
        OverrideType = overrideType;
        IsNewPurchase = isNewPurchase;
        IndexOfType = indexOfType;
        IsAutoClue = autoClue;
        Send();
    }
}

public class MessageHintPresentationChangeExam : Message
{
    public HintChangeRequest Req;

    public MessageHintPresentationChangeExam(HintChangeRequest r) : base(false)
    {
        Req = r;
        Send();
    }
}

public class MessageHintPresentationActivated : Message
{
    public RootHintPresentation Preso;

    public MessageHintPresentationActivated(RootHintPresentation p) : base(false)
    {
        Preso = p;
        Send();
    }
}
