/*
 * Runs a store icon that toggles a selected state on tap, animates between its interface pose and
 * a zoomed pose, and starts equipment drags. Tap flips mIsTapped and broadcasts
 * MessageStoreIconSelected with this icon or null. Update then moves mZoomRemainder toward
 * ZoomTime while tapped, or toward zero otherwise, and interpolates MagnetTx between the start and
 * zoom poses that SetupZoom computes. Drags borrow the shared StoreManager.Drag.DragCollider, move
 * it by projecting the finger onto the surface, and hand it back in ClearDragging. Purchase
 * messages, registered for in Start, fire a star burst on the magnet when they match EquipType.
 */
using UnityEngine;
using System;

public abstract class StoreIcon : HintMagnet
{
	public override bool IsTapped ()
	{
		return mIsTapped;
	}
	/// <summary>
	/// Clears the selection without sending a message and reports whether it had been set, so the
	/// zoom animation runs back out on the following updates.
	/// </summary>
	public virtual bool Untap ()
	{
		bool wasTapped = mIsTapped;
		mIsTapped = false;
		return wasTapped;
	}
	public int UpgradeLevel 
	{
		get {
			return EquipType.UpgradeLevel;
		}
		set {
			EquipType.UpgradeLevel = value;
		}
	}
	public override bool Tap (FingerHoldNotifier notifier) {
		// A busy icon can still be deselected but cannot be newly selected. Deselecting sends the
		// message with null.
		if (!isBusy || mIsTapped) {
			mIsTapped = !mIsTapped;
			new MessageStoreIconSelected (mIsTapped ? this : null);
		}
		return true;
	}
	public static float ZoomTime {
		get {
			return StoreManager.Equipage.IconZoomTime;
		}
	}
	public void ForceToZoom () {
		MagnetTx.localPosition = mZoomPos;
		MagnetTx.localScale = mZoomScale;
	}
	public void ForceToInterface () {
		MagnetTx.localPosition = mStartPos;
		MagnetTx.localScale = mInterfaceScale;
	}
	/// <summary>
	/// True while mZoomRemainder has not yet reached the end that the current tap state is heading
	/// for: ZoomTime when tapped, zero when not.
	/// </summary>
	public bool IsZoomTransitioning {
		get {
			if (mIsTapped) {
				return mZoomRemainder < ZoomTime;
			}else {
				return mZoomRemainder > 0f;
			}
		}
	}
	public override void OnPresentationDeactivated ()
	{
		ClearDragging ();
		mTransferring = false;
	}
	public override bool isBusy 
	{
		get {
			if (mTransferring) {
				return true;
			}
			return base.isBusy;
		}
	}
	public override bool ReceiveDragBegin (int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Bank and powers icons, busy icons and unpurchased equipment refuse the drag, so the
		// finger input is left to other handlers.
		if (Front == StoreFront.BANK) {
			return false;
		}
		if (Front == StoreFront.POWERS) {
			return false;
		}
		if (isBusy) {
			return false;
		}
		if (!EquipType.IsPurchased) {
			return false;
		}
		
		// Dragging a selected icon sends MessageFridgeTapClear. The assert requires that no drag
		// is already active, because the collider is shared.
		if (mIsTapped) {
			new MessageFridgeTapClear();
		}
		Asserts.Assert (mDrag == null);

		mDrag = StoreManager.Drag.DragCollider;
		// The finger's screen position is mapped onto the surface at the drag display height.
		// ReceiveDragMove does the same for each move.
		Vector3 worldPos = PlayAreaConstants.ScreenToSurface(fingerPos, StoreManager.Drag.DisplayHeight);
		mDrag.ActivateDrag (worldPos, EquipType);

		return true;
	}
	public override void ReceiveDragEnd (int fingerIndex, Vector2 fingerPos) {
		ClearDragging ();
	}
	public override void ReceiveDragMove (int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (mDrag != null) {
			Vector3 worldPos = PlayAreaConstants.ScreenToSurface(fingerPos, StoreManager.Drag.DisplayHeight);
			mDrag.UpdatePosition (worldPos);
		}
	}
	/// <summary>
	/// Deactivates the borrowed collider, if any, and drops the reference. When no drag is active
	/// it only sets mDrag to null.
	/// </summary>
	public void ClearDragging () {
		if (mDrag != null) {
			mDrag.DeactivateDrag();
		}
		mDrag = null;
	}
	public abstract StoreIconType IconType { get; }
	public Texture2D		Tex;
	public StorePresentation OwnerContainer;
	public StoreFront 		Front;
	public Transform		MagnetTx;
	protected MagnetImageContents	mContents;
	protected bool			mIsTapped = false;
	public EquipmentType	EquipType;
	protected float 	mZoomRemainder = 0f;
	protected bool		mTransferring = false;
	protected EquipDragCollider	mDrag;
	protected Vector3	mStartPos;
	protected Vector3	mZoomPos;
	protected Vector3	mZoomScale;
	protected Vector3	mInterfaceScale;
	protected override void Awake ()
	{
		mContents = Magnet.GetComponentInChildren<MagnetImageContents> ();
		Asserts.Assert (mContents != null);
		base.Awake ();
	}
	protected override void Start ()
	{
		base.Start ();
		Messenger.Register (typeof(MessageStorePurchase), gameObject);
	}
	public virtual void Update () {
		if (IsZoomTransitioning) {
			if (IsTapped()) {
				mZoomRemainder += Time.deltaTime;
			}else {
				mZoomRemainder -= Time.deltaTime;
			}
			// Clamped so a long frame cannot overshoot. Example: with ZoomTime 0.5 and
			// mZoomRemainder 0.25, interp is 0.5, SmoothStep keeps 0.5, and the icon sits halfway
			// between both poses.
			mZoomRemainder = Mathf.Clamp (mZoomRemainder, 0, ZoomTime);
			float interp = mZoomRemainder / ZoomTime;
			interp = Mathf.SmoothStep (0, 1, interp);
			Vector3 pos = Vector3.Lerp (mStartPos, mZoomPos, interp);
			Vector3 scale = Vector3.Lerp (mInterfaceScale, mZoomScale, interp);
			MagnetTx.localPosition = pos;
			MagnetTx.localScale = scale;
		}
	}
	protected virtual void SetupEquipmentType (EquipmentType et)
	{
		EquipType = et;
	}
	protected virtual void SetupZoom ()
	{
		mInterfaceScale = new Vector3 (1f, 1f, 1f);

		// The zoom target is centred horizontally on the fridge and lowered from its top by the
		// zoomed width. It is never lower than area.yMin plus three quarters of a magnet height.
		Rect area = OwnerContainer.TotalIconArea;
		float zoomX = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right) * 0.5f;
		float zoomW = StoreManager.Prefabs.PurchaseBox.magnetWidth * StoreManager.Equipage.ZoomScale;
		float zoomY = PlayAreaConstants.FridgeSize.Top - zoomW;
		float zoomH = StoreManager.Prefabs.PurchaseBox.magnetHeight;
		zoomY = Mathf.Max (zoomY, area.yMin + zoomH * 0.75f);
		Vector3 zoomPos = new Vector3 (zoomX, PlayAreaConstants.instance.MagnetDepth * 0.5f, zoomY);

		// A ray from the camera through that target is intersected with a camera-facing plane at
		// SelectedIcon_ZoomHeight. The icon therefore rises toward the camera while staying on the
		// same line of sight.
		Vector3 camPos = Camera.main.transform.position;
		Vector3 objTarget = zoomPos - camPos;
		objTarget.Normalize ();
		Ray ray = new Ray (camPos, objTarget);
		
		zoomPos.y =	StoreManager.Equipage.SelectedIcon_ZoomHeight;
		Plane xzPlane = new Plane (-Camera.main.transform.forward, zoomPos);
		float intrxDist;
		Vector3 intColl;
		IntrxRayPlane.Intersect (ray, xzPlane, out intrxDist, out intColl);

		// Stored relative to Tx.position, with the start pose at the local origin.
		mZoomPos = intColl - Tx.position;
		mStartPos = new Vector3 (0f, 0f, 0f);
		
		// Uniform scale that makes the magnet's width equal the zoomed box width.
		float s = zoomW / magnetWidth;
		mZoomScale = new Vector3 (s, s, s);
	}
	/// <summary>
	/// Runs only for purchases of this icon's equipment. Heart purchases use the hearts particle
	/// system; other purchases pass null.
	/// </summary>
	private void _StorePurchase (MessageStorePurchase msg) {
		if (msg.Equipment == EquipType) {
			ShootingStars stars = PlayAreaConstants.Stars;
			if (stars != null) {
				ParticleSystem ps = null;
				if (msg.Equipment.Power == PowerType.HEART_PURCHASE) {
					ps = stars.Hearts;
				}
				Vector3 collisionPoint = Magnet.transform.position;
				stars.FireCollision (collisionPoint, collisionPoint.y, 1, ps, -1f, true);
			}
		}
	}
}
