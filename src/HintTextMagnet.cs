/*
 * Attaches magnet behaviour to a hint word, or to free text, on the fridge. A tap plays a sound,
 * selects the matching phrase word if it is not already selected, and shows eligible words. A
 * MessageWordSolved for the owner's word flips the magnet to the word's visible text. Each factory
 * builds magnets through MagnetMaker, adds this component, links the owner, container, behaviour
 * and sink, marks setup complete, and registers the magnet for taps. Free-text magnets have no
 * owner word, so the word-specific steps do nothing for them.
 */
using UnityEngine;

public class HintTextMagnet : HintMagnet
{
    public HintWord OwnerWord;
    public HintPresentationContainer OwnerContainer;
    public int WordIndex;
    public HintTextUnit Line;
    public float LineOffset;
    public int LineIndex;
    public int TextUnitIndex = -1;

    public string WordText { get { return OwnerWord.VisibleText; } }

    protected override void Awake()
    {
        // Sets the tap handler that selects the owner's phrase word and shows eligible words.
        TapFunc = ShowOwnerWord;
        base.Awake();
    }
    protected override void Start()
    {
        // Registers for MessageWordSolved so the magnet's text can change once its word is solved.
        Messenger.Register(typeof(MessageWordSolved), gameObject);
        base.Start();
    }
    private void _WordSolved(MessageWordSolved msg)
    {
        // we've solved the word, update text
        if (OwnerWord != null && msg.Word == OwnerWord.Corresponding)
        {
            MagnetTextContents mtc = MagController.textContents;
            if (mtc != null)
            {
                mtc.FlipText(OwnerWord.VisibleText, MagnetMaker.TextMagParams.ChangeWordFlipTime, null);
            }
        }
    }
    /// <summary>
    /// Returns "[NULL]" when the controller has no text contents, rather than failing.
    /// </summary>
    public string MagnetText { get { MagnetTextContents mtc = MagController.textContents; if (mtc == null) return "[NULL]"; return mtc.text; } }
    void OnEnable()
    {
        // Whenever enabled, brings the displayed text back in line with the owner's visible text,
        // so a change made while disabled shows up. Magnets without an owner skip this.
        if (OwnerWord == null) return;
        MagnetTextContents mtc = MagController.textContents;
        if (!string.Equals(mtc.text, OwnerWord.VisibleText))
            mtc.text = OwnerWord.VisibleText; // refresh
    }
    private void ShowOwnerWord(object parms)
    {
        // Sends a selection only when the owner has a corresponding word that is not already
        // selected. Eligible words are shown on every tap either way.
        if (OwnerWord != null && OwnerWord.Corresponding != null && OwnerWord.Corresponding != PhraseWord.SelectedWord)
            new MessagePhraseWordSelected(OwnerWord.Corresponding);
        HintMagnet.ShowEligibleWords(parms);
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        AudioMixer.Play("PlainTiles");
        return base.Tap(notifier);
    }

    // factory
    public static HintTextMagnet CreateInstance(HintWord owner, HintPresentationContainer parent, float textScale, Transform textPrefab)
    {
        return CreateInstances(new HintWord[] { owner }, new HintPresentationContainer[] { parent }, textScale, textPrefab)[0];
    }
    public static HintTextMagnet[] CreateInstances(HintWord[] owners, HintPresentationContainer[] parents, float textScale, Transform textPrefab)
    {
        // owners and parents are parallel arrays of the same length. Each owner must have a
        // Corresponding word, whose phrase index picks the magnet colour.
        int count = owners.Length;
        MagnetCreationParams[] parms = new MagnetCreationParams[count];
        string[] contents = new string[count];
        for (int i = 0; i < count; i++)
        {
            int hintIndex = owners[i].Corresponding.PhraseIndex;
            contents[i] = owners[i].VisibleText;
            parms[i] = new MagnetCreationParams(MagnetMaker.FridgeHint.Colors[hintIndex],
                textScale, TextAnchor.LowerLeft, textPrefab, FridgeHintInput.MagnetParent);
        }
        MagnetController[] mcs = MagnetMaker.Make(contents, parms);
        HintTextMagnet[] retVals = new HintTextMagnet[count];
        for (int i = 0; i < count; i++)
        {
            HintTextMagnet htp = mcs[i].gameObject.AddComponent<HintTextMagnet>();
            retVals[i] = htp;
            htp.OwnerWord = owners[i];
            htp.OwnerContainer = parents[i];
            htp.Magnet = mcs[i].Behavior;
            // Links the word back to its magnet, and sets mSetupComplete only after the sink is
            // set up.
            owners[i].AssociatedMagnet = htp.Magnet;
            htp.SetupSink();
            htp.mSetupComplete = true;
            FridgeFreezerInput.MakeInteractive(htp, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        }
        return retVals;
    }

    public static HintTextMagnet CreateInstance(string text, Vector3 sz, int colorIndex, HintPresentationContainer parent, float textScale, Transform textPrefab, bool box)
    {
        return CreateInstances(new string[] { text }, new Vector3[] { sz }, new int[] { colorIndex }, new HintPresentationContainer[] { parent }, textScale, textPrefab, box)[0];
    }
    public static HintTextMagnet[] CreateInstances(string[] text, Vector3[] sizes, int[] colorIndices, HintPresentationContainer[] parents, float textScale, Transform textPrefab, bool box)
    {
        int count = text.Length;
        MagnetCreationParams[] parms = new MagnetCreationParams[count];
        string[] contents = text;
        for (int i = 0; i < count; i++)
        {
            // Free-text magnets get no behaviour in their creation parameters and use the caller's
            // colour index instead of a phrase colour.
            parms[i] = new MagnetCreationParams(null, // behavior
                textScale, TextAnchor.LowerLeft, textPrefab, FridgeHintInput.MagnetParent);
        }
        MagnetController[] mcs = new MagnetController[count];
        HintTextMagnet[] retVals = new HintTextMagnet[count];
        for (int i = 0; i < count; i++)
        {
            if (box)
                mcs[i] = MagnetMaker.MakeUniqueBox(contents[i], sizes[i], colorIndices[i], parms[i]);
            else mcs[i] = MagnetMaker.MakeUnique(contents[i], sizes[i], colorIndices[i], parms[i]);
            HintTextMagnet htp = mcs[i].gameObject.AddComponent<HintTextMagnet>();
            retVals[i] = htp;
            // With no owner word, tapping skips phrase selection, OnEnable skips the refresh, and
            // solved-word messages are ignored.
            htp.OwnerWord = null;
            htp.OwnerContainer = parents[i];
            htp.Magnet = mcs[i].Behavior;
            htp.SetupSink();
            htp.mSetupComplete = true;
            FridgeFreezerInput.MakeInteractive(htp, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        }
        return retVals;
    }
}
