/*
 * Shows a stamp texture on this object's material, and Go is active only while a texture is set.
 * ApplyStamp divides the dimensions by the parent's local scale so the parent's scale times the
 * new local scale gives back the requested size; for example 2 units wide under a parent scaled 4
 * gives a local scale of 0.5.
 */
using UnityEngine;

public class StampSurface : MonoBehaviour {
	protected Material mMat;
	public GameObject Go;

	public Material Mat {
		get {
			if (mMat == null) {
				mMat = renderer.material;
			}
			return mMat;
		}
	}

	public bool IsStamped {
		get { return Mat.mainTexture != null; }
	}

	private void OnEnable() {
		if (!IsStamped) {
			Go.SetActive(false);
		}
	}

	public void ClearSurface() {
		Mat.mainTexture = null;
		if (Go.activeInHierarchy) Go.SetActive(false);
	}

	public void ApplyStamp(Texture tex, Vector3 dimensions, Quaternion rotation) {
		Transform tr = transform;
		var parentScale = tr.parent.localScale;
		dimensions.x /= parentScale.x;
		dimensions.y /= parentScale.y;
		dimensions.z /= parentScale.z;
		tr.localScale = dimensions;
		tr.localRotation = rotation;
		Mat.mainTexture = tex;
		if (!Go.activeInHierarchy) Go.SetActive(true);
	}
}
