using UnityEngine;

// Maintains a magnet mesh with a static color applied, which is swapped for its grayscale version
// when the magnet is grayed out.
//
// Both meshes are prebuilt assets.  This frees us from having to modify the mesh at runtime, which is causes considerable lag.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MagnetController))]
[ExecuteInEditMode]
public class ColoredMagnet : MagnetBehavior, GrayableItem, InterfaceElement, MagnetGeometry, MagnetInterface {

	private Vector3 mScale;
	private Color mColor;
	/// <summary>
	/// The ratio decides how deep the inner wall sits. It is kept in sync with RatioProperty by the
	/// setters below.
	/// </summary>
	private float mRatio;
	private bool mGrayed;
	private ColorPermanence mPermanence;


	// For copy-paste in editor.  We can't use properties in custom editor scripts apparently.
	public Vector3 ScaleProperty;
	public Color ColorProperty;
	public float RatioProperty;
	
	public bool GrayProperty;
	
	public Mesh ColorMeshAsset;
	public Mesh GrayscaleMeshAsset;
	public MeshFilter MFilter;

	void Awake() {
		mScale = ScaleProperty;
		mColor = ColorProperty;
		mRatio = RatioProperty;
		mGrayed = GrayProperty;
		MFilter = GetComponent<MeshFilter>();
	}
	
	public override ColorPermanence Permanence { get { return mPermanence; } set { if(mPermanence!=value) { mPermanence = value; UpdateMesh(); } } }

	// Return the most recently updated values.
	public Vector3 Scale { get { return mScale; } }
	public Color MagnetColor { get { return mColor; } }
	public float ColorRatio { get { return mRatio; } }

	
	public void ScaleNoResize(Vector3 scale) {
		mScale = scale;
		ScaleProperty = scale;
	}

	/// <summary>
	/// Stores the ratio without touching the vertices. The mesh keeps its old wall position until
	/// it is rebuilt.
	/// </summary>
	public void ColorRatioNoModify(float ratio) {
		mRatio = ratio;
		RatioProperty = mRatio;
	}

	/// <summary>
	/// Rebuilds the vertices through ScaleAndResize, which asserts that the game is not playing, so
	/// this is usable only in the editor.
	/// </summary>
	public void SetColorRatio(float ratio) {
		mRatio = ratio;
		RatioProperty = mRatio;
		ScaleAndResize(Scale, false);
	}

	private void ScaleMeshVertices(Mesh m) {
		// The wall sits at -.5 + ratio of the depth. Ratio 0 puts it on the back face and .5 puts
		// it at the centre. With depth 4 and ratio .25, w is -.25 and the wall sits at z = -1.
		float w = -.5f + RatioProperty; // in wall
		float x=this.mScale[0];
		float y=this.mScale[2];
		float z=this.mScale[1];
		
		// There are 40 vertices. The first 20 cover the front section down to the wall, and the
		// last 20 cover the wall down to the back face. This split must match the UV array in
		// SetColorAndUv.
		Vector3[] vertices = new Vector3[] {
			new Vector3(.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, -.5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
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
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y)
		};
		
		// This writes to the mesh asset passed in, so it affects every object sharing that asset.
		m.vertices = vertices;
	}


	// Only used to test performance changes with toggling
	public void RuntimeResize(Vector3 scale, bool resizeCollider) {
		Mesh mesh = MFilter.sharedMesh;
		
		mScale = scale;
		ScaleProperty = scale;
		
		float x=mScale[0];
		float y=mScale[2];
		float z=mScale[1];
		
		// Reads the current vertices to measure the previous size. Vertices 0 and 1 differ only in
		// x, and vertex 21 lies on the back face at -.5 of the depth.
		Vector3 topFace = mesh.vertices[0];
		Vector3 botFace = mesh.vertices[1];
		Vector3 sideFace = mesh.vertices[2];
		Vector3 endFace = mesh.vertices[16 + 5];
		
		float lastXSize = (topFace.x - botFace.x);
		float lastYSize = (sideFace.y - topFace.y);
		float lastZSize = (topFace.z - endFace.z);
		
		float xChange = Mathf.Abs(x - lastXSize);
		float yChange = Mathf.Abs(y - lastZSize);
		float zChange = Mathf.Abs(z - lastYSize);
		
		if(xChange > float.Epsilon || yChange > float.Epsilon || zChange > float.Epsilon) {
			// Both assets are rescaled so that swapping between gray and colour keeps the same
			// size. This method uses RatioProperty, which equals ColorRatio when the ratio is set
			// through the setters.
			ScaleMeshVertices(ColorMeshAsset);
			ScaleMeshVertices(GrayscaleMeshAsset);
		}
		
		if (resizeCollider) {
			BoxCollider boxCollider = collider as BoxCollider;
			if(boxCollider != null) {
				boxCollider.size = this.Scale;
			}
		}
	}


	// Only meant to be used in editor code.
	public void ScaleAndResize(Vector3 scale, bool resizeCollider) {
		Asserts.Assert(!Application.isPlaying);
		Mesh mesh = MFilter.sharedMesh;
		
		mScale = scale;
		ScaleProperty = scale;
		
		// The same wall rule as in ScaleMeshVertices, but read from ColorRatio.
		float w = -.5f + this.ColorRatio; // in wall
		float x=mScale[0];
		float y=mScale[2];
		float z=mScale[1];
		
		// This must stay identical to the layout in ScaleMeshVertices so that both resize paths
		// produce the same mesh.
		Vector3[] vertices = new Vector3[] {
			new Vector3(.5f*x, -.5f*z, .5f*y),
			new Vector3(-.5f*x, -.5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, .5f*y),
			new Vector3(-.5f*x, .5f*z, .5f*y),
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
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, -.5f*z, w*y),
			new Vector3(-.5f*x, .5f*z, -.5f*y),
			new Vector3(-.5f*x, -.5f*z, -.5f*y),
			new Vector3(-.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, -.5f*y),
			new Vector3(.5f*x, .5f*z, w*y),
			new Vector3(.5f*x, -.5f*z, w*y),
			new Vector3(.5f*x, .5f*z, -.5f*y)
		};
			
		mesh.vertices = vertices;
		
		if (resizeCollider) {
			BoxCollider boxCollider = collider as BoxCollider;
			if(boxCollider != null) {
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
		if (mGrayed == gray) { return; }

		mGrayed = gray;
		GrayProperty = gray;

		UpdateMesh();
	}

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
		if (!valid) { return false; } // can't turn this magnet into this color?  Just skip...
		SetColorAndUv(c, texVValue);
		return true;
	}

    // WARNING: Only use this if you know what you are doing.  We re-assign the color memory to the same value...
    // When you modify the scale, calling this method won't force a color change.   Some meshes need to know the grayed attribute as part of their setup (like ColoredCircle)
    public void SetGrayNoModify(bool grayed) {
        mGrayed = grayed;
    }
	
	public void SetColorAndUv(Color c, float texV) {
		Asserts.Assert(!Application.isPlaying);
		Mesh mesh = MFilter.sharedMesh;
		
		this.mColor = c; // So scale works...
		ColorProperty = c;
		GrayProperty = mGrayed;
		
		// Normal...
		float textureU = mGrayed ? .75f : .25f; // gray U=.75, color U=.25...
		// The first 20 vertices, the front section, use V = 1. The last 20, the section behind the
		// wall, use the palette row texV. Only that rear part shows the chosen colour.
		Vector2[] uvs = new Vector2[] {
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
			new Vector2(textureU, 1f),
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
	
	public override float magnetWidth { get { return ScaleProperty.x; } } 
	public override float magnetHeight { get { return ScaleProperty.z; } } 
	public override float magnetDepth { get{ return ScaleProperty.y; } }
	public override Vector3 magnetSize { get{ return ScaleProperty; } }
	public override Color magnetColor { get {return MagnetColor;} }
	/// <summary>
	/// Unlike a box, a magnet reports its real ratio.
	/// </summary>
	public override float magnetColorRatio { get { return ColorRatio; } }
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
    /// Magnets never transition, so setting the state throws.
    /// </summary>
    public TransitionState transitState { get { return TransitionState.IDLE; } set { throw new System.NotSupportedException(); } }
    public bool inTransition { get { return false; } }
}
