/*
 * Tints the drag preview: attaching to a slot gives the magnet body EquipActivationColor and the
 * image white, while releasing makes both a translucent white at DisplayAlpha.
 */
using UnityEngine;

/// <summary>
/// Equip drag display.
/// </summary>
public class EquipDragDisplay : MonoBehaviour {
	public EquipDragCollider DragCo;
	public Transform Tx;
	public MagnetController Magnet;
	public MagnetImageContents Img;
	private Material mMagnetMaterial;
	private Material mDisplayMaterial;


	public Vector3 Size {
		get {
			// Magnet size scaled component-wise by local scale.
			return Vector3.Scale(Magnet.magnetSize, Tx.localScale);
		}
	}

	public void SetTexture(Texture2D tex) {
		Img.SetImage(tex);
	}

	public void OnAttachToEquipmentSlot() {
		// Materials are fetched lazily on first use; reading renderer.material gives this renderer
		// its own instance, so tinting leaves shared materials alone.
		if (mMagnetMaterial == null) {
			mMagnetMaterial = renderer.material;
			mDisplayMaterial = Img.renderer.material;
		}
		mMagnetMaterial.color = StoreManager.Drag.EquipActivationColor;
		mDisplayMaterial.color = Color.white;
	}

	public void OnReleaseFromEquipmentSlot() {
		if (mMagnetMaterial == null) {
			mMagnetMaterial = renderer.material;
			mDisplayMaterial = Img.renderer.material;
		}
		Color col = new Color(1f, 1f, 1f, StoreManager.Drag.DisplayAlpha);
		mMagnetMaterial.color = col;
		mDisplayMaterial.color = col;
	}
}
