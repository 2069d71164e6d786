/*
 * Base for every hint slot. Each subclass fixes its HType, while the fields here carry the display
 * state, cache link, ordinal and a four-state Result that the query properties read. The
 * constructor copies the subclass's HType into DisplayHType, so the display type starts equal to
 * the real type until it is overridden.
 */
using UnityEngine;

public abstract class HintResult
{
    public enum ResultValue
    {
        UNINITIALIZED,
        IN_PROGRESS,
        FAILURE,
        SUCCESS
    }
    protected ResultValue mResult;

    public abstract HintType HType { get; }

    public RootHintPresentation Presentation;
    public HintType DisplayHType = HintType.NONE;
    public bool HasBeenShown;

    public string DisplayUrl;
    public string Title;
    public HintCache ParentCache;
    public int IndexOfType;
    /// <summary>
    /// -1 until the index of a canned result is copied in.
    /// </summary>
    public int XmlLookupIndex;

    public bool PlayErrorSound;

    //
    //  This hint is the one that will be used if the Player requests it
    //  All other hints should set this to false
    //
    public bool isActiveHint { get; set; }

    public HintResult()
    {
        Result = ResultValue.UNINITIALIZED;
        DisplayUrl = null;
        Title = null;
        DisplayHType = HType;
        IndexOfType = 0;
        XmlLookupIndex = -1;
    }

    public ResultValue Result
    {
        get
        {
            return mResult; 
        }
        set
        {
            mResult = value;
        }
    }

    /// <summary>
    /// True from IN_PROGRESS onward, FAILURE included, so a failed slot still counts as in use for
    /// NextResult and PrevResult.
    /// </summary>
    public bool inUse
    {
        get
        {
            // Uninitialized is false, all others are true
            //
            return Result != ResultValue.UNINITIALIZED;
        }
    }

    public bool failed
    {
        get
        {
            return Result == ResultValue.FAILURE;
        }
    }

    public bool isReady
    {
        get
        {
            return Result == ResultValue.SUCCESS;
        }
    }

    public bool inProgress
    {
        get
        {
            return Result == ResultValue.IN_PROGRESS;
        }
    }

    public virtual void ClearAbeyance( ) { }
}
