using UnityEngine;

/// <summary>
/// This is the superclass for a series of small components
/// that are attached to a game object that are used to process
/// hints.
/// </summary>
public abstract class HintBehavior : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until BeginHint or a factory sets the slot index, and every cache lookup uses this
    /// value.
    /// </summary>
    protected int mIndexOfType = -1;

    /// <summary>
    /// An hint behavior is used to obtain valid results from a
    /// remote source.  We create a game object with this component,
    /// and rely upon the Start function to kick off the request for
    /// the hint.  Once processed, these results are pushed to the
    /// OwnerWord.
    /// </summary>
    protected HintBehavior()
       : base()
    { }

    /// <summary>
    /// Start resets the flag to false, and this class never sets it to true.
    /// </summary>
    public bool running
    {
        get { return mRunning; }
    }

    protected bool mRunning;

    /// <summary>
    /// The word object that owns this running object.  Because results
    /// are processed by web operations, this object will be the destination
    /// of the results.
    /// </summary>
    public PhraseWord OwnerWord;


    /// <summary>
    /// This is the type of the HINTBEHAVIOR.  Some hint behaviors (like tips) may have different
    /// types for their add, so use the AddType property to test the add type in these cases.
    /// </summary>
    public abstract HintType HType
    {
        get;
    }

    /// <summary>
    /// This is the type that is used with an add-- some results types may be
    /// pass through results types or spoof hints, so using the DisplayType
    /// to determine which add type should be used--  BasicHint types will return
    /// the same value as the DisplayType.
    /// </summary>
    public virtual HintType OverrideDisplayType
    {
        get
        {
            if (DisplayType != HintType.NONE)
                return DisplayType;
            return HType;
        }
    }

    protected virtual void Start()
    {
        mRunning = false;
    }

    /// <summary>
    /// This is the function that is called when the system wants us to start
    /// processing results.
    /// </summary>
    /// <param name="word"></param>
    public abstract void BeginHint(PhraseWord word, int indexOfType);

    /// <summary>
    /// Used for a bit of logic that will activate a hint result from the cache, if the result
    /// is associated with the word that is currently selected.
    /// </summary>
    protected void RequestSecondaryActivation()
    {
        if (PhraseWord.SelectedWord != OwnerWord)
        {
            OwnerWord.Hints.ActivateHintResult(DisplayType, mIndexOfType);
        }
        else
        {
            if (OwnerWord.Hints.HintCount <= 2)
            {
                OwnerWord.Hints.ActivateHintResult(DisplayType, mIndexOfType);
            }
        }
    }

    /// <summary>
    /// An image hint continues processing by adding an image download request.  The hint
    /// is given back to the word at the completion of the download.
    /// </summary>
    public HintType DisplayType = HintType.NONE;

    /// <summary>
    /// if an image hint continues by generating another hint (like on a hashtag
    /// for example) this is the type of the hint result it will generate-- this
    /// value may be NONE, and is only relevant to image hints.
    /// </summary>
    public HintType OverrideType = HintType.NONE;

    public HintRequest Request;

    /// <summary>
    /// Set when the clue was bought with clue power: a new purchase that is not an automatic
    /// clue, as CluePowerManager charges it.
    /// </summary>
    public bool PaidFor;
}
