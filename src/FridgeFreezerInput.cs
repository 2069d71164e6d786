/*
 * A singleton component that turns recognizer events into calls on scene objects. It subscribes to
 * two tap, two swipe, drag, pinch and finger up/down recognizers on its own object. For each event
 * it raycasts from the main camera, limited to the layers that gesture may reach, and forwards the
 * event to the GestureReceiver it hits. A receiver that accepts a finger down, drag begin or pinch
 * begin is remembered, and later move and end events go to it directly. Objects are sorted by
 * paired layers and tags; while any object sits on the override layer, picking finds only override
 * objects. Two-finger swipes select debug actions, and the class also holds tuning values and
 * clears or restores fridge gameplay around a hint override.
 */
#define _DEBUG

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using static FridgeHintInput;
using static MagnetMaker.FridgePhrase;

/// <summary>
/// Handles some static logic for the fingergestures script
/// </summary>
public class FridgeFreezerInput : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later copies destroy their own GameObject. Every static accessor
	/// below dereferences it, so none of them work before that Awake has run.
	/// </summary>
	public static FridgeFreezerInput instance;

	// Listeners, set in first awake
	protected TapRecognizer TapScript;
	/// <summary>
	/// GatherScripts fills this with whichever TapRecognizer does not have RequiredFingerCount 1.
	/// If both have 1, it is the second component found.
	/// </summary>
	protected TapRecognizer DoubleTapScript;
	protected DragRecognizer DragScript;
	protected SwipeRecognizer SwipeScript;
	protected PinchRecognizer PinchScript;
	protected FingerDownDetector FingerDown;
	protected FingerUpDetector FingerUp;
	/// <summary>
	/// Chosen the same way as DoubleTapScript, from the two SwipeRecognizers. Its swipes drive only
	/// the special-gesture counting, never a GestureReceiver.
	/// </summary>
	protected SwipeRecognizer TwoFingeredSwipe;
	
	// Fallback layers for all FridgeFreezerInput settings
	public TextMesh OverrideText;
	/// <summary>
	/// Layer indices. IsInteractive treats every layer from AllGesturesLayer up to OverrideLayer,
	/// inclusive, as interactive, so those two should bound the range.
	/// </summary>
	public int AllGesturesLayer;
	public int TapLayer;
	public int ZoomLayer;

	/// <summary>
	/// IsOverride compares an object's layer against this field directly, so being on this layer is
	/// what makes an object an override.
	/// </summary>
	public int OverrideLayer;
	/// <summary>
	/// Each tag pairs with the layer field of the same name. GetLayerTag reads these pairs forwards
	/// and GetTagForLayerIndex reads them backwards.
	/// </summary>
	public string AllGesturesTag;
	public string TapTag;
	public string ZoomTag;
	public string OverrideTag;
	public bool RequirePlayerDoubleTap;
	public float NotifyHoldTime = 0.55f;
	public bool EligibleWordDoubleTap = true;	
	/// <summary>
	/// These slots are filled at index mOverrides.Count, so only the first overrides up to the
	/// array length get a name and receiver entry. Later overrides still take effect but are not
	/// listed.
	/// </summary>
	public string[] OverrideNames = new string[8];
	public GestureReceiver[] OverrideReceivers = new GestureReceiver[8];
	public float FreezerVertOutSoundDelay = 0.1f;
	public float FreezerVertInSoundDelay = 0.25f;
	public float FreezerPlanarInSoundDelay = 0.3f;
	
	public SinkAnimationParams FreezerSinkParams;
	public SinkAnimationParams FridgeSinkParams ;
	public TapResponseParameters TapResponseParams;
	public SinkSoundParams FreezerSinkSoundParams;
	public SinkSoundParams FridgeSinkSoundParams;

	/// <summary>
	/// Any entry here makes InteractiveLayerMask return only the override layer bit, unless the
	/// caller asks to ignore overrides.
	/// </summary>
	protected List<GestureReceiver> mOverrides = new List<GestureReceiver>();
	/// <summary>
	/// FingerGestures_OnTap checks these before raycasting.
	/// </summary>
	public List<OverlayIcon> OverlayIcons = new List<OverlayIcon>();

	public float MobilePlatformInputThreshold = 0.2f;

	/// <summary>
	/// These values are used only as distinct keys for GetLayerIndex, GetLayerTag and
	/// InteractiveLayerMask. They are never combined or shifted.
	/// </summary>
	public enum INTERACTIVE_LAYER
	{
		ALL_GESTURES = 1,
		TAP_GESTURE = 2,
		ZOOM_GESTURES = 4,
		OVERRIDE_GESTURES = 2048, // max(INTERACTIVE_LAYER)
	}
	
	public static bool RequireDoubleTap
	{
		get{ return instance.RequirePlayerDoubleTap; }
	}

	public static bool RequireEwDoubleTap
	{
		get{ return instance.EligibleWordDoubleTap; }
	}
	
	public static SinkAnimationParams FreezerSink
	{
		get{ return instance.FreezerSinkParams; }
	}

	/// <summary>
	/// Adds the freezer's ExtraBusyWait to the given time. For example, a busyTime of 0.5 with an
	/// ExtraBusyWait of 0.2 returns 0.7.
	/// </summary>
	public static float FreezerBusy(float busyTime)
	{
		return instance.FreezerSinkParams.ExtraBusyWait+busyTime;
	}

	public static SinkAnimationParams FridgeSink
	{
		get{ return instance.FridgeSinkParams; }
	}

	public static float FridgeBusy(float busyTime)
	{
		return instance.FridgeSinkParams.ExtraBusyWait+busyTime;
	}
		
	public static TapResponseParameters TapParams
	{
		get{ return instance.TapResponseParams; }
	}

	
	public static SinkSoundParams FreezerSinkSound
	{
		get{ return instance.FreezerSinkSoundParams; }
	}
	
	public static SinkSoundParams FridgeSinkSound
	{
		get{ return instance.FridgeSinkSoundParams; }
	}
	
	/// <summary>
	/// Any value outside the four named members falls back to AllGesturesLayer.
	/// </summary>
	public int GetLayerIndex(INTERACTIVE_LAYER layer)
	{
		switch(layer)
		{
		case INTERACTIVE_LAYER.ALL_GESTURES: return AllGesturesLayer;
		case INTERACTIVE_LAYER.TAP_GESTURE: return TapLayer;
		case INTERACTIVE_LAYER.ZOOM_GESTURES: return ZoomLayer;
		case INTERACTIVE_LAYER.OVERRIDE_GESTURES: return OverrideLayer;
		}
		return AllGesturesLayer;
	}
	
	public string GetLayerTag(INTERACTIVE_LAYER layer)
	{
		switch(layer)
		{
		case INTERACTIVE_LAYER.ALL_GESTURES: return AllGesturesTag;
		case INTERACTIVE_LAYER.TAP_GESTURE: return TapTag;
		case INTERACTIVE_LAYER.ZOOM_GESTURES: return ZoomTag;
		case INTERACTIVE_LAYER.OVERRIDE_GESTURES: return OverrideTag;
		}
		return AllGesturesTag;
	}

	/// <summary>
	/// Tests Tap, Zoom, Override, then All, so if two fields share an index the earlier test wins.
	/// A layer that matches none, such as 0, gives null.
	/// </summary>
	public string GetTagForLayerIndex(int ndx)
	{
		if(ndx == TapLayer) return TapTag;
		if(ndx == ZoomLayer) return ZoomTag;
		if(ndx == OverrideLayer) return OverrideTag;
		if(ndx == AllGesturesLayer) return AllGesturesTag;
		
		return null;
	}

	/// <summary>
	/// A value of -1 means the distance has not been computed yet. TapMaxDistPx then calls
	/// CalculateInputValues lazily.
	/// </summary>
	protected float mTapMaxDist = -1f;
	public float TapMaxDistBasePx = 16f;

	public float MinTapHoldTime = 0.075f;
	public float SwipeCheckQueueTime = 0.25f;

	public static float TapMaxDistPx
	{
		get
		{
			// CalculateInputValues only runs its body while mFatFingers is null. After that this
			// value stays whatever was computed first.
			if(instance.mTapMaxDist < 0)
			{
				instance.CalculateInputValues();
			}
			
			return instance.mTapMaxDist;
		}
	}
	
	public static float HoldTimeBeforeNotify
	{
		get
		{
			return instance.NotifyHoldTime;
		}
	}
	
	public static float HoldTimeBeforeTap
	{
		get
		{
			return instance.MinTapHoldTime; 
		} 
	}

	public bool DoFatFingers = true;
	public bool ShowFatFingerTests = true;
	/// <summary>
	/// The number of sample points on the ring around a touch. CalculateInputValues raises it to at
	/// least 2.
	/// </summary>
	public int FatFingerTestValues = 5;
	public float FatFingerBaseDistPx = 8f;
	/// <summary>
	/// Holds the hint type and index that were active when gameplay was cleared, so
	/// RestoreFridgeGameplay can request them again.
	/// </summary>
	private HintSpecifier RestorationHType = new HintSpecifier();

	/// <summary>
	/// The radius, in pixels, of the ring of fat-finger sample points.
	/// </summary>
	protected float mFfDistancePx;
	/// <summary>
	/// How many leading entries of mFatFingers hold hits from the current pick. FatFingersContains
	/// searches only those.
	/// </summary>
	private int mFfcConnectCount = 0;
	
	/// <summary>
	/// Reset sets Distance to float.MaxValue, so unused slots sort after every real hit.
	/// </summary>
	protected struct FatFingerConnection
	{
		public FingerHoldable Item;
		public float Distance;
		
		public void Reset()
		{
			Item = null;
			Distance = float.MaxValue;
		}
	}
	private FatFingerConnection[] mFatFingers;
	
	private Vector2[] mFfOffsets;
	
	private FatFingerPosition FatFingerPos;
	
	private float mOverrideShowTime;

	public static float FatFingerDistPx { get { return instance.mFfDistancePx; } }
	
	/// <summary>
	/// Runs once, guarded by mFatFingers being null, from Start or earlier through TapMaxDistPx. On
	/// a 1080-pixel-high screen, 1080/33 is integer division giving 32, capped to 22, so the tap
	/// distance is 16+22=38. The ring radius is 8+min(14.4, 10)=18. On a device reporting 326 dpi,
	/// these become about 50.2 and 26.1 instead.
	/// </summary>
	private void CalculateInputValues()
	{
		if(mFatFingers == null)
		{
			// Screen.height/33 is integer division. For example, 720 gives 21, so the tap distance
			// is 37.
			mTapMaxDist = TapMaxDistBasePx + Mathf.Min(Screen.height/33, 22);
			mFfDistancePx = FatFingerBaseDistPx + Mathf.Min(Screen.height/75f, FatFingerBaseDistPx*1.25f);
			
			// Outside the editor, a known dpi replaces both screen-height values.
			if (!Application.isEditor && Screen.dpi > 0) {
				mTapMaxDist = Screen.dpi / 6.5f;
				mFfDistancePx = Screen.dpi / 12.5f;
				Debug.Log(string.Format ("mTapMaxDist={0}; mFFingerDistancePx={1}; dpi={2}", mTapMaxDist, mFfDistancePx, Screen.dpi));
			}

			FatFingerTestValues = Mathf.Max(FatFingerTestValues, 2);
			mFatFingers = new FatFingerConnection[FatFingerTestValues];
			CalculateFatFingerOffsets();
		}
	}
	
	
	public static int InstructionShowCount
	{
		get{ return instance.mInstructionShowCount; }
		set{ instance.mInstructionShowCount = value; }
	}
	
	/// <summary>
	/// This can be used to turn OFF the pop-up instructions for the game
	/// </summary>
	public static void IncInstructions()
	{ instance.mInstructionShowCount++; }
	public static void DecInstructions()
	{
		instance.mInstructionShowCount--;
		Asserts.Assert(instance.mInstructionShowCount >= 0);
	}

	protected int mInstructionShowCount = 0;

	public static bool HasInstructions { get { return instance.mInstructionShowCount > 0; } }
	public static bool TestFatFingers { get { return instance.DoFatFingers; } }
	
	
	/// <summary>
	/// Rotating (0,0,r) about Y and reading x and z as screen x and y spaces the points evenly on a
	/// circle, starting straight up at (0,r). With 5 points and r=18, index 1 sits at 72°, giving
	/// about (17.1, 5.6).
	/// </summary>
	private void CalculateFatFingerOffsets()
	{
		mFfOffsets = new Vector2[FatFingerTestValues];
		
		for(int ndx=0; ndx<FatFingerTestValues; ndx++)
		{
			float angle = 360f/FatFingerTestValues * ndx;
			Quaternion rot = Quaternion.Euler(new Vector3(0f, angle, 0f));
			
			Vector3 vec = rot * new Vector3(0f, 0f, mFfDistancePx);
			
			mFfOffsets[ndx].x = vec.x;
			mFfOffsets[ndx].y = vec.z;
		}
		
		// The marker object is created once and left inactive. PickFatFingered activates it on
		// each pick.
		if(ShowFatFingerTests)
		{
			GameObject temp = new GameObject();
			temp.name = "FatFingerPosition";
			temp.transform.parent = transform;
			FatFingerPos = temp.AddComponent<FatFingerPosition>();
			temp.SetActive(false);
		}
	}

	
	private void ResetFatFingers()
	{
		for(int ndx=0; ndx<mFatFingers.Length; ndx++)
		{
			mFatFingers[ndx].Reset();
		}
		
		mFfcConnectCount = 0;
	}
	
	private bool FatFingersContains(FingerHoldable fh)
	{
		for(int ndx=0; ndx<mFfcConnectCount; ndx++)
		{
			if(mFatFingers[ndx].Item == fh)
				return true;
		}

		return false;
	}
	
	/// <summary>
	/// A testNdx of -1 stores the touch centre. Other values fill the matching ring slot and its
	/// hit flag.
	/// </summary>
	private void AddFatFingerPosition(FatFingerPosition ffp, int testNdx, Vector2 screenPos, bool hit)
	{
		Vector3 pos = PlayAreaConstants.ScreenToMagnetSurface(screenPos);
		
		if(testNdx >= 0)
		{
			ffp.Positions[testNdx] = pos;
			ffp.Hits[testNdx] = hit;
		}
		else
		{
			ffp.Center = pos;
		}
	}
	
	
	/// <summary>
	/// Only the ring points are raycast, not the touch point itself. Each holdable is recorded
	/// once, with the squared distance from the touch, projected to the item's height, to the
	/// nearest point of its collider bounds. Items without a collider are skipped. After sorting,
	/// the closest item is returned, or null if no ring point hit a holdable.
	/// </summary>
	public FingerHoldable PickFatFingered(Vector2 screenPos)
	{
		ResetFatFingers();
		
		// ~Sets position markers after test analysis
		FatFingerPosition ffPos = null;
		if(ShowFatFingerTests)
		{
			ffPos = FatFingerPos;
			ffPos.PrepareViewing(mFatFingers.Length);
			AddFatFingerPosition(ffPos, -1, screenPos, false);
		}

		// Analyzes the clicked point and nearby test points for holdable magnets
		// Places fat finger test markers after we find the targets
		for(int ndx=0; ndx<mFatFingers.Length; ndx++)
		{
			// ~Uses distance from offsets since the z-coordinate of item positions can place them behind the camera
			Vector2 sp = screenPos + mFfOffsets[ndx];
			// Passing false keeps the override restriction. While overrides exist, only
			// override-layer objects can be found here.
			GestureReceiver gr = PickInteractiveObject<GestureReceiver> (sp, INTERACTIVE_LAYER.TAP_GESTURE, false);
			
			FingerHoldable fh = gr as FingerHoldable;
			if(fh != null)
			{
				if(ffPos != null)
				{
					AddFatFingerPosition(ffPos, ndx, sp, true);
				}
				
				if(FatFingersContains(fh) == false)
				{
					Vector3 pos = gr.transform.position;
					// Projects the touch onto a plane at the item's own height, so distances to
					// differently placed items are measured in world space.
					Vector3 fatFsPos = PlayAreaConstants.ScreenToSurface(screenPos, pos.y);
					
					Collider col = fh._Collider;
					if(col != null)
					{
						// I don't like this, but I wanted a reasonably accurate measure of magnetic distance from the finger
						// which needs to take the size of the object into account
						Vector3 closestToFinger = col.ClosestPointOnBounds(fatFsPos);
						
						mFatFingers[mFfcConnectCount].Item = fh;
						// Squared length keeps the same order without a square root. A touch
						// inside the bounds gives 0, because ClosestPointOnBounds returns the
						// point itself.
						mFatFingers[mFfcConnectCount].Distance = (closestToFinger - fatFsPos).sqrMagnitude;
						mFfcConnectCount++;
					}
				}
			}
			else if(ShowFatFingerTests)
			{
				AddFatFingerPosition(ffPos, ndx, sp, false);
			}
		}

		if(ffPos)
		{
			GameObjectUtils.SetActiveRecursively(ffPos.gameObject, true);
			ffPos.Setup(mFatFingers.Length);
		}

		if(mFfcConnectCount > 0)
		{
			// The whole array is sorted, but reset slots hold float.MaxValue, so the hits found
			// this time come first.
			Array.Sort(mFatFingers, delegate(FatFingerConnection x, FatFingerConnection y) { return x.Distance.CompareTo(y.Distance); });
			Asserts.Assert(mFatFingers[0].Item != null);
			Asserts.Assert(mFatFingers[0].Distance < float.MaxValue);
			
			return mFatFingers[0].Item;
		}
		
		return null;
	}

	/// <summary>
	/// Called before mOverrides.Add, so mOverrides.Count is the index of the new slot. A null name
	/// falls back to the GameObject's name.
	/// </summary>
	void AddOverrideName(GestureReceiver gr, string name)
	{
		if(mOverrides.Count < OverrideNames.Length)
		{
			if (name != null) {
				OverrideNames[mOverrides.Count] = name;
			} else {
				OverrideNames[mOverrides.Count] = gr.name;
			}
			OverrideReceivers[mOverrides.Count] = gr;
		}
	}
	
	/// <summary>
	/// An index of -1 (the receiver is not in mOverrides) or one past the array length logs an
	/// error and changes nothing. Otherwise later entries shift down one, so slot i keeps matching
	/// mOverrides[i] after mOverrides.Remove.
	/// </summary>
	void RemoveOverrideName(GestureReceiver gr, int ndx)
	{
		if(ndx < 0 || ndx > OverrideNames.Length-1)
		{
			Debug.LogError("Illegal OverrideName index! "+ndx);
			return;
		}

		if (Application.isEditor) Debug.Log (string.Format ("Removing override \"{0}\"", OverrideNames [ndx]));

		OverrideNames[ndx] = string.Empty;
		OverrideReceivers[ndx] = null;
		
		for(int i = ndx; i < OverrideNames.Length-1; i++)
		{
			OverrideNames[i] = OverrideNames[i+1];
			OverrideReceivers[i] = OverrideReceivers[i+1];
		}
	}
	
	/// <summary>
	/// Returns early if the object is already on the override layer, so PrevGestureLayer is not
	/// overwritten with the override layer itself. The previous layer is saved on the receiver for
	/// RemoveOverride.
	/// </summary>
	public static void MakeOverride(GestureReceiver gr, string debugName = null)
	{
		if(gr != null)
		{
			if(IsOverride (gr)) { return; }

			GameObject grObj = gr.gameObject;

			gr.PrevGestureLayer = grObj.layer;
			grObj.layer = instance.GetLayerIndex(INTERACTIVE_LAYER.OVERRIDE_GESTURES);
			grObj.tag = instance.GetLayerTag(INTERACTIVE_LAYER.OVERRIDE_GESTURES);

			if(!instance.mOverrides.Contains(gr))
			{
				instance.AddOverrideName(gr, debugName);
				instance.mOverrides.Add(gr);
			}
		}
	}
	
	/// <summary>
	/// Restores the layer saved by MakeOverride. The tag comes from GetTagForLayerIndex, so it is
	/// null if that layer was not one of the four. The name slot is removed by list index before
	/// the receiver leaves the list.
	/// </summary>
	public static void RemoveOverride(GestureReceiver gr)
	{
		if(gr != null)
		{
			if(!IsOverride (gr)) { return; }

			GameObject grObj = gr.gameObject;
			
			int restoredMask = gr.PrevGestureLayer;
			gr.PrevGestureLayer = 0;
			grObj.layer = restoredMask;
			grObj.tag = instance.GetTagForLayerIndex(restoredMask);

			instance.RemoveOverrideName(gr, instance.mOverrides.IndexOf(gr));
			instance.mOverrides.Remove(gr);
		}
	}
	
	// I'd like to get rid of this, too
	public static bool IsOverride(GestureReceiver gr)
	{
		// Override status is judged by layer alone, not by membership in mOverrides. A null or
		// destroyed receiver returns false.
		if(gr)
		{
			GameObject obj = gr.gameObject;
			return obj.layer == instance.OverrideLayer;
		}
		
		return false;
	}
	
	public static bool HasOverrides()
	{
		return OverrideCount() > 0;
	}
	
	public static int OverrideCount()
	{
		return instance.mOverrides.Count;
	}
	
	// -----------------
	protected bool mTapDisabled = false;
	protected bool mFingerUpDownDisabled = false;
	protected bool mSwipeDisabled = false;
	protected bool mPinchDisabled = false;
	protected bool mDragDisabled = false;
	
	/// <summary>
	/// The following are used to determine logic for flow of gestures/Override
	/// Disables gestures for the entire game. Do not code/check/use for specific objects
	/// </summary>
	public bool TapDisabled { get { return instance.mTapDisabled; } set { instance.mTapDisabled = value; } }
	/// <summary>
	/// Setting this either way, if a finger-down receiver is pending, sends it a finger up at
	/// (-1,-1) with held time -1 and forgets it. This keeps the receiver from waiting forever for a
	/// finger up.
	/// </summary>
	public bool FingerUpDownDisabled { get { return instance.mFingerUpDownDisabled; } set { instance.mFingerUpDownDisabled = value; if(instance.mFingerDownReciever){ instance.mFingerDownReciever.ReceiveFingerUp(0, new Vector2(-1,-1), -1); instance.mFingerDownReciever = null; } } }
	public bool SwipeDisabled { get { return instance.mSwipeDisabled; } set { instance.mSwipeDisabled = value; } }
	/// <summary>
	/// Any setting ends a pending pinch with zero total delta at (-1,-1) and drops the receiver.
	/// </summary>
	public bool PinchDisabled { get { return instance.mPinchDisabled; } set { instance.mPinchDisabled = value; if(instance.mPinchReceiver){ instance.mPinchReceiver.ReceivePinchEnd(new Vector2(-1,-1), new Vector2(-1,-1), 0); instance.mPinchReceiver = null; } } }
	/// <summary>
	/// Any setting ends a pending drag at (-1,-1) and drops the receiver.
	/// </summary>
	public bool DragDisabled { get { return instance.mDragDisabled; } set { instance.mDragDisabled = value; if(instance.mDragEventReceiver){ instance.mDragEventReceiver.ReceiveDragEnd(0, new Vector2(-1,-1)); instance.mDragEventReceiver = null; } } }
	/// <summary>
	/// Goes through the properties rather than the fields, so pending finger-down, pinch and drag
	/// receivers get their end calls.
	/// </summary>
	public void DisableAllGestures()
	{
		TapDisabled = true;
		FingerUpDownDisabled = true;
		SwipeDisabled = true;
		PinchDisabled = true;
		DragDisabled = true;
	}
	public void EnableAllGestures()
	{
		TapDisabled = false;
		FingerUpDownDisabled = false;
		SwipeDisabled = false;
		PinchDisabled = false;
		DragDisabled = false;
	}
	/// <summary>
	/// Leaves TapDisabled unchanged rather than enabling it.
	/// </summary>
	public void DisableAllExceptTap()
	{
		FingerUpDownDisabled = true;
		SwipeDisabled = true;
		PinchDisabled = true;
		DragDisabled = true;
	}
	
	/// <summary>
	/// These receivers are captured when a gesture begins. Moves and ends go to them regardless of
	/// what is under the finger later.
	/// </summary>
	private GestureReceiver mDragEventReceiver;
	private GestureReceiver mFingerDownReciever;
	private GestureReceiver mPinchReceiver;
	/// <summary>
	/// The running sum of pinch deltas, passed to ReceivePinchEnd as the total.
	/// </summary>
	private float mPinchDelta;

	// ~Structure for special gesture recognition
	private bool mSpecialGestureOngoing = false;
	/// <summary>
	/// Seconds left in the window for counting two-finger down swipes. WaitForSpecialGestures
	/// counts it down.
	/// </summary>
	protected float mSpecialGestureWaitTime;
	/// <summary>
	/// Length of that window, in seconds, opened by a two-finger right swipe.
	/// </summary>
	public static float SPECIAL_GESTURE_ENTRY_TIME = 2;
	
	/// <summary>
	/// Debug script.
	/// </summary>
	public DebugGestureHandler DebugGestures;
	/// <summary>
	/// The number of two-finger down swipes seen in the current window.
	/// </summary>
	protected int mSpecialGestureCount = 0;

	/// <summary>
	/// Each subclass is matched by its SwipeCount against the down swipes in a window. None of the
	/// shown subclasses sets AllowDuringOverrides, so they do nothing while any override exists.
	/// </summary>
	public abstract class SpecialGestureExaminer
	{
		public FridgeFreezerInput Parent;
		public int SwipeCount;
		public bool AllowDuringOverrides;

		public abstract void OnGestureActivated();

		public void ActivateGesture()
		{
			if(AllowDuringOverrides || Parent.mOverrides.Count <= 0)
			{
				OnGestureActivated();
			}
		}
	}
	
	protected SpecialGestureExaminer[] mSpecialGestures;

	/// <summary>
	/// One down swipe shows the list of current overrides.
	/// </summary>
	public class ShowOverrideGesture : SpecialGestureExaminer
	{
		public ShowOverrideGesture(FridgeFreezerInput ffi)
		{
			SwipeCount = 1;
			Parent = ffi;
		}

		public override void OnGestureActivated()
		{
			Parent.ShowOverrides();
		}
	}

	/// <summary>
	/// Two down swipes ask the debug handler to complete all puzzles.
	/// </summary>
	public class CompleteAllPuzzlesGesture : SpecialGestureExaminer
	{
		public CompleteAllPuzzlesGesture(FridgeFreezerInput ffi)
		{
			SwipeCount = 2;
			Parent = ffi;
		}

		public override void OnGestureActivated()
		{
			Parent.DebugGestures.RequestCompleteAllPuzzles();
		}
	}

	/// <summary>
	/// Three down swipes ask the debug handler to set the furthest puzzle as current.
	/// </summary>
	public class FurthestPuzzleToCurrentGesture : SpecialGestureExaminer
	{
		public FurthestPuzzleToCurrentGesture(FridgeFreezerInput ffi)
		{
			SwipeCount = 3;
			Parent = ffi;
		}

		public override void OnGestureActivated()
		{
			Parent.DebugGestures.RequestSetFurthestToCurrent();
		}
	}

	private bool mFridgeCleared = false;

	#region MonobehaviourCallbacks
	
	// -----------------
	private void Awake()
	{	
		// The first instance claims the singleton. A duplicate destroys its GameObject and returns
		// before GatherScripts runs.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		
		GatherScripts();

		RestorationHType.Reset();
		// Keeps the singleton across scene loads.
		DontDestroyOnLoad(this);
	}
	
	private void Start()
	{
		// Registers for the end-of-game message, whose handling resets the cleared state and the
		// saved hint.
		Messenger.Register(typeof(MessageEndCurrentGame), gameObject);

		CreateSpecialGestures();
		CalculateInputValues();
	}
	
	/// <summary>
	/// Returns -1 unless exactly one finger is down. Callers that then require index 0 reject
	/// multi-finger gestures this way.
	/// </summary>
	private int GetSingleFingerIndex(FingerGestures.FingerList fl)
	{
		if(fl.Count != 1)
		{
			return -1;
		}
		else
		{
			return fl[0].Index;
		}
	}
	
	/// <summary>
	/// Expects exactly two TapRecognizers and two SwipeRecognizers. The one with
	/// RequiredFingerCount 1 becomes the single-finger script and the other the double-tap or
	/// two-finger one. OnEnable subscribes to all of these, so each must exist.
	/// </summary>
	private void GatherScripts()
	{
		TapRecognizer[] taps = GetComponents<TapRecognizer>();
		Asserts.Assert(taps.Length == 2);
		TapScript = (taps[0].RequiredFingerCount == 1) ? taps[0] : taps[1];
		DoubleTapScript = (taps[0].RequiredFingerCount == 1) ? taps[1] : taps[0];
		
		DragScript = GetComponent<DragRecognizer>();
		
		SwipeRecognizer[] swipes = GetComponents<SwipeRecognizer>();
		Asserts.Assert(swipes.Length == 2);
		SwipeScript = (swipes[0].RequiredFingerCount == 1) ? swipes[0] : swipes[1];
		TwoFingeredSwipe = (swipes[0].RequiredFingerCount == 1) ? swipes[1] : swipes[0];
		
		PinchScript = GetComponent<PinchRecognizer>();
		
		FingerDown = GetComponent<FingerDownDetector>();
		FingerUp = GetComponent<FingerUpDetector>();
		
		Asserts.Assert(TapScript);
		Asserts.Assert(DoubleTapScript);
		Asserts.Assert(DragScript);
		Asserts.Assert(SwipeScript);
		Asserts.Assert(TwoFingeredSwipe);
		Asserts.Assert(FingerDown);
		Asserts.Assert(FingerUp);
		Asserts.Assert(PinchScript);
	}
	
	
	// -----------------
	public static void MakeInteractive(GestureReceiver gr, INTERACTIVE_LAYER layer)
	{
		// The override layer goes through MakeOverride so the previous layer is saved. For other
		// layers, an existing override is removed first, then its restored layer and tag are
		// replaced.
		if(layer == INTERACTIVE_LAYER.OVERRIDE_GESTURES)
		{
			MakeOverride(gr);
		}
		else if(gr != null)
		{
			if(IsOverride (gr)) { RemoveOverride(gr); }
			GameObject obj = gr.gameObject;
			obj.layer = instance.GetLayerIndex(layer);
			obj.tag = instance.GetLayerTag (layer);
		}
	}
	
	// -----------------
	public static void RemoveInteractivity(GestureReceiver gr)
	{
		// Clears override state first so the name list and mOverrides stay in step, then moves the
		// object to layer 0 with a null tag.
		if(IsOverride(gr))
		{
			RemoveOverride(gr);
		}
		
		if(gr != null)
		{
			GameObject obj = gr.gameObject;
			obj.layer = 0;
			obj.tag = null;
		}
	}
	
	public static bool IsInteractive(GestureReceiver gr)
	{
		if(gr)
		{
			GameObject obj = gr.gameObject;
			// Relies on the four interactive layers lying between AllGesturesLayer and
			// OverrideLayer.
			return (obj.layer >= instance.AllGesturesLayer) && (obj.layer <= instance.OverrideLayer);
		}
		
		return false;
	}

	/// <summary>
	/// With overrides present and not ignored, only the override bit is set. Otherwise each gesture
	/// reaches its own layer plus the broader ones: tap reaches tap, zoom, all and override; zoom
	/// reaches zoom, all and override; anything else reaches all and override. With All=8, Tap=9,
	/// Zoom=10 and Override=11, a tap gives 256+512+1024+2048=3840. The &amp;31 keeps each shift
	/// within 0 to 31.
	/// </summary>
	public static int InteractiveLayerMask(INTERACTIVE_LAYER gesture, bool ignoreOverride=false)
	{
		int interactiveMask = 0;
				
		if(HasOverrides() && !ignoreOverride)
			interactiveMask = 1 << instance.GetLayerIndex(INTERACTIVE_LAYER.OVERRIDE_GESTURES);
		else
		{
			if(gesture == INTERACTIVE_LAYER.TAP_GESTURE)
			{
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.TAP_GESTURE) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.ZOOM_GESTURES) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.ALL_GESTURES) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.OVERRIDE_GESTURES) & 31);
			}
			else if(gesture == INTERACTIVE_LAYER.ZOOM_GESTURES)
			{
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.ZOOM_GESTURES) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.ALL_GESTURES) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.OVERRIDE_GESTURES) & 31);
			}
			else
			{
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.ALL_GESTURES) & 31);
				interactiveMask |= 1 << (instance.GetLayerIndex(INTERACTIVE_LAYER.OVERRIDE_GESTURES) & 31);
			}			
		}
		
		return interactiveMask;
	}
	#endregion
	
	
	// -----------------
	public void ResetInputKeys()
	{
	}
	
	// -----------------
	private void OnApplicationFocus(bool focus)
	{
		ResetInputKeys();
	}
	
	// -----------------
	private void OnEnable()
	{
		TapScript.OnGesture += FingerGestures_OnTap;
		DoubleTapScript.OnGesture += FingerGestures_OnDoubleTap;
		FingerUp.OnFingerUp += FingerGestures_OnFingerUp;
		FingerDown.OnFingerDown += FingerGestures_OnFingerDown;
		SwipeScript.OnGesture += FingerGestures_OnFingerSwipe;
		TwoFingeredSwipe.OnGesture += FingerGestures_OnTwoFingerSwipe;
		DragScript.OnGesture += OnDragGesture;
		PinchScript.OnGesture += OnPinchGesture;
		
		// Pending receivers from before a disable are dropped, so they get no late moves or ends.
		mDragEventReceiver = null;
		mFingerDownReciever = null;
		mPinchReceiver = null;
		mPinchDelta = 0;
		
		ResetInputKeys();
	}
	
	private void OnDisable()
	{
		TapScript.OnGesture -= FingerGestures_OnTap;
		DoubleTapScript.OnGesture -= FingerGestures_OnDoubleTap;
		FingerUp.OnFingerUp -= FingerGestures_OnFingerUp;
		FingerDown.OnFingerDown -= FingerGestures_OnFingerDown;
		SwipeScript.OnGesture -= FingerGestures_OnFingerSwipe;
		TwoFingeredSwipe.OnGesture -= FingerGestures_OnTwoFingerSwipe;
		DragScript.OnGesture -= OnDragGesture;
		PinchScript.OnGesture -= OnPinchGesture;
	}

	/// <summary>
	/// Casts a ray from the main camera up to five times the larger play-area dimension, always
	/// under the override restriction. A hit on an object without a GestureReceiver logs an error
	/// and returns null.
	/// </summary>
	public static GestureReceiver PickInteractiveObject(Vector2 screenPos, INTERACTIVE_LAYER gesture, Type desiredReceiverType = null)
	{
		Camera cam = Camera.main;
		float dist = Mathf.Max(PlayAreaConstants.playAreaHeight, PlayAreaConstants.playAreaWidth);
		dist *= 5; // ~Magic Number, a depth that everything will surely cleanly be in

		RaycastHit hit;

		int layerMask = FridgeFreezerInput.InteractiveLayerMask(gesture);
		
		if(!Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, dist, layerMask))
		{
			return null;
		}
		
		GestureReceiver ret = hit.collider.gameObject.GetComponent<GestureReceiver>();
		
		if (ret == null) {
			Debug.LogError("Hit non-GestureReceiver object named " + hit.collider.gameObject.name);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Unlike the non-generic version, this one ignores overrides by default. If the hit object
	/// lacks T, it returns null silently.
	/// </summary>
	public static T PickInteractiveObject<T>(Vector2 screenPos, INTERACTIVE_LAYER gesture, bool ignoreOverrides=true) where T : Component
	{
		Camera cam = Camera.main;
		float dist = Mathf.Max(PlayAreaConstants.playAreaHeight, PlayAreaConstants.playAreaWidth);
		dist *= 5; // ~Magic Number, a depth that everything will surely cleanly be in

		RaycastHit hit;

		int layerMask = FridgeFreezerInput.InteractiveLayerMask(gesture, ignoreOverrides);
		
		if(!Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, dist, layerMask))
		{
			return null;
		}
		
		T ret = hit.collider.gameObject.GetComponent<T>();

		return ret;
	}

	/// <summary>
	/// Screen y is placed in the z component of the tested point. The first matching icon in list
	/// order wins.
	/// </summary>
	public OverlayIcon InsideOverlay(Vector2 screenPos)
	{
		foreach(OverlayIcon icon in OverlayIcons)
		{
			if(icon.B.Contains(new Vector3(screenPos.x, 0, screenPos.y)))
			{
				return icon;
			}
		}

		return null;
	}


	
	// -----------------
	private void FingerGestures_OnTap(TapGesture tap)
	{
		int fingerIndex = GetSingleFingerIndex(tap.Fingers);
		
		if(tap.Fingers[0].Index != 0)
		{
			Debug.LogWarning("Finger " + tap.Fingers[0].Index + " not supported.");
			return;
		}
		
		if(mTapDisabled)
		{
			return;
		}
		
		OverlayIcon oi = InsideOverlay(tap.Position);
		if(oi != null && oi.TapFunction != null)
		{
			oi.TapFunction();
		}
		else {
			GestureReceiver gReceiver = PickInteractiveObject(tap.Position, INTERACTIVE_LAYER.TAP_GESTURE);
			
			if(gReceiver)
			{
				gReceiver.ReceiveTap(fingerIndex, tap.Position);
			}
		}
	}
	
	/// <summary>
	/// Unlike single taps, double taps skip the overlay icons and go straight to the raycast.
	/// </summary>
	private void FingerGestures_OnDoubleTap(TapGesture tap)
	{
		int fingerIndex = GetSingleFingerIndex(tap.Fingers);
		
		if(tap.Fingers[0].Index != 0)
		{
			Debug.LogWarning("Finger " + tap.Fingers[0].Index + " not supported.");
			return;
		}
		
		if(mTapDisabled)
		{
			return;
		}
		
		GestureReceiver gReceiver = PickInteractiveObject(tap.Position, INTERACTIVE_LAYER.TAP_GESTURE);
		
		if(gReceiver)
		{
			gReceiver.ReceiveDoubleTap(fingerIndex, tap.Position);
		}
	}
	
	/// <summary>
	/// Uses the ALL_GESTURES mask, so tap-only and zoom-only objects are never found here. The
	/// receiver is remembered only if ReceiveFingerDown returns true.
	/// </summary>
	private void FingerGestures_OnFingerDown(FingerDownEvent e)
	{
		int fingerIndex = e.Finger.Index;
		
		if(fingerIndex != 0)
		{
			return;
		}
		
		if(mFingerUpDownDisabled)
		{
			return;
		}
		
		GestureReceiver gReceiver = PickInteractiveObject(e.Position, INTERACTIVE_LAYER.ALL_GESTURES);
		
		if(gReceiver && gReceiver.ReceiveFingerDown(fingerIndex, e.Position) == true)
		{
			mFingerDownReciever = gReceiver;
		}
	}
	
	/// <summary>
	/// The remembered receiver gets the finger up with its held time. The reference is cleared even
	/// when none was set.
	/// </summary>
	private void FingerGestures_OnFingerUp(FingerUpEvent e)
	{
		if(e.Finger.Index != 0)
		{
			return;
		}
		
		if(mFingerUpDownDisabled)
		{
			return;
		}
		
		if(mFingerDownReciever)
		{
			mFingerDownReciever.ReceiveFingerUp(e.Finger.Index, e.Position, e.TimeHeldDown);
		}
		
		mFingerDownReciever = null;
	}
	
	/// <summary>
	/// The raycast uses the swipe's start position, so the object where the swipe began receives
	/// it.
	/// </summary>
	private void FingerGestures_OnFingerSwipe(SwipeGesture swipe)
	{
		int fingerIndex = GetSingleFingerIndex(swipe.Fingers);
		
		if(fingerIndex != 0)
		{
			return;
		}
		
		if(mSwipeDisabled)
		{
			return;
		}
		
		Vector2 start = swipe.StartPosition;
		
		GestureReceiver gReceiver = PickInteractiveObject(start, INTERACTIVE_LAYER.ALL_GESTURES);
		
		if(gReceiver)
		{
			gReceiver.ReceiveSwipe(fingerIndex, start, swipe.Direction, swipe.Velocity);
		}
	}
	
	#region EasterEggs, Hints, Tooltips
	
	/// <summary>
	/// Restarting the coroutine by name means repeated calls extend the 60-second display rather
	/// than stacking timers.
	/// </summary>
	public void ShowOverrides()
	{
		PlayAreaConstants.Stars.Fire(Vector3.zero, 1, 0, null);

		if(OverrideNames.Length > 0)
		{
			OverrideText.gameObject.SetActive(true);
		
			SetupOverrideText();
		
			StopCoroutine("DeactivateOverrideText");
			StartCoroutine("DeactivateOverrideText");
		}
	} 
	
	/// <summary>
	/// Resets the count, then reduces the wait by each frame's deltaTime until it reaches 0. A
	/// 2-second window is about 120 frames at 60 fps. It then dispatches and allows a new window.
	/// </summary>
	private System.Collections.IEnumerator WaitForSpecialGestures()
	{
		mSpecialGestureCount = 0;
		
		while(mSpecialGestureWaitTime > 0)
		{
			mSpecialGestureWaitTime = Mathf.Max(mSpecialGestureWaitTime - Time.deltaTime, 0);
			yield return new WaitForEndOfFrame();
		}
		
		OnSpecialGesturesComplete();
		
		mSpecialGestureOngoing = false;
	}
	
	/// <summary>
	/// Order does not matter, since dispatch matches on SwipeCount.
	/// </summary>
	private void CreateSpecialGestures()
	{
		mSpecialGestures = new SpecialGestureExaminer[3];
		
		mSpecialGestures[0] = new ShowOverrideGesture(this);
		mSpecialGestures[1] = new CompleteAllPuzzlesGesture(this);
		mSpecialGestures[2] = new FurthestPuzzleToCurrentGesture(this);
	}
	
	/// <summary>
	/// A count of 0, or one above every SwipeCount, activates nothing. The count is cleared
	/// afterwards.
	/// </summary>
	private void OnSpecialGesturesComplete()
	{
		foreach(SpecialGestureExaminer sge in mSpecialGestures)
		{
			if(sge.SwipeCount == mSpecialGestureCount)
			{
				sge.ActivateGesture();
			}
		}
		
		mSpecialGestureCount = 0;
	}
	
	/// <summary>
	/// A right swipe opens a window only if none is running. Down swipes count only while time
	/// remains. For example, right, down, down within 2 seconds gives a count of 2 and runs
	/// CompleteAllPuzzlesGesture. These swipes ignore the gesture-disable flags.
	/// </summary>
	private void FingerGestures_OnTwoFingerSwipe(SwipeGesture swipe)
	{
		if(swipe.Direction == FingerGestures.SwipeDirection.Down)
		{
			if(mSpecialGestureWaitTime > 0)
			{
				mSpecialGestureCount++;
			}
		}
		else if(swipe.Direction == FingerGestures.SwipeDirection.Right && !mSpecialGestureOngoing)
		{
			mSpecialGestureOngoing = true;
			mSpecialGestureWaitTime = SPECIAL_GESTURE_ENTRY_TIME;
			
			StartCoroutine(WaitForSpecialGestures());
		}
	}
	
	/// <summary>
	/// Builds the game version line, then each non-empty override name, with its receiver and
	/// parent names in brackets and a newline between entries. The hint listener's override
	/// presentation is added last, if there is one.
	/// </summary>
	private void SetupOverrideText()
	{
		StringBuilder displayText = new StringBuilder();
		
		mOverrideShowTime -= Time.deltaTime;
		
		displayText.Append(GameStateManager.instance.GameVersion + "\n");
		
		for(int ndx = 0; ndx < OverrideNames.Length; ndx++)
		{
			if(String.IsNullOrEmpty(OverrideNames[ndx])) { continue; }
			
			displayText.Append(OverrideNames[ndx]);
			
			if(OverrideReceivers[ndx])
			{
				displayText.Append("\n\t[ ");
				displayText.Append(OverrideReceivers[ndx].name);
				
				if(OverrideReceivers[ndx].transform.parent)
				{
					displayText.Append(" <- ");
					displayText.Append(OverrideReceivers[ndx].transform.parent.name);
				}
				
				displayText.Append(" ]");
			}
			
			if(ndx+1 < OverrideNames.Length)
			{
				displayText.Append("\n");
			}
		}
		
		if(FridgeHintInput.HintListener.OverridePresentation != null)
		{
			displayText.Append("FH Override: " + FridgeHintInput.HintListener.OverridePresentation.name);			
		}
		
		PositionOverrideText();
		
		OverrideText.text = displayText.ToString();
	}
	
	/// <summary>
	/// Places the text at the freezer's top-left corner, inset by ShToWorld(2) on each axis, at
	/// twice the plain-text depth.
	/// </summary>
	private void PositionOverrideText()
	{
		float x = PlayAreaConstants.FreezerSize.Left + PlayAreaConstants.ShToWorld(2);
		float y = PlayAreaConstants.PlainTextDepth * 2;
		float z = PlayAreaConstants.FreezerSize.Top - PlayAreaConstants.ShToWorld(2);
		
		OverrideText.transform.localPosition = new Vector3(x, y, z);		
	}
	
	private IEnumerator DeactivateOverrideText()
	{
		yield return new WaitForSeconds(60f);
		OverrideText.gameObject.SetActive(false);
	}
	
	private IEnumerator DeactivateOverrideTextShort()
	{
		yield return new WaitForSeconds(10f);
		OverrideText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only single-finger drags with finger 0 pass. Each phase goes to its own handler, and other
	/// phases are only logged.
	/// </summary>
	private void OnDragGesture(DragGesture drag)
	{
		int fingerIndex = GetSingleFingerIndex(drag.Fingers);
		
		if(fingerIndex != 0)
		{
			return;
		}
		
		if(mDragDisabled)
		{
			return;
		}
		
		if(drag.Phase == ContinuousGesturePhase.Started)
		{
			FingerGestures_OnFingerDragBegin(fingerIndex, drag.Position, drag.StartPosition);
		}
		else if(drag.Phase == ContinuousGesturePhase.Updated)
		{
			FingerGestures_OnFingerDragMove(fingerIndex, drag.Position, drag.DeltaMove);
		}
		else if (drag.Phase == ContinuousGesturePhase.Ended)
		{
			FingerGestures_OnFingerDragEnd(fingerIndex, drag.Position);
		}
		else
		{
			Debug.Log (drag.Phase);
		}
	}
	
	/// <summary>
	/// Picks by the drag's start position, not the current one. The receiver is kept only if
	/// ReceiveDragBegin returns true.
	/// </summary>
	private void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		GestureReceiver gReceiver = PickInteractiveObject(startPos, INTERACTIVE_LAYER.ALL_GESTURES);
		
		if(gReceiver && gReceiver.ReceiveDragBegin(fingerIndex, fingerPos, startPos) == true)
		{
			mDragEventReceiver = gReceiver;
		}
	}
	
	private void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if(mDragEventReceiver != null)
		{
			mDragEventReceiver.ReceiveDragMove(fingerIndex, fingerPos, delta);
		}
	}
	
	private void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		if(mDragEventReceiver != null)
		{
			mDragEventReceiver.ReceiveDragEnd(fingerIndex, fingerPos);
		}
		
		mDragEventReceiver = null;
	}
	
	/// <summary>
	/// Pinch events pass only when both drag and pinch are enabled: this method checks
	/// mDragDisabled, and each pinch handler checks mPinchDisabled.
	/// </summary>
	private void OnPinchGesture(PinchGesture pinch)
	{
		int fingerCount = pinch.Fingers.Count;
		
		if(fingerCount != 2)
		{
			return;
		}
		
		if(mDragDisabled)
		{
			return;
		}
		
		if(pinch.Phase == ContinuousGesturePhase.Started)
		{
			FingerGestures_OnPinchBegin(pinch.StartPosition, pinch.Position);
		}
		else if(pinch.Phase == ContinuousGesturePhase.Updated)
		{
			FingerGestures_OnPinchMove(pinch.StartPosition, pinch.Position, pinch.Delta);
		}
		else if (pinch.Phase == ContinuousGesturePhase.Ended)
		{
			FingerGestures_OnPinchEnd(pinch.StartPosition, pinch.Position);
		}
		else
		{
			Debug.Log (pinch.Phase);
		}		
	}
	
	private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if(mPinchDisabled) { return; }
		
		// Picks at the midpoint of the two fingers. For example, (100,200) and (300,400) give
		// (200,300), tested against the zoom mask.
		Vector2 avgPos = (fingerPos1 + fingerPos2) * 0.5f;
		
		GestureReceiver gReceiver = PickInteractiveObject(avgPos, INTERACTIVE_LAYER.ZOOM_GESTURES);
		
		mPinchDelta = 0;
		
		if(gReceiver && gReceiver.ReceivePinchBegin(fingerPos1, fingerPos2) == true)
		{
			mPinchReceiver = gReceiver;
		}
	}
	
	private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if(mPinchDisabled) { return; }
		
		if(mPinchReceiver != null)
		{
			// Accumulated so the end call can report the pinch's total change.
			mPinchDelta += delta;
			mPinchReceiver.ReceivePinchMove(fingerPos1, fingerPos2, delta);
		}
	}
	
	private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if(mPinchDisabled) { return; }
		
		if(mPinchReceiver != null)
		{
			// Passes the accumulated total, then clears it for the next pinch.
			mPinchReceiver.ReceivePinchEnd(fingerPos1, fingerPos2, mPinchDelta);
			mPinchDelta = 0;
		}
		
		mPinchReceiver = null;
	}
	
	#endregion EasterEggs, Hints, Tooltips
	
	/// <summary>
	/// Resets the saved hint and the cleared flag without transitioning the phrase layout back in.
	/// </summary>
	private void _EndCurrentGame(MessageEndCurrentGame msg)
	{
		RestorationHType.Reset();
		mFridgeCleared = false;
	}

	public bool IsGameplayCleared { get {return mFridgeCleared;} }

	/// <summary>
	/// Refuses when already cleared, which keeps the saved hint from being replaced by the
	/// override's own type. It saves the active hint, shows the override presentation, stops auto
	/// prompting and moves the phrase layout out.
	/// </summary>
	public void ClearFridgeGameplay(RootHintPresentation overridePreso)
	{
		if(IsGameplayCleared)
		{
			UnityEngine.Debug.LogWarning("Unable to clear when state indicates already clear");
			return;
		}
		
		RestorationHType.Type = FridgeHintInput.HintListener.ActiveHintType;
		RestorationHType.IndexOfType = FridgeHintInput.HintListener.ActiveHintIndexOfType;
		
		FridgeHintInput.HintListener.RequestOverride(overridePreso);
		FridgeHintInput.HintListener.AutoPrompt = false;
		
		FridgePhraseLayout fpl = PhraseInput.Layout;
		fpl.TransitionOut();
		
		mFridgeCleared = true;
	}
	
	/// <summary>
	/// Reverses ClearFridgeGameplay: it turns auto prompting back on, drops the override, requests
	/// the saved hint, moves the layout in, then forgets the saved hint.
	/// </summary>
	public void RestoreFridgeGameplay()
	{
		if(IsGameplayCleared == false)
		{
			UnityEngine.Debug.LogWarning("Unable to restore when state indicates not cleared");
			return;
		}
		
		// Single slowdown, but there are so few cleared/restored in a game
		FridgeHintListener fhl = FridgeHintInput.HintListener;
		fhl.AutoPrompt = true;
		fhl.ClearOverride();
		fhl.RequestTo(RestorationHType.Type, RestorationHType.IndexOfType);
		
		FridgePhraseLayout fpl = PhraseInput.Layout;
		fpl.TransitionIn();
		
		RestorationHType.Reset();
		
		mFridgeCleared = false;
	}
	
	public void AddOverlayIcon(OverlayIcon icon)
	{
		// Null icons, empty names and names already present are ignored, so names stay unique.
		if(icon == null || String.IsNullOrEmpty(icon.Name)) { return; }
		if(ContainsIcon(icon.Name)) { return; }
		
		OverlayIcons.Add(icon);
	}
	
	public bool ContainsIcon(string name)
	{
		foreach(OverlayIcon icon in OverlayIcons)
		{
			if(icon.Name == name) { return true; }
		}
		
		return false;
	}
	
	public OverlayIcon GetIcon(string name)
	{
		foreach(OverlayIcon icon in OverlayIcons)
		{
			if(icon.Name == name) { return icon; }
		}
		
		return null;
	}
	
	/// <summary>
	/// An unknown name makes GetIcon return null, and the call returns false.
	/// </summary>
	public bool RemoveIcon(string name)
	{
		OverlayIcon icon = GetIcon(name);
		
		return OverlayIcons.Remove(icon);
	}
	
	public void ClearAllIcons()
	{
		OverlayIcons.Clear();
	}
}
