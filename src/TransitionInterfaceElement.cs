/*
 * Abstract base for interface elements drawn as magnets. Geometry, colour and gray state are
 * passed through to the Magnet component. Awake caches the transform and game object and adds a
 * sink component, of the freezer or fridge kind depending on FFType, which drives the element's in
 * and out transitions. Until setup is complete, transition state requests are only stored and
 * reported back; after that they start sink transitions. Derived classes supply input handling,
 * the collider, sounds and SetupSink.
 */
using UnityEngine;

public abstract class TransitionInterfaceElement : GestureReceiver, FingerHoldable, GrayableItem, InterfaceElement, SinkContainer, Sinkable, MagnetGeometry, MagnetInterface
{
	public MagnetBehavior	Magnet; // component to draw a magnet
	
	// InterfaceElement interface
	public MagnetController MagController {
		get {
			// Looks up the child controller the first time it is needed and caches it for later
			// calls.
			if ( mController == null )
			{
				mController = this.GetComponentInChildren<MagnetController>();
			}
			
			return mController;
		}
	}

	// GrayableItem interface
	public virtual bool GrayedOut
	{
		get { return(Magnet.GrayedOut); }
		set { Magnet.GrayedOut = value; }
	}

	protected virtual void Start()
	{
		// Awake does not fetch the controller, so Start fills the cache if the property has not
		// yet been read.
		if ( mController == null )
		{
			mController = this.GetComponentInChildren<MagnetController>();
		}		
	}

	// my own members
	protected Transform		Tx;			// Transform cache
	protected GameObject	Go;			// GameObject cache
	protected MagnetController mController;
	
	/// <summary>
	/// Holds transition state requests made before setup is complete, and is what the getter
	/// reports during that time.
	/// </summary>
	protected TransitionState mAnteTransition = TransitionState.IDLE;

	// InterfaceElement interface
	public SinkAnimation SinkAnim { get { return (mSink); } }
	public virtual SinkAnimation.MovementMode MoveMode { get { return (mSink.Mode); } set { mSink.Mode = value; } }

	public virtual Transform sinkTarget {
		get {
			return (Tx);
		}		
	}

	public virtual bool isVisible {
		get {
			// This gathers the child renderers again on each call, and returns true as soon as any
			// one of them is visible.
			Renderer[] rends = this.GetComponentsInChildren<Renderer>();
			foreach ( Renderer rend in rends ) {
				if ( rend.isVisible ) {
					return (true);
				}
			}

			return (false);
		}
	}

	public virtual void OnTransitionInBegin( SinkAnimation sink ) {}
	public virtual void OnTransitionInComplete( SinkAnimation sink ) {}
	public virtual void OnTransitionOutBegin( SinkAnimation sink ) {}
	public virtual void OnTransitionOutComplete( SinkAnimation sink ) {}

	// from MagnetGeometry
	public float magnetWidth { get { return (Magnet.magnetWidth); } }
	public float magnetHeight { get { return (Magnet.magnetHeight); } }
	public float magnetDepth { get { return (Magnet.magnetDepth); } }
	public Vector3 magnetSize { get { return (Magnet.magnetSize); } }
	public Color magnetColor { get { return (Magnet.magnetColor); } }

	// from MagnetInterface
	public MagnetBehavior magnetMesh { get { return (Magnet); } }
	public Transform magnetTx { get { return (Tx); } }
	public GameObject magnetGo { get { return (Go); } }

	// Sinkable
	protected Vector3 mInterfacePos;
	
	public virtual Vector3 interfacePos {
		get { return (mInterfacePos); }
		set { mInterfacePos = value; }
	}

	protected StandardSinkBase mSink = null;      // Sink state machine
	protected bool mSetupComplete = false;

	public TransitionCapacity transitCaps {
		// DYNAMIC only once a sink component exists, which is true after DoComponentGather has
		// run.
		get { return(mSink == null ? TransitionCapacity.FIXED : TransitionCapacity.DYNAMIC); }
	}

	public virtual TransitionState transitState {
		get {
			if ( mSink == null ) {
				return(TransitionState.IDLE);
			} else if ( !mSetupComplete ) {
				// Before setup, a pending TRANSIT_IN is reported as is, so inTransition is true
				// even though nothing is moving.
				return(mAnteTransition);
			}

			return (mSink.transitState);
		}
		
		set {
			if ( !mSetupComplete ) {
				mAnteTransition = value;
			} else {
				// inTransition reads the getter, so after setup it reflects the sink's real state,
				// and a new transition is refused while one is running.
				if ( inTransition )
				{
					Debug.LogError( "Unable to begin transition while already in transit" );
				}
				else if ( value == TransitionState.TRANSIT_IN )
				{
					// Setting IDLE after setup, or any other value not handled here, does nothing.
					mSink.TransitionIn( interfacePos, 0f );
				}
				else if ( value == TransitionState.TRANSIT_OUT )
				{
					mSink.TransitionOut( 0f );
				}
			}
		}
	}

	public abstract bool BeginHold( FingerHoldNotifier notifier );
	public abstract void EndHold( FingerHoldNotifier notifier, bool fingerDown );

	public abstract bool Tap( FingerHoldNotifier notifier );
	public abstract bool IsTapped();

	public abstract Collider _Collider { get; }

	public bool inTransition
	{
		get { return (transitState != TransitionState.IDLE); }
	}

	public bool isSetupComplete { get { return(mSetupComplete); } }

	protected abstract void SetupSink();

	public virtual FridgeFreezerType FFType { get { return(FridgeFreezerType.FRIDGE); } }

	// Unity calls to override
	protected virtual void Awake()
	{
		DoComponentGather();
	}

	public virtual void DoComponentGather()
	{
		Tx = this.transform;
		Go = this.gameObject;
				
        // add a StandardFridgeSink component if not already present
        if ( mSink == null ) {
        	// FFType is read here, during Awake, so an override must not depend on state that is
        	// set later.
        	if ( FFType == FridgeFreezerType.FREEZER ) {
        		mSink = this.gameObject.AddComponent<StandardFreezerSink>();
			} else {
        		mSink = this.gameObject.AddComponent<StandardFridgeSink>();
			}
		}
	}

	public abstract string InSoundName { get; }
	public abstract string OutSoundName { get; }
	public abstract float InSoundLeadTime { get; }
	public abstract float OutSoundLeadTime { get; }
}
