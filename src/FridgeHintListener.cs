using UnityEngine;
using System.Collections;

/// <summary>
/// Manages the currently displayed hint.
/// </summary>
public class FridgeHintListener : MonoBehaviour 
{	
//////////////////////////////////////////////////////////////////////
// PROPERTIES
	/// <summary>
	/// The queue of requested operations.
	/// </summary>
    private InputHandlerOperationQueue<HintChangeRequest> mOpQueue;

	/// <summary>
	/// The active hint. (Not including "heads up" hint)
	/// </summary>
	protected RootHintPresentation mActiveHint; 

	/// <summary>
	/// The previous hint display.
	/// </summary>
	protected RootHintPresentation mPrevHint; 

	/// <summary>
	/// Represents the Hint that is awaiting prompt clearing before becoming active.
	/// </summary>
	protected RootHintPresentation mAwaitingHint;
	
	/// <summary>
	/// Represents a hint that should be brought in when all other hints are
	/// completed.  Usually this will have a HintTypeSelector.NONE.
	/// </summary>
	protected HintSpecifier mPendingHint = new HintSpecifier();

	/// <summary>
	/// If true then this will always show the prompt if there is no other hint active.
	/// </summary>
	public bool AutoPrompt = true;

	/// <summary>
	/// The direction of strummage when Next/Prev hint is called.
	/// </summary>
	protected SinkDir mSinkDir;

	/// <summary>
	/// Signed distance of the current bounce.
	/// </summary>
	private float mCurBounceDistance;

	/// <summary>
	/// True if completely blocking input to this class.
	/// </summary>
	private bool mSuspend;
	
	/// <summary>
	/// Heads up piece to show for detective, clue tickets, and storefront items.
	/// </summary>
	private TransitionInterfaceElement mHeadsUpPiece;

	/// <summary>
	/// True if the Detective hint/feedback levelObject is actively showing.
	/// </summary>
	private bool mDetectiveShowing;

	/// <summary>
	/// While this presentation is the active hint, the hint is not synced to the selected word.
	/// </summary>
	public RootHintPresentation OverridePresentation = null;

	/// <summary>
	/// Keep track of how long we've been waiting since the last action.
	/// Sometimes we must wait so that the fridge magnets do not collide with each 
	/// other in the air.
	/// </summary>
	protected float mBusyTime;
	
	/// <summary>
	/// We keep track of the movement mode of the transition in object.  When we 
	/// need to transit it out, we will always do so with this movement mode.
	/// </summary>
	protected SinkAnimation.MovementMode mTransitOutDir;

//////////////////////////////////////////////////////////////////////
// GETTERS
	public int OverridesInQueue
	{
		get 
		{
			int num = 0;
			foreach (HintChangeRequest r in mOpQueue.Queue)
			{
				if (r.IsOverride) num += 1;
			}
		
			return num;
		}
	}

	public HintType PendingHint
	{
		get { return mPendingHint.Type; }
	}
	
	public int PendingIndex
	{
		get { return mPendingHint.IndexOfType; }
	}
	
	/// <summary>
	/// Pull the switch on any pending hint and do nothing else.
	/// </summary>
	public void ClearPendingHint()
	{
		mPendingHint.Reset();
		// Resetting the pending hint also sends later next and prev transitions back to a random
		// direction.
		mSinkDir = SinkDir.SINK_RANDOM;
	}
	
	/// <summary>
	/// Sets a pending hint for the current word.
	/// </summary>
	public void SetPendingHint(HintType hType, int indexOfType, PhraseWord w, 
		HintType overrideHType = HintType.NONE)
	{
		mPendingHint.Type        = hType;
		mPendingHint.IndexOfType = indexOfType;
		mPendingHint.Word		 = w;
		mPendingHint.OverrideType = overrideHType;

		HintResult existing = PhraseWord.SelectedWord.Hints.GetExistingResult(mPendingHint.Type,
		                                                                      mPendingHint.IndexOfType);
		// Clearing abeyance on a result that already exists lets the pending check pick it up.
		if (existing != null)
			existing.ClearAbeyance();
	}

	/// <summary>
	/// True if there is a hint to do after this one.
	/// </summary>
	public bool IsWaiting
	{
		get { return mPendingHint.InUse; }
	}
	
	/// <summary>
	/// Empty out the operation queue.  Used when hint taps should be milked though.
	/// </summary>
	public void ClearOperationQueue()
	{
		mOpQueue.ClearQueue();
	}
	
	/// <summary>
	/// True if the operation queue is empty.
	/// </summary>
	public bool IsOperationQueueEmpty()
	{
		return mOpQueue.IsEmpty;
	}
	
	/// <summary>
	/// True if input should be inhibited.
	/// </summary>
	public bool Suspend
	{
		get     { return mSuspend; }
		set     { mSuspend = value; }
	}
	
	public TransitionInterfaceElement HeadsUpPiece
	{
		get { return mHeadsUpPiece; }
	}
	
	public bool HeadsUpShowing
	{
		get
		{
			if (mHeadsUpPiece == null) return false;
				
			// The heads-up piece counts as showing while it is idle or entering, but not while it
			// is leaving.
			return mHeadsUpPiece.gameObject.activeInHierarchy &&
				(mHeadsUpPiece.transitState == TransitionState.IDLE ||
				 mHeadsUpPiece.transitState == TransitionState.TRANSIT_IN); 
		}
	}

	public bool DetectiveShowing
	{
		get     { return mDetectiveShowing; }
		set     { mDetectiveShowing = value; }
	}


	/// <summary>
	/// Returns the fridge pres that is currently showing.
	/// NOTE: This gets set at the *start* of Transit In.
	/// </summary>
	public RootHintPresentation ActiveHint
	{
		get { return mActiveHint; }
		set { mActiveHint = value; }
	}

	private void PrintActiveHint()
	{
		if (mActiveHint == null) 
		{
			Debug.LogWarning( "NULL" );
			return;
		}

		Debug.LogWarning( mActiveHint.HType );
	}
	
	/// <summary>
	/// Returns the type of hint that is currently active.
	/// </summary>
	public HintType ActiveHintType
	{
		get { return (mActiveHint == null) ? HintType.NONE : mActiveHint.HType; }
	}

	/// <summary>
	/// Returns the index of the Hint of the active hint.
	/// </summary>
	public int ActiveHintIndexOfType
	{
		get 
		{
			if (mActiveHint == null) return -1;
			if (mActiveHint.OwnerWord == null) return -1;
			
			// The index comes from the owner word's results by matching presentation, and it is -1
			// when nothing matches.
			foreach (HintResult hr in mActiveHint.OwnerWord.Hints.Results)
			{
				if (hr.Presentation == mActiveHint)
					return hr.IndexOfType;
			}

			return -1;
		}
	}
	
	public bool DoNotShowMiniPrompt
	{
		get { return (mActiveHint == null) ? false : mActiveHint.DoNotShowMiniPrompt; }
	}

	public RootHintPresentation PrevHint
	{
		get { return mPrevHint; }
	}
	
	public RootHintPresentation AwaitingHint
	{
		get { return mAwaitingHint; }
	}
	
	/// <summary>
	/// Returns true if this is showing the prompt.
	/// </summary>
	public bool ShowingPrompt
	{
		get { return ActiveHintType == HintType.PROMPT; }
	}
	
	/// <summary>
	/// Returns true if anything is being shown.
	/// </summary>
	public bool ShowingHint
	{
		get { return mActiveHint != null; }
	}

	/// <summary>
	/// Clear all hints.  Call if you reset the value of IsWordSelected to false.
	/// </summary>
	public void ForceClearHints()
	{
		mActiveHint = null;
		mPrevHint = null;
		mAwaitingHint = null;
	}
	
	/// <summary>
	/// NOTE: busy tracking prevents a new hint from showing when it would collide with
	/// a current hint.  For example, strum cannot show if the current item is TRANSIT_OUTing.
	/// </summary>
	public bool isBusy
	{
		get
		{
			if (mBusyTime > 0) return true;
			
			if (mActiveHint != null && mActiveHint.isBusy)
				return true;

			// An inactive heads-up piece never holds the queue, even when it is marked as in
			// transition.
			if (mHeadsUpPiece != null && mHeadsUpPiece.inTransition &&
				mHeadsUpPiece.gameObject.activeInHierarchy) return true;
				
			return false;
		}
	}
	
	public void MarkBusy(float busyDuration)
	{
		// Taking the max means a short request never cuts off a longer busy period that is already
		// running.
		mBusyTime = Mathf.Max( mBusyTime, busyDuration );
	}
	
	protected PhraseWord ActiveWord
	{
		get { return PhraseWord.SelectedWord; }
	}

	
//////////////////////////////////////////////////////////////////////
// METHODS
	public void PrintOpQueue()
	{
		Debug.Log( mOpQueue.Queue.Count );
		
		foreach (HintChangeRequest r in mOpQueue.Queue)
		{
			Debug.Log( r.GetType() );	
		}
	}

	private void Awake()
	{
	    mOpQueue = new InputHandlerOperationQueue<HintChangeRequest>();	
		mPendingHint.Reset();
	}
		
	// Use this for initialization
	private void Start()
	{
		Messenger.Register(typeof(MessageWordSolved), this.gameObject);
	}
	
	// Update is called once per frame
	private void Update() 
	{
		// The countdown is clamped at zero, so isBusy sees a positive value only while time
		// actually remains.
		mBusyTime = Mathf.Max( mBusyTime - Time.deltaTime, 0 );
		
		// Are we performing an input command?
		if ( !isBusy && !Suspend ) 
		{
			if ( !mOpQueue.IsEmpty )
			{
				// "Peek" into the queue at the next HintChangeRequest.  
				// This is used only for the snapshot view and does not change the queue.
				HintChangeRequest front = mOpQueue.Front;
				// The message is built from the front request before it is dequeued, so listeners
				// see the request that is about to apply.
				new MessageHintPresentationChangeExam(front);	
				
				// Dequeue the next HintChangeRequest and apply it on this frame.
				HintChangeRequest req = mOpQueue.Dequeue();
				req.Apply(this);
			}
			else if ( mPendingHint.InUse ) 
			{
				// An in-progress result returns false without clearing anything, so the pending
				// hint is checked again on every idle frame until it succeeds, fails or
				// disappears.
				if ( IsPendingHintReady() )
				{
					Debug.Log (string.Format("Activating pending hint {0} ({1})",
					                         mPendingHint.Type, mPendingHint.IndexOfType));
					
					// Do not clear the pending hint here as that will destroy the value of mSinkDir.
					Prv_SetHintTo( mPendingHint.Type, mPendingHint.IndexOfType, SinkDir.SINK_RANDOM );
				}
			} 
			else if (OverridePresentation == null || OverridePresentation != mActiveHint) 
			{
				if (PhraseWord.SelectedWord != null)
				{
					// See if the pres for the active word has changed since we've last checked.
					PhraseWord activeWord = ActiveWord;

					if (mActiveHint != null)
					{
						// A hint with no owner word never counts as a word change.
						if (mActiveHint.OwnerWord != null && mActiveHint.OwnerWord != activeWord)
						{
							// Word has changed
							HintResult hr = activeWord.Hints.ActiveResult;

							if (hr != null)
							{
								RequestTo(hr.DisplayHType, hr.IndexOfType);
							}
							else if (AutoPrompt)
							{
								RequestTo(HintType.PROMPT, 0);
							}
						}
						// If this should not be the active hint, skip these checks.
						else if (activeWord.Hints.ActivePreso != mActiveHint && mActiveHint.SetToActiveHint)
						{
							Debug.Log ((mActiveHint == null ? "null" : mActiveHint.GetType().ToString()) + " => " +
								(activeWord.Hints.ActivePreso == null ? "null" : activeWord.Hints.ActivePreso.GetType().ToString()));

							// We waited until the end of a specific process to make this transition!	
							HintResult pres = activeWord.Hints.ActiveResult; 

							if (pres != null) 
							{
								RequestTo (pres.DisplayHType, pres.IndexOfType);
							} 
							else if (AutoPrompt) 
							{
								// the word hasn't changed, but at some point we should
								// regenerate the visuals.
								RequestTo (HintType.PROMPT, 0);
							}
						}
					}
					else if (activeWord.Hints.ActivePreso != null)
					{
						// If we had no hint before, but now have one, show it.
						if (AutoPrompt || activeWord.Hints.ActivePreso.HType != HintType.PROMPT)
						{
							// ActivePreso is non-null here, so the matching ActiveResult is used
							// without a null check.
							HintResult hr = activeWord.Hints.ActiveResult;
							RequestTo(hr.DisplayHType, hr.IndexOfType);
						}
					}
				} // if SelectedWord != null
			} // if OP.QueueIsEmpty
		} // isBusy
	}
	
	/// <summary>
	/// True if the pending hint is able to be shown.
	/// </summary>
	private bool IsPendingHintReady()
	{	
		if (PhraseWord.SelectedWord == null)
		{
			ClearPendingHint();
			return false;
		}
		
		// Get the result 
		HintResult result = PhraseWord.SelectedWord.Hints.GetExistingResult( mPendingHint.Type,
		                                                         				mPendingHint.IndexOfType );

		// If result is NULL, then this hint was never created
		if (result == null) 
		{
			ClearPendingHint();
			return false;
		}

		// If we failed to create this hint, we clear the hint and set no fridge items...
		if (result.Result == HintResult.ResultValue.FAILURE)
		{
			ErrorDialog.instance.ErrorString = string.Format(
				"Unable to create hint of type {0}",mPendingHint.Type);
			ClearPendingHint();
			return false;
		}
		
		// If we succeeded, this hint is ready so show it...
		if (result.Result == HintResult.ResultValue.SUCCESS)
		{
		    return true;
		}
		
		// If not initialized, do nothing...
		if (result.Result == HintResult.ResultValue.UNINITIALIZED)
		{
			ClearPendingHint();
			return false;
		}

		return false;
	}
	
	private void _WordSolved(MessageWordSolved msg)
	{
		if (mActiveHint == null) return;
		
		// Only when some magnet is actually shown does the active hint wait out the word-change
		// flip.
		bool seenMagnetActive = false;
		foreach (Transform mag in FridgeHintInput.MagnetParent)
		{
			if (mag.gameObject.activeSelf)
			{
				seenMagnetActive = true;
				break;
			}
		}			
		
		if (seenMagnetActive)
		{
			mActiveHint.MarkBusy( MagnetMaker.TextMagParams.ChangeWordFlipTime );
		}
	}

//////////////////////////////////////////////////////////////////////
// REQUESTS
	public void RequestTo(HintType hType, int indexOfType)
	{
		HRequest_RequestTo r = new HRequest_RequestTo(hType, indexOfType);
		mOpQueue.Enqueue(r);
	}

	/// <summary>
	/// Does this requested transition happen going NEXT or PREV?
	/// </summary>
	public void RequestTo(HintType hType, int indexOfType, SinkDir dir)
	{
		HRequest_RequestTo r = new HRequest_RequestTo(hType, indexOfType, dir);
		mOpQueue.Enqueue(r);
	}
			
	public void RequestTo(RootHintPresentation preso, SinkDir dir = SinkDir.SINK_RANDOM)
	{
		Hrequest_RequestSpecific r = new Hrequest_RequestSpecific(preso, dir);
		mOpQueue.Enqueue(r);
	}
	

	public void RequestOverride(RootHintPresentation hint)
	{
		HRequest_RequestOverride r = new HRequest_RequestOverride(hint, SinkDir.SINK_RANDOM);
		mOpQueue.Enqueue(r);
	}	
	
	public void RequestOverride(RootHintPresentation hint, SinkDir sink)
	{
		HRequest_RequestOverride r = new HRequest_RequestOverride(hint, sink);
		mOpQueue.Enqueue(r);
	}	
	
	public void ClearOverride()
	{
		OverridePresentation = null;
	}
	
	public void RequestNextHint()
	{
		HRequest_RequestNext r = new HRequest_RequestNext();
		mOpQueue.Enqueue(r);
	}
	
	public void RequestPrevHint()
	{
		HRequest_RequestPrev r = new HRequest_RequestPrev();
		mOpQueue.Enqueue(r);
	}
	
	public void RequestClear(bool clearPrompt = true)
	{
		HRequest_RequestClear r = new HRequest_RequestClear(clearPrompt);
		mOpQueue.Enqueue(r);
	}
	
	public void RequestClearLowPriority(bool clearPending)
	{
		HRequest_RequestClearLowPriority r = new HRequest_RequestClearLowPriority(clearPending);
		mOpQueue.Enqueue(r);
	}
	
	public void RequestClearAndSuspend(bool clearPending)
	{
		HRequest_RequestClearAndSuspend r = new HRequest_RequestClearAndSuspend(clearPending);
		mOpQueue.Enqueue(r);
	}

	public void RequestStorePurchaseIcon(PurchaseIcon icon)
	{
		HRequest_StoreItemSelected r = new HRequest_StoreItemSelected(icon);
		mOpQueue.Enqueue(r);
	}

	public void RequestStorePurchaseClear() 
	{
		HRequest_StoreItemCleared r = new HRequest_StoreItemCleared();
		mOpQueue.Enqueue(r);
	}

//////////////////////////////////////////////////////////////////////
// OPERATIONS
	public void Prv_NextHint()
	{
		DoNextPrevTransition(true);
	}
	
	public void Prv_PrevHint()
	{
		DoNextPrevTransition(false);
	}
	
	public void Prv_Clear(bool clearPending, bool clearPrompt = true)
	{
		if (clearPending) ClearPendingHint();
		
		if (!clearPrompt)
		{
			PromptBox pbox = PhraseObject.PBox;
			if (pbox != null)
			{
				pbox.MarkHeld();
			}
		}
		
		// A clear always leaves vertically and drops the active hint at once.
		TransitionOut(mActiveHint, SinkAnimation.MovementMode.VERTICAL, true);
	}

	/// <summary>
	/// Used when we want to know what the "other way" of transitioning OUT is.
	/// </summary>
	protected SinkAnimation.MovementMode SinkDirOppositeTransitOut
	{
		get 
		{
			if (mTransitOutDir == SinkAnimation.MovementMode.VERTICAL)
				return SinkAnimation.MovementMode.PLANAR;
			
			return SinkAnimation.MovementMode.VERTICAL;
		}
	}


	/// <summary>
	/// Transition to this hint preso
	/// </summary>
	public void Prv_SetHintTo( HintType hType, int indexOfType, 
		                       SinkDir dir = SinkDir.SINK_RANDOM )
	{
		PhraseWord activeWord = ActiveWord;
		ClearPendingHint();
		
		if (activeWord != null)
		{
			// Only do the transit if we are showing an actual result...
			// If we don't have any results, entire hint list transits out...
			HintResult result = activeWord.Hints.GetExistingResult(hType, indexOfType);
			if (result != null)
			{
				// If this hint is in progress that means that we need to wait for it to be
				// "solved" AND THEN transition to this hint.
				if (result.inProgress)
				{
					// DisplayHType is what gets shown later, and the result's own HType is kept as
					// the override type.
					mPendingHint.Type        = result.DisplayHType;
					mPendingHint.OverrideType = result.HType; // DisplayHType is ~ the same as HType, unless this is an override (imgsearch)
					mPendingHint.IndexOfType = result.IndexOfType;
					mPendingHint.Word		 = PhraseWord.SelectedWord;
					result.ClearAbeyance();
					
					// Clear the prompt IMMEDIATELY if they don't want it, just so we don't have
					// duplicate prompts...
					if (HintTypeUtils.ContainsPromptBox(mPendingHint.TypeToShow) && 
						HintTypeUtils.ContainsPromptBox(ActiveHintType))
					{
						PromptBox pbox = PhraseObject.PBox;
						if (pbox != null)
						{
							pbox.MarkHeld();
						}	
					}
				
					// Don't clear pending here, which would set mSinkDir to RANDOM.  We just need to
					// get rid of the current hint.
					RequestClearLowPriority(false);
					
					Debug.Log (string.Format("Waiting on pending hint {0} ({1}).  Clearing current.",
						                     mPendingHint.Type, mPendingHint.IndexOfType));
				}
				else if (result.Presentation != mActiveHint)
				{
					// Pick a direction that would give symmetry.  If we are going to 
					// randomly choose a direction, this lends some symmetry to our choice...
					SinkAnimation.MovementMode transitOut, transitIn;
					if (dir == SinkDir.SINK_CHOOSE || dir == SinkDir.SINK_RANDOM)
					{
						// In random mode the exit and entrance always use opposite modes, so the
						// old and new magnets do not move along the same path.
						bool vert = MathUtils.RandBool ? true : false;
						transitOut = vert ? 
							SinkAnimation.MovementMode.VERTICAL : 
							SinkAnimation.MovementMode.PLANAR;
						
						transitIn = vert ? 
							SinkAnimation.MovementMode.PLANAR : 
							SinkAnimation.MovementMode.VERTICAL;
						
						// If we have no previous hint, match the direction of the NEXT intro...
						if (mActiveHint == null)
						{
							// With nothing to move out, the entrance takes the mode opposite the
							// last recorded exit.
							transitIn = SinkDirOppositeTransitOut;
						}
					}
					else if (dir == SinkDir.SINK_PLANAR)
					{
						// SINK_PLANAR means the new hint comes in planar, so the old one leaves
						// vertically. Every other non-random value does the reverse.
						transitOut = SinkAnimation.MovementMode.VERTICAL;
						transitIn = SinkAnimation.MovementMode.PLANAR;
					}
					else
					{
						transitOut = SinkAnimation.MovementMode.PLANAR;
						transitIn = SinkAnimation.MovementMode.VERTICAL;
					}

					RootHintPresentation pres = result.Presentation;

					// hack which repoints the prompt to a no-hearts variant
					if (pres != null && pres.HType == HintType.PROMPT && !HeartManager.HasPersistentHearts)
						{ pres = StoreManager.NoHeartPreso; }

					// The hold check must run before TransitionOut, while the current hint still
					// owns the prompt box.
					CheckPromptHold(mActiveHint, pres);

					mAwaitingHint = pres;

					// Begin new hint now, but don't enter premature idle...
					TransitionOut(mActiveHint, transitOut, false);
					StartCoroutine( 
					    TransitionIn(
							pres,
					        transitIn,
					        PlayAreaConstants.FridgeProps.TransitionEntranceDelay) );

				} 
			}
			else
			{
				if (dir == SinkDir.SINK_CHOOSE || dir == SinkDir.SINK_RANDOM)
				{
					bool vert = MathUtils.RandBool ? true : false;
					
					TransitionOut(
						mActiveHint,			
						vert ? SinkAnimation.MovementMode.VERTICAL : 
							SinkAnimation.MovementMode.PLANAR,
						false);
				}
				else if (dir == SinkDir.SINK_PLANAR)
				{
					TransitionOut(
						mActiveHint,			
						SinkAnimation.MovementMode.VERTICAL,
						false);
				}
				else
				{
					TransitionOut(
						mActiveHint,			
						SinkAnimation.MovementMode.PLANAR,
						false);
				}
				
				// When the requested result does not exist, the current hint leaves and nothing
				// takes its place.
				SetActiveHint(null);
			}
		}
	}

	public void Prv_ShowPresentation(RootHintPresentation preso, SinkDir dir = SinkDir.SINK_RANDOM)
	{
		ClearPendingHint();
		
		if (preso != null) 
		{
			// Asking for the hint that is already showing does nothing, with no bounce and no
			// transition.
			if (preso == mActiveHint) return;
			
			// Pick a direction that would give symmetry.  If we are going to 
			// randomly choose a direction, this lends some symmetry to our choice...
			SinkAnimation.MovementMode transitOut, transitIn;
			if (dir == SinkDir.SINK_CHOOSE || dir == SinkDir.SINK_RANDOM)
			{
				bool vert = MathUtils.RandBool ? true : false;
				transitOut = vert ? 
					SinkAnimation.MovementMode.VERTICAL : 
					SinkAnimation.MovementMode.PLANAR;
				
				transitIn = vert ? 
					SinkAnimation.MovementMode.PLANAR : 
					SinkAnimation.MovementMode.VERTICAL;
				
				// If we have no previous hint, match the direction of the NEXT intro...
				if (mActiveHint == null)
				{
					transitIn = SinkDirOppositeTransitOut;
				}
			}
			else if (dir == SinkDir.SINK_PLANAR)
			{
				transitOut = SinkAnimation.MovementMode.VERTICAL;
				transitIn = SinkAnimation.MovementMode.PLANAR;
			}
			else
			{
				transitOut = SinkAnimation.MovementMode.PLANAR;
				transitIn = SinkAnimation.MovementMode.VERTICAL;
			}				
				
			CheckPromptHold(mActiveHint, preso);

			mAwaitingHint = preso;

			// Begin new hint now, but don't enter premature idle...
			TransitionOut(mActiveHint, transitOut, false);
			StartCoroutine( 
				TransitionIn(
					preso,
					transitIn,
					PlayAreaConstants.FridgeProps.TransitionEntranceDelay) );
		}
		else
		{
			if (dir == SinkDir.SINK_CHOOSE || dir == SinkDir.SINK_RANDOM)
			{
				bool vert = MathUtils.RandBool ? true : false;
				
				TransitionOut(
					mActiveHint,			
						vert ? SinkAnimation.MovementMode.VERTICAL : 
					SinkAnimation.MovementMode.PLANAR,
					false);
			}
			else if (dir == SinkDir.SINK_PLANAR)
			{
				TransitionOut(
					mActiveHint,			
					SinkAnimation.MovementMode.VERTICAL,
					false);
			}
			else
			{
				TransitionOut(
					mActiveHint,			
					SinkAnimation.MovementMode.PLANAR,
					false);
			}
			
			SetActiveHint(null);
		}
	}

//////////////////////////////////////////////////////////////////////
// USER ACTION

	/// <summary>
	/// Advance the hint forward or backward.
	/// </summary>
	protected void DoNextPrevTransition(bool isNext)
	{
		PhraseWord activeWord = ActiveWord;
		ClearPendingHint();
		
		bool doBounce = false;

		if (activeWord != null) 
		{
			HintResult result = isNext ? activeWord.Hints.NextResult : 
										 activeWord.Hints.PrevResult;
			
			// hack, if we are already showing the prompt, then get the first
			// NON prompt result...
			if (result != null && result.HType == HintType.PROMPT && mActiveHint != null &&
				mActiveHint.HType == HintType.PROMPT)
			{
				result = activeWord.Hints.GetFirstNonPromptResult();
			}

			// There is a hint to display...
			if (result != null) 
			{
				// If this hint is in progress that means that we need to wait for it to be
				// "solved" AND THEN transition to this hint.
				if (result.inProgress)
				{
					mPendingHint.Type        = result.DisplayHType;
					mPendingHint.OverrideType = result.HType; // DisplayHType is ~ the same as HType, unless this is an override (imgsearch)
					mPendingHint.IndexOfType = result.IndexOfType;
					result.ClearAbeyance();

					// A waited-on next hint will later enter planar, and a previous one vertical,
					// matching a normal next or prev swap.
					mSinkDir = ( isNext ? SinkDir.SINK_PLANAR : SinkDir.SINK_VERT);
					return;
				}
				else if (result.Presentation == mActiveHint)
				{
					// no change to hints, we just do a bounce...
					DoBounce( isNext ? SinkDir.SINK_PLANAR : SinkDir.SINK_VERT );
					return;
				}
				else if (result.inUse)
				{
					doBounce = true;

					// Transit assignment
					SinkAnimation.MovementMode transitOut, transitIn;
					transitOut = ( isNext ? SinkAnimation.MovementMode.VERTICAL : 
									 		SinkAnimation.MovementMode.PLANAR);
					transitIn =  ( isNext ? SinkAnimation.MovementMode.PLANAR : 
									 		SinkAnimation.MovementMode.VERTICAL);							 							 		

					// If we have no previous hint, match the direction of the NEXT intro...
					if (mActiveHint == null)
					{
						transitIn = SinkDirOppositeTransitOut;
					}
					
					// fairly hacky, but this is how we disable the prompt
					RootHintPresentation hintPreso = result.Presentation;
					if (hintPreso != null && hintPreso.HType == HintType.PROMPT && 
						!HeartManager.HasPersistentHearts)
					{
						hintPreso = StoreManager.NoHeartPreso;
					}
		
					CheckPromptHold(mActiveHint, hintPreso);
					
					mAwaitingHint = hintPreso;
					
					TransitionOut(mActiveHint, transitOut, false);
					StartCoroutine( 
						TransitionIn(			
							hintPreso,
							transitIn,
							PlayAreaConstants.FridgeProps.TransitionEntranceDelay) );
				}
			}// if (result != null)
		} // if activeWord != null

		// If we didn't actually transit out (nothing new), then bounce instead.
		if (!doBounce) DoBounce( isNext ? SinkDir.SINK_PLANAR : SinkDir.SINK_VERT );
	}

	private void DoBounce(SinkDir dir)
	{
		// Assign a random direction if they didn't tell you...
		if (dir == SinkDir.SINK_RANDOM)
		{
			dir = MathUtils.RandBool ? SinkDir.SINK_PLANAR : SinkDir.SINK_VERT;
		}
			
		// Assign the distance for the bounce...
		float dist = PlayAreaConstants.ShToWorld(MagnetMaker.Bounce.BounceDistanceSh);
		// A planar (next) bounce swings toward negative x and a vertical (prev) bounce toward
		// positive x, so the sign of the distance tells the user which way they tried to go.
		if (dir == SinkDir.SINK_PLANAR)
		{
			mCurBounceDistance = -dist;
		}
		else
		{
			mCurBounceDistance = dist;
		}

		if (MagnetMaker.Bounce.DoBounce)
		{
			iTween.ValueTo( FridgeHintInput.MagnetParent.gameObject, 
				            iTween.Hash( "from",  0f,
				    				     "to", (float)MagnetMaker.Bounce.NumBounces, 
				    				     "time", MagnetMaker.Bounce.BounceDuration,
				    					 "easetype", iTween.EaseType.linear,
				    					 "onupdate", "UpdateBounce", 
				    					 "onupdatetarget", this.gameObject,
				    					 "oncomplete", "CompleteBounce",
				    					 "oncompletetarget", this.gameObject) );
		
			if (mActiveHint != null)
			{
				// Keeping the active hint busy for the whole bounce stops the Update loop from
				// starting a new request while the magnets are still swinging.
				mActiveHint.MarkBusy(MagnetMaker.Bounce.BounceDuration);
			}
		}
	}	
	
	/// <summary>
	/// SinPd is the Sin(x * (s/B)), where S is the value we're at and B is
	/// how many bounces we want...
	/// </summary>
	private void UpdateBounce(float s)
	{
		// Each whole step of s is a quarter sine period, while the amplitude L shrinks linearly
		// from mCurBounceDistance to zero across NumBounces. With NumBounces = 4 and distance d: s
		// = 1 gives sin(PI/2) * 0.75d = 0.75d, s = 2 gives 0, s = 3 gives -0.25d, and s = 4 gives
		// 0.
		float SinPd = (Mathf.PI / 2) * s;
		float L = 
			Mathf.Lerp(mCurBounceDistance, 0, s / MagnetMaker.Bounce.NumBounces);
	
		float curX = Mathf.Sin(SinPd) * L;

		Vector3 parLocal = FridgeHintInput.MagnetParent.localPosition;
		FridgeHintInput.MagnetParent.localPosition = new Vector3(curX, parLocal.y, parLocal.z);
	}
	
	private void CompleteBounce()
	{
		Vector3 parLocal = FridgeHintInput.MagnetParent.localPosition;
		// Snap x back to exactly zero so no small offset from the last tween update stays on the
		// magnet parent.
		FridgeHintInput.MagnetParent.localPosition = new Vector3(0f, parLocal.y, parLocal.z);

	}



	/// <summary>
	/// Last call to setting the state to TRANSIT_OUT.
	/// </summary>
	private void TransitionOut(TransitionInterfaceElement tie, SinkAnimation.MovementMode dir)
	{
		if (tie == null) return;
		
		// The heads-up overload accepts only the current heads-up piece.
		Asserts.Assert(tie == HeadsUpPiece);

		tie.MoveMode = dir;
		tie.transitState = TransitionState.TRANSIT_OUT;
		
		// OK, not really happening yet, but we must treat this as if
		// it were right now for now.
		mDetectiveShowing = false;
	}
	
	/// <summary>
	/// Last call to setting the state to TRANSIT_IN.
	/// </summary>
	private IEnumerator TransitionIn(TransitionInterfaceElement tie, SinkAnimation.MovementMode dir, float entranceDelay)
	{
		if (tie == null) yield break;
		
		if (entranceDelay > 0)
		{
			yield return new WaitForSeconds(entranceDelay);	
		}

		tie.MoveMode = dir;
		tie.transitState = TransitionState.TRANSIT_IN; 
		
		// The heads-up piece is recorded only after the entrance delay, so HeadsUpShowing stays
		// false until then.
		mHeadsUpPiece = tie;
	}
	
	/// <summary>
	/// Last call to setting the state to TRANSIT_OUT.
	/// </summary>
	private void TransitionOut(RootHintPresentation hint, SinkAnimation.MovementMode dir, bool isClear)  
	{
		// Hide/Show...
		if (hint == null)
		{
			if (HeadsUpShowing)
			{
				TransitionOut( HeadsUpPiece, dir );
			}
		}
		else
		{
			Asserts.Assert(hint == mActiveHint);
			
			// Prior to doing this transition, mark it busy.  If something
			// tries to be transiting, then it means that the other call is
			// not marking busy before we request a transition.
			hint.MarkBusy(hint.TransitOutBusyTime);
				
			hint.MoveMode = dir;
			hint.transitState = TransitionState.TRANSIT_OUT;
		
			// The exit direction is recorded so SinkDirOppositeTransitOut can give a first
			// entrance the other movement mode.
			mTransitOutDir = dir;

			// We should always ensure a slight delay between operations so
			// that two hints do not become "subatomic" while colliding....
			MarkBusy(PlayAreaConstants.FridgeProps.TransitionEntranceDelay);

			// The actual sound will not be heard from this trigger, as the hint object
			// will be made deactivated when finished...
			if (hint.MoveMode == SinkAnimation.MovementMode.PLANAR && 
					hint.PlaySoundOnPlanarTransit)
			{
				AudioMixer.Play(hint.PlanarOutSoundName);
			}
			
			FridgeHintInput.Icons.ApplyTransitionOut(dir);
		}
		
		// Only a clear drops the active hint here. A swap leaves it set until TransitionIn
		// replaces it.
		if (isClear) SetActiveHint(null);
	}
	
	/// <summary>
	/// Last call to setting the state to TRANSIT_OUT.
	/// </summary>
	private IEnumerator TransitionOut(RootHintPresentation hint, SinkAnimation.MovementMode dir, 
	                                  float exitDelay, bool isClear)  
	{
		if (exitDelay > 0) 
		{
			yield return new WaitForSeconds(exitDelay);
		}
			
		TransitionOut(hint, dir, isClear);
	}

	/// <summary>
	/// Last call to setting the state to TRANSIT_IN.
	/// </summary>
	private IEnumerator TransitionIn(RootHintPresentation hint, SinkAnimation.MovementMode dir, float entranceDelay)
	{	
		// If nothing is active, the incoming hint becomes active before the entrance delay, so
		// ShowingHint and ActiveHint are already true at the start of Transit In. With an active
		// hint already shown, the swap happens only at the end of the coroutine.
		if (mActiveHint == null) SetActiveHint(hint);
		
		if (entranceDelay > 0)
		{
			yield return new WaitForSeconds(entranceDelay);	
		}
		
		if (hint != null) 
		{
			// Prior to doing this transition, mark it busy.  If something
			// tries to be transiting, then it means that the other call is
			// not marking busy before we request a transition.
			hint.MarkBusy(hint.TransitInBusyTime);
					
			// Set the dir...
				
			hint.MoveMode = dir;
			hint.transitState = TransitionState.TRANSIT_IN; 
			
			// The actual sound will not be heard from this trigger, as the hint object
			// will be made deactivated when finished....
			if (hint.MoveMode == SinkAnimation.MovementMode.PLANAR && 
					hint.PlaySoundOnPlanarTransit)
			{
				// The sound is scheduled to finish as the transit-in ends. For example, a
				// TransitInTime of 0.5 and a PlanarInSoundTime of 0.2 start it after 0.3 s, and a
				// sound longer than the transit starts at once because of the clamp at 0.
				float delay
					= FridgeFreezerInput.FridgeSink.TransitInTime;
				
				delay -= hint.PlanarInSoundTime;
				delay = Mathf.Max(delay,0);
				
				AudioMixer.Play(hint.PlanarInSoundName, delay);
			}
			// If this hint is for a hint result that has PlayErrorSound set to true,
			// play it now...
			if (hint.OwnerWord != null)
			{
				HintResult hr = hint.OwnerWord.Hints.AssociatedHintResult(hint);
				if (hr != null && hr.PlayErrorSound)
				{
					// The error sound plays a third of the way through the hint's transit-in busy
					// time.
					AudioMixer.Play("ActionDenied", hint.TransitInBusyTime * 0.333f);						
				}
			}

			if (hint.HType != HintType.PROMPT && hint.HType != HintType.NONE)
			{
				// Words with a clue override get the black-hat icon and laugh in place of the
				// normal icon. Prompt, NONE and image-search hints show no icon.
				if (hint.OwnerWord != null && hint.OwnerWord.HasClueOverride)
				{
					FridgeHintInput.Icons.ApplyTransitionIn(hint.OwnerWord, hint.DisplayHType, 
					                                        FridgeHintInput.Icons.BlackHatTexture, dir);	
					FridgeHintInput.Icons.ActivateBlackHatLaugh();
				}
				else if (hint.HType != HintType.WORD_IMAGE_SEARCH)
				{
					FridgeHintInput.Icons.ApplyTransitionIn(hint.OwnerWord, hint.DisplayHType, dir);
				}
			}
		}
		
		// This also runs when hint is null, which clears the active hint after the delay.
		SetActiveHint(hint);
	}
	
	protected void SetActiveHint(RootHintPresentation hint)
	{
		// Returning early on the same hint keeps the deactivated and activated callbacks from
		// firing twice, and it leaves mPrevHint pointing at the earlier hint.
		if (mActiveHint == hint) return;
    	
    	if (mActiveHint != null)
    	{
    	    mActiveHint.OnPresentationDeactivated();
    	}
    	
    	mPrevHint = mActiveHint;
    	// Once a hint has become active, nothing is still waiting for the prompt to clear.
    	mAwaitingHint = null;
    	
    	mActiveHint = hint;
    	
    	if (mActiveHint != null)
    	{
    	    mActiveHint.OnPresentationActivated();
    	}
	}
	
	/// <summary>
	/// Tell the world that if we are going from a hint with the prompt to a hint
	/// that still needs the prompt (and the prompt box is showing when we create the
	/// transit agent), that we need to "hold" the prompt...
	/// </summary>
	private void CheckPromptHold(RootHintPresentation curHint, RootHintPresentation nextHint)
	{
		// There is no hold if either side is missing, because the prompt box then really leaves or
		// arrives.
		if (curHint == null || nextHint == null) return;
		
		PromptBox pbox = PhraseObject.PBox;
		if (curHint.ContainsElement(pbox) && nextHint.ContainsElement(pbox))
		{
			pbox.MarkHeld();
		}
	}

}
