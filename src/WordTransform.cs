using UnityEngine;

// Contains the neccesary information to represent a Word Object in memory, such as the Transform of the GameObject taht is displaying the text, and the TextMesh Component
public class WordTransform : MonoBehaviour {

	public Transform Tx;					// The Transform of the Word
	public TextMesh TextM;					// The Textmesh that represents the Word, tied to the GameObject on which this script is attached

	// Use this for initialization
	void Start () {
		// Only set here, so Tx is null before Start unless assigned in the Inspector.
		Tx = transform;						// Sets the initial value for this Word's Transform
	}

	// half the width of the word's bounding box
	public float textWidth {

		get {
			return TextM.renderer.bounds.extents.x;
		}
	}

	// half the depth (z extent) of the word's bounding box
	public float textHeight {

		get {
			// Z, not y: matches visual height only for text lying in the x-z plane.
			return TextM.renderer.bounds.extents.z;
		}
	}

	public Bounds textBounds {

		get {
			return TextM.renderer.bounds;
		}
	}

	// The text that this object contains
	public string text {

		get {
			return TextM.text;
        }

		set {
			TextM.text = value;
        }
    }

	// Makes the game object that this script is attached to active
	public void Activate() {
		gameObject.SetActive (true);
	}
	
	public void Deactivate() {
		gameObject.SetActive(false);
	}
	
	// boolean getter to tell whether or not the game object that this script is attached to is active
	public bool isActive {
		get {
			// Stays false after Activate while any parent is inactive.
			return gameObject.activeInHierarchy;
		}
	}
}
