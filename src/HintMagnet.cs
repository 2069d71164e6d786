using UnityEngine;
using System;

/// <summary>
/// A magnet that is one element of a hint presentation on the fridge. It sinks in and out with its
/// presentation, and a tap runs TapFunc.
///
/// Magnet is the drawn magnet, on this object or on a child; MagnetMaker builds it together with
/// its MagnetController.
/// </summary>
public class HintMagnet : GestureReceiver, FingerHoldable, HintPresentationElement, GrayableItem, InterfaceElement, SinkContainer, Sinkable, MagnetGeometry, MagnetInterface
{
    public MagnetBehavior Magnet;
    /// <summary>
    /// Run by Tap with this magnet as its parameter.
    /// </summary>
    public Action<object> TapFunc;
    /// <summary>
    /// The flare orbiting this magnet, between AcquireFlare and ReleaseFlare.
    /// </summary>
    public FlareOrbit Flare;

    protected Transform Tx;
    protected StandardSinkBase mSink = null;
    protected Vector3 mInterfacePos;
    protected bool mSetupComplete = false;
    /// <summary>
    /// A transition requested before setup completes; reported by transitState until then.
    /// </summary>
    protected TransitionState mAnteTransition = TransitionState.IDLE;
    protected MagnetController mController;

    // ----------------- HintPresentationElement -----------------

    public PresentationElementType ElementType
    {
        get { return PresentationElementType.MAGNET_ELEMENT; }
    }

    public int SubelementCount
    {
        get { return 0; }
    }

    public virtual SinkAnimation.MovementMode MoveMode
    {
        get { return mSink.Mode; }
        set { mSink.Mode = value; }
    }

    public virtual bool isBusy
    {
        get
        {
            if( mSink == null )
                return false;
            return mSink.IsBusy;
        }
    }

    public virtual void DisableElement()
    {
        gameObject.SetActive( false );
    }

    public virtual void EnableElement()
    {
        GameObjectUtils.SetActiveRecursively( gameObject, true );
    }

    public virtual void OnPresentationActivated()
    {}

    public virtual void OnPresentationDeactivated()
    {}

    public virtual void OnTransitionEnded( TransitionState prevState )
    {}

    public virtual void DestroyElement()
    {
        Destroy( gameObject );
    }

    // ----------------- GrayableItem -----------------

    public virtual bool GrayedOut
    {
        get { return Magnet.GrayedOut; }
        set { Magnet.GrayedOut = value; }
    }

    // ----------------- InterfaceElement -----------------

    public virtual Vector3 interfacePos
    {
        get { return mInterfacePos; }
        set { mInterfacePos = value; }
    }

    public virtual void SetInterfacePos( Vector3 p )
    {
        mInterfacePos = p;
    }

    public TransitionCapacity transitCaps
    {
        // Without a sink the magnet stays fixed; with one it transits.
        get { return mSink == null ? TransitionCapacity.FIXED : TransitionCapacity.DYNAMIC; }
    }

    public virtual TransitionState transitState
    {
        get
        {
            if( mSink == null )
                return TransitionState.IDLE;
            if( !mSetupComplete )
                return mAnteTransition;
            return mSink.transitState;
        }
        // Before setup completes, the requested state is only remembered. After setup, a request
        // made while already in transit is refused.
        set
        {
            if( !mSetupComplete )
                mAnteTransition = value;
            else if( inTransition )
                Debug.LogError( "Unable to begin transition while already in transit" );
            else if( value == TransitionState.TRANSIT_IN )
                mSink.TransitionIn( interfacePos, 0f );
            else if( value == TransitionState.TRANSIT_OUT )
                mSink.TransitionOut( 0f );
        }
    }

    public bool inTransition
    {
        get { return transitState != TransitionState.IDLE; }
    }

    // ----------------- SinkContainer / Sinkable -----------------

    public StandardSinkBase SinkAnim
    {
        get { return mSink; }
    }

    SinkAnimation SinkContainer.SinkAnim
    {
        get { return mSink; }
    }

    public virtual Transform sinkTarget
    {
        get { return Tx; }
    }

    public virtual bool isVisible
    {
        get
        {
            Renderer rend = Magnet.renderer;
            return rend != null && rend.isVisible;
        }
    }

    /// <summary>
    /// The magnet is shown when it starts to sink in.
    /// </summary>
    public virtual void OnTransitionInBegin( SinkAnimation sink )
    {
        GameObjectUtils.SetActiveRecursively( gameObject, true );
    }

    public virtual void OnTransitionInComplete( SinkAnimation sink )
    {}

    public virtual void OnTransitionOutBegin( SinkAnimation sink )
    {}

    public virtual void OnTransitionOutComplete( SinkAnimation sink )
    {}

    public virtual string InSoundName
    {
        get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; }
    }

    public virtual string OutSoundName
    {
        get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; }
    }

    public float InSoundLeadTime
    {
        get { return AudioMixer.TileSounds.TileSoundTime; }
    }

    public float OutSoundLeadTime
    {
        get { return AudioMixer.TileSounds.SecondaryClipLength; }
    }

    protected virtual void SetupSink()
    {
        if( mSink != null )
            mSink.Setup( PlayAreaConstants.instance.FridgeGeometry, this,
                        Magnet.magnetSize * 0.5f,
                        FridgeFreezerInput.instance.FridgeSinkParams,
                        0f, this );
        else
            Asserts.Assert( false );
    }

    // ----------------- MagnetGeometry / MagnetInterface -----------------

    public float magnetWidth { get { return Magnet.magnetWidth; } }
    public float magnetHeight { get { return Magnet.magnetHeight; } }
    public float magnetDepth { get { return Magnet.magnetDepth; } }
    public Vector3 magnetSize { get { return Magnet.magnetSize; } }
    public Color magnetColor { get { return Magnet.magnetColor; } }
    public MagnetBehavior magnetMesh { get { return Magnet; } }
    public Transform magnetTx { get { return Tx; } }
    public GameObject magnetGo { get { return gameObject; } }

    /// <summary>
    /// The controller of the magnet, found on first use.
    /// </summary>
    public MagnetController MagController
    {
        get
        {
            if( mController == null )
                mController = GetComponentInChildren<MagnetController>();
            return mController;
        }
    }

    // ----------------- FingerHoldable -----------------

    public virtual bool BeginHold( FingerHoldNotifier notifier )
    {
        return false;
    }

    public virtual void EndHold( FingerHoldNotifier notifier, bool fingerDown )
    {}

    public virtual bool Tap( FingerHoldNotifier notifier )
    {
        if( TapFunc != null )
        {
            TapResponse.ApplyTapResponse( gameObject );
            TapFunc( this );
        }
        return true;
    }

    public virtual bool IsTapped()
    {
        return false;
    }

    public virtual Collider _Collider
    {
        get { return Magnet.collider; }
    }

    // ----------------- Flare -----------------

    /// <summary>
    /// Takes a flare to orbit this magnet, unless one is already held.
    /// </summary>
    public void AcquireFlare()
    {
        if( Flare == null )
        {
            Flare = PlayAreaConstants.Flares.NextFlare;
            Flare.BeginOrbit( transform, magnetSize );
        }
    }

    public void ReleaseFlare()
    {
        if( Flare != null )
        {
            Flare.EndOrbit();
            Flare = null;
        }
    }

    /// <summary>
    /// Brings the freezer to the list of words that may be guessed.
    /// </summary>
    public static void ShowEligibleWords( object parms )
    {
        FreezerInputHandler.OrderTo( FreezerEligibleWordList.NAME );
    }

    // ----------------- Unity -----------------

    protected virtual void Awake()
    {
        Tx = transform;
        if( mSink == null )
            mSink = gameObject.AddComponent<StandardFridgeSink>();
    }

    protected virtual void Start()
    {
        if( mController == null )
            mController = GetComponentInChildren<MagnetController>();
    }
}
