/*
 * Implements a vertically scrolling list of FreezerScrollItems that moves along z on a
 * spring-driven Rigidbody. SetupList stacks the items, centres the stack on the list origin and
 * derives the RangeMax and RangeMin travel limits. Every ScrollTo variant resolves a target z and
 * passes it to SetSpringPosition, which stores it and forwards it to FreezerInputHandler only
 * while this list is active. Busy state combines a countdown that Update decrements with a check
 * of each item's SinkAnim, and that check runs only after MarkBusy has requested it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[RequireComponent(typeof(Rigidbody))]
public class FreezerScrollableList : MonoBehaviour, FingerHoldNotifier {

	/// <summary>
	/// The z travel limits; SetRanges and CalculateRanges pass them through ApplyRangeClamp so
	/// RangeMax never ends up below RangeMin.
	/// </summary>
	public float RangeMax;
	public float RangeMin;

	// Distance the user has scrolled from the last spring restore
	public float PlayerScrollDistance;

	/// <summary>
	/// The SetTo helpers write both positions, except SetToScrollToTop and SetToScrollToBottom,
	/// which place FreezerRestorePosition a full play area height past the range.
	/// </summary>
	public Vector3 SpringRestorePosition;
	public Vector3 FreezerRestorePosition;

	public bool ScrollingEnabled = true;
	/// <summary>
	/// Chooses the range formula in SetupList: with it, the range is inset by half the play area
	/// plus DownOffset; without it, the range is the raw half-length of the stack.
	/// </summary>
	public bool SpaciousScrolling = true;

	// Seconds until this list is no longer busy
	protected float mBusyTime = 0.0f;
	// While set, item animations are also checked when asking whether the list is busy
	protected bool mRequireBusyCheck = false;

	protected bool mFirstScrollApplied = false;

	// The items that make up this scrollable list
	protected FreezerScrollItem[] mItems = null;

	protected bool mAvailable = true;

	//
	// ACCESSORS AND MUTATORS
	//

	public float ListAbsoluteMax {
		// Widens the range by AbsoluteOffset on both ends.
		get { return RangeMax + AbsoluteOffset; }
	}

	public float ListAbsoluteMin {
		get { return RangeMin - AbsoluteOffset; }
	}

	public float UpOffset { get { return PlayAreaConstants.ShToWorld(PlayAreaConstants.FreezerProps.UpOffsetSh); } }

	public float DownOffset { get { return PlayAreaConstants.ShToWorld(PlayAreaConstants.FreezerProps.DownOffsetSh); } }

	public float AbsoluteOffset { get { return PlayAreaConstants.ShToWorld(PlayAreaConstants.FreezerProps.AbsoluteOffsetSh); } }

	// The position when half of list extends beyond the max range
	public float HalfMax { get { return RangeMax + UpOffset * 0.5f; } }
	// The position when half of list extends beyond the min range
	public float HalfMin { get { return RangeMin - DownOffset * 0.5f; } }

	public bool Available {
		get { return mAvailable; }
		set { mAvailable = value; }
	}


	public virtual void OnScrollToComplete() { }

	public float Speed {
		get { return rigidbody.velocity.magnitude; }
	}

	/// <summary>
	/// How much time it takes for the list's items to move off the edge of the screen
	/// </summary>
	public virtual float TransitOutBusyTime {
		get { return FridgeFreezerInput.instance.FreezerSinkParams.TransitOutTime; }
	}

	public virtual float TransitInBusyTime {
		get { return FridgeFreezerInput.instance.FreezerSinkParams.TransitInTime; }
	}



	/// <summary>
	/// Compares each entry with ==; returns false while the list has no items.
	/// </summary>
	public bool ContainsItem(FreezerScrollItem item) {
		if (mItems == null)
			return false;
		foreach (FreezerScrollItem fsi in mItems)
			if (fsi == item)
				return true;
		return false;
	}

	/// <summary>
	/// Returns the n-th item, counting from zero and only over items that have a T component, so
	/// index 1 is the second matching item. Returns null when fewer match. mItems must be set
	/// before calling.
	/// </summary>
	public T GetItem<T>(int componentTypeIndex) where T : Component {
		if (componentTypeIndex < 0)
			return null;
		int curCompCount = 0;
		for (int i = 0; i < mItems.Length; ++i) {
			MonoBehaviour mb = mItems[i] as MonoBehaviour;
			if (mb != null) {
				T t = mb.GetComponent<T>();
				if (t != null) {
					if (curCompCount == componentTypeIndex)
						return t;
					else
						++curCompCount;
				}
			}
		}
		return null;
	}

	public bool AddToListItems(FreezerScrollItem item) {
		if (item == null) {
			Debug.Log("Cannot add null item to list");
			return false;
		}
		else if (ContainsItem(item)) {
			Debug.Log("Cannot add item already contained in list");
			return false;
		}
		// Grows the array by copying it into one that is one slot longer; mItems must already be
		// non-null here.
		FreezerScrollItem[] tItems = new FreezerScrollItem[mItems.Length + 1];
		for (int i = 0; i < mItems.Length; ++i) {
			tItems[i] = mItems[i];
		}
		tItems[mItems.Length] = item;
		mItems = tItems;
		return true;
	}

	/// <summary>
	/// Keeps the larger of the new and the remaining busy time, so a shorter request never cuts a
	/// longer one short.
	/// </summary>
	public void MarkBusy(float busyDuration) {
		// Busy time for a list is measured in seconds until it is "unbusy"
		mBusyTime = Mathf.Max(FridgeFreezerInput.FreezerBusy(busyDuration), mBusyTime);

		// Once set, the flag stays on until CheckBusy finds every item idle.
		mRequireBusyCheck |= mBusyTime > 0.0f;
	}

	public virtual bool isBusy {
		get {
			// Check busy-ed time
			if (mBusyTime > 0.0f)
				return true;

			// Check transiting or in-transit items
			if (!mRequireBusyCheck)
				return false;

			return CheckBusy();
		}
	}

	/// <summary>
	/// Returns true on the first item whose sink animation is busy. The flag is cleared only when
	/// all items are idle, so isBusy keeps checking items while any of them is still animating.
	/// </summary>
	public bool CheckBusy() {
		if (mItems == null)
			return false;
		foreach (FreezerScrollItem fsi in mItems)
			if (fsi.SinkAnim.IsBusy)
				return true;
		mRequireBusyCheck = false;
		return false;
	}

	public bool FirstScrollApplied {
		get { return mFirstScrollApplied; }
		set { mFirstScrollApplied = value; }
	}

	public FreezerScrollItem[] Items { get { return mItems; } }
	public int ItemCount { get { return Items == null ? 0 : mItems.Length; } }

	public bool isActive { get { return FreezerInputHandler.IsActive(this); } }

	//
	// GENERAL SETUP METHODS
	//

	public void SetToTop() {
		// Keeps the x and y of the spring position and puts z at HalfMin for both restore
		// positions.
		Vector3 fpt = SpringRestorePosition;
		fpt.z = HalfMin;
		SpringRestorePosition = FreezerRestorePosition = fpt;
	}

	public void SetToBottom() {
		Vector3 fpt = SpringRestorePosition;
		fpt.z = HalfMax;
		SpringRestorePosition = FreezerRestorePosition = fpt;
	}

	public void SetToCenter() {
		Vector3 fpt = SpringRestorePosition;
		fpt.z = (RangeMax + RangeMin) * 0.5f;
		SpringRestorePosition = FreezerRestorePosition = fpt;
	}

	public void SetToZero() {
		Vector3 fpt = SpringRestorePosition;
		fpt.z = 0.0f;
		SpringRestorePosition = FreezerRestorePosition = fpt;
	}

	public void SetToScrollToTop() {
		// Scrolls to the item right after the first instruction item that is not last and returns
		// early, leaving SpringRestorePosition as ScrollTo set it. If there is none, the spring
		// goes to HalfMin.
		FreezerRestorePosition = new Vector3(0.0f, 0.0f, RangeMax + PlayAreaConstants.playAreaHeight);
		if (mItems != null) {
			int index = 0;
			foreach (FreezerScrollItem fsi in mItems) {
				MonoBehaviour mb = fsi as MonoBehaviour;
				FreezerInstructionItem fii = mb.GetComponent<FreezerInstructionItem>();
				if (fii != null) {
					if (index + 1 < mItems.Length) {
						ScrollTo(index + 1);
						return;
					}
				}
				++index;
			}
		}
		SpringRestorePosition = new Vector3(0.0f, 0.0f, HalfMin);
	}

	public void SetToScrollToBottom() {
		// Places the freezer restore one play area height below RangeMin and the spring at
		// HalfMax.
		FreezerRestorePosition = new Vector3(0.0f, 0.0f, RangeMin - PlayAreaConstants.playAreaHeight);
		SpringRestorePosition = new Vector3(0.0f, 0.0f, HalfMax);
	}

	/// <summary>
	/// Uses the same counting as GetItem; when nothing matches, CompleteScrollTo receives null and
	/// this returns false without moving.
	/// </summary>
	public bool ScrollTo<T>(int componentTypeIndex) where T : Component {
		if (componentTypeIndex < 0)
			return false;
		int curCompCount = 0;
		FreezerScrollItem toScrollTo = null;
		for (int i = 0; i < mItems.Length; ++i) {
			MonoBehaviour mb = mItems[i] as MonoBehaviour;
			if (mb != null) {
				T t = mb.GetComponent<T>();
				if (t != null) {
					if (curCompCount == componentTypeIndex) {
						toScrollTo = mItems[i];
						break;
					} else {
						++curCompCount;
					}
				}
			}
		}
		return CompleteScrollTo(toScrollTo);
	}

	/// <summary>
	/// A negative index gives float.MaxValue; otherwise this returns the local z of the matching
	/// item, so a match must exist.
	/// </summary>
	public float PositionOf<T>(int componentTypeIndex) where T : Component {
		if (componentTypeIndex < 0) return float.MaxValue;
		int curCompCount = 0;
		FreezerScrollItem toScrollTo = null;
		for (int i = 0; i < mItems.Length; ++i) {
			MonoBehaviour mb = mItems[i] as MonoBehaviour;
			if (mb != null) {
				T t = mb.GetComponent<T>();
				if (t != null) {
					if (curCompCount == componentTypeIndex) {
						toScrollTo = mItems[i];
						break;
					} else {
						++curCompCount;
					}
				}
			}
		}
		return toScrollTo.ItemTx.localPosition.z;
	}

	/// <summary>
	/// Indices outside 0 to Length-1 return false without scrolling.
	/// </summary>
	public bool ScrollTo(int ndx) {
		if (ndx < 0 || ndx >= mItems.Length) {
			return false;
		}
		return CompleteScrollTo(mItems[ndx]);
	}

	/// <summary>
	/// Selects the first item whose GameObject name is an exact, case-sensitive match.
	/// </summary>
	public bool ScrollTo(string itemName) {
		foreach (FreezerScrollItem fsi in mItems) {
			MonoBehaviour mb = fsi as MonoBehaviour;
			if (mb != null && string.Equals(mb.name, itemName)) {
				return CompleteScrollTo(fsi);
			}
		}
		return false;
	}

	public void ScrollTo(float z) {
		CompleteScrollTo(z);
	}

	public void ScrollAdd(float z) {
		// Offsets from the swipe target's current z rather than from the stored spring position.
		float newZ = FreezerInputHandler.instance.SwipeTarget.position.z;
		CompleteScrollTo(newZ + z);
	}

	/// <summary>
	/// Uses the negated local z of the item, so an item at local z 1.5 gives a spring z of -1.5,
	/// which brings the item to the list origin.
	/// </summary>
	protected virtual bool CompleteScrollTo(FreezerScrollItem toScrollTo) {
		if (toScrollTo == null)
			return false;
		float newZ = toScrollTo.ItemTx.localPosition.z;
		CompleteScrollTo(-newZ);
		return true;
	}

	/// <summary>
	/// Gestures are reset before the spring moves, so an ongoing swipe does not fight the new
	/// target.
	/// </summary>
	protected virtual void CompleteScrollTo(float z) {
		FreezerInputHandler.ResetGestures();
		SetSpringPosition(z);
		FirstScrollApplied = true;
		OnScrollToComplete();
	}

	/// <summary>
	/// The stored z is always updated, so an inactive list keeps its target until it becomes
	/// active.
	/// </summary>
	protected virtual void SetSpringPosition(float z) {
		SpringRestorePosition.z = z;
		if (isActive) {
			FreezerInputHandler.instance.SetSpringPosition(z, true);
		}
	}

	/// <summary>
	/// Stacks the items from the top down. The gap between neighbours is the larger of their
	/// ItemSpacing values, and the stack is then centred on zOffset. For example, sizes 2 and 4
	/// with spacing 1 give centres 1 and 5 and a total of 7, so halfMax is 3.5 and the items are
	/// placed at z 2.5 and -1.5.
	/// </summary>
	protected virtual float SetupList(FreezerScrollItem[] listItems, Transform overrideItemParent = null, float zOffset = 0) {
		mItems = listItems;
		// A null or empty array still replaces mItems but returns 0 and leaves the ranges
		// unchanged.
		if (listItems == null || listItems.Length == 0) {
			return 0.0f;
		}

		int len = listItems.Length;
		float[] positions = new float[len];

		float maxSize = 0;
		float horzMax = 0;
		float totalSize = 0;

		Transform selfTx = transform;

		int i = 0;

		float prevSpacing = 0f;
		float totalSecondarySpacing = 0f;

		// Move items to list and setup relative positions

		Transform parentTx = overrideItemParent == null ? selfTx : overrideItemParent;

		foreach (FreezerScrollItem fsi in listItems) {
			float mySpacing = fsi.ItemSpacing;
			// Don't add spacing before the first item
			if (i > 0)
				totalSecondarySpacing += Mathf.Max(mySpacing, prevSpacing);

			Vector3 size = fsi.GetBounds().size;
			horzMax = Mathf.Max(horzMax, size.x);
			maxSize = Mathf.Max(maxSize, size.z);

			totalSize += size.z;
			// Items without a parent go to the list or to the override parent
			if (fsi.ItemTx.parent == null)
				fsi.ItemTx.parent = parentTx;
			// This is the item's centre measured from the top of the stack; the running total then
			// moves past the item's full size.
			positions[i] = totalSecondarySpacing + size.z * 0.5f;
			totalSecondarySpacing += size.z;

			prevSpacing = mySpacing;
			++i;
		}

		// Get positions offset by half
		float max = totalSecondarySpacing;
		float halfMax = totalSecondarySpacing * 0.5f;

		i = 0;
		foreach (FreezerScrollItem fsi in listItems) {
			float toZ = halfMax - positions[i] + zOffset;
			fsi.AttachToList(this);
			fsi.PlaceAtZ(toZ);
			// Items that are already set up are not set up again.
			if (!fsi.isSetupComplete)
				fsi.CompleteItemSetup();
			++i;
		}

		float halfPlayAreaHeight = PlayAreaConstants.playAreaHeight * 0.5f;
		float downOffset = DownOffset;
		// On a stack shorter than the play area these come out inverted, and SetRanges collapses
		// them to their midpoint.
		float newRangeMax = halfMax + zOffset - halfPlayAreaHeight - downOffset;
		float newRangeMin = -halfMax + zOffset + halfPlayAreaHeight + downOffset;
		if (SpaciousScrolling)
			SetRanges(newRangeMax, newRangeMin);
		else
			SetRanges(halfMax + zOffset, -halfMax + zOffset);

		// Each new list starts scrolled to its top before the OnListItemsSetup hook runs.
		SetToScrollToTop();
		OnListItemsSetup();

		// The returned length includes both the item sizes and the gaps.
		return totalSecondarySpacing;
	}

	protected virtual void OnListItemsSetup() { }

	public void UnparentAllChildren() {
		// Collects the children into an array first, because reparenting while iterating the
		// transform would change the sequence being walked.
		Transform[] txs = new Transform[transform.childCount];
		int index = 0;
		foreach (Transform t in transform) {
			txs[index] = t; ++index;
		}
		foreach (Transform t in txs) {
			t.parent = null;
		}
	}

	public void DestroyAllChildren() {
		GameObjectUtils.DestroyAllChildren(transform);
	}

	public virtual void DeactivateAllChildren() {
		foreach (Transform t in transform) {
			GameObjectUtils.SetActiveRecursively(t.gameObject, false);
		}
	}

	public virtual void ActivateAllChildren() {
		foreach (Transform t in transform) {
			GameObjectUtils.SetActiveRecursively(t.gameObject, true);
		}
	}

	// Clear the scrollable list of its items, destroying its children
	public virtual void ClearList() {
		DestroyAllChildren(); mItems = null; mFirstScrollApplied = false; mBusyTime = 0.0f; PlayerScrollDistance = 0f;
	}

	//
	// MONOBEHAVIOUR STUFF
	//

	protected virtual void Start() {
		// Configure as a spring
		Rigidbody rb = rigidbody;
		if (rb == null)
			rb = gameObject.AddComponent<Rigidbody>();
		FreezerPrefabs.FreezerListParams props = MagnetMaker.Freezer._List;
		rb.angularDrag = props.ScrollListAngularDrag;
		rb.drag = props.ScrollListDrag;
		rb.mass = props.ScrollListMass;
		// Non-kinematic with no gravity, so only the forces applied to it move the list; the
		// constraints below leave z as its only free motion.
		rb.isKinematic = false;
		rb.useGravity = false;
		rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
	}

	// Update busy time until this list can become "unbusy"
	protected virtual void Update() {
		// Counts down to zero and never below it; isBusy reads this value.
		mBusyTime = Mathf.Max(mBusyTime - Time.deltaTime, 0f);
	}

	public virtual void OnListActivated() {
		// Creating the message object is the whole of the base activation step.
		new MessageListActivated(this);
	}

	public virtual void OnListDeactivated() {
	}

	public virtual void AssignItemsToInterfacePositions() {
		if (Items == null)
			return;
		foreach (FreezerScrollItem fsi in Items) {
			fsi.RenormalizeToInterfacePosition();
		}
	}

	public void SetRestorePosition(Vector3 springWorldPos, Vector3 freezerWorldPos) {
		SpringRestorePosition = springWorldPos;
		FreezerRestorePosition = freezerWorldPos;
	}

	// When the range is inverted, collapse it to its middle
	private void ApplyRangeClamp() {
		// For example, a max of -1 and a min of 1 both become 0.
		if (RangeMax < RangeMin) {
			float middle = (RangeMax + RangeMin) * 0.5f;
			RangeMax = RangeMin = middle;
		}
	}

	// Sets the list's range min and max z position travelled
	public void SetRanges(float rMax, float rMin) {
		RangeMax = rMax; RangeMin = rMin;
		ApplyRangeClamp();
	}

	public List<Bounds> AssembleBoundsFromChildren(Transform tx) {
		List<Bounds> bounds = new List<Bounds>();
		Renderer[] renderers = tx.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
			bounds.Add(r.bounds);
		return bounds;
	}

	// Calculates the range of travel of the FreezerList based on the given Bounds list
	// (a null or empty list gives a zero range)
	public void CalculateRanges(List<Bounds> bounds) {
		// These sentinels survive only when the list has no bounds; the MaxValue test below
		// detects that case.
		float yMax = float.MinValue;
		float yMin = float.MaxValue;
		if (bounds != null) {
			foreach (Bounds b in bounds) {
				yMax = Mathf.Max(yMax, b.center.z + b.extents.z);
				yMin = Mathf.Min(yMin, b.center.z - b.extents.z);
			}
			if (yMin == float.MaxValue) {
				RangeMax = 0f;
				RangeMin = 0f;
			} else {
				// For example, bounds spanning z from -3 to 5 give a span of 8, so the range
				// starts at 4 and -4.
				float tRange = (yMax - yMin);
				RangeMax = tRange * 0.5f; RangeMin = tRange * -0.5f;

				float playOffset = PlayAreaConstants.playAreaHeight * 0.5f;
				float myOffset = DownOffset;
				// The max end is pulled in by half the play area plus DownOffset and the min end
				// by half the play area plus UpOffset. With a play area height of 6 and zero
				// offsets, 4 and -4 become 1 and -1.
				RangeMax -= playOffset + myOffset;

				myOffset = UpOffset;
				RangeMin += playOffset + myOffset;
				ApplyRangeClamp();
			}
		}
		else {
			RangeMax = 0f;
			RangeMin = 0f;
		}
	}

	/// <summary>
	/// Only resets gestures; subclasses that override this call into it as their base step.
	/// </summary>
	public virtual void OnHoldComplete(object Param) {
		FreezerInputHandler.ResetGestures();
	}
}
