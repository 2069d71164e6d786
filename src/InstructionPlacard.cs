/*
 * A tappable placard icon on the fridge that animates a smoke puff and three exclamation marks in
 * an endless cycle, and when tapped opens the freezer's word hint list. CreateIcon builds it from
 * a prefab, positions it, records the shared icon size, sets up its sink and registers it for
 * taps. On enable it captures base scales and starts two independent coroutines. DoPuffUpdate runs
 * the puff and exclamation cycle, and DoSmokeUpdate pulses the smoke scale.
 */
using UnityEngine;
using System.Collections;

public class InstructionPlacard : TransitionInterfaceElement {

    public Transform MagnetBase;
    public Transform Pipe;
    public Transform Smoke;

    /// <summary>
    /// Shared across icons and filled from the first icon created; a zero vector means it is not
    /// yet set.
    /// </summary>
    private static Vector3 sIconSize = new Vector3();
    public static Vector3 IconSize {
        get { return sIconSize; }
    }

    public float PuffInterval;
    public float PuffScale;

    public float CooldownInterval;
    public int SubPuffs;
    public float SubPuffScale;

    public float SmokeScale;
    Material SmokeMaterial;

    public Transform Exclaim1, Exclaim2, Exclaim3;
    Material Mat1, Mat2, Mat3;
    float ExclaimScale;
    /// <summary>
    /// Colour channels of Exclaim1's material, reused for all three marks so that only their alpha
    /// changes.
    /// </summary>
    float xr, xg, xb;


    protected override void Awake() {
        base.Awake();
        SmokeMaterial = Smoke.renderer.material;
        Mat1 = Exclaim1.renderer.material;
        Mat2 = Exclaim2.renderer.material;
        Mat3 = Exclaim3.renderer.material;
        xr = Mat1.color.r;
        xg = Mat1.color.g;
        xb = Mat1.color.b;
    }

    protected override void Start () {
        base.Start();
    }

    void OnEnable() {

        // Starts collapsed; DoPuffUpdate grows it.
        transform.localScale = Vector3.zero;

        // Divided by SubPuffScale so the smoke reaches its enable-time size at the peak of each
        // pulse; e.g. a scale of 2 and SubPuffScale of 1.25 give 1.6, pulsing between 1.6 and 2.
        SmokeScale = Smoke.localScale.x/SubPuffScale;

        // Read before DoPuffUpdate starts, because its first step zeroes the marks' scales.
        ExclaimScale = Exclaim1.localScale.x;

        StartCoroutine(DoPuffUpdate());
        StartCoroutine(DoSmokeUpdate());
    }

    public void SetInterfacePos(Vector3 p) {
        mInterfacePos = p;
    }

    public override string InSoundName {
        get { return string.Empty; }
    }
    public override string OutSoundName {
        get { return string.Empty; }
    }
    public override float InSoundLeadTime {
        get { return 0; }
    }
    public override float OutSoundLeadTime {
        get { return 0; }
    }

    IEnumerator DoPuffUpdate() {

        Exclaim1.localScale = Vector3.zero;
        Exclaim2.localScale = Vector3.zero;
        Exclaim3.localScale = Vector3.zero;

        float t = 0;
        // Opening puff: the smoke fades in while Tx grows from 0 to PuffScale in the first half of
        // PuffInterval, then settles back to 1 in the second half.
        while(t < PuffInterval) {
            t += Time.deltaTime;
            float s = Mathf.Min(t/PuffInterval, 1);
            SmokeMaterial.color = new Color(1, 1, 1, s);
            s = s*2;
            if(s < 1) {
                float sx = s*PuffScale;
                Tx.localScale = new Vector3(sx, sx, sx);
            } else {
                --s;
                float sx = Mathf.Lerp(PuffScale, 1, s);
                Tx.localScale = new Vector3(sx, sx, sx);
            }

            yield return new WaitForEndOfFrame();
        }

        while(true) {

            // Each cycle has three phases. The marks start hidden and opaque, then pop in one
            // after another and fade during the cooldown, then a puff swells Tx from 1 to
            // PuffScale and back.
            transform.localScale = Vector3.one;

            Exclaim1.localScale = Vector3.zero;
            Exclaim2.localScale = Vector3.zero;
            Exclaim3.localScale = Vector3.zero;
            Mat1.color = new Color(xr, xg, xb, 1);
            Mat2.color = new Color(xr, xg, xb, 1);
            Mat3.color = new Color(xr, xg, xb, 1);

            t = 0;
            while(t < CooldownInterval) {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                // Scaled by 0.95 so that s reaches 1, and the marks finish, slightly before the
                // cooldown ends.
                float s = Mathf.Min(t/(CooldownInterval*.95f), 1);

                // Alpha is 1 - sqrt(s), so the smoke fades fast at first: at s 0.25 it is already
                // 0.5.
                SmokeMaterial.color = new Color(1, 1, 1, 1-Mathf.Sqrt(s));

                // Each mark starts later than the last (s above 0.1, 0.2 and 0.3), and its sc runs
                // up to 2. Up to 1, the mark grows from 0 to SubPuffScale; from 1 to 2, it moves
                // to full size while its alpha falls from 1 to 0. At s 0.5, sc is 1.5, 1.35 and
                // 1.2, so the alphas are 0.5, 0.65 and 0.8.
                if(s > .1f) {
                    float sc = Mathf.Min(s*3, 2);
                    if(sc < 1) {
                        float sx = ExclaimScale*Mathf.Lerp(0, SubPuffScale, sc);
                        Exclaim1.localScale = new Vector3(sx, sx, sx);
                    } else {
                        float sx = ExclaimScale*Mathf.Lerp(SubPuffScale, 1, sc-1);
                        Exclaim1.localScale = new Vector3(sx, sx, sx);

                        float ma = Mathf.Max(2-sc, 0);
                        Mat1.color = new Color(xr, xg, xb, ma);
                    }
                }

                if(s > .2f) {
                    float sc = Mathf.Min((s-.05f)*3, 2);
                    if(sc < 1) {
                        float sx = ExclaimScale*Mathf.Lerp(0, SubPuffScale, sc);
                        Exclaim2.localScale = new Vector3(sx, sx, sx);
                    } else {
                        float sx = ExclaimScale*Mathf.Lerp(SubPuffScale, 1, sc-1);
                        Exclaim2.localScale = new Vector3(sx, sx, sx);

                        float ma = Mathf.Max(2-sc, 0);
                        Mat2.color = new Color(xr, xg, xb, ma);
                    }
                }

                if(s > .3f) {
                    float sc = Mathf.Min((s-.1f)*3, 2);
                    if(sc < 1) {
                        float sx = ExclaimScale*Mathf.Lerp(0, SubPuffScale, sc);
                        Exclaim3.localScale = new Vector3(sx, sx, sx);
                    } else {
                        float sx = ExclaimScale*Mathf.Lerp(SubPuffScale, 1, sc-1);
                        Exclaim3.localScale = new Vector3(sx, sx, sx);

                        float ma = Mathf.Max(2-sc, 0);
                        Mat3.color = new Color(xr, xg, xb, ma);
                    }
                }
            }

            // All marks are hidden for the puff phase; the next cycle restores their alpha to 1.
            Mat1.color = new Color(xr, xg, xb, 0);
            Mat2.color = new Color(xr, xg, xb, 0);
            Mat3.color = new Color(xr, xg, xb, 0);

            t = 0;
            while(t < PuffInterval) {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                float s = Mathf.Min(t/PuffInterval, 1);
                SmokeMaterial.color = new Color(1, 1, 1, s);
                s = s*2;
                if(s < 1) {
                    float sx = Mathf.Lerp(1, PuffScale, s);
                    Tx.localScale = new Vector3(sx, sx, sx);
                } else {
                    --s;
                    float sx = Mathf.Lerp(PuffScale, 1, s);
                    Tx.localScale = new Vector3(sx, sx, sx);
                }
            }
        }
    }

    IEnumerator DoSmokeUpdate() {
        float t = 0;
        while(true) {
            t = 0;
            // Each cooldown is split into SubPuffs pulses, and doubling the fractional part makes
            // each pulse go from 1 to SubPuffScale and back. With SubPuffs 3, s of 0.5 gives 1.5,
            // a fraction of 0.5 and an sd of 1, the peak of the second pulse. The period is
            // CooldownInterval alone, so this does not stay aligned with DoPuffUpdate's cycle.
            while(t < CooldownInterval) {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                float s = Mathf.Min(t/CooldownInterval, 1);

                s *= SubPuffs;
                float sd = s-Mathf.Floor(s);
                sd *= 2;

                if(sd < 1) {
                    float sx = Mathf.Lerp(1, SubPuffScale, sd);
                    Smoke.localScale = new Vector3(SmokeScale*sx, SmokeScale*sx, SmokeScale*sx);
                } else {
                    float sx = Mathf.Lerp(SubPuffScale, 1, sd-1);
                    Smoke.localScale = new Vector3(SmokeScale*sx, SmokeScale*sx, SmokeScale*sx);
                }
            }
        }
    }

    public override bool BeginHold(FingerHoldNotifier notifier) {
        return true;
    }
    public override void EndHold(FingerHoldNotifier notifier, bool fingerDown) {
    }

    /// <summary>
    /// Always reports the tap as handled.
    /// </summary>
    public override bool Tap(FingerHoldNotifier notifier) {

        TapResponse.ApplyTapResponse(gameObject);

        if(FreezerInputHandler.CurOrder == null) {
            // Can tap on this when loading. At this time, FreezerInputHandler.CurOrder == null, therefore
            // we just allow the tap. 
            return true;
        }

        // If the freezer's hint list isn't active, then activate it.
        FreezerScrollableList list = FreezerInputHandler.CurOrder.GetList(FreezerWordHintList.NAME);
        if(list != null && !list.isActive) {
            FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        }
        return true;
    }

    public override bool IsTapped() {
        return false;
    }

    public override Collider _Collider {
        get {
            return Go.collider;
        }
    }

    protected override void SetupSink() {
        if(mSink != null) {
            mSink.Setup(
                PlayAreaConstants.instance.FridgeGeometry,
                this,
                Magnet.magnetSize * .5f,
                FridgeFreezerInput.instance.FridgeSinkParams,
                0,
                this
            );
        } else {
            Asserts.Assert(false);
        }
    }

    /// <summary>
    /// The sink is set up before mSetupComplete is set, and registration for taps comes last.
    /// Without FridgeHintInput.Icons, the instantiated prefab keeps its own position.
    /// </summary>
    public static InstructionPlacard CreateIcon() {
        Transform iconTx = GameObject.Instantiate(MagnetMaker.FridgeHint.InstructionPromptPrefab) as Transform;
        GameObject root = iconTx.gameObject;
        InstructionPlacard icon = root.GetComponent<InstructionPlacard>();
        if(FridgeHintInput.Icons != null) {
            iconTx.localPosition = FridgeHintInput.Icons.InstructionPromptPosition;
            icon.mInterfacePos = FridgeHintInput.Icons.InstructionPromptPosition;
        }
        if(IconSize.sqrMagnitude == 0) {
            sIconSize = icon.Magnet.magnetSize;
        }

        icon.SetupSink();
        icon.mSetupComplete = true;

        FridgeFreezerInput.MakeInteractive(icon, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);

        return icon;
    }


}
