using UnityEngine;

/// <summary>
/// A more functional subclass of FreezerScrollableList that defines OnHoldComplete so we can
/// properly hear hold message broadcasts.
/// </summary>
public class ScrollableList_PhraseWordHandler : FreezerScrollableList
{
    /// <summary>
    /// Start and Update are emptied so the base class per-frame behaviour does not run here.
    /// </summary>
    protected override void Start()
    {
    }

    protected override void Update()
    {
    }
    
    public override void OnHoldComplete(object param)
    {
        // The base handler always runs first, even when param turns out not to be a PhraseWord.
        base.OnHoldComplete(param);
        PhraseWord pw = param as PhraseWord;
        if (pw == null)
        {
            Debug.LogError("Invalid param to OnHoldComplete");
            return;
        }
        
        // Constructing the message is the whole action; the object itself is not kept.
        new MessagePhraseWordSelected(pw);
    }

}
