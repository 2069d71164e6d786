/*
 * Wraps a word magnet built by MagnetMaker so that it can act as a tappable freezer list item. The
 * factory methods make the magnets, add this component, install it as the controller's Geometry,
 * and size its bounds from the magnet so lists can lay it out using ItemSpacing. Holds and taps
 * call the OnMagnetTap callback with OnMagnetTapParams, then play the tap response. A magnet can
 * also carry one orbiting flare, play a punch bounce, or run an attract loop that pulses its scale
 * until Attracting is set false. CompleteFridgeSetup swaps the freezer sink for a fridge sink, so
 * the same magnet can move onto the fridge.
 */
using UnityEngine;

// Plain magnet with tap handling on the freezer
public class FreezerPlainMagnet : FreezerInterfaceItem
{
	#region Tap Messaging and Behavior
	/// <summary>
	/// Callback type invoked with OnMagnetTapParams by BeginHold and Tap.
	/// </summary>
	public delegate void OnPlainMagnetTap(object userP);
	public OnPlainMagnetTap OnMagnetTap;
	public object OnMagnetTapParams;
	/// <summary>
	/// Only Tap checks this flag; BeginHold fires the callback regardless.
	/// </summary>
	public bool PermitPlayerTap = true;
	#endregion

	#region Flare Attachment
	protected FlareOrbit mFlare;
	#endregion

    /// <summary>
    /// Added on top of the menu spacing in ItemSpacing.
    /// </summary>
    public float ExtraSpacing = 0f;

    private const float INITIAL_BOUNCE_DELAY = 0.5f;
	
	protected override void Awake()
    {
        base.Awake();
	}

	protected override void Start()
	{
        base.Start();
	}

    /// <summary>
    /// A re-enabled magnet starts outside the attract state and at unit scale.
    /// </summary>
    protected virtual void OnEnable()
    {
        mAttracting = false;
        Tx.localScale = Vector3.one;
    }

    public override void OnTransitionOutBegin( SinkAnimation sink )
    {
        base.OnTransitionOutBegin( sink );
        // Any flare is released as soon as the magnet starts sinking out.
        ClearFlare();
    }

    #region Flare

    public bool HasFlare
    {
        get { return mFlare != null; }
    }

    public FlareOrbit GetFlare()
    {
        return mFlare;
    }

    public virtual void AcquireFlare()
    {
        // A magnet holds at most one flare. A second call keeps the current flare and takes none
        // from the pool.
        if ( mFlare == null )
        {
            mFlare = PlayAreaConstants.Flares.NextFlare;
            mFlare.BeginOrbit( mController );
        }
    }

    public virtual void ClearFlare()
    {
        // Uses Unity's object truthiness, so a destroyed flare also counts as absent.
        if ( mFlare )
        {
            mFlare.EndOrbit();
            mFlare = null;
        }
    }

    public virtual void BounceMagnet()
    {
        // The punch amount is proportional to the current magnet scale. With the default
        // BounceScale of 0.125, a unit scale punches by 0.125.
        Vector3 localScale = Magnet.transform.localScale;
        iTween.PunchScale( Magnet.transform.gameObject,
            iTween.Hash( "amount", localScale*BounceScale,
            "time", MagnetMaker.FridgeHint.FridgeHintBounceTime ) );
    }

    public virtual float BounceScale
    {
        get { return 0.125f; }
    }
    #endregion

    public override float ItemSpacing
    {
        // Converts the menu spacing from Sh units to world units, then adds the per-magnet
        // ExtraSpacing.
        get { return ( PlayAreaConstants.ShToWorld( MagnetMaker.Freezer.MenuSpacingSh )+ExtraSpacing ); }
    }

	#region Worker Functions
	public override bool BeginHold( FingerHoldNotifier notifier )
    {
		// A hold fires the callback and tap response without checking PermitPlayerTap or
		// ScrollTapAllowed, and always reports it as handled.
		if ( OnMagnetTap != null )
			OnMagnetTap( OnMagnetTapParams );
		TapResponse.ApplyTapResponse( this.gameObject );
		return true;
	}

	public override void EndHold( FingerHoldNotifier notifier, bool fingerDown )
    {
	}

    public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
    {
        // Acts only when this magnet is the current input override; it then runs the normal Tap
        // path with no notifier.
        if (FridgeFreezerInput.IsOverride(this))
            Tap(null);
    }

	public override bool Tap( FingerHoldNotifier notifier )
    {
        // A denied tap plays a sound and reports the tap as not handled.
        if (!PermitPlayerTap) 
        {
            AudioMixer.Play("ActionDenied");
            return false;
        }
		// When scroll taps are not allowed, the tap is swallowed: nothing fires, but true is
		// returned.
		if ( ScrollTapAllowed )
        {
			if ( OnMagnetTap != null )
				OnMagnetTap( OnMagnetTapParams );
			TapResponse.ApplyTapResponse( this.gameObject );
		}
		return true;
	}

	public override bool IsTapped()
    {
		return false;
	}
	#endregion

	public string text
	{
		// Reads return null when the controller has no text contents; writes are ignored in that
		// case.
		get { MagnetTextContents tc = this.MagController.textContents;
			return ( tc != null ) ? tc.text : null; }
		set { MagnetTextContents tc = this.MagController.textContents;
			if ( tc != null )
				tc.text = value; }
	}

    #region Fridge Transition
    // Create, size, and initialize a sink just like you would a FridgeSink object.
	protected float mAttractTime;
	protected float mAttractSize;
	protected bool mAttracting = false;

	public virtual void CompleteFridgeSetup()
	{
        // Requires bounds that are already set, as the factory methods do, because the fridge sink
        // is sized from mBounds.extents.
        Asserts.Assert(mBoundsInitialized);
        
        SetupCollider();

        // The freezer sink is removed before the fridge sink is added and set up with zero tilt.
        Object.Destroy(this.GetComponent<StandardFreezerSink>());
            
        mSink = this.gameObject.AddComponent<StandardFridgeSink>();

        mSink.Setup( PlayAreaConstants.instance.FridgeGeometry, this, this.mBounds.extents,
            FridgeFreezerInput.instance.FridgeSinkParams, 0.0f, this );

        FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE );
        SetupCompleteTransitionCheck();
    }
	#endregion

    #region Super Plain magnets

    public bool Attracting
    {
        get { return mAttracting; }
        set
        {
            // Setting the current value does nothing. True starts the loop; false stops it and
            // restores the scale.
            if ( value == mAttracting ) 
                return;

	        if ( value )
	        {
                mAttracting = value;
	            StartCoroutine( "RunAttractLoop" );
	        }
	        else
	            StopAttractLoop();
        }
    }

    protected void StopAttractLoop()
    {
        // Stops both the loop and any bounce in progress, then snaps the scale back to one.
        if ( mAttracting )
        {
            mAttracting = false;
            StopCoroutine( "RunAttractLoop" );
            StopCoroutine( "DoAttractBounce" );
            Tx.localScale = Vector3.one;
        }
    }

    protected System.Collections.IEnumerator RunAttractLoop()
    {
        float delay = MagnetMaker.FridgeHint.InstructionBounceDelay;
        mAttractTime = MagnetMaker.FridgeHint.FridgeInstructionBounceTime;
        mAttractSize = MagnetMaker.Freezer.AttractBounceSize;
        
        // The first wait is the larger of 0.5 s and twice the delay. A delay of 0.2 waits 0.5 s; a
        // delay of 0.4 waits 0.8 s.
        yield return new WaitForSeconds( Mathf.Max(INITIAL_BOUNCE_DELAY, delay*2) );
        while ( mAttracting )
        {
            // Each cycle runs one full bounce, waits the delay, and checks mAttracting again.
            yield return StartCoroutine( "DoAttractBounce" );
            yield return new WaitForSeconds( delay );
        }
    }

    protected virtual System.Collections.IEnumerator DoAttractBounce()
    {
        float t = 0.0f;
        Transform tx = this.transform;
        Vector3 scale = Vector3.one;
        while ( t <= mAttractTime )
        {
            t += Time.deltaTime;
            float s = t/mAttractTime;
            if ( s >= 1.0f ) 
                break;
            // Folds progress into a triangle: 0 to 0.5 maps to 0 to 1, and 0.5 to 1 maps back to
            // 0. For example, progress 0.25 and 0.75 both give 0.5.
            if ( s < 0.5f ) s *= 2.0f;
            else s = 1.0f - (s - 0.5f)*2.0f;

            // The eased size follows the folded value, so the scale rises and falls once per
            // bounce.
            float size = MathUtils.EaseInOutQuad( s, 1.0f, mAttractSize );
            tx.localScale = scale * size;
            yield return new WaitForEndOfFrame();
        }

        // Restores unit scale when the bounce ends, including the early break at progress 1.
        tx.localScale = scale;
    }
    
    #endregion
    
    #region Factory Methods
	public static FreezerPlainMagnet CreateInstance( string word, ColoredMagnet cm )
    {
        // A null word yields null instead of an array.
        if ( word == null )
            return null;
        return CreateInstances( new string[] { word }, cm )[ 0 ];
    }

	public static FreezerPlainMagnet[] CreateInstances( string[] words,
        ColoredMagnet cm = null, Transform parentTx = null )
    {
        return CreateInstances( words, MagnetMaker.SansBoldBlack,
            MagnetMaker.Freezer.MenuTextScale, cm, parentTx );
    }
        
    public static FreezerPlainMagnet[] CreateInstances( string[] words, Transform textPrefab,
        float textScale, ColoredMagnet cm = null, Transform parentTx = null )
    {
        // Every returned prompt has its controller, its ColoredMagnet and its bounds filled in.
        FreezerPlainMagnet[] prompts = new FreezerPlainMagnet[words.Length];
        MagnetCreationParams[] mags = new MagnetCreationParams[words.Length];
        int nMags = words.Length;
        for ( int i = 0; i < nMags; i++ )
        {
            ColoredMagnet cl = cm;
            if ( cl == null )
            {
                // With no colour given, colours cycle through the freezer palette by index. With 3
                // colours, word 4 gets colour 1.
                int index = i % MagnetMaker.Freezer.Colors.Length;
                cl = MagnetMaker.Freezer.Colors[ index ];
            }
            mags[ i ] = new MagnetCreationParams( cl, textScale, TextAnchor.LowerRight,
                textPrefab, parentTx );
        }
        MagnetController[] mcs = MagnetMaker.Make( words, mags );

        // Fold into FreezerInterfaceItem protocol
        for ( int i = 0; i < nMags; i++ )
        {
            // The component goes on the made magnet's GameObject, and it takes over Geometry after
            // keeping the original ColoredMagnet in Magnet.
            FreezerPlainMagnet prompt = mcs[i].gameObject.AddComponent<FreezerPlainMagnet>();
            prompt.mController = prompt.GetComponentInChildren<MagnetController>();
            prompt.Magnet = mcs[i].Geometry as ColoredMagnet;
            mcs[i].Geometry = prompt;
            prompts[ i ] = prompt;
            prompt.mBounds.size = prompt.Magnet.magnetSize;
            // Marks the bounds as set, which CompleteFridgeSetup asserts.
            prompt.mBoundsInitialized = true;
        }
        return prompts;
    }
    
    /// <summary>
    /// Takes one colour per word; the array lengths must match. A null entry falls back to the
    /// palette colour for that index.
    /// </summary>
    public static FreezerPlainMagnet[] CreateInstances( string[] words, Transform textPrefab,
        float textScale, ColoredMagnet[] cm, Transform parentTx = null )
    {
        FreezerPlainMagnet[] prompts = new FreezerPlainMagnet[words.Length];
        MagnetCreationParams[] mags = new MagnetCreationParams[words.Length];
        Asserts.Assert( words.Length == cm.Length );
        int nMags = words.Length;
        for ( int i = 0; i < nMags; i++ )
        {
            ColoredMagnet cl = cm[i];
            if ( cl == null )
            {
                int index = i % MagnetMaker.Freezer.Colors.Length;
                cl = MagnetMaker.Freezer.Colors[ index ];
            }
            mags[ i ] = new MagnetCreationParams( cl, textScale, TextAnchor.LowerRight,
                textPrefab, parentTx );
        }
        MagnetController[] mcs = MagnetMaker.Make( words, mags );

        // Fold into FreezerInterfaceItem protocol
        for ( int i = 0; i < nMags; i++ )
        {
            FreezerPlainMagnet prompt = mcs[i].gameObject.AddComponent<FreezerPlainMagnet>();
            prompt.mController = prompt.GetComponentInChildren<MagnetController>();
            prompt.Magnet = mcs[i].Geometry as ColoredMagnet;
            mcs[i].Geometry = prompt;
            prompts[ i ] = prompt;
            prompt.mBounds.size = prompt.Magnet.magnetSize;
            prompt.mBoundsInitialized = true;
        }
        return prompts;
    }
    
	/// <summary>
	/// Builds one magnet through MakeUnique with an explicit size and colour index, then wraps it
	/// the same way: it sets Magnet, Geometry and bounds.
	/// </summary>
	public static FreezerPlainMagnet CreateUnique( string text, bool allowTilt, Vector3 size,
        int colorIndex, Transform textPrefab, float textScale )
    {
        MagnetCreationParams mcp = new MagnetCreationParams( (MagnetBehavior)null, false,
            textScale, TextAnchor.LowerRight, true, textPrefab );
		MagnetController prompt = MagnetMaker.MakeUnique( text, size, colorIndex, mcp );
        FreezerPlainMagnet plainMag = prompt.gameObject.AddComponent<FreezerPlainMagnet>();
        plainMag.Magnet = prompt.Geometry as ColoredMagnet;
        prompt.Geometry = plainMag;
        plainMag.mBounds.size = plainMag.Magnet.magnetSize;
        plainMag.mBoundsInitialized = true;
		return plainMag;
    }
    #endregion
}
