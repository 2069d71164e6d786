using UnityEngine;

// Maintains a box mesh with a static color applied, which is swapped for its grayscale version
// when the box is grayed out.
//
// Both meshes are prebuilt assets.  This frees us from having to modify the mesh at runtime, which is causes considerable lag.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MagnetController))]
[ExecuteInEditMode]
public class ColoredBox : MagnetBehavior, GrayableItem, InterfaceElement, MagnetGeometry, MagnetInterface {

	/// <summary>
	/// These private fields mirror the public *Property fields. Awake copies the serialized values
	/// in, so values set in the editor become the runtime state.
	/// </summary>
	private Vector3 mScale;
	private Color mColor;
	private bool mGrayed;
	private ColorPermanence mPermanence;

	// For copy-paste in editor.  We can't use properties in custom editor scripts apparently.
	public Vector3 ScaleProperty;
	public Color ColorProperty;
	
	public bool GrayProperty;
	
	public Mesh ColorMeshAsset;
	public Mesh GrayscaleMeshAsset;
	public MeshFilter MFilter;

	void Awake() {
		mScale = ScaleProperty;
		mColor = ColorProperty;
		mGrayed = GrayProperty;
		MFilter = GetComponent<MeshFilter>();
	}
	
	/// <summary>
	/// Assigning the same permanence again does not swap the mesh.
	/// </summary>
	public override ColorPermanence Permanence { get { return mPermanence; } set { if(mPermanence!=value) { mPermanence = value; UpdateMesh(); } } }

	// Return the most recently updated values.
	public Vector3 Scale { get { return mScale; } }
	public Color MagnetColor { get { return mColor; } }

	public void ScaleNoResize(Vector3 scale) {
		mScale = scale;
		ScaleProperty = scale;
	}
	
	// Only meant to be used in editor code.
	public void ScaleAndResize(Vector3 scale, bool resizeCollider) {
		Asserts.Assert(!Application.isPlaying);

		Mesh mesh = MFilter.sharedMesh;
			
		mScale = scale;
		ScaleProperty = scale;
			
		// w is where the back face sits, at -.5 of the depth, so the box spans the full depth from
		// +.5 to -.5.
		float w = -.5f; // in wall
		// The variable names are crossed, but each scale axis still lands on the same mesh axis.
		// For example, scale (2,1,4) gives x at ±1, y at ±.5 and z at ±2.
		float x=mScale[0];
		float y=mScale[2];
		float z=mScale[1];
			
		// There are 24 vertices. Their order must match the triangles of the prebuilt mesh and the
		// 24-entry UV array in SetColorAndUv.
		Vector3[] vertices = new Vector3[] {
			new Vector3(.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, -.5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, -.5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, w*y)
		};
			
		// This writes to the shared mesh asset, so every object using that asset is resized too.
		mesh.vertices = vertices;
		
		if (resizeCollider) {
			BoxCollider boxCollider = collider as BoxCollider;
			if(boxCollider != null) {
				// The collider size is taken straight from Scale, so it matches the vertex extents
				// built above.
				boxCollider.size = this.Scale;
			}
		}
	}

	// Sets the magnet color.
	// WARNING: If the color is NOT in ou palette, this will cause everything to look black.  If you aren't generating the ColoredMagnets yourself, MAKE SURE the color is in the palette.
	public void SetColor_DontModifyMesh(Color c) {
		mColor = c;
		ColorProperty = c;
	}

	// Sets the color (and mesh V-value)
	public void SetColor(Color c) {
		SetColorAndUv(c, MagnetColors.GetColorUv_VValue(c));
	}

	public void GrayOut(bool gray) {
		// If the gray state is unchanged, nothing is written and the mesh is not swapped.
		if (mGrayed == gray) { return; }

		mGrayed = gray;
		GrayProperty = gray;

		UpdateMesh();
	}

	/// <summary>
	/// A GRAY or COLORED permanence overrides the grayed flag. Any other permanence follows
	/// mGrayed.
	/// </summary>
	public void UpdateMesh() {
		switch (mPermanence) {
			case ColorPermanence.GRAY:
				MFilter.sharedMesh = GrayscaleMeshAsset; 
				break;
			case ColorPermanence.COLORED:
				MFilter.sharedMesh = ColorMeshAsset; 
				break;
			default:
				MFilter.sharedMesh = mGrayed ? GrayscaleMeshAsset : ColorMeshAsset; 
				break;
		}
	}

	// SUPER system intensive debug method!  Only use in editor or loads of methods!  Mostly used to copy old colors to new texture palettes.
	public bool SetColorIfFound(Color c) {
		bool valid;
		float texVValue = MagnetColors.GetColorUv_AndFound(c, out valid);
		// If the colour is not found in the palette, the colour, the properties and the UVs all
		// stay untouched.
		if (!valid) { return false; } // can't turn this magnet into this color?  Just skip...
		SetColorAndUv(c, texVValue);
		return true;
	}

    // WARNING: Only use this if you know what you are doing.  We re-assign the color memory to the same value...
    // When you modify the scale, calling this method won't force a color change.   Some meshes need to know the grayed attribute as part of their setup (like ColoredCircle)
    public void SetGrayNoModify(bool grayed) {
        mGrayed = grayed;
    }
	
	/// <summary>
	/// Editor only. U selects the colour column (.25) or the gray column (.75), and V selects the
	/// palette row. Every vertex gets the same UV, so the box shows one flat colour. A gray flag
	/// changed through SetGrayNoModify only appears in the UVs after this runs again.
	/// </summary>
	public void SetColorAndUv(Color c, float texV) {
		Asserts.Assert(!Application.isPlaying);
		Mesh mesh = MFilter.sharedMesh;
		
		this.mColor = c; // So scale works...
		ColorProperty = c;
		GrayProperty = mGrayed;
		
		// Normal...
		float textureU = mGrayed ? .75f : .25f; // gray U=.75, color U=.25...
		Vector2[] uvs = new Vector2[] { 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV), 
			new Vector2(textureU, texV)
		};
		mesh.uv = uvs;

	}
	
	/// <summary>
	/// The magnet* members read ScaleProperty, while width, height and depth read mScale. The two
	/// match as long as the scale is set through ScaleNoResize or ScaleAndResize.
	/// </summary>
	public override float magnetWidth { get { return ScaleProperty.x; } }
	public override float magnetHeight { get { return ScaleProperty.z; } }
	public override float magnetDepth { get { return ScaleProperty.y; } }
	public override Vector3 magnetSize { get { return ScaleProperty; } }
	public override Color magnetColor { get {return MagnetColor;} }
	public override float magnetColorRatio { get { return 0f; } }
	public override MagnetBehavior magnetMesh { get { return this; } }
	public override Transform magnetTx { get { return transform; } }
    public override GameObject magnetGo { get { return gameObject; } }

	public override bool GrayedOut { get { return mGrayed; } set { GrayOut(value); } }

    //-----------
    // MagnetInterface

    // Return the position.
    public Vector3 interfacePos { get { return this.transform.position; } }

    // Transitioning
    public TransitionCapacity transitCaps { get { return TransitionCapacity.FIXED; } }
    /// <summary>
    /// Boxes never transition, so setting the state throws.
    /// </summary>
    public TransitionState transitState { get { return TransitionState.IDLE; } set { throw new System.NotSupportedException(); } }
    public bool inTransition { get { return false; } }

	public float width { get { return Scale.x; } }
	public float height { get { return Scale.z; } }
	public float depth { get { return Scale.y; } }

}
