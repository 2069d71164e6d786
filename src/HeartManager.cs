/*
 * Keeps the row of heart tiles that stand for a player's remaining guesses in a puzzle, next to a
 * persistent heart count that lasts across puzzles. Callers and messages only queue work:
 * entrances go into a list and removals into a queue, and Update carries out one step at a time
 * whenever no timed move, realignment or deposit is running. Up to MaxSpacedHearts hearts sit in
 * their own slots; past that they are tweened onto the first slot, all but the top one are
 * deactivated and an "xN" counter appears, and they split back out when the count drops to the
 * slot limit. The load step measures a temporary heart and projects its edges through the camera,
 * giving the merge point, the screen lines and the counter position. Wrong guesses, purchases and
 * regeneration change the persistent count, and running out of hearts during an unsolved phrase
 * starts the out-of-hearts interrupt.
 */
#define _DEBUG
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Heart objects and positions maintained by this manager.
public class HeartManager : LazyLoadResource
{
	public static Vector3 HEART_SIZE = new Vector3( 0.615f, 0.135f, 0.64f ); //fallback for old maps that use ink as their texture

    public enum HeartEntrance
    {
		/// <summary>
		/// Ways a new heart can arrive; DoAdd sets busy time by type and PositionHeart picks the
		/// animation, and AUTO is resolved by AutoEntranceScheme when the heart is created.
		/// </summary>
		SPIN_IN = 0,
		HOOK_IN = 1,
		FROM_CENTER = 2,
		PLACE_AT = 3,
		AUTO = 4
    }

	/// <summary>
	/// The two settled layouts plus the two moving states between them; Update finishes a SPLITTING
	/// or MERGING state once the busy timer runs out.
	/// </summary>
	public enum HeartPositioning
	{
		HEARTS_SPLIT = 0,
		HEARTS_SPLITTING = 1,
		HEARTS_MERGED = 2,
		HEARTS_MERGING = 3
	}
	
	public enum HeartRemoval
	{
		BREAK_UP = 0,
		HOOK = 1
	}

    /// <summary>
    /// Single live manager set in Awake; every static accessor reads through it, so they need Awake
    /// to have run.
    /// </summary>
    public static HeartManager instance;

	public CluePowerManager CpMgr;
	/// <summary>
	/// Ordered oldest first, with the newest heart last; hearts stay listed while breaking or
	/// hooking out and leave only when destroyed after falling apart or when deposited.
	/// </summary>
	private List<FallApartHeart> mHearts = new List<FallApartHeart>();
	/// <summary>
	/// Slot limit for the spaced layout: adding one more heart than this forces a merge, and coming
	/// back down to exactly this count while merged forces a split.
	/// </summary>
	public int MaxSpacedHearts = 4;
	public int MaxHearts = 5;
	public SoundIcons SndIcons;
	
	public bool GuessingAllowed = true;
	
	/// <summary>
	/// Pending entrances; DoAdd takes them from the end of the list, so the last one queued is the
	/// first one played.
	/// </summary>
	protected List<HeartEntrance> mHeartsToAdd = new List<HeartEntrance>();
	/// <summary>
	/// Pending removals, handled first in, first out by DoLastRemoval against the newest heart that
	/// is not yet removed.
	/// </summary>
	private Queue<HeartRemoval> mRemovals = new Queue<HeartRemoval>();
	
	public bool DestroyHeartsAfterBreakup = true;
	public bool SpinInFromRight = true;
	public Transform BreakerHeartPrefab;
	public HeartPurchaseElement PurchaseCollider;
	public float CostHeartBounceScale = 1.333f;
	public float CostHeartBounceTime = 0.8f;
	public float CoinBounceScale = 1.1f;
	
	/// <summary>
	/// Persistent heart count, kept from 0 to MaxHearts, separate from the tiles in mHearts.
	/// </summary>
	private int mHeartCount;
	/// <summary>
	/// Screen-projected edges of a heart in the first slot; -1 means CalculateHeartLines has not
	/// run yet, which CalculateAreaBounds checks through the bottom line.
	/// </summary>
	private float mHeartLeftLine = -1f;
	private float mHeartBottomLine = -1f;
	private float mHeartTopLine = -1f;
	private bool mNoHeartDisabled;
	
	public float HeartMergeTime = 0.3f;
	public float HeartMergeExtraTime = 0.08f;
	public float HeartSplitTime = 0.3f;
	public float HeartSplitExtraTime = 0.08f;
	
	public bool EnableFinalHeartBeat = true;
	public float HeartBeatWait = 0.8f;
		
	public iTween.EaseType HookOutEase = iTween.EaseType.easeInBack;
	public iTween.EaseType HookInEase = iTween.EaseType.easeOutBack;
	
	public bool PunchTextEnabled = true;
	/// <summary>
	/// Fraction of a punch's duration after which the next count step may begin, so punches overlap
	/// when several hearts arrive together.
	/// </summary>
	protected float mPunchTurnover = 0.6666667f;
	
	public float DepositWaitTime = 0.09f;
	public float DepositCoefficient = 0.95f;
	public float HeartRise = 2f;
	public int DepositRotationCount = 2;
	public iTween.EaseType DepositEase = iTween.EaseType.easeInOutQuad;
		
	private Vector3 mHeartScale;
	protected bool mSetup;
	public float HeartInFrontSpacing;
	public float HeartSpacingSh;
	public bool SendHeartsOnAddDone;		
	public float AddedHeartOffsetSh;			
	/// <summary>
	/// Seconds left before the current timed step counts as finished; Update counts it down and
	/// MarkBusy only ever lengthens it.
	/// </summary>
	private float mBusyRemainder;
	/// <summary>
	/// Renderer size of one heart, filled from the first heart created; zero until then, which is
	/// why both creation paths test its magnitude.
	/// </summary>
	private Vector3 mHeartBounds;
		
	public HeartRegen HRegen;
	public bool DisableDefeat;
	
	private bool mCounterHiding;
	
	protected List<HeartPositionListener> mPosListeners;
		
	public bool UseCluePower;
	
	protected Transform CountTx;
	protected TextMesh CountText;
	protected bool mCountShowing;
	
	/// <summary>
	/// Count the counter last showed; UpdateCountText compares against it to detect changes.
	/// </summary>
	protected int mCounterCount;
	protected Vector3 mCountPosition;
	
	protected float mHookOutTime;
	protected float mHookInTime;
	
	/// <summary>
	/// Number of punches started in a row; NextCountPunch uses it to shorten and enlarge later
	/// punches.
	/// </summary>
	protected int mConsecutiveAddHearts;
	/// <summary>
	/// Number currently written on the counter, which can lag the real count while punches step up.
	/// </summary>
	protected int mCountValue;
	protected float mCountDuration;
	protected float mCountElapsed;
	protected float mCountScaleFactor;
	public PunchParams Punch;
	protected float mStartingCountScale;
		
	protected HeartPositioning mHeartPositioning;
		
	/// <summary>
	/// Position of the first slot, measured at load; merged hearts all move here.
	/// </summary>
	protected Vector3 mInitialHeartPosition;
	protected Bounds mAreaBounds;
		
	private bool mDepositing;
	
  	/// <summary>
  	/// Not read anywhere in this class.
  	/// </summary>
  	public string[] HeartKey0 = new string[] { "KEY_PART_1", "KEY_PART_2", "KEY_PART_3", "KEY_PART_4", "KEY_PART_5" };
	
	public static CluePowerManager Clues
	{
		get
		{
			return instance.CpMgr;
		}
	}
	
	public static SoundIcons Sounds
	{
		get
		{
			return instance.SndIcons;
		}
	}
	
	public static int MAX_HEARTS
	{
		get
		{
			return instance.MaxHearts;
		}
	}
	
	public static bool GuessAllowed
	{
		get
		{
			return instance.GuessingAllowed;
		}
	}
	
	/// <summary>
	/// The setter asserts the new value against 0..MaxHearts and sends the previous and new counts,
	/// but does not clamp.
	/// </summary>
	public static int PersistentHeartCount
	{
		get
		{
			return instance.mHeartCount;
		}
		
		set
		{
			int prev = instance.mHeartCount;
			instance.mHeartCount = value;
			instance.ValidateHearts();
			new MessagePersistentHeartsChanged( prev, instance.mHeartCount );
		}
	}
	
	/// <summary>
	/// Returns false, after asserting, if the persistent count is outside 0..MaxHearts.
	/// </summary>
	public bool ValidateHearts()
	{
		Asserts.Assert( mHeartCount >= 0 && mHeartCount <= MaxHearts );
		
		return( mHeartCount >= 0 && mHeartCount <= MaxHearts );
	}
	
	public static bool HasPersistentHearts
	{
		get
		{
			return instance.mHeartCount > 0;
		}
	}
	
	public static bool FullPersistentHearts
	{
		get
		{
			return instance.mHeartCount >= MAX_HEARTS;
		}
	}

	public void ClearHeartsToAdd()
	{
		mHeartsToAdd.Clear();
	}

	protected int HeartsToAdd
	{
		get
		{
			return mHeartsToAdd.Count;
		}
	}
	
	public bool isSetup
	{
		get
		{
			return mSetup;
		}
	}
	
	public Vector3 HeartBounds
	{
		get
		{
			return mHeartBounds;
		}
	}
	
	public float HeartLeftLine
	{
		get
		{
			return mHeartLeftLine;
		}
	}
	
	public float HeartBottomLine
	{
		get
		{
			return mHeartBottomLine;
		}
	}
	
	public float HeartTopLine
	{
		get
		{
			return mHeartTopLine;
		}
	}
	
	public static HeartRegen Regen
	{
		get
		{
			return instance.HRegen;
		}
	}
	
	public float TotalMergeTime
	{
		get
		{
			// Worst-case merge time: base time plus a stagger for each spaced heart after the
			// first, plus the counter's drop-in time; with the defaults and MaxSpacedHearts 4 that
			// is 0.3 + 3 × 0.08 = 0.54 s plus the hook-in time.
			return HeartMergeTime + ( MaxSpacedHearts-1 ) * HeartMergeExtraTime + mHookInTime;
		}
	}
	
	public float TotalSplitTime
	{
		get
		{
			// Same shape as TotalMergeTime, using split timings and the hook-out time of the
			// counter.
			return HeartSplitTime + ( MaxSpacedHearts-1 ) * HeartSplitExtraTime + mHookOutTime;
		}
	}
	
	public bool CounterShowing
	{
		get
		{
			// True only while the counter object is active and not in the middle of sliding away.
			return CountTx.gameObject.activeInHierarchy && !mCounterHiding;
		}
	}
	
	public bool IsListener( HeartPositionListener listener )
	{
		return mPosListeners.Contains( listener );
	}
	
	public bool RemoveListener( HeartPositionListener listener )
	{
		return mPosListeners.Remove( listener );
	}
	
	public static void AddPositionListener( HeartPositionListener listener )
	{
		instance.mPosListeners.Add( listener );
	}
	
	/// <summary>
	/// Right edge of the heart row: with clue power on, one of two clue-power lines chosen by
	/// whether a puzzle is current; otherwise the x of the slot just past the last spaced slot, at
	/// half magnet depth.
	/// </summary>
	public float Right
	{
		get
		{
			if( UseCluePower && CpMgr )
			{
				if( GameStateManager.GameFlow.CurPuzzle == null )
					return CpMgr.RightLineOne;
				else
					return CpMgr.RightLineTwo;
			}
			else
			{
				return instance.HeartPositionOnBoard( instance.MaxSpacedHearts, PlayAreaConstants.instance.MagnetDepth * 0.5f ).x;
			}
		}
	}
	
	/// <summary>
	/// Builds a heart from the same prefab without adding it to mHearts, so this manager neither
	/// positions, counts nor destroys it.
	/// </summary>
	public static FallApartHeart MakeDisposableHeart()
	{
		Transform heart = Instantiate( instance.BreakerHeartPrefab ) as Transform;
		heart.localRotation = Quaternion.Euler( 90f, 0f, 0f );

		FallApartHeart fah = heart.GetComponent<FallApartHeart>();
		fah.SpinOnIntroduce = false;
		
		return fah;
	}
	
	public static float HookOutTime
	{
		get
		{
			return instance.mHookOutTime;
		}
	}
	
	public static float HookInTime
	{
		get
		{
			return instance.mHookInTime;
		}
	}
	
	/// <summary>
	/// Runtime below
	// /  -------------		
	/// </summary>
	/// 
	
	protected void ResetCounter( bool disable = true )
	{
		mCounterCount = 0;
		mConsecutiveAddHearts = 0;
		mCountDuration = 0f;
		mCountElapsed = 0f;
		
		if( disable && CountTx != null )
		{
			mCountShowing = false;
			CountTx.localScale = new Vector3( mStartingCountScale, mStartingCountScale, mStartingCountScale );
			CountTx.gameObject.SetActive( false );
		}
	}
	
	protected void UpdateCountText( bool increasingCount, bool force = false )
	{
		// Only reacts when the unremoved count changed while the counter is shown, or when forced;
		// a rise with punching on starts the stepwise punch, and every other case writes the
		// number directly.
		int count = GetUnremovedCount();
		
		bool differentCount = count != mCounterCount;
		
		if( differentCount && mCountShowing || force )
		{
			if( force )
			{
				mConsecutiveAddHearts = 0;
				SetCountText( count );
			}
			else if( increasingCount && PunchTextEnabled )
			{
				BeginCountPunching();
				++mConsecutiveAddHearts;
			}
			else
			{
				mConsecutiveAddHearts = 0;
				SetCountText( count );
			}
		}
		mCounterCount = count;
	}
	
	protected void SetCountText( int count )
	{
		mCountValue = count;
		CountText.text = string.Format( "x{0}", count  );
	}
	
	public bool AdditionRequiresMerge
	{
		get
		{
			// True when spaced hearts are already full; with MaxSpacedHearts 4 and 4 unremoved
			// hearts, 4 + 1 > 4 so the next add must merge first.
			return mHeartPositioning == HeartPositioning.HEARTS_SPLIT
				&& GetUnremovedCount() + 1 > MaxSpacedHearts;
		}
	}
	
	public bool RequiresSplit
	{
		get
		{
			// Split back out only when merged, something remains, the count is exactly the slot
			// limit and no add is pending, since a pending add would push it over again.
			return mHeartPositioning == HeartPositioning.HEARTS_MERGED
				&& RemainingHeartCount > 0
				&& GetUnremovedCount() == MaxSpacedHearts
				&& HeartsToAdd == 0;
		}
	}

    // Number of hearts ready
	// Id est. those not entering or breaking
	public int HeartReadyCount
	{
		get
		{
			int count = 0;
			foreach( FallApartHeart fah in mHearts )
			{
				if( !fah.isIntroducing && !fah.isRemoved && !fah.isBreakupComplete )
					++count;
			}
			return count;
		}
	}
	
	public bool HeartsEntering
	{
		get
		{
			foreach( FallApartHeart fah in mHearts )
			{
				if( fah.isIntroducing )
					return true;
			}
			return false;
		}
	}
	
	public bool HeartsBreaking
	{
		get
		{
			foreach( FallApartHeart fah in mHearts )
			{
				if( fah.isRemoved && !fah.isBreakupComplete )
					return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// True while any heart is entering or has been removed but is still listed.
	/// </summary>
	public bool HeartsOccupied
	{
		get 
		{
			foreach( FallApartHeart fah in mHearts )
			{
				if( fah.isRemoved || fah.isIntroducing )
					return true;
			}
			return false;
		}
	}

	public HeartPositioning HeartAlignment
	{
		get
		{
			return mHeartPositioning;
		}
	}
	
	public bool isRealigning
	{
		get
		{
			return mHeartPositioning == HeartPositioning.HEARTS_SPLITTING
				|| mHeartPositioning == HeartPositioning.HEARTS_MERGING;
		}
	}
	
	public bool isDepositing
	{
		get
		{
			return mDepositing;
		}
	}
	
	public bool isMerged
	{
		get
		{
			return mHeartPositioning == HeartPositioning.HEARTS_MERGED;
		}
	}
	
	public bool isSplit
	{
		get
		{
			return mHeartPositioning == HeartPositioning.HEARTS_SPLIT;
		}
	}
		
	/// <summary>
	/// Used once merging completes: every earlier heart that is not removed is hidden, leaving only
	/// the newest one visible on the stack.
	/// </summary>
	private void DeactivateHearts_NotLast()
	{
		// Deactivate all but the last heart
		for( int n=0; n < mHearts.Count-1; ++n )
		{
			FallApartHeart fah = mHearts[n];
			if( fah.isRemoved )
				continue;
			
			GameObject heart = fah.gameObject;
			
			if( heart.activeInHierarchy )
				GameObjectUtils.SetActiveRecursively( heart, false );
		}
	}
	
	private bool DeactivateHeart( int heartIndex )
	{
		if( heartIndex < 0 || heartIndex >= mHearts.Count )
			return false;
		
		FallApartHeart fah = mHearts[heartIndex];
		if( fah.isRemoved )
			return false;
		
		GameObject heart = fah.gameObject;
		
		GameObjectUtils.SetActiveRecursively( heart, false );
		return true;
	}

	/// <summary>
	/// Finds the closest earlier heart that is not removed and hides it; used after a heart hooks
	/// in on top of a merged stack.
	/// </summary>
	private bool DeactivatePriorHeart( FallApartHeart fah )
	{
		// Least recent is 0.
		FallApartHeart prevHeart = null;
		for( int n=0; n < mHearts.Count; ++n )
		{
			if( mHearts[n] == fah )
				break;
			
			if( !mHearts[n].isRemoved )
				prevHeart = mHearts[n];
		}
		
		if( prevHeart != null )
		{	
			GameObjectUtils.SetActiveRecursively( prevHeart.gameObject, false );
			return true;
		}
		
		return false;
	}
		
	private void ActivateHearts_NotLast()
	{
		// Activate all but the last heart
		for( int n=0; n < mHearts.Count-1; ++n )
		{
			FallApartHeart fah = mHearts[n];
			if( fah.isRemoved )
				continue;
			
			GameObject heart = fah.gameObject;
			
			if( !heart.activeInHierarchy )
				GameObjectUtils.SetActiveRecursively( heart, true );
		}
	}
	
	private bool ActivateHeart( int heartIndex )
	{
		if( heartIndex < 0 || heartIndex >= mHearts.Count )
			return false;
		
		FallApartHeart fah = mHearts[heartIndex];
		GameObject heart = fah.gameObject;
		
		GameObjectUtils.SetActiveRecursively( heart, true );
		return true;
	}

	/// <summary>
	/// Mirror of DeactivatePriorHeart: shows the closest earlier heart that is not removed, so the
	/// stack underneath appears when the top heart leaves.
	/// </summary>
	private bool ActivatePriorUnremovedHeart( FallApartHeart fah )
	{
		// First heart is index 0  and  is the least recent
		FallApartHeart activate = null;
		for( int n=0; n < mHearts.Count; ++n )
		{
			if( mHearts[n] == fah )
				break;
			
			if( !mHearts[n].isRemoved )
				activate = mHearts[n];
		}
		
		if( activate != null )
		{	
			GameObjectUtils.SetActiveRecursively( activate.gameObject, true );
			return true;
		}
		
		return false;
	}
	
	public static List<FallApartHeart> Hearts
	{
		get
		{
			return instance.mHearts;
		}
	}
	
	public static int HeartCount
	{
		get
		{
			return instance.mHearts.Count;
		}
	}
	
	public static int UnbrokenCount
	{
		get
		{
			return instance.GetUnbrokenCount();
		}
	}
	
	public static int UnremovedCount
	{
		get
		{
			return instance.GetUnremovedCount();
		}
	}
	
	public static int RemainingHeartCount
	{
		get
		{
			return instance.GetRemainingCount();
		}
	}

	public static bool IsEmpty
	{
		get
		{
			return instance.mHearts.Count <= 0;
		}
	}
		
	public static bool HasHearts
	{
		get
		{
			return instance.mHearts.Count > 0;
		}
	}
	
	public static FallApartHeart LastHeart
	{
		get
		{
			return instance.GetLastHeart();
		}
	}
	
	public static bool IsBusy
	{
		get
		{
			return instance.AreHeartsBusy();
		}
	}
		
	public static int HeartsToAddCount
	{
		get
		{
			return instance.HeartsToAdd;
		}
	} 
	
	/// <summary>
	/// Counts queued break-up removals without dequeuing them.
	/// </summary>
	public static int HeartsToBreak 
	{
		get
		{
			int breakCount = 0;
			foreach( HeartRemoval hr in instance.mRemovals )
			{
				if( hr == HeartRemoval.BREAK_UP )
					++breakCount;
			}
				
			return breakCount;
		}
	}
	
	public static int HeartsToHook
	{
		get
		{
			int hookCount = 0;
			foreach( HeartRemoval hr in instance.mRemovals )
			{
				if( hr == HeartRemoval.HOOK )
					++hookCount;
			}
			
			return hookCount;
		}
	}
	
	public static int HeartsToRemove
	{
		get
		{
			return instance.mRemovals.Count;
		}
	}
	
	public static void ClearRemovals()
	{
		instance.mRemovals.Clear();
	}
	
	/// <summary>
	/// Only queues the entrance; Update performs it when the manager is idle.
	/// </summary>
	public static void AddHeart( HeartEntrance enter = HeartEntrance.AUTO )
	{
		instance.PrvAddHeart( enter );
	}
	
	public static void BreakupLast()
	{
		instance.PrvBreakupLastHeart();
	}
	
	public static void HookLast()
	{
		instance.PrvHookLastHeart();
	}
	
	// --:  Instance State
	
	// Unity Object.Awake()
	void Awake()
	{
        // Later copies destroy their own object and stop here, so only the first manager
        // initialises and persists.
        if( instance == null )
        {
            instance = this;
        }
        else
        {
            Destroy( this.gameObject );
            return;
        }
        
		// Starts with a full persistent count; ApplyPlayerData overwrites it from saved progress.
		mHeartCount = MaxHearts;
		DisableDefeat = false;
		mPosListeners = new List<HeartPositionListener>();
		
		// Keeps the manager across scene loads, which is why hearts are cleared on end of game
		// rather than on scene change.
		DontDestroyOnLoad( this );
	}
	
	// Unity Object.Start()
	void Start()
	{
		// The message handlers at the end of the class take these message types.
		Messenger.Register( typeof(MessagePlayerGuess), gameObject );
		Messenger.Register( typeof(MessageEndCurrentGame), gameObject );
		Messenger.Register( typeof(MessagePhraseSolved), gameObject );
		Messenger.Register( typeof(MessageBounceCostHearts), gameObject );
		Messenger.Register( typeof(MessageHeartPurchased), gameObject );
		Messenger.Register( typeof(MessageHeartRegenerated), gameObject );
		Messenger.Register( typeof(MessageHeartFromCenterAdded), gameObject );
		
		mHeartPositioning = HeartManager.HeartPositioning.HEARTS_SPLIT;
				
		if( EnableFinalHeartBeat )
		{
			// Started by name so that OnDisable can stop it by the same name.
			StartCoroutine( "BeatFinalHeart" );
		}
	}

	// Unity Object.OnDisable()
	void OnDisable()
	{
		// See Start()
		// Do not unregister from EndCurrentGame    (Heart manager maintained along session)
		StopCoroutine( "BeatFinalHeart" );
	}
		
	// Unity Object.Update()
	void Update()
	{
		// Counts the busy time down by frame time, floored at zero.
		mBusyRemainder = Mathf.Max( mBusyRemainder - Time.deltaTime, 0 );
	
		// Busy when perform any of:
		//	1.  Timed movements of heart (mBusyRemainder > 0)
		//	2.  Hearts realigning
		
		bool earlyOut = false;
		
		// A realignment is finished only after its busy time runs out; until then the
		// step-processing branch below is skipped, though counter punching still runs.
		if( isRealigning )
		{
			if( mBusyRemainder > 0 )
			{
				earlyOut = true; // busy
			}
			else if( mHeartPositioning == HeartPositioning.HEARTS_SPLITTING )
			{
				OnHeartsSplit();
			}
			else if( mHeartPositioning == HeartPositioning.HEARTS_MERGING )
			{
				OnHeartsMerged();
			}
			else
			{
				Asserts.Assert( false );
			}
		}
		
		if( mCountDuration > 0 )
		{
			UpdateCountPunching();		
		}
		
		if( !earlyOut )
		{
			// Heart algin sequence
			if( HasWork() )
			{
				// Implies hearts are not busy
				if( !AreHeartsBusy() )
				{ 
					// Priority order: pending adds first (merging first if an add would overflow
					// the slots), then a needed split, then removals; each branch waits for
					// conflicting animations to finish.
					if( HeartsToAdd > 0 )
					{
						if( AdditionRequiresMerge )
						{
							if( !HeartsEntering )
								MergeHearts();
						}
						else
						{
							if( !HeartsBreaking )
								DoAdd();
						}
					}

					else if( RequiresSplit )
					{
						SplitHearts();
					}
					else if( mRemovals.Count > 0 )
					{
						if( !HeartsEntering )
							DoLastRemoval();
					}
				}
			}
			else
			{
				// Handles a split with no work queued, such as after a removal took a merged stack
				// down to the slot limit.
				if( RequiresSplit )
				{
					SplitHearts();
				}
			}
		}
	}
	
	/// <summary>
	/// Moves every heart after the first onto the first slot, each one 0.08 s later than the one
	/// before with the defaults, and finishes any entering heart's intro at once so it is not still
	/// tweening elsewhere.
	/// </summary>
	protected void MergeHearts()
	{
		Asserts.Assert( mHeartPositioning == HeartPositioning.HEARTS_SPLIT );
		
		mHeartPositioning = HeartPositioning.HEARTS_MERGING;
		
		for( int n=1; n < mHearts.Count; ++n )
		{	
			float time = HeartMergeTime + (n-1)*HeartMergeExtraTime;
			iTween.MoveTo( mHearts[n].gameObject,
				iTween.Hash( "position", mInitialHeartPosition, "time", time, "easetype", iTween.EaseType.easeInOutQuad ) );
		}
		
		foreach( FallApartHeart fah in mHearts )
		{
			if( fah.isIntroducing )
				fah.EarlyCompleteIntro();
		}

		float showWait = HeartMergeTime + (MaxSpacedHearts-1)*HeartMergeExtraTime;
		// The counter appears at 90% of the staggered move time so it lands as the hearts arrive.
		StartCoroutine( ShowCounter( showWait * 0.9f ) );
		
		new MessageHeartsMerged();
		
		// Only half the total merge time is marked busy, so OnHeartsMerged can run before the last
		// tweens end.
		MarkBusy( TotalMergeTime * 0.5f );
	}
	
	protected void SplitHearts()
	{
		// Waits while any heart is still breaking; Update will try again on a later frame.
		if( HeartsBreaking )
			return;
		
		Asserts.Assert( mHeartPositioning == HeartPositioning.HEARTS_MERGED );
		
		mHeartPositioning = HeartPositioning.HEARTS_SPLITTING;
		
		// Hidden hearts are shown again before they move, since merging hid all but the top one.
		ActivateHearts_NotLast();
		
		// First hide the counter
		HideCounter();
		
		// The split positions treat the last 2 hearts differently
		// The last heart determines where the others will go
		
		float adjust = mHookOutTime;
		
		for( int n=1; n < mHearts.Count; ++n )
		{	
			if( mHearts[n].isBroken )
				continue;
		
			float time = HeartMergeTime + (n-1)*HeartMergeExtraTime;
			Vector3 target = HeartPositionOnBoard( n, HeartInFrontSpacing );
			
			// Each move is delayed by 90% of the hook-out time so the counter has mostly lifted
			// away first.
			iTween.MoveTo( mHearts[n].gameObject,
				iTween.Hash( "position", target, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "delay", adjust * 0.9f ) );
		}

		new MessageHeartsSplit();
		
		MarkBusy( TotalSplitTime );
	}
	
	/// <summary>
	/// Called from Update once the merge busy time is over; from here on only the newest heart is
	/// visible.
	/// </summary>
	protected void OnHeartsMerged()
	{
		mHeartPositioning = HeartPositioning.HEARTS_MERGED;
		
		DeactivateHearts_NotLast();
	}
	
	protected void OnHeartsSplit()
	{
		mHeartPositioning = HeartPositioning.HEARTS_SPLIT;
		
		mCountShowing = false;
		CountTx.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Shows the counter only if the hearts are still merging after the delay. It is placed at the
	/// fridge top plus 6 screen units and then moved down by the same distance over the hook-in
	/// time, ending at mCountPosition.
	/// </summary>
	protected IEnumerator ShowCounter( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		mCounterHiding = false;
		
		if( HeartAlignment == HeartPositioning.HEARTS_MERGING )
		{
			CountTx.gameObject.SetActive( true );
			mCountShowing = true;
			UpdateCountText( false, true );

			float distFromTop = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(6f) - mCountPosition.z;
			Vector3 p = mCountPosition;
			p.z += distFromTop;
			CountTx.localPosition = p;
			
			iTween.MoveAdd( CountTx.gameObject,
				iTween.Hash( "z", -distFromTop, "time", mHookInTime, "easetype", HookInEase, "space", Space.World ) );
		}
	}
	
	protected void HideCounter()
	{
		if( !CountTx.gameObject.activeInHierarchy )
			return;
		
		mCounterHiding = true;

		// Raising z by this distance takes the counter from its resting z to the fridge top plus 5
		// screen units, above the row.
		float distFromTop = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(5f) - mCountPosition.z;
		iTween.MoveAdd( CountTx.gameObject,
			iTween.Hash( "z", distFromTop, "time", mHookOutTime, "easetype", HookOutEase, "oncomplete", "OnHideCounterComplete", "space", Space.World ) );
	}
	
	private void OnHideCounterComplete()
	{
		CountTx.gameObject.SetActive( false );
		mCounterHiding = false;
	}
	
	// ---: Count punching
	
	protected void BeginCountPunching()
	{
		mConsecutiveAddHearts = 0;
		NextCountPunch( 0f );
	}
	
	/// <summary>
	/// Advances the scale punch; when the punch ends, or when it crosses the turnover fraction, and
	/// the shown number is still below the real count, the next step starts with elapsed set to the
	/// overshoot so no time is lost.
	/// </summary>
	protected void UpdateCountPunching()
	{
		float prevPerc = mCountElapsed / mCountDuration;
		mCountElapsed += Time.deltaTime;
		float perc = Mathf.Min( mCountElapsed / mCountDuration, 1f );
		
		if( perc >= 1f )
		{
			if( mCountValue < GetUnremovedCount() )
			{
				NextCountPunch( mCountElapsed - mCountDuration );
				perc = Mathf.Min( mCountElapsed / mCountDuration, 1f );
			}
		}
		else if( prevPerc < mPunchTurnover && perc >= mPunchTurnover && mCountValue < GetUnremovedCount() )
		{
			NextCountPunch( mCountElapsed - mCountDuration * mPunchTurnover );
			perc = Mathf.Min( mCountElapsed / mCountDuration, 1f );
		}
		
		// Scale is the starting scale times 1 plus the punch curve times the current factor,
		// applied on all three axes.
		float motion = 1 + MathUtils.PunchThird( perc ) * mCountScaleFactor;
		motion *= mStartingCountScale;
		CountTx.localScale = new Vector3( motion, motion, motion );
		
		if( perc >= 1f )
		{
			mCountDuration = 0f;
			mCountElapsed = 0f;
		}
	}
	
	/// <summary>
	/// Each punch in a row adds a halving amount: with 2 consecutive punches the time is cut by d +
	/// d/2 and the scale factor grows by s + s/2. The duration never drops below the hook-out time.
	/// </summary>
	protected void NextCountPunch( float extra )
	{
		mCountElapsed = extra;
		float timeAdjust = 0f;
		float scaleAdjust = 0f;
		float accTime = Punch.PunchTextTimeDecrease;
		float accScale = Punch.PunchTextScaleIncrease;
		for( int n=0; n < mConsecutiveAddHearts; ++n )
		{
			timeAdjust += accTime;
			scaleAdjust += accScale;
			accTime *= 0.5f;
			accScale *= 0.5f;
		}
		mCountDuration = Mathf.Max( Punch.PunchTextTime - timeAdjust, mHookOutTime );
		mCountScaleFactor = Punch.PunchTextScale + scaleAdjust;
		
		int nextCount = mCountValue+1;
		int actualCount = GetUnremovedCount();
		// Steps the shown number up by one; if it has caught up or passed the real count, it shows
		// the real count and ends punching.
		if( nextCount <= actualCount )
		{
			SetCountText( nextCount );
		}
		else
		{
			Debug.LogWarning( "Ending CountPunch" );
			SetCountText( actualCount );
			mCountElapsed = 0f;
			mCountDuration = 0f;
		}
	}
	
	// ---:  End Counter
	
	private FallApartHeart GetLastHeart()
	{
		if( IsEmpty )
			return null;
		
		return Hearts[ HeartCount-1 ];
	}
	
	/// <summary>
	/// Searches from the newest heart backwards for one that is not broken.
	/// </summary>
	private FallApartHeart LastUnbrokenHeart()
	{
		for( int n=HeartCount-1; n >= 0; --n )
		{
			FallApartHeart fah = Hearts[n];
			if( !fah.isBroken )
				return fah;
		}
		return null;
	}
	
	private FallApartHeart LastUnremovedHeart()
	{
		for( int n=HeartCount-1; n >= 0; --n )
		{
			FallApartHeart fah = Hearts[n];
			if( !fah.isRemoved )
				return fah;
		}
		return null;
	}
	
	/// <summary>
	/// Busy while a timed step runs, a split or merge is in progress, or hearts are being
	/// deposited.
	/// </summary>
	private bool AreHeartsBusy()
	{
		return mBusyRemainder > 0f || isRealigning || mDepositing;
	}
	
	private void MarkBusy( float busyTime )
	{
		// Keeps the longer of the new and remaining busy times, so a shorter mark never cuts an
		// earlier one short.
		mBusyRemainder = Mathf.Max( busyTime, mBusyRemainder );
	}
	
	private bool HasWork()
	{
		return( HeartsToAdd > 0 || mRemovals.Count > 0 );
	}
	

	// --:  Position calculations
	
	public Bounds CalculateAreaBounds()
	{	
		// Bottom line is -1 until CalculateHeartLines has run, so there is nothing to measure yet.
		if( mHeartBottomLine < 0 )
		{
			Debug.LogWarning( "Not ready to compute area bounds" );
			return new Bounds();
		}
		
		// Left Right
		float left, right, fwd, back, up, down;
		
		// Left edge is 95% of a heart width left of the first slot and right edge is 80% of a
		// width past the second slot; depth extends 20% of the heart height above the top line and
		// 35% below the bottom line.
		Vector3 posHeartSpace0 = HeartPositionOnBoard( 0, PlayAreaConstants.instance.MagnetDepth * 0.5f );
		posHeartSpace0.x -= mHeartBounds.x * 0.95f;
		Vector3 posHeartSpace1 = HeartPositionOnBoard( 1, PlayAreaConstants.instance.MagnetDepth * 0.5f );

		left = posHeartSpace0.x;
		right = posHeartSpace1.x + mHeartBounds.x * 0.8f;

		// Depth
		float height = mHeartTopLine - mHeartBottomLine;
		fwd = mHeartTopLine + height * 0.2f;
		back = mHeartBottomLine - height * 0.35f;
		
		// Height 
		up = 0.75f;
		down = 0f;
		
		return new Bounds(
			new Vector3( (left+right)*0.5f, (up+down)*0.5f, (fwd+back)*0.5f ),
			new Vector3( right-left, up-down, fwd-back ) );
	}

	public Bounds HeartAreaBounds
	{
		get
		{
			return mAreaBounds;
		}
	}
	
	/// <summary>
	/// Hooks the heart in when a mini prompt or the store bank is showing or the spaced slots are
	/// full; otherwise it spins in.
	/// </summary>
	public HeartEntrance AutoEntranceScheme()
	{
		HeartEntrance he = HeartEntrance.PLACE_AT; 
		
		bool middleShowing = FridgeHintInput.Icons.MiniPromptShowing;
		if( middleShowing )
		{
			he = HeartEntrance.HOOK_IN;
		}
		else if( BankManager.instance.StoreBank.isShowing )
		{
			he = HeartEntrance.HOOK_IN;
		}
		else if( GetUnremovedCount() >= MaxSpacedHearts )
		{
			he = HeartEntrance.HOOK_IN;
		}
		else
		{
			he = HeartEntrance.SPIN_IN;
		}
		
		return he;
	}
	
	private void PrvAddHeart( HeartEntrance enter )
	{
		mHeartsToAdd.Add( enter );
	}
	
	private void PrvBreakupLastHeart()
	{
		mRemovals.Enqueue( HeartRemoval.BREAK_UP );
	}
	
	private void PrvHookLastHeart()
	{
		mRemovals.Enqueue( HeartRemoval.HOOK );
	}
	
	private void RemoveLastHeart( bool destroy )
	{
		RemoveHeartAtIndex( HeartCount-1, destroy );
	}
	
	/// <summary>
	/// Returns false and does nothing when the index is out of range, including the -1 that
	/// GetHeartIndex gives for an unknown heart.
	/// </summary>
	private bool RemoveHeartAtIndex( int ndx, bool destroy )
	{
		if( ndx >= 0 && ndx < HeartCount )
		{
			if( destroy )
				Destroy( Hearts[ndx].gameObject );
			
			Hearts.RemoveAt( ndx );
			
			return true;
		}
		
		return false;
	}
	
    /// <summary>
    /// Subscribed in DoAdd to each heart's fall-apart event; the heart leaves the list only when
    /// DestroyHeartsAfterBreakup is set.
    /// </summary>
    private void OnHeartDestroyed( FallApartHeart heart )
	{
		if( DestroyHeartsAfterBreakup )
		{
			RemoveHeartAtIndex( GetHeartIndex( heart ), true );
		}
	}
	
	/// <summary>
	/// While merged, a heart that has hooked in hides the heart under it so only the top of the
	/// stack shows.
	/// </summary>
	private void OnHeartHookedIn( FallApartHeart heart )
	{
		if( HeartAlignment == HeartPositioning.HEARTS_MERGED )
		{
			DeactivatePriorHeart( heart );
		}
	}
	
    private int GetHeartIndex( FallApartHeart heart )
	{
		int ndx = 0;
		foreach( FallApartHeart fah in Hearts )
		{
			if( fah == heart )
				return ndx;
			++ndx;
		}
		return -1;
	}
	
	/// <summary>
	/// Checks that each heart's HeartIndex matches its place in the list, logging the first
	/// mismatch.
	/// </summary>
	private bool ValidateHeartIndices()
	{
		for( int n=0; n < mHearts.Count; ++n )
		{
			if( mHearts[n].HeartIndex != n )
			{
				Debug.LogWarning( mHearts[n].HeartIndex + " " + n );
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Acts on the newest heart that is not yet removed; if none exists, the queued removal stays
	/// in the queue.
	/// </summary>
	private void DoLastRemoval()
	{
		FallApartHeart fah = LastUnremovedHeart();
	    if( fah != null )
		{
			Asserts.Assert( mRemovals.Count > 0 );
			HeartRemoval removal = mRemovals.Dequeue();

			// Shows the heart underneath before the top heart leaves a merged stack.
			if( isMerged )
			{
				ActivatePriorUnremovedHeart( fah );
			}
			
			if( removal == HeartRemoval.BREAK_UP )
			{
				fah.Breakup();
				// Only part of the break-up or hook time is marked busy, so the next queued step
				// can overlap the tail of the animation.
				MarkBusy( fah.totalBreakupTime * 0.75f );
			}
			else if( removal == HeartRemoval.HOOK )
			{
				fah.HookOut();
				MarkBusy( fah.HookDuration * 0.5f );
			}
			else
			{
				Asserts.Assert( false );
			}
			
			UpdateCountText( false, false );
			new MessageHeartUsed( GetRemainingCount() );
			ValidateHearts();
			
			//  Perhaps fire up the heart regeneration
			if( HRegen )
				HRegen.BeginRegen( true );
		}
		
		// Counts hearts not yet removed plus pending adds, so a queued purchase or regeneration
		// keeps the interrupt from starting.
		if( GetGenerousRemainder() <= 0 && !DisableDefeat )
		{
			//  Don't make this check while showing the solution
			if( PhraseObject.ActivePhrase != null && !PhraseObject.ActivePhrase.IsSolved() )
			{
				StartCoroutine( PerformNoHeartInterrupt() );
			}
		}
		
		PurchaseCollider.ResizeCollider();
	}
	
	//  Actually brings out heart
	private void DoAdd()
	{
		// Creates the heart object and registers the new heart; the entrance comes from the end of
		// the pending list.
		Transform heart = Instantiate( BreakerHeartPrefab ) as Transform;
		
		if( HeartsToAdd <= 0 )
		{
			Asserts.Assert( false );
			return;
		}
		HeartEntrance enter = mHeartsToAdd[ mHeartsToAdd.Count-1 ];
		if( enter == HeartEntrance.AUTO )
		{
			enter = AutoEntranceScheme();
		}
		// The new heart's index is the number of hearts not yet removed, taken before it is added.
		int index = GetUnremovedCount();

		FallApartHeart fah = heart.GetComponent<FallApartHeart>();
		fah.HeartIndex = index;
		
		if( enter == HeartEntrance.SPIN_IN )
		{
			// Busy time is a fraction of the entrance animation, capped: for example a 1.2 s spin
			// marks min(0.9, 0.75) = 0.75 s.
			MarkBusy( Mathf.Min( fah.SpinTime * 0.75f, 0.75f ) );
		}
		else if( enter == HeartEntrance.HOOK_IN )
		{
			MarkBusy( Mathf.Min( fah.HookDuration * 0.5f, 0.5f ) );
		}
		else if( enter == HeartEntrance.FROM_CENTER )
		{
			MarkBusy( Mathf.Min( fah.FromCenterDuration * 0.333f, 0.5f ) );
		}
		
		fah.OnFallApart += OnHeartDestroyed;
		
		heart.parent = transform;
		fah.EnterScheme = enter;
		fah.SpinOnIntroduce = ( enter == HeartEntrance.SPIN_IN );
		
		if( mHeartBounds.magnitude == 0 )
		{
			Renderer r = heart.GetComponentInChildren<Renderer>();
			mHeartBounds = r.bounds.size;
		}
				
		fah.HeartTx.localRotation = Quaternion.Euler( 90f, 0f, 0f );
		// Added to the list before PositionHeart runs, which relies on the count already including
		// it.
		Hearts.Add( fah );
		mHeartsToAdd.RemoveAt( mHeartsToAdd.Count-1 );		
		
		PositionHeart( heart, enter );
		
		Asserts.Assert( HeartsToAdd >= 0 );
		
		if( enter != HeartEntrance.FROM_CENTER ) // From center update occurs mid animation
		{
			UpdateCountText( true, false );
		}
			
		// Adding a heart while hearts remain turns guessing back on.
		if( !GuessingAllowed && GetRemainingCount() > 0 )
			GuessingAllowed = true;
			
		if( UseCluePower && CpMgr )
		{
			// Only when clue power is hidden and at zero does the first added heart seed it from
			// the game flow's starting value.
			if( !CpMgr.Showing && CpMgr.CurPower == 0 )
			{
				//  Initialize clues with the starting value
				int startingClues = GameStateManager.GameFlow.StartingCluePower;
				if( startingClues > 0 )
				{
					CpMgr.AddPower( startingClues );
					CpMgr.DelayedShow();
				}
				else if( GameStateManager.GameFlow.CurPuzzle != null && GameStateManager.GameFlow.CurPuzzle.clue_power > 0 )
				{
					CpMgr.AddPower( startingClues );
					CpMgr.DelayedShow();
				}
				else
				{
					DelayedIntroBank();
				}
			}
		}
		else
		{
			DelayedIntroBank();
		}
		
		// The hearts-added message goes out once, after the last pending entrance, and only if a
		// caller asked for it.
		if( HeartsToAdd <= 0 )
		{
			if( SendHeartsOnAddDone )
			{
				new MessageHeartsAdded( RemainingHeartCount );
				SendHeartsOnAddDone = false;
			}
		}
		
		PurchaseCollider.ResizeCollider();
	}
	
	public void DelayedIntroBank()
	{
		StoryChapterPuzzle cp = GameStateManager.GameFlow.CurPuzzle;
		if( cp != null && cp.use_bank )
		{
			StartCoroutine( DoDelayedBank() );
		}
	}

	IEnumerator DoDelayedBank()
	{
		yield return new WaitForSeconds( CpMgr.PostHeartEntranceDelay );
		BankManager.instance.TransitInStoreBank();
	}
	
	/// <summary>
	/// STATIC SCREEN LOCATION
	/// FN
	/// </summary>

	public static float HeartHeight
	{
		get
		{
			return instance.HeartInFrontSpacing;
		}
	}
	
	/// <summary>
	/// Negative indices give the origin. The slot x is the fridge's near left plus (index + 0.5)
	/// heart widths plus the added offset plus index gaps, so slot 0 is centred half a width in.
	/// That board point at height 0 is then followed along the camera ray to a plane facing the
	/// camera through the same point raised by inFrontSpacing, so a lifted heart still appears over
	/// its slot.
	/// </summary>
	public Vector3 HeartPositionOnBoard( int heartNdx, float inFrontSpacing )
	{
		if( heartNdx < 0 )
			return Vector3.zero;
		
		int ndx = heartNdx;
		
		// Top is z-axis positive
		float z_Top = PlayAreaConstants.FridgeProps.FridgeTop;
		float z_Bottom = z_Top - mHeartBounds.z * 0.1f;
		
		// Left is x-axis negative
		float x_Left = PlayAreaConstants.FridgeProps.FridgeNearLeft;
		float x_Right = x_Left + (ndx + 0.5f) * mHeartBounds.x + PlayAreaConstants.ShToWorld( AddedHeartOffsetSh ) + ndx * PlayAreaConstants.ShToWorld( HeartSpacingSh );
		
		Vector3 hpInHeartSpace = new Vector3( x_Right, inFrontSpacing, z_Bottom );
		
		Vector3 camPos = Camera.main.transform.position;
		
		Vector3 dir = new Vector3( x_Right, 0, z_Bottom ) - camPos;
		dir.Normalize();
		
		Ray ray = new Ray( camPos, dir );
		Plane camXZFromHP = new Plane( -Camera.main.transform.forward, hpInHeartSpace );
				
		float t;
		Vector3 intrx;
		IntrxRayPlane.Intersect( ray, camXZFromHP, out t, out intrx );	
		
		return intrx;
	}
	
	private void PositionHeart( Transform heart, HeartEntrance entrance )
	{		
		int unremovedCount = GetUnremovedCount();
		
		// The heart being placed is already counted, so with 2 hearts before it the count is 3 and
		// it goes to slot 2; the floor at zero covers the load step's temporary heart.
		int CountForOffset = unremovedCount - 1;
		CountForOffset = Mathf.Max( CountForOffset, 0 );
		Vector3 targetPosition;

		// Merged hearts all enter on the first slot, on top of the stack.
		if( isMerged )
		{
			targetPosition = mInitialHeartPosition;
		}

		else
		{
			targetPosition = HeartPositionOnBoard( CountForOffset, HeartInFrontSpacing );
		}
		
		if( entrance == HeartEntrance.SPIN_IN )
		{
			// Off-screen, on the right
			Vector3 hpOffScreenRight = targetPosition;
			// Spin-in starts 90% of the fridge width to the right of the target and slides in over
			// 90% of the spin time.
			hpOffScreenRight.x += PlayAreaConstants.FridgeSize.Width*0.9f;
			Vector3 hpOnBoard = targetPosition;

			heart.localPosition = hpOffScreenRight;

			FallApartHeart fah = heart.GetComponent<FallApartHeart>();
			fah.EntranceTarget = targetPosition;

			iTween.MoveTo( heart.gameObject,
				iTween.Hash( "position", hpOnBoard, "time", fah.SpinTime*0.9f, "easetype", iTween.EaseType.easeOutCubic ) );
			
			PlayOptions opt = new PlayOptions(true);
			opt.Delay = fah.SpinTime * 0.25f;
			opt.Pitch = 0.8f;
			opt.Volume = 0.5f;
			AudioMixer.Play( "HeartTile" );
		}
		else if( entrance == HeartEntrance.HOOK_IN )
		{
			heart.localPosition = targetPosition;
			
			FallApartHeart fah = heart.GetComponent<FallApartHeart>();
			fah.EntranceTarget = targetPosition;

			fah.OnHookIn += OnHeartHookedIn;
			fah.HookIn();
			
			PlayOptions opt = new PlayOptions(true);
			opt.Delay = fah.HookDuration * 0.15f;
			opt.Pitch = 0.8f;
			opt.Volume = 0.5f;
			AudioMixer.Play( "HeartTile" );
		}
		else if( entrance == HeartEntrance.FROM_CENTER )
		{
			heart.localPosition = targetPosition;
			
			FallApartHeart fah = heart.GetComponent<FallApartHeart>();
			fah.OnHookIn += OnHeartHookedIn;
			fah.EntranceTarget = targetPosition;
			fah.AppearFromCenter();
		}
		else
		{ // No intro
			heart.localPosition = targetPosition;
		}
	}
	
	//
	// Coroutines
	//
	
	// Make the hearts beat
	IEnumerator BeatFinalHeart()
	{
		// Beats only while exactly one heart remains and nothing is queued or breaking. The amount
		// grows as 0.25, 0.5, 0.75, 1.0 and then stays at 1.25 once the counter reaches its cap;
		// any other state resets it.
		int consecutiveBeats = 0;
		int maxConsecutive = 4;
		
		while( true )
		{
			if( RemainingHeartCount == 1 && !HasWork() && !HeartsBreaking )
			{
				Transform heartTx = mHearts[0].HeartTx;
				
				float amt = ( consecutiveBeats + 1f ) / (float)maxConsecutive;
				DoHeartBeat( heartTx, amt );
				consecutiveBeats = Mathf.Min( consecutiveBeats+1, maxConsecutive );
			}
			else
			{
				consecutiveBeats = 0;
			}

			// One beat per bounce time plus wait, 1.6 s with the defaults.
			yield return new WaitForSeconds( CostHeartBounceTime + HeartBeatWait );
		}
	}
	
	public void BeatVisibleHearts()
	{
		if( RemainingHeartCount <= 0 )
			return;
		
		foreach( FallApartHeart fah in Hearts )
		{
			if( !fah.isBusy && fah.gameObject.activeInHierarchy )
				DoHeartBeat( fah.HeartTx );
		}
	}
	
	/// <summary>
	/// Skips hearts that already have a tween, so beats never stack on a move or another punch. The
	/// punch amount is the base scale times bounce scale times coefficient times 0.333, about 0.44
	/// of the base scale with the defaults.
	/// </summary>
	public void DoHeartBeat( Transform heartTx, float scaleCoeff = 1f )
	{
		iTween tween = heartTx.GetComponent<iTween>();
		if( tween != null )
			return;
		
		Vector3 scale = mHeartScale;
		iTween.PunchScale( heartTx.gameObject,
			iTween.Hash( "amount", scale * ( instance.CostHeartBounceScale * scaleCoeff * 0.333f ), "time", instance.CostHeartBounceTime ) );
	}
	
	/// <summary>
	/// FN
	/// </summary>
	
	protected override IEnumerator InternalLoad()
	{	
	    // Load step of the lazy resource: measures positions before hearts or the counter are
	    // used.
	    yield return StartCoroutine( CalculateHeartLines() );
	}

	//  Simple method to determine heart influence over screen space
	IEnumerator CalculateHeartLines()
	{
		// A temporary heart is built only to measure; its renderer is hidden and it is destroyed
		// at the end.
		Transform heart = Instantiate( BreakerHeartPrefab ) as Transform;
		heart.parent = transform;
		heart.localRotation = Quaternion.Euler( 90f, 0f, 0f );
		if( mHeartBounds.magnitude == 0 )
		{
			Renderer r = heart.GetComponentInChildren<Renderer>();
			mHeartBounds = r.bounds.size;
			r.enabled = false;
		}

		// When the load is not urgent, work is spread over frames.
		if( !Urgent )
			yield return new WaitForEndOfFrame();
		
		FallApartHeart fah = heart.GetComponent<FallApartHeart>();
		mHookOutTime = fah.HookDuration;
		mHookInTime = fah.HookInDuration;
		
		mHeartScale = fah.HeartTx.localScale;
		
		// Placed with no entrance, so it lands in the first slot and gives the merge point.
		PositionHeart( heart, HeartEntrance.PLACE_AT );
		
		mInitialHeartPosition = heart.localPosition;
		
		//  Obtain the unobscured view as measured from screen corners (left + center + right)
		Vector3 pLeft = new Vector3( heart.localPosition.x - mHeartBounds.x * 0.5f, heart.localPosition.y, heart.localPosition.z );
		Vector3 pBottom = new Vector3( heart.localPosition.x, heart.localPosition.y, heart.localPosition.z - mHeartBounds.z * 0.5f );
		Vector3 pTop = new Vector3( heart.localPosition.x, heart.localPosition.y, heart.localPosition.z + mHeartBounds.z * 0.5f );
		
		Vector3 camPos = Camera.main.transform.position;
		Vector3 dLeft = pLeft - camPos;
		dLeft.Normalize();
		Vector3 dBottom = pBottom - camPos;
		dBottom.Normalize();
		Vector3 dTop = pTop - camPos;
		dTop.Normalize();
		
		Ray rLeft = new Ray( camPos, dLeft );
		Ray rBottom = new Ray( camPos, dBottom );
		Ray rTop = new Ray( camPos, dTop );
		
		Plane plane = new Plane( -Camera.main.transform.forward, new Vector3( heart.localPosition.x, 0, heart.localPosition.z ) );
		
		float t;
		Vector3 intrx;
		IntrxRayPlane.Intersect( rLeft, plane, out t, out intrx );
		mHeartLeftLine = intrx.x;
		
		IntrxRayPlane.Intersect( rBottom, plane, out t, out intrx );
		mHeartBottomLine = intrx.z;
		
		IntrxRayPlane.Intersect( rTop, plane, out t, out intrx );
		mHeartTopLine = intrx.z;
		
		mAreaBounds = CalculateAreaBounds();
		
		if( !Urgent )
			yield return new WaitForEndOfFrame();
		
		SetupCounter();
		
		// Setup is flagged before clue power and the listeners are told, so they can read
		// positions from here.
		mSetup = true;
		
		if( Clues )
		{
			StartCoroutine( Clues.CalculatePositionAndBounds() );
		}
		
		Destroy( heart.gameObject );
		
		StartCoroutine( OnPositionsCalculated() );
	}	
	
	/// <summary>
	/// Listeners are started one per frame unless the load is urgent.
	/// </summary>
	IEnumerator OnPositionsCalculated()
	{
		foreach( HeartPositionListener l in mPosListeners )
		{
			if( !Urgent )
				yield return new WaitForEndOfFrame();
			
			StartCoroutine( l.OnHeartPositionsCalculated() );
		}
	}
	
	void SetupCounter()
	{
		CountTx = Instantiate( MagnetMaker.SansBigBlack ) as Transform;
		CountText = CountTx.GetComponent<TextMesh>();
		float scale = MagnetMaker.FridgeHint.PromptSubjectTextScale;
		CountTx.localScale = new Vector3(scale, scale, scale );
		CountText.anchor = TextAnchor.MiddleLeft;

		// The counter sits half a heart width left of the second slot, at the vertical middle
		// between the bottom and top lines, so it appears beside the merged stack.
		Vector3 bottomLeftHeart = HeartPositionOnBoard( 1, PlayAreaConstants.instance.MagnetDepth * 0.5f );
		bottomLeftHeart.x -= mHeartBounds.x * 0.5f;
		
		float zMid = ( mHeartBottomLine + mHeartTopLine ) * 0.5f;
		mCountPosition = bottomLeftHeart;
		mCountPosition.z = zMid;
		
		CountTx.parent = transform;
		
		mStartingCountScale = scale;
		ResetCounter( true );
	}
	
	// Actually visible in game area
	private int GetUnbrokenCount()
	{
		int unbrokenCount = 0;
		foreach( FallApartHeart fah in Hearts )
		{
			if( !fah.isBroken )
				++unbrokenCount;
		}
		return unbrokenCount;
	}
	
	private int GetUnremovedCount()
	{
		int unremoveCount = 0;
		foreach( FallApartHeart fah in Hearts )
		{
			if( !fah.isRemoved )
				++unremoveCount;
		}
		return unremoveCount;
	}
	
	/// <summary>
	/// Hearts not yet removed plus pending adds, with pending removals ignored; a value of zero or
	/// less means defeat.
	/// </summary>
	private int GetGenerousRemainder()
	{
		int generousRemainder = 0;
		
		foreach( FallApartHeart fah in Hearts )
		{
			if( !fah.isRemoved )
				++generousRemainder;
		}
		
		return generousRemainder + HeartsToAdd;
	}
	
	private int GetRemainingCount()
	{
		int remain = 0;
		foreach( FallApartHeart fah in Hearts )
		{
			if( !fah.isRemoved )
				++remain;
		}
		
		// Unremoved hearts plus pending adds minus pending removals, floored at zero: 3 + 1 - 2 =
		// 2.
		return Mathf.Max( remain + HeartsToAdd - mRemovals.Count, 0 );
	}
	
	/// <summary>
	/// Destroys every heart and drops all queued work and busy state; clearing mDepositing also
	/// ends a running deposit loop.
	/// </summary>
	private void ForceClearHearts()
	{
		foreach( FallApartHeart fah in mHearts )
		{
			Destroy( fah.gameObject );
		}
		
		mHearts.Clear();
		
		mRemovals.Clear();
		ClearHeartsToAdd();
		
		mBusyRemainder = 0f;
		
		mDepositing = false;
	}
	
	// Entry points to hearts system methods		
	
	public void RemoveAllHearts( bool hook = true )
	{
		// Queues one removal for each remaining heart; since remaining already subtracts queued
		// removals, a second call right after the first queues nothing.
		int heartCount = RemainingHeartCount;
		for( int n=0; n < heartCount; ++n )
		{
			if( hook )
				PrvHookLastHeart();
			else
				PrvBreakupLastHeart();
		}
		
		if( CounterShowing )
		{
			HideCounter();
		}
	}
	
	void OnDrawGizmos()
	{
		// extra safety for access while playing
        if( PlayAreaConstants.instance == null )
        {
		    return;
        }
		float left = PlayAreaConstants.FridgeProps.FridgeNearLeft;
	
		Gizmos.color = Color.green;
		Gizmos.DrawLine( new Vector3( left, 0, -10), new Vector3( left, 0, 10 ) );
		Gizmos.color = Color.blue;
		Gizmos.DrawLine( new Vector3( HeartLeftLine, 0, -10 ), new Vector3( HeartLeftLine, 0, 10 ) );
	}

	//  --:  PlayerData Resets
	
	public void CollectPlayerData( PlayerData data )
	{
		PlayerData.PlayerProgress play = data.PProgress;
		// Saves the persistent count, not the number of tiles on screen.
		play.HeartsLeft = PersistentHeartCount;
		play.HeartRegenTime = Regen.RegenStartTime;
	}
			
	public void ApplyPlayerData( PlayerData data )
	{
		PlayerData.PlayerProgress play = data.PProgress;
		PlayerData.PuzzleProgress puz = data.ZProgress;
		
		//  If we are restarting the puzzle from a time out, count out the lost heart
		if( puz != null && puz.isValid && !puz.PuzzlePermitsBeginFromLoad && puz.PuzzleStartHearts > 0 )
		{
			PersistentHeartCount = puz.PuzzleStartHearts;
		}
		else
		{
			PersistentHeartCount = play.HeartsLeft;
		}
		
		Regen.AccountForTime( play.HeartRegenTime );
	}
	
	//  --:  Deposit Functions
	
	public void DepositAllHearts()
	{
		if( CounterShowing )
		{
			HideCounter();
		}
		
		if( !mDepositing )
		{
			StartCoroutine( DoDeposit() );
		}
	}
	
	/// <summary>
	/// Flies each heart, newest first, along an arc to the store bank. The first heart carries the
	/// solve bonus as well as its own value, and replay uses the replay values unless full coins
	/// are set.
	/// </summary>
	IEnumerator DoDeposit()
	{
		float timeToMove = MenuValues.MenuV.ShowTransitionTime;		
		float waitSpacing = DepositWaitTime;		
		
		yield return new WaitForSeconds( MenuValues.VictoryD.HeartDepositDelay );
		
		int heartValue = BankManager.HeartDepositValue;
		int solveValue = BankManager.PuzzleSolveValue;
		if( GameStateManager.GameFlow.CurFlow != null && GameStateManager.GameFlow.CurFlow.Replay && !GameStateManager.ReplayFullCoins )
		{
			heartValue = BankManager.ReplayDepositValue;
			solveValue = BankManager.ReplaySolveValue;
		}
		
		// Set before anything moves, so Update treats the hearts as busy and takes no queued steps
		// during the deposit.
		mDepositing = true;
		
		//QUICKFIX FOR RETURN TO PUZZLES
		foreach( FallApartHeart heart in mHearts )
		{
			if (!heart.isRemoved)
			{
				if(!heart.gameObject.activeInHierarchy)
				{
					GameObjectUtils.SetActiveRecursively(heart.gameObject, true);
				}
			}
		}
		
		bool firstDeposit = true;
		
		while( mDepositing && RemainingHeartCount > 0 )
		{
			FallApartHeart fah = LastUnremovedHeart();
			
			if( fah == null )
				break;
			
			float pathDistance;
			Vector3[] path = ConstructDepositPath( fah.transform.position, out pathDistance );
			// Speed is path length over the transition time, so every heart takes the same time
			// whatever its distance.
			float speed = pathDistance / timeToMove;
			
			if( !fah.gameObject.activeInHierarchy )
				GameObjectUtils.SetActiveRecursively( fah.gameObject, true );
			
			//  Lie to the effect that it is broken
			fah.isHooked = true;
			fah.DepositValue = heartValue;
			
			//  Make sure the first deposit piggybacks on puzzle solving bonus
			if( firstDeposit )
			{
				fah.DepositValue += solveValue;
				firstDeposit = false;
			}

			iTween.MoveTo( fah.gameObject, iTween.Hash(
                "path", path,
				"movetopath", false,
                "speed", speed, 
                "easetype", DepositEase,
				 "oncomplete", "OnDepositComplete" ) );
			
			iTween.RotateAdd( fah.HeartTx.gameObject, iTween.Hash(
				"y", 360 * DepositRotationCount,
				"time", timeToMove,
				"easetype", iTween.EaseType.easeOutQuad,
				"delay", timeToMove * 0.25f ) );
			
			AudioMixer.Play( "HeartTile" );

			yield return new WaitForSeconds( waitSpacing );
			// Gaps between launches shrink geometrically: 0.09 s, then 0.0855 s, and so on at 0.95
			// each time.
			waitSpacing *= DepositCoefficient;

			//  Remove rather than break at this point
			RemoveHeartAtIndex( GetHeartIndex( fah ), false );
			SetCountText( GetUnremovedCount() );
		}
		
		// Reached when the loop ran out of hearts with the flag still set; if ForceClearHearts
		// cleared it, this reset is skipped.
		if( mDepositing )
		{
			//  Only when intervened
			mHeartPositioning = HeartPositioning.HEARTS_MERGED;
			ResetCounter( true );
		}
		
		mDepositing = false;
	}

	/// <summary>
	/// Four points: start, two raised points at one third and two thirds of the way, and the bank
	/// position. The returned length is the sum of the three segments.
	/// </summary>
	private Vector3[] ConstructDepositPath( Vector3 pathStart, out float pathDistance )
	{
		//  All Hearts path to the nearest end of the client store bank, but with their levitate distance.
		Vector3 depEnd = BankManager.instance.StoreBank.transform.localPosition;
		
		Vector3[] path = new Vector3[4];
		path[0] = pathStart;
		path[1] = Vector3.Lerp( pathStart, depEnd, 1f/3f );
		path[1].y += HeartRise;
		path[2] = Vector3.Lerp( pathStart, depEnd, 2f/3f );
		path[2].y += HeartRise;
		path[3] = depEnd;
		
		//  Length to be determined by iTween to ensure trip time = n seconds
		pathDistance = 0f;
		for( int n=1; n < path.Length; ++n )
			pathDistance += ( path[n] - path[n-1] ).magnitude;
		
		return path;
	}

	public void CheckForNoHearts()
	{
		if( GetGenerousRemainder() <= 0 && !DisableDefeat )
		{
			//  Don't make this check while showing the solution
			if( PhraseObject.ActivePhrase != null && !PhraseObject.ActivePhrase.IsSolved() )
			{
				StartCoroutine( PerformNoHeartInterrupt() );
			}
		}
	}
	
	/// <summary>
	/// Clears mNoHeartDisabled just before calling DoNoHeartInterrupt so its guard does not block
	/// this call.
	/// </summary>
	IEnumerator PerformNoHeartInterrupt()
	{
		// StopAllBackgroundTracks has a flag to skip pausing the rain track if we're not in game.
		// Our heart manager keeps so much state so long that I wouldn't trust this flag in this case anyway.
		AudioMixer.instance.StopAllBackgroundTracks( true, -1f );
		AudioMixer.Play( "OutOfHearts" );
		
		AudioMixer.instance.PlayBackgroundTrack( "Drums", true, null, true );
		AnalyticEvents.LogOutOfHearts();
		
		// Layout is forced back to split and the counter lifted away unless it is already leaving.
		mHeartPositioning = HeartPositioning.HEARTS_SPLIT;
		if( !mCounterHiding )
			HideCounter();
		mNoHeartDisabled = false;
		DoNoHeartInterrupt();
		yield break;
	}
	
	public void DoNoHeartInterrupt()
	{
		if( FreezerInputHandler.CurOrder == null )
		{
			//  Abort if we have no order, because we're hinting from map!
			return;
		}

		// Set by a wrong guess that took the persistent count to zero; a heart purchase or end of
		// game clears it.
		if( mNoHeartDisabled )
		{
			Debug.LogWarning( "NoHeartInterrupt disabled" );
			return;
		}
		
		FreezerInputHandler.CurOrder.AddAvailability( FreezerHeartInterruptList.NAME );
		FreezerInputHandler.OrderTo( FreezerHeartInterruptList.NAME );
		FridgeHintInput.HintListener.RequestTo( StoreManager.NoHeartPreso, SinkDir.SINK_RANDOM );
	}
	
	public void DoCluePurchaseInterrupt()
	{
		if( FreezerInputHandler.CurOrder == null )
		{
			return;
		}
		
		FreezerInputHandler.CurOrder.AddAvailability( FreezerCluePowerList.NAME );
		FreezerInputHandler.OrderTo( FreezerCluePowerList.NAME );
		FridgeHintInput.HintListener.RequestTo( StoreManager.CluePowerPreso, SinkDir.SINK_RANDOM );
	}
	
	public void DoBuyCoinsInterrupt( DelayedPurchaseRequest.PurchaseType pt = DelayedPurchaseRequest.PurchaseType.NONE, int coinCost = -1 )
	{
		if( FreezerInputHandler.CurOrder == null )
		{
			return;
		}
		
		float delay = 0f;
		// If a store item is selected it is cleared first and the interrupt waits 0.5 s.
		if( StoreManager.instance != null && StoreManager.IsItemSelected )
		{
			//  Don't play the item bounce if the item is just a coin pack
			new MessageFridgeTapClear();

			//  When clearing before an interrupt, use delay to let button clear
			delay = 0.5f;
		}
		
		StartCoroutine( ExecuteBuyCoinsInterrupt( pt, coinCost, delay ) );
	}
	
	/// <summary>
	/// After the optional wait, a purchase type sets up the coins list, and the coin presentation
	/// is then either forced over the store when it is visible or requested normally.
	/// </summary>
	private IEnumerator ExecuteBuyCoinsInterrupt( DelayedPurchaseRequest.PurchaseType pt, int coinCost, float delay )
	{
		if( delay > 0 )
		{
			yield return new WaitForSeconds( delay );
		}
		
		if( pt != DelayedPurchaseRequest.PurchaseType.NONE && FreezerInputHandler.CurOrder != null )
		{
			FreezerBuyCoinsList bcl = FreezerInputHandler.CurOrder.GetList( FreezerBuyCoinsList.NAME ) as FreezerBuyCoinsList;
			bcl.DelayedRequestSetup( pt, coinCost );
		}
		
		//  If the Store is already showing, this is a special case of an Amazon Food Coins Special.
		//  Bring up the nurse, and ignore the list of available food the Store represents.
		if( StoreManager.isViewing )
		{
			FreezerInputHandler.CurOrder.AddAvailability( FreezerBuyCoinsList.NAME );
			FreezerInputHandler.OrderTo( FreezerBuyCoinsList.NAME );
			FridgeHintInput.HintListener.RequestOverride( StoreManager.BuyCoinsPreso );
		}
		else
		{
			FreezerInputHandler.CurOrder.AddAvailability( FreezerBuyCoinsList.NAME );
			FreezerInputHandler.OrderTo( FreezerBuyCoinsList.NAME );
			FridgeHintInput.HintListener.RequestTo( StoreManager.BuyCoinsPreso, SinkDir.SINK_RANDOM );
		}
	}
	
	// --
	// MESSAGE PROCESSING
	// --
	
	private void _PlayerGuess( MessagePlayerGuess msg )
	{
		PhraseObject pobj = PhraseObject.ActivePhrase;
		
		if( pobj != null )
			pobj.AddGuess( msg );
		
		// A wrong guess costs one persistent heart, clamped at zero, and queues a break-up of the
		// newest heart.
		if( !msg.Correct && !DisableDefeat )
		{
			int oldCount = mHeartCount;
			
			--mHeartCount;
			Asserts.Assert( mHeartCount >= 0 );
			
			mHeartCount = Mathf.Max( mHeartCount, 0 );
			
			if( mHeartCount <= 0 )
			{
				mNoHeartDisabled = true;
			}

			new MessagePersistentHeartsChanged( oldCount, mHeartCount );			
			BreakupLast();
		}
	}
	
	/// <summary>
	/// Resets the layout, clue power and counter and destroys all hearts; the persistent count is
	/// kept.
	/// </summary>
	private void _EndCurrentGame( MessageEndCurrentGame msg )
	{
		mNoHeartDisabled = false;
		mHeartPositioning = HeartPositioning.HEARTS_SPLIT;
		
		if( Clues )
			Clues.ForceUnshow();
		
		ResetCounter( true );
		ForceClearHearts();
		
		DisableDefeat = false;
	}
	
	/// <summary>
	/// Reads the hint's cost from its prefab; a missing prefab or notice counts as free.
	/// </summary>
	private int GetHintCost( HintType ht )
	{
		Transform tx = MagnetMaker.HintPrefab( ht );
		if( tx != null )
		{
			FreezerHintNotice hintInfo = tx.GetComponent<FreezerHintNotice>();
			if( hintInfo != null )
			{
				return hintInfo.Cost;
			}
		}
			
		return 0;
	}
	
	private void _PhraseSolved( MessagePhraseSolved msg )
	{
		GuessingAllowed = false;
	}
	
	private void _BounceCostHearts( MessageBounceCostHearts msg )
	{
		FallApartHeart lastHeart = LastUnremovedHeart();
		if( lastHeart != null )
		{
			Vector3 scale = lastHeart.HeartTx.localScale;
			
			// Punches the newest remaining heart by 1.1 times the bounce scale, larger than a
			// beat.
			iTween.PunchScale( lastHeart.gameObject,
					iTween.Hash( "amount", scale * ( instance.CostHeartBounceScale * 1.1f ), "time", instance.CostHeartBounceTime ) );
			
		}
	}
	
	private void _HeartPurchased( MessageHeartPurchased msg )
	{
		if( mNoHeartDisabled )
		{
			mNoHeartDisabled = false;
		}

		// Purchase adds one persistent heart, capped at MaxHearts, stops regeneration when full
		// and, during an incomplete phrase, queues a heart from the centre.
		mHeartCount += 1;
		mHeartCount = Mathf.Min( mHeartCount, MAX_HEARTS );
		ValidateHearts();
		
		new MessagePersistentHeartsChanged( mHeartCount-1, mHeartCount );
		
		if( FullPersistentHearts && HRegen )
			HRegen.StopRegen();
		
		PhraseObject po = PhraseObject.ActivePhrase;
		if( po != null && !po.IsComplete )
		{
			AddHeart( HeartEntrance.FROM_CENTER );
		}
	}
	
	private void _HeartRegenerated( MessageHeartRegenerated msg )
	{
		// Same as a purchase, but leaves the no-heart flag as it is.
		mHeartCount += 1;
		mHeartCount = Mathf.Min( mHeartCount, MAX_HEARTS );
		ValidateHearts();
		
		new MessagePersistentHeartsChanged( mHeartCount-1, mHeartCount );
		
		if( FullPersistentHearts && HRegen )
			HRegen.StopRegen();
		
		PhraseObject po = PhraseObject.ActivePhrase;
		if( po != null && !po.IsComplete )
		{
			AddHeart( HeartEntrance.FROM_CENTER );
		}
	}
	
	/// <summary>
	/// Counter update for a centre entrance happens here, mid animation, rather than in DoAdd.
	/// </summary>
	private void _HeartFromCenterAdded( MessageHeartFromCenterAdded msg )
	{
		Vector3 hpos = msg.Fah.EntranceTarget;
		
		ShootingStars ss = PlayAreaConstants.Stars;
		if( ss != null )
		{
			ss.FireCollision( hpos, hpos.y, 1, ss.InvisoHearts, 1.5f, false );
		}
		
		UpdateCountText( true, false );
	}
}
