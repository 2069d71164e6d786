using UnityEngine;

/// <summary>
/// Collider that threatens to change your equipment if you let it...
/// </summary>
[RequireComponent (typeof(BoxCollider))]
public class EquipmentCollider : MonoBehaviour {
	/// <summary>
	/// Box collider for detection.
	/// </summary>
	private BoxCollider mCollider;

	public EquipmentIcon Icon;

	protected Vector3 mSize;

	/// <summary>
	/// Gets the equip collider, never null.
	/// </summary>
	public BoxCollider EquipCollider {
		get {
			// Recreates the box if it was removed, so callers never receive null.
			if (mCollider == null) {
				mCollider = gameObject.AddComponent<BoxCollider>();
			}
			return mCollider;
		}
	}

	void Awake() {
		mCollider = GetComponent<BoxCollider>();
		if (mCollider == null) {
			mCollider = gameObject.AddComponent<BoxCollider>();
		}
	}

	/// <summary>
	/// Returns the set collider dimension
	/// </summary>
	/// <value>The size.</value>
	public Vector3 Size 
	{
		get {
			return mSize;
		}
		set {
			// Setting Size reuses the current Icon; it is not cleared.
			Setup(value, Icon);
		}
	}

	public void Setup(Vector3 sz, EquipmentIcon icon) {
		mSize = sz;
		BoxCollider c = EquipCollider;
		c.size = sz;
		Icon = icon;
	}

	public void Setup(Vector3 c, Vector3 sz, EquipmentIcon icon) {
		Setup(sz, icon);
		// This uses the field that Setup just filled through EquipCollider.
		mCollider.center = c;
	}

	void OnTriggerEnter(Collider other) {
		EquipDragCollider dragCollider = other.gameObject.GetComponent<EquipDragCollider>();
		if (dragCollider != null) {
			// Any trigger contact from a drag collider claims its display, so the slot entered
			// last takes over.
			dragCollider.BorrowDisplay(this, Icon);
		}
	}

	void OnTriggerExit(Collider other) {
		EquipDragCollider dragCollider = other.gameObject.GetComponent<EquipDragCollider>();
		if (dragCollider != null) {
			dragCollider.ReturnDisplay(this);
		}
	}
}
