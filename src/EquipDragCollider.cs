#define _DEBUG
using UnityEngine;

/// <summary>
/// Equip drag collider.
/// </summary>
public class EquipDragCollider : MonoBehaviour {
	public Transform Tx;
	public StoreIcon Parent;
	public EquipDragDisplay DragDisplay;
	protected EquipmentCollider mEquipCollider;

	/// <summary>
	/// Null whenever no drag is in progress; DeactivateDrag clears it.
	/// </summary>
	public EquipmentType EquipType; // In the bank this is the store equip type.

	public float LastActiveTime;

	/// <summary>
	/// Use this to figure out which display type you're dropping, which is used by the collider
	/// when it drops or links
	/// </summary>
	/// <value>The equip collider.</value>
	public EquipmentCollider EquipCollider {
		get {
			return mEquipCollider;
		}
	}

	public bool isDisplayAttached {
		get {
			return mEquipCollider != null;
		}
	}

	public bool isActive {
		get {
			return gameObject.activeInHierarchy;
		}
	}

	public void ActivateDrag(Vector3 p, EquipmentType eq) {
		Asserts.Assert(eq != null);
		// Bank equipment cannot be dragged, so the call returns without activating anything.
		if (eq.Front == StoreFront.BANK) return;
		EquipType = eq;
          	Texture2D tex = MagnetMaker.AssociatedTexture(eq);
		GameObjectUtils.SetActiveRecursively(gameObject, true);
		GameObjectUtils.SetActiveRecursively(DragDisplay.gameObject, true);
                DragDisplay.SetTexture(tex);
		// A new drag starts with no slot owning the display, even if one did from an earlier drag.
		ClearDisplayOwner();
		UpdatePosition(p);
	}
 	
	/// <summary>
	/// This drag collider is dropped, detach it from its parent, return it to the 
	/// store collection.
	/// </summary>
 	public void DeactivateDrag() {
		// Equipment is applied only when the drop happens over a slot collider; dropping elsewhere
		// just hides the drag.
		if (mEquipCollider) {
			Asserts.Assert(EquipType != null); /* Can't be null if we have a collider!? */
			EquipmentInventory ei = StoreManager.GetInventory(EquipType.Front);
			if (ei != null) {
				ei.Equip(EquipType, mEquipCollider.Icon.EquipmentIndex);
			} else {
				Debug.LogError("Unable to find inventory for " + EquipType.Front);
			}
		}
		EquipType = null;
		ClearDisplayOwner();
		LastActiveTime = Time.time;
		GameObjectUtils.SetActiveRecursively(gameObject, false);
		GameObjectUtils.SetActiveRecursively(DragDisplay.gameObject, false);
	}
	
 	public void UpdatePosition(Vector3 p) {
		/* Shift up in z to draw over the fridge */
		Vector3 ty = p;
		// The collider and the display are both raised by the same offset above the finger. The
		// collider uses local position and the display uses world position.
		ty.z += PlayAreaConstants.ShToWorld(StoreManager.Drag.DisplayAboveFingerSh);
		Tx.localPosition = ty;
		float pz = PlayAreaConstants.ShToWorld(StoreManager.Drag.DisplayAboveFingerSh);
		p.z += pz;
		DragDisplay.Tx.position = p;
 	}

	public void ClearDisplayOwner() {
		mEquipCollider = null;
		DragDisplay.OnReleaseFromEquipmentSlot();
	}

	/// <summary>
	/// Provide the given collider to borrow my wonderful appearance
	/// </summary>
	public void BorrowDisplay(EquipmentCollider ec, EquipmentIcon icon) {
		// A null collider is treated as a release instead of leaving a stale owner.
		if (ec == null) {
			Debug.LogWarning("Null equip collider requested borrow.  Prefer ClearDisplayOwner.");
			ClearDisplayOwner();
			return;
		}
		mEquipCollider = ec;
		DragDisplay.OnAttachToEquipmentSlot();
	}
 	
	private void SetDisplayAbove(EquipmentIcon icon) {
		Vector3 newPos = icon.transform.position;
		float dispHeight = icon.magnetHeight;
		float heightFromFridge = dispHeight * DragDisplay.Tx.localScale.x * 0.5f;
	 	newPos.z += heightFromFridge + (dispHeight * 0.5f);
	 	DragDisplay.Tx.position = newPos;
 	}

	/// <summary>
	/// Stop and return the display collider if specified by given collider
	/// </summary>
	public void ReturnDisplay(EquipmentCollider ec) {
		// An exit from a slot that does not own the display is ignored, so overlapping slots do
		// not release each other.
		if (ec == mEquipCollider) ClearDisplayOwner();
 	}
}
