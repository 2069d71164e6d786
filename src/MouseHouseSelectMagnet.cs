/*
 * A single tappable magnet that lets the player pick a mouse-house location; tapping plays a tile
 * sound, then the base tap handling runs the handler wired in Awake, which builds a
 * MessageMouseHouseChosen from Loc. While the component is enabled and ShowFlareOnEnable is set, a
 * coroutine repeats a flare pulse for as long as it runs. It waits for Magnet, attaches a slowed
 * flare unless busy, holds it, releases it and pauses. CreateInstance builds one wide red magnet,
 * adds this component to its GameObject and registers it for tap gestures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MouseHouseSelectMagnet : HintMagnet
{
    public HintPresentationContainer OwnerContainer;
    public MouseHouseLocationData Loc;
    public bool ShowFlareOnEnable = true;

    protected override void Awake()
    {
        // Assigned before base.Awake, so the handler is already in place when the base class's
        // Awake executes.
        TapFunc = DoMouseHouseSelection;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    void OnEnable()
    {
        if (ShowFlareOnEnable)
            StartCoroutine(RunFlare());
    }

    private IEnumerator RunFlare()
    {
        while (true)
        {
            // OnEnable can run inside AddComponent, before CreateInstance assigns Magnet, so the
            // loop waits a frame at a time until it is set.
            while (Magnet == null)
                yield return new WaitForEndOfFrame();

            // When busy no flare is acquired this cycle, but the release and waits below still
            // run.
            if (!isBusy)
            {
                AcquireFlare();
                FlareOrbit fof = GetFlare();
                if (fof != null)
                    fof.OrbitSpeedMultiplier = 0.01f;
            }
            // One cycle lasts 1.4 bounce times plus the delay; with a bounce time of 1s the flare
            // is held 0.4s, then the magnet rests 1s plus WordBounceDelay.
            yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime * 0.4f);
            ReleaseFlare();
            float delay = MagnetMaker.FridgeHint.WordBounceDelay;
            yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + delay);
        }
    }

    public bool HasFlare
    {
        get { return Flare != null; }
    }

    public FlareOrbit GetFlare()
    {
        return Flare;
    }

    private void DoMouseHouseSelection(object parms)
    {
        // Constructing the message is all this handler does; no reference to it is kept.
        new MessageMouseHouseChosen(Loc);
    }

    public override bool Tap(FingerHoldNotifier notifier)
    {
        AudioMixer.Play("PlainTiles");
        return base.Tap(notifier);
    }

    /// <summary>
    /// Create a choose-a-mouse-house magnet
    /// </summary>
    public static MouseHouseSelectMagnet CreateInstance(HintPresentationContainer parent, float textScale, string text)
    {
        // count is fixed at 1, so each loop runs once, only cps[0] is used and hms[0] is returned.
        int count = 1;
        MagnetCreationParams[] cps = new MagnetCreationParams[count];
        // The red magnet's size keeps its y and z but its width becomes 75% of the fridge, e.g. a
        // fridge 8 units wide gives a 6-unit magnet.
        float w = PlayAreaConstants.FridgeSize.Width * 0.75f;
        Vector3 sz = MagnetMaker.Freezer.RedMagnet.magnetSize;
        sz.x = w;
        for (int magIdx = 0; magIdx < count; magIdx++)
        {
            cps[magIdx] = new MagnetCreationParams(MagnetMaker.Freezer.RedMagnet, textScale,
                TextAnchor.LowerCenter, MagnetMaker.SansBlack, FridgeHintInput.MagnetParent);
        }

        MagnetController mc = MagnetMaker.MakeUnique(text, sz, MagnetMaker.Freezer.Colors.Length, cps[0]);

        MouseHouseSelectMagnet[] hms = new MouseHouseSelectMagnet[count];
        for (int magIdx = 0; magIdx < count; magIdx++)
        {
            // The component goes onto the magnet's own GameObject, and its fields are filled
            // before setup is marked complete and tapping is enabled.
            MouseHouseSelectMagnet chm = mc.gameObject.AddComponent<MouseHouseSelectMagnet>();
            hms[magIdx] = chm;
            chm.OwnerContainer = parent;
            chm.Magnet = mc.Behavior;
            chm.SetupSink();
            chm.mSetupComplete = true;
            FridgeFreezerInput.MakeInteractive(chm, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        }

        return hms[0];
    }
}
