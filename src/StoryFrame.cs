/*
 * Shows story images on two alternating panels and turns between them, while routing touch
 * gestures over the frame to whatever object lies under the finger. SetupFrame must run first: it
 * stores the viewer, sizes the collider, and creates both panels from the viewer's FrameRect, so
 * the panel accessors fail before it. ToStoryFrame loads an image into whichever panel is hidden
 * and slides it in, and the active index then flips between 0 and 1. Horizontal swipes ask
 * ChapterManager to change resource. A pending tap is performed in Update only if no swipe was
 * handled since the previous Update.
 */
#define _DEBUG

using UnityEngine;
using System;
using System.Collections;

public class StoryFrame : SwipeableInputHandler, FingerHoldNotifier
{
	/// <summary>
	/// Set by CalculatePanelSize: the largest AspectRatio-shaped rect that fits the frame, centred
	/// in it.
	/// </summary>
	protected Rect mPanelRect;

	public float AspectRatio = 1.4f;
	public iTween.EaseType PanelInEase = iTween.EaseType.easeOutQuad;
	public iTween.EaseType PanelOutEase;
	public iTween.EaseType PanelPuzzleEase = iTween.EaseType.easeInOutQuad;

	public Rect PanelRect { get { return mPanelRect; } }
	
	public float AreaLeft { get { return FrameDimensions.xMin; } }
	public float AreaRight { get { return FrameDimensions.xMax; } }
	/// <summary>
	/// Top is the larger y of FrameDimensions and Bottom the smaller.
	/// </summary>
	public float AreaTop { get { return FrameDimensions.yMax; } }
	public float AreaBottom { get { return FrameDimensions.yMin; } }
	
	public float AreaWidth { get { return FrameDimensions.xMax - FrameDimensions.xMin; } }
	public float AreaHeight { get { return FrameDimensions.yMax - FrameDimensions.yMin; } }
	
	/// <summary>
	/// HandleDragHeld multiplies this by HoldTimeBeforeNotify to set the elapsed hold time when the
	/// finger moves onto a different object.
	/// </summary>
	public float DragHeldNextNotifyTimeCoeff;

	/// <summary>
	/// Set only when the picked object accepts BeginHold. It suppresses the tap on finger up and
	/// gates EndHold in NotifyHoldEnd.
	/// </summary>
	private bool mHeldNotified;

	protected StoryViewer Parent;
	public StoryViewer Viewer { get { return Parent; } }	
	
	/// <summary>
	/// With two panels only 0 and 1 are valid. XOR with 1 flips 0 to 1 and 1 to 0, which is how
	/// RotateActivePanel and NextPanel pick the other panel.
	/// </summary>
	private int mActivePanel;
	private StoryPanel[] mPanels;
	public int ActivePanel { get { return mActivePanel; } set { mActivePanel = value; } }
	public int RotateActivePanel() { mActivePanel ^= 1; return mActivePanel; }
	
	public StoryPanel CurPanel { get { return mPanels[mActivePanel]; } }
	
	public StoryPanel NextPanel { get { return mPanels[mActivePanel^1]; } }
	
	public void ResetAllResourceIndices() {
		for (int a=0; a<mPanels.Length; a++) {
			mPanels[a].ResetResourceIndex();
		}
	}
	
	public void DeactivateAllPanels() {
		for (int a=0; a<mPanels.Length; a++) {
			mPanels[a].gameObject.SetActive(false);
		}
	}
	
	public StoryPanel PuzzlePanel { get { 
		// Returns the first panel flagged isNearPuzzle, or null if neither is.
		foreach (StoryPanel a in mPanels) if (a.isNearPuzzle) return a;
		return null;
	} }
		
	// SETUP
		
	public void SetupFrame(StoryViewer parent) {
		// Parent must be set first, because SetupCollider and SetupPanels both read
		// Parent.FrameRect.
		Parent = parent;
		SetupCollider();
		SetupPanels();
	}
	
	public BoxCollider FrameCollider;
	public Rect FrameDimensions;
	
	public void SetupCollider() {
		Rect aFrameRect = Parent.FrameRect;
		// The frame rect's x/y map to world x/z on the y = 0 plane.
		transform.position = new Vector3(aFrameRect.center.x, 0f, aFrameRect.center.y);
		// The collider is centred, so the ShToWorld(25) added to width and height pads each side
		// by half of it. Its depth is twice MagnetDepth.
		FrameCollider.size = new Vector3(aFrameRect.width + PlayAreaConstants.ShToWorld(25f), PlayAreaConstants.instance.MagnetDepth * 2f, aFrameRect.height + PlayAreaConstants.ShToWorld(25f));
	}
	
	private void CalculatePanelSize() {
		Rect aBounds = Parent.FrameRect;
		// The panel height is limited by the frame width divided by AspectRatio and by the frame
		// height minus a margin. For example, a 14 × 8 frame with AspectRatio 1.4 and a 0.5 margin
		// gives min(10, 7.5) = 7.5, so the panel is 10.5 × 7.5. "top" is really the rect's minimum
		// y.
		float width1 = aBounds.width / AspectRatio;
		float height1 = aBounds.height - PlayAreaConstants.ShToWorld(1.5f);
		float fittedHeight = Mathf.Min(width1, height1);
		float width2 = fittedHeight * AspectRatio;
		float height2 = fittedHeight;
		float left = aBounds.center.x - width2 * 0.5f;
		float top = aBounds.center.y - height2 * 0.5f;
		mPanelRect = new Rect(left, top, width2, height2);
	}
	
	public void SetupPanels() {
		CalculatePanelSize();
		CreateStoryPanels();
		// The panel's centre plus half the play-area width. It is passed to SetupCheckbox together
		// with the panel's right edge.
		float bumpedRight = mPanelRect.center.x + PlayAreaConstants.playAreaWidth * 0.5f;
		ChapterManager.Viewer.SetupCheckbox(mPanelRect.xMax, bumpedRight);
	}
	
	public void EnableFrame() {
		FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES);
	}
	
	public void DisableFrame() {
		FridgeFreezerInput.RemoveInteractivity(this);
	}
	
	public void OnPanelArrival(StoryPanel p) {}
	public void OnPanelDeparture(StoryPanel p) {}
	
	// TO PANELS
	
	public bool isBusy { get {
		// True while either panel is busy; the turn methods check this so a new turn cannot start
		// during a transition.
		foreach (StoryPanel p in mPanels) {
			if (p.isBusy) return true;
		}
		return false;
	} }
	
	public void ToFirstPanel() {
		Asserts.Assert(!isBusy);
		CurPanel.TransitInFlat(SinkDir.SINK_LEFT);
	}
	
	public void ToStoryFrame(int resourceIndex) {
		// When resources or the indexed resource are missing, the error is logged and the frame
		// still advances via ToNextPanel.
		if (ChapterManager.Resources == null) { Debug.LogError("No Chapter resources!"); ToNextPanel(); return; }
		
		ChapterResources.StoryResource resource = ChapterManager.Resources.ResourceAt(resourceIndex);
		if (resource == null) { Debug.LogError("No Chapter resource at "+resourceIndex); ToNextPanel(); return; }

		// If the active panel is showing, load into the other panel; skip if the target is already shown.
		StoryPanel targetPanel;
		// If a page is already showing, the new image goes into the hidden panel. If none is
		// showing yet, it goes into the current panel, which is then brought in with ToFirstPanel.
		if (CurPanel.gameObject.activeInHierarchy) targetPanel = NextPanel;
		else targetPanel = CurPanel;
		
		// Avoids turning to the page that is already displayed, which would replay the sound and
		// transition.
		if ((targetPanel != CurPanel) && (CurPanel.ResourceIndex == resourceIndex)) return;

		// Turn page!
		AudioMixer.Play("PageTurn");
		AudioMixer.instance.PlayBackgroundTrack("Drums", true);
		
		// End-of-chapter panels set the butterfly spawner to off-screen; all other panels
		// construct a MessageKillButterflies instead.
		if (ChapterManager.Resources.IsEndOfChapterPanel) 
			PlayAreaConstants.Butterflies.Spawn = ButterflySpawner.SpawnType.OFF_SCREEN;
		else new MessageKillButterflies();
		
		// A preassigned texture is used with flag false. Otherwise the image is loaded from
		// Resources at "<chapter name>/<asset name>" and passed with true. If that load fails, the
		// error is logged (and shown in the dialog outside the editor), and SetImage still
		// receives null.
		if (resource.StoryPanel != null) {
			targetPanel.SetImage(resource.StoryPanel, false);
		} else {
			// Load image resource
			string storytexpath = ChapterManager.CurChapter.chptr_name + "/" + resource.AssetName;
			Texture2D texture = Resources.Load(storytexpath, typeof(Texture2D)) as Texture2D;
			if (texture==null) {
				Debug.LogError(string.Format("Unable to load resource \"{0}\"", storytexpath));
				if (!Application.isEditor) ErrorDialog.instance.ErrorString = string.Format("Unable to load resource \"{0}\"", storytexpath);
			}
			targetPanel.SetImage(texture, true);
		}
		
		// Set to index
		targetPanel.ResourceIndex = resourceIndex;
		
		Asserts.Assert(resource.IsStory);
		
		// Direction follows the index order. For example, current 3 and target 5 turns forward; a
		// target lower than the current index turns back.
		if (targetPanel == CurPanel) {
			ToFirstPanel();
		} else if (CurPanel.ResourceIndex < resourceIndex) ToNextPanel();
		else ToPrevPanel();
		Parent.UpdateArrows();
	}
	
	public void ToNextPanel() {
		if (isBusy) return;
		if (CurPanel.gameObject.activeInHierarchy) {
			// Both panels sink left, then the index rotates so CurPanel names the incoming panel.
			// With nothing shown yet, only the current panel is brought in.
			CurPanel.TransitOutFlat(SinkDir.SINK_LEFT);
			NextPanel.TransitInFlat(SinkDir.SINK_LEFT);
			RotateActivePanel();
		} else {
			ToFirstPanel();
		}
	}
	
	public void ToPrevPanel() {
		if (isBusy) return;
		if (CurPanel.gameObject.activeInHierarchy) {
			// Mirrors ToNextPanel with rightward sinking. With nothing shown there is no previous
			// page, so a warning is logged.
			CurPanel.TransitOutFlat(SinkDir.SINK_RIGHT);
			NextPanel.TransitInFlat(SinkDir.SINK_RIGHT);
			RotateActivePanel();
		} else {
			Debug.LogWarning("No previous");
		}
	}
	
	public void PrepareInitialStoryPanel(PlayerData PData) {
		// This method gets called when momentarily turning to the previous possible story panel in gameplay.
		// Note that the story index will probably (and must) be a story panel that is already passed in the story.
		
		// Start when player data exists, and chapter is set
		if (PData == null || PData.ZProgress == null || PData.PProgress == null) return;
		// Each missing prerequisite (player data, chapter, container, prompt presentation, or a
		// valid story resource) makes the method log and return without changing any panel.
		if (ChapterManager.CurChapter == null) { Debug.LogWarning("No current chapter"); return; }
		
		// Get Current Chapter and accompanying ChapterResources
		ChapterContainer cc = ChapterManager.instance.GetChapter(ChapterManager.CurChapter.chptr_name);
		if (cc==null) { Debug.LogError("No cc"); return; }
		int prevIndex = cc.Resources.PrevStoryIndex;
		// PrevStoryIndex is checked against the Register bounds before it is used as an index.
		if (prevIndex<0 || prevIndex>=cc.Resources.Register.Length) { Debug.LogWarning("Illegal prev story index "+prevIndex); return; }
		
		PromptPresentation promptPreso = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		if (promptPreso==null) { Debug.LogError("No prompt presentation"); return; }
		
		// Turn (immediately) to the previous story panel
		ChapterResources.StoryResource resource = cc.Resources.Register[prevIndex];
		if (!resource.IsStory) { Debug.LogError("Not story resource"); return; }
		
		// Loads the previous story image into the current panel without a transition, using the
		// same image path and fallback as ToStoryFrame.
		StoryPanel targetPanel = CurPanel;;
		if (resource.StoryPanel != null) {
			targetPanel.SetImage(resource.StoryPanel, false);
		} else {
			// Load image resource
			string storytexpath = ChapterManager.CurChapter.chptr_name + "/" + resource.AssetName;
			Texture2D texture = Resources.Load(storytexpath, typeof(Texture2D)) as Texture2D;
			if (texture==null) {
				Debug.LogError(string.Format("Unable to load resource \"{0}\"", storytexpath));
				if (!Application.isEditor) ErrorDialog.instance.ErrorString = string.Format("Unable to load resource \"{0}\"", storytexpath);
			}
			targetPanel.SetImage(texture, true);
		}
		targetPanel.ResourceIndex = prevIndex;
		
		// Attaches to the active prompt's presentation at once and makes the panel interactive.
		targetPanel.ImmediateAttachToPromptPresentation(promptPreso);
		targetPanel.EnablePanelInteractivity();
		
		// Play sound if any is attached
		float startDelay = FridgeFreezerInput.FridgeSink.TransitInTime;
		startDelay -= promptPreso.PlanarInSoundTime;
		startDelay = Mathf.Max(startDelay, 0f);
		AudioMixer.Play(promptPreso.PlanarInSoundName, startDelay);
	}
	
	// Activate (on creation)
	
	private void CreateStoryPanels() {
			
		// Create
		Vector2 size = new Vector2(mPanelRect.width, mPanelRect.height);
		// Both magnets are parented under ChapterManager. Their order becomes mPanels[0] and
		// mPanels[1], matching the 0/1 active index.
		MagnetController[] magnets = new MagnetController[2] {
			MagnetMaker.MakeUniqueImage(size, "Panel1", ChapterManager.instance.transform, true),
			MagnetMaker.MakeUniqueImage(size, "Panel2", ChapterManager.instance.transform, true),
		};
		mPanels = new StoryPanel[2];
			
		// Attach a HintImageMagnet to each magnet controller
		for (int a=0; a<magnets.Length; a++) {
			MagnetController controller = magnets[a];
			GameObject holder = controller.gameObject;
			
			// Each panel gets a HintImageMagnet wired to the magnet behaviour, with its sink set
			// up and arrive/depart sound names assigned.
			HintImageMagnet storyppanelController = holder.AddComponent<HintImageMagnet>();
			storyppanelController.Magnet = controller.Behavior;
			storyppanelController.PubSetupSink();
			storyppanelController.OverInSoundName = "PromptArrive";
			storyppanelController.OverOutSoundName = "PromptDepart";
				
			// Disable texture (set later)
			holder.GetComponent<MeshRenderer>().enabled = false;
			
			// Destroy preset children
			Transform child = holder.transform;
			// Removes every child the magnet was built with. Unity defers Destroy to the end of
			// the frame, so iterating the transform while destroying is allowed.
			foreach (Transform tgc in child) { UnityEngine.Object.Destroy(tgc.gameObject); }
		
			// Add StoryPanel component
			StoryPanel sp = holder.AddComponent<StoryPanel>();
			mPanels[a] = sp;
			sp.CompleteSetup(this);
			
			// Deactivate story panel
			sp.gameObject.SetActive(false);
	
		}

		// Raised only after both panels exist and are set up.
		new MessageStoryPanelsCreated(this);
	}
	
	// UNITY STATES
	
	protected override void Awake() {
		// Setup BoxCollider
		if (FrameCollider == null) FrameCollider = base.collider as BoxCollider;
		Asserts.Assert(FrameCollider != null);
		
		base.Awake();
	}
	
	void Start() {
		// Copies swipe tuning from the freezer list parameters. Minimum swipe distances are
		// converted from screen-height units to pixels. DragDeltas is created here.
		FreezerPrefabs.FreezerListParams listParams = MagnetMaker.Freezer._List;
		SwipeCheckQueueSize = listParams.SwipeCheckQueueSize;
		SwipeCheckQueueSamples = listParams.SwipeCheckQueueSamples;
		HorizontalSwipeCheckVelocityMagnitude = listParams.HorizontalSwipeCheckVelocityMagnitude;
		VerticalSwipeCheckVelocityMagnitude = listParams.VerticalSwipeCheckVelocityMagnitude;
		SwipeCheckVelocityMag = new Vector2(HorizontalSwipeCheckVelocityMagnitude, VerticalSwipeCheckVelocityMagnitude);
		MinSwipeCumulativeDistancePx = new Vector2(
			PlayAreaConstants.ScreenHeightToPx(listParams.HorizontalSwipeMinDistanceSh),
			PlayAreaConstants.ScreenHeightToPx(listParams.VerticalSwipeMinDistanceSh)
			);	
		SwipeCheck_MinTimeSecs = listParams.SwipeCheck_MinTimeSecs;
		DragDistanceKeepTime = listParams.DragDistanceKeepTime;
		DragDeltas = new System.Collections.Generic.List<SwipeableInputHandler.DragSample>();
	}
	
	/// <summary>
	/// Per-frame flags that input handlers set and Update clears.
	/// </summary>
	protected bool mSwipeReceived;
	protected bool mDragReceived;

	void Update() {

		// Determine if this frame has received essential updates for queuing, drags, etc.
		
		if (!mDragReceived && IsDragBegun) {
			QueueSample(Vector2.zero);
		}
		mDragReceived = false;
		
		// Manage tapping
		
		if (mToTap != null) {
			// A swipe handled this frame cancels the pending tap.
			if (!mSwipeReceived) {
				mToTap.Tap(this);
			}
			mToTap = null;
		}
		mSwipeReceived = false;
		
		// Handle hold checks
		
		if (mFingerDownPicked != null) UpdateHoldCheck();
	}
	
	/// <summary>
	/// Waits for end of frame, then logs each area edge beside the matching FridgeSize edge.
	/// </summary>
	private IEnumerator DoAreaPrint() {
		yield return new WaitForEndOfFrame();
		Debug.Log("TOP: " + AreaTop + " " + PlayAreaConstants.FridgeSize.Top);
		Debug.Log("BOT: " + AreaBottom + " " + PlayAreaConstants.FridgeSize.Bottom);
		Debug.Log("LFT: " + AreaLeft + " " + PlayAreaConstants.FridgeSize.Left);
		Debug.Log("RGT: " + AreaRight + " " + PlayAreaConstants.FridgeSize.Right);
	}
	
	// INPUT
	
	private bool mInputEnabled = true;
	
	public void DisableInput() { mInputEnabled = false; }
	public void EnableInput() { mInputEnabled = true; }
	public bool inputEnabled { get { return mInputEnabled; } 
		// The setter calls EnableInput or DisableInput only when the value actually changes.
		set { if (value != mInputEnabled) { if (value) EnableInput(); else DisableInput(); } }
	}
		
	void OnEnable() {
		// Clears gesture state so a re-enabled frame starts fresh.
		ResetGestures();
	}
	
	private void ResetGestures() {
		ResetInput();
		
		SwipeFingerDownStartTime = 0f;
		// Unity calls OnEnable before Start, so DragDeltas can still be null on the first reset.
		if (DragDeltas != null) DragDeltas.Clear();
		mSwipeReceived = false;
		mHeldNotified = false;
	}
	
	public override bool ReceiveFingerDown(int fingerIndex, Vector2 fingerPos) {
		// Declines the finger when input is off. Otherwise it picks the object under the finger
		// and records the positions and start time.
		if (!inputEnabled) return false;
		
		mFingerDownPicked = PickClickableObject(fingerPos);
		mDragCurPos = mFingerDownPos = fingerPos;
		
		SwipeFingerDownStartTime = Time.time;
		
		ResetDragDistances();
		
		return true;
	}
	
	public override void ReceiveFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		if (!inputEnabled) return;
		
		// Handle final drag
		if (mDragCurPos != BasicInputHandler.INVALID_DRAG_START) {
			// Adds the last stretch, from the last move position to the release point, to the
			// cumulative drag.
			UpdateCumulativeDrags(fingerPos - mDragCurPos);
		}
		
		// Handle tap
		if (!mHeldNotified && ShouldTapCheck(fingerPos)) {
			// No tap is checked when a hold was already notified for this touch.
			FingerUpTapCheck(mFingerDownPicked as FingerHoldable);
		}
		
		// Send gestures to magnet
		if (mFingerDownPicked && mFingerDownPicked != this) {
			mFingerDownPicked.ReceiveDragEnd(fingerIndex, fingerPos);
		}
		
		// Handle hold
		NotifyHoldEnd(false);
		
		mFingerDownPicked = null;
		mDragCurPos = BasicInputHandler.INVALID_DRAG_START;
	}
	
	public override bool ReceiveDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
		if (!inputEnabled) return false;
		
		// Handle drag
		mDragStartPos = startPos;
		DragDeltas.Clear();
		
		// Send gestures to magnet
		if (mFingerDownPicked && mFingerDownPicked != this) {
			mFingerDownPicked.ReceiveDragBegin(fingerIndex, fingerPos, startPos);
		}
		
		// The displacement from the start position is applied as the first move, which also
		// forwards it to the picked object.
		ReceiveDragMove(fingerIndex, fingerPos, fingerPos - startPos);
		
		QueueSample(fingerPos - startPos);
		
		return true;
	}
	
	public override void ReceiveDragEnd(int fingerIndex, Vector2 fingerPos) {
		if (!inputEnabled) return;
		
		// A drag can end only after ReceiveDragBegin has stored a start position.
		Asserts.Assert(mDragStartPos != BasicInputHandler.INVALID_DRAG_START);
		
		// Send gestures to magnet
		if (mFingerDownPicked && mFingerDownPicked != this) {
			mFingerDownPicked.ReceiveDragEnd(fingerIndex, fingerPos);
		}
		
		mDragStartPos = BasicInputHandler.INVALID_DRAG_START;
	}
	
	public override void ReceiveDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		if (!inputEnabled) return;
		
		Asserts.Assert(mDragStartPos != BasicInputHandler.INVALID_DRAG_START);
		
		// Handle drag
		mDragCurPos = fingerPos;
		UpdateCumulativeDrags(delta);
		QueueSample(delta);
		// Tells Update a real sample arrived this frame, so no zero sample is queued.
		mDragReceived = true;
		
		// Send gestures to held magnet
		if (mFingerDownPicked && mFingerDownPicked != this) {
			mFingerDownPicked.ReceiveDragMove(fingerIndex, fingerPos, delta);
		}
	}
	
	public override void ReceiveSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		if (direction == FingerGestures.SwipeDirection.Left
		    || direction == FingerGestures.SwipeDirection.Right) {
			// Velocity is signed: right is positive and left is negative. The handler's result is
			// stored to cancel this frame's tap.
			mSwipeReceived = HandleSwipeLeftRight(fingerIndex, startPos, 
				direction, 
				direction == FingerGestures.SwipeDirection.Right ? velocity : -velocity
				);
		}
	}
	
	// Gesture Handlers
	
	private void HandleDragDragging(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		GestureReceiver obj = PickClickableObject(fingerPos);
		// Moving onto a different object switches the pick and restarts the hold time from zero.
		if (obj != mFingerDownPicked) {
			mFingerDownPicked = obj;
			mHeldElapsed = 0f;
		}
		QueueSample(delta);
	}
	
	private void HandleDragHeld(int fingerIndex, Vector2 fingerPos, Vector2 delta) {
		GestureReceiver obj = PickClickableObject(fingerPos);
		if (obj != mFingerDownPicked) {
			NotifyHoldEnd(true);
			mFingerDownPicked = obj;
			// Unlike HandleDragDragging, this ends the current hold first. Elapsed time then
			// starts partly filled, for example 0.5 × 0.6 = 0.3.
			mHeldElapsed = FridgeFreezerInput.HoldTimeBeforeNotify * DragHeldNextNotifyTimeCoeff;
		}
	}
	
	protected bool HandleSwipeLeftRight(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		if (SwipeEligible(0)) {
			// Velocity is converted from pixels to world units. A left swipe goes to the next
			// resource, and a right swipe goes to the previous story resource.
			float scroll = SelectVelocity(0, velocity);
			scroll = PlayAreaConstants.PxHeightToWorld(scroll);
			CallSwipeHandlers(fingerIndex, startPos, direction, scroll);
			if (direction == FingerGestures.SwipeDirection.Left) ChapterManager.instance.ToNextResource();
			else ChapterManager.instance.ToPrevStoryResource();
			return true;
		}
		return false;
	}

	public void OnHoldComplete(object param) {
		// Called when a hold completes; clears all gesture state.
		ResetGestures();
	}
	
	protected override void NotifyHoldBegin() {
		if (mFingerDownPicked != null) {
			FingerHoldable magnetPicked = mFingerDownPicked as FingerHoldable;
			if (magnetPicked != null) {
				// The hold counts as notified only if the holdable accepts it.
				if (magnetPicked.BeginHold(this)) mHeldNotified = true;
			}
		}
	}
	
	/// <param name="fingerDown"> CAN BE HERE AS A MAGIC WAND TO FORCE DISABLE HOLD TOOLTIP FOR NON-SWIPES. </param>
	protected override void NotifyHoldEnd(bool fingerDown) {
		// If a holdable received the hold, it gets EndHold. Otherwise, when the finger was lifted,
		// a word is selected, and the layout is on board and idle, the selected word is notified
		// of the area selection. The hold state is cleared in every case.
		bool heldObjectTookHoldEnd = false;
		if (mFingerDownPicked != null && mHeldNotified) {
			FingerHoldable magnetPicked = mFingerDownPicked as FingerHoldable;
			if (magnetPicked != null) {
				magnetPicked.EndHold(this, fingerDown);
				heldObjectTookHoldEnd = true;
			}
		}
		
		if (MagnetMaker.instance != null) {
			FridgePhraseLayout layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
			
			if (!fingerDown && !heldObjectTookHoldEnd
			    && FridgePhraseWord.CurrentlySelected != null
			    && layout.OnBoard && !layout.isBusy) {
				
				FridgePhraseWord.CurrentlySelected.NotifyAreaSelection();
			}
		}
		
		mFingerDownPicked = null;
		mHeldElapsed = 0f;
		mHeldNotified = false;
	}
}
