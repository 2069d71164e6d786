/*
 * Builds and animates a procedural background bar that frames the equipped-item slots in the
 * store. ConstructMesh lays out the slots across a width taken from WidthForCount and emits one
 * mesh of boxes through AddCube. It also records slot centres for InventoryPos and caches the
 * width and height. Start gives the material a 2x2 black-and-white texture that is created once
 * and kept on StoreManager.Freezer. BeginTransitIn drives a planar sink animation in,
 * BeginTransitOut shrinks the bar through Scaler, and the sink callbacks return the state to IDLE.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(ScaleAppearDisappear))]
public class StoreInventoryBackground : MonoBehaviour, GrayableItem, SinkContainer, Sinkable
{
	/// <summary>
	/// Always planar. Assignments are ignored, as they are for GrayedOut.
	/// </summary>
	public SinkAnimation.MovementMode 	MoveMode { get { return SinkAnimation.MovementMode.PLANAR; } set {} }
	public SinkAnimation 				SinkAnim { get { return Sink; } }
	public bool 						isVisible { get { return renderer.isVisible; } }

	public StoreInventoryBackground 	WaitingBackground;
	public TransitionState 				mTransitState 		= TransitionState.IDLE;
	public float		 				TransitTime;
	private Vector3 mTransitStart;
	private Vector3 mTransitDestination;
	private float 	mTransitElapsed;
	public ScaleAppearDisappear 		Scaler;
	public StandardFridgeSink 			Sink;
	public Transform 					sinkTarget { get { return Tx; } }
	public void OnTransitionInBegin (SinkAnimation sink) {}
	public void OnTransitionInComplete (SinkAnimation sink) { mTransitState = TransitionState.IDLE; }
	public void OnTransitionOutBegin (SinkAnimation sink) {}
	public void OnTransitionOutComplete (SinkAnimation sink) { mTransitState = TransitionState.IDLE; }
	public string 						InSoundName { get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; }}
	public string 						OutSoundName { get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; }}
	public float 						InSoundLeadTime { get { return AudioMixer.TileSounds.TileSoundTime; }}
	public float 						OutSoundLeadTime { get { return AudioMixer.TileSounds.SecondaryClipLength; }}

	public bool		GrayedOut { get { return false; } set {} }

	private Mesh 			mMesh;
	private Material		mMaterial;
	private float 			mIconSpacing;
	/// <summary>
	/// A value of -1 means the mesh is not built yet. Width and Height then return estimates, and
	/// ConstructMesh replaces these values with the measured ones.
	/// </summary>
	private float			mHeight = -1f;
	private float			mWidth = -1f;

	public float			IconSpacing { get { return mIconSpacing; } }
	public bool 			isBusy { get { return inTransition; } }
	public bool 			inTransition { get { return mTransitState != TransitionState.IDLE; } }
	public TransitionState 	TransitState { get { return mTransitState; } }
	public float 			Width {
		get {
			if (mWidth > 0f) {
				return mWidth;
			}
			// Before the mesh is built, the bar is assumed to span the full fridge width.
			float farLeft = PlayAreaConstants.FridgeProps.FridgeFarLeft;
			float farEdge = PlayAreaConstants.FridgeProps.FridgeFarRight;
			return farEdge - farLeft;
		}
	}
	public float 	Height {
		get {
			if (mHeight > 0f) {
				return mHeight;
			}
			// This estimate uses the EquipBox magnet height and SmallTextScale. ConstructMesh uses
			// the given icon size and PromptSubjectTextScale, so the built height can differ from
			// this estimate.
			float iconHeight = StoreManager.Prefabs.EquipBox.magnetHeight;
			float boundaryHeight = PlayAreaConstants.ShToWorld (StoreManager.Equipage.BoundaryHeightSh);
			float subjHeight = iconHeight + boundaryHeight * 2f;
			
			FontHeights hints = PlayAreaConstants.GetFontHeights("Sans");
			float textScale = MagnetMaker.FridgeHint.SmallTextScale;
			float borderHeight = hints.FullHeight * textScale;
			float totalHeight = subjHeight + borderHeight;
			return totalHeight;
		}
	}

	public Vector3 	InventoryPos (int slotIndex, Space space = Space.Self) {
		// An index outside 0..SlotCount-1 logs an error and returns Vector3.zero.
		if (slotIndex < 0 || slotIndex >= SlotCount) {
			Debug.LogError ("No slot for index=" + slotIndex + " ... " + SlotCount);
			return Vector3.zero;
		}
		if (space == Space.Self) {
			return SlotPositions[slotIndex];
		}else {
			// The world result only adds the local slot offset to Tx.position. The transform's
			// rotation and scale are not applied.
			return Tx.position + SlotPositions[slotIndex];
		}
	}

	public TextMesh 	Text;
	public int			SlotCount;
	public Transform 	Tx;
	public Transform 	TextTx;
	public bool			DeactivateOnTransitComplete = true;
	private Vector3[]	SlotPositions;

	void Awake () {
		Tx = base.transform;
		if (Scaler == null) {
			Scaler = GetComponent<ScaleAppearDisappear>();
		}
		if (Scaler) {
			Scaler.DeactivateOnDisappearance = true;
		}
		// A StandardFridgeSink is added when none is assigned, so the transition methods always
		// have a sink to drive.
		if (Sink == null) {
			Sink = gameObject.AddComponent<StandardFridgeSink>();
		}
	}
	
	void Start () {
		mMaterial = renderer.material;
		mMaterial.shader = Shader.Find("Custom/Diffuse");
		// Only the first background builds the texture; later ones reuse the same instance from
		// StoreManager.Freezer.
		if (StoreManager.Freezer.InventoryBackTexture == null) {
			StoreManager.Freezer.InventoryBackTexture = CreateBackTexture();
		}
		mMaterial.SetTexture("_MainTex", StoreManager.Freezer.InventoryBackTexture);
	}
	void CreateEquippedText () {
		TextTx = Instantiate (MagnetMaker.SansBlack) as Transform;
		TextTx.parent = base.transform;
		TextTx.localScale = new Vector3 (
			MagnetMaker.FridgeHint.SmallTextScale, 
			MagnetMaker.FridgeHint.SmallTextScale, 
			MagnetMaker.FridgeHint.SmallTextScale);
		Text = TextTx.GetComponent<TextMesh> ();
		Text.anchor = TextAnchor.MiddleCenter;
	}
	Texture2D	CreateBackTexture () {
		// SetPixels32 fills rows from the bottom, so the bottom row is black and the top row is
		// white. Point filtering and clamping keep each half a flat colour.
		Texture2D tex = new Texture2D (2, 2, TextureFormat.ARGB32, false);
		Color32[] cols = new Color32[4];
		Color32 	black = new Color32 (0, 0, 0, 255);
		Color32 	white = new Color32 (255, 255, 255, 255);
		cols[0] = black;
		cols[1] = black;
		cols[2] = white;
		cols[3] = white;
		
		tex.SetPixels32 (cols);
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.filterMode = FilterMode.Point;
		tex.hideFlags = HideFlags.HideAndDontSave;
		tex.Apply ();
		return tex;
	}
	/// <summary>
	/// Width shrinks in sevenths as fewer icons are shown. With w = 7, counts 1 to 4 give 4, 5, 6
	/// and 7. Any other count, including 0, logs an error and returns the full width.
	/// </summary>
	public static float 	WidthForCount (float w, int iconCount) {
		switch(iconCount) {
		case 1: // 4/7
			return w * 4f / 7f;
		case 2: // 5/7
			return w * 5f / 7f;
		case 3: // 6/7
			return w * 6f / 7f;
		case 4: // 7/7
			return w;
		}
		Debug.LogError ("Do not know how to create width for " + iconCount);
		return w;
	}
	public void	BeginTransitIn (Vector3 startPos, Vector3 destinationPos)
	{
		// This only warns; the new transition still starts.
		if (inTransition) {
			Debug.LogWarning ("InventoryBackground beginning transition while already in transit");
		}
		// The sink size comes from the cached mWidth and mHeight, so ConstructMesh must run first
		// for these to be the built dimensions.
		Vector3 size = new Vector3 (mWidth, PlayAreaConstants.instance.MagnetDepth, mHeight);
		Sink.Mode = SinkAnimation.MovementMode.PLANAR;
		Sink.Setup(PlayAreaConstants.instance.FridgeGeometry, this, size * 0.5f,
		           StoreManager.FridgeSink, 0f, this
		);
		// The scale-in lasts as long as the sink's transit-in, so both animations finish together.
		Scaler.AppearTime = FridgeFreezerInput.instance.FridgeSinkParams.TransitInTime;
		Scaler.ForceAppear ();
		Tx.localPosition = startPos;
		Sink.TransitionIn (destinationPos, 0f);
	}
	
	public void BeginTransitOut (float transitTime)
	{
		if (inTransition) {
			Debug.LogWarning ("InventoryBackground beginning transition while already in transit");
		}
		TransitTime = transitTime;
		ScaleAppearDisappear sizeTransition = Scaler;
		sizeTransition.AppearTime = transitTime;
		// Hiding starts the scale-out. Awake set DeactivateOnDisappearance, so the object turns
		// itself off when the scale-out finishes.
		sizeTransition.Showing = false;
	}
	
	/// <summary>
	/// Worked layout: areaWidth 7, two icons of width 1, so bgWidth 5 and each of the three gaps is
	/// (5 - 2) / 3 = 1. The slots are centred at -1 and 1.
	/// </summary>
	public void ConstructMesh (Vector3 iconSize, int iconCount, string equipType)
	{
		SlotCount = iconCount;
		name = "Equipped " + equipType;
		mMesh = new Mesh ();
		mMesh.hideFlags = HideFlags.HideAndDontSave;
		
		float farLeft = PlayAreaConstants.FridgeProps.FridgeFarLeft;
		float farEdge = PlayAreaConstants.FridgeProps.FridgeFarRight;
		float areaWidth = farEdge - farLeft;
		// The asserts require a positive fridge width, at least one icon, and icons narrower than
		// the fridge.
		Asserts.Assert (areaWidth > 0);
		Asserts.Assert (iconCount > 0);
		float iconWidth = iconSize.x * iconCount;
		Asserts.Assert (areaWidth > iconWidth);
		
		float boundaryHeight = PlayAreaConstants.ShToWorld (StoreManager.Equipage.BoundaryHeightSh);
		float iconHeight = iconSize.z;
		float subjHeight = iconHeight + boundaryHeight * 2f;
		
		FontHeights hints = PlayAreaConstants.GetFontHeights("Sans");
		float textScale = MagnetMaker.FridgeHint.PromptSubjectTextScale;
		float borderHeight = hints.FullHeight * textScale;
		float totalHeight = subjHeight + borderHeight;
		float halfHeight = totalHeight * 0.5f;

		// Vertically, from top to bottom: a subject area of height subjHeight down to bgTop, then
		// a label strip of height borderHeight down to bgBottom, which is -halfHeight.
		float bgTop = halfHeight - subjHeight;
		float bgBottom = totalHeight * -0.5f;
		float bgWidth = WidthForCount (areaWidth, iconCount);
		float depth = PlayAreaConstants.instance.MagnetDepth;
		
		float totalIconWidth = bgWidth - iconWidth;
		// The width left over after the icons is split into iconCount + 1 equal gaps: one before
		// each icon and one after the last.
		float edgeWidth = totalIconWidth / (iconCount + 1);
		
		mIconSpacing = edgeWidth;
		
		// The box count is three horizontal strips, a left and a right end piece, and one
		// separator for each pair of neighbouring slots, which totals iconCount + 4. Each box uses
		// 24 vertices and 36 indices.
		int cubeCount = 3 + (iconCount + 1);
		int vertCount = cubeCount * 24;
		
		int indexCount = cubeCount * 36;
		// Two triangles for each of the six four-vertex faces, indexed from the box's first
		// vertex.
		int[] baseIndices = new int[] {
			1, 0, 3, 3, 0, 2,
			9, 8, 5, 5, 8, 4,
			11, 10, 7, 7, 10, 6,
			14, 12, 13, 13, 12, 15,
			18, 16, 17, 17, 16, 19,
			22, 20, 21, 21, 20, 23,
		};
		
		Vector3[] 	verts = new Vector3[vertCount];
		Vector3[]	normals = new Vector3[vertCount];
		Vector2[]	uvs = new Vector2[vertCount];
		int[]		indices = new int[indexCount];
		
		int vOffset = 0;
		int iOffset = 0;
		
		Vector3 center, size;
		
		// blackUV samples the black half and whiteUV the white half, so the label strip is white
		// and the frame black.
		Vector2 blackUV = new Vector2 (0.5f, 0.25f);
		Vector2 whiteUV = new Vector2 (0.5f, 0.75f);
		
		// top
		center = new Vector3 (0f, 0f, halfHeight - boundaryHeight * 0.5f);
		// The horizontal strips span the whole fridge width (areaWidth), not just bgWidth.
		size = new Vector3 (areaWidth, depth, boundaryHeight);
		AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, blackUV);
		
		// bottom	
		center = new Vector3 (0f, 0f, bgTop + boundaryHeight * 0.5f);
		size = new Vector3 (areaWidth, depth, boundaryHeight);
		AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, blackUV);
		
		// middle
		
		center = new Vector3 (0f, 0f, bgBottom + borderHeight * 0.5f);
		size = new Vector3 (areaWidth, depth, borderHeight);
		AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, whiteUV);
		
		// x starts at the centre of the first gap. midH is the icon height plus one boundary, so
		// the vertical pieces overlap each strip by half a boundary.
		float x = bgWidth * -0.5f + edgeWidth * 0.5f;
		float midZ = (halfHeight + bgTop) * 0.5f;
		float midH = subjHeight - boundaryHeight;
		// over1 and over2 are the fridge's far edges measured from its midpoint, so the end pieces
		// reach out to those edges.
		float mid = (farLeft + farEdge) * 0.5f;
		float over1 = farLeft - mid;
		float over2 = farEdge - mid;
		
		// left side
		float w = x + edgeWidth * 0.5f;
		center = new Vector3 ((w + over1) * 0.5f, 0f, midZ);
		size = new Vector3 (w - over1, depth, midH);
		AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, blackUV);
		
		// x2 is the left edge of the last gap. In the worked layout it is -2 + 2 * 2 - 0.5 = 1.5,
		// so the right piece spans 1.5 to 3.5.
		float x2 = x + iconCount * (edgeWidth + iconSize.x) - edgeWidth * 0.5f;
		
		// right side
		center = new Vector3 ((over2 + x2) * 0.5f, 0f, midZ);
		size = new Vector3 (over2 - x2, depth, midH);
		AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, blackUV);
		
		// Each separator fills a gap between neighbouring slots. In the worked layout the only one
		// is centred at 0 with width 1.
		for (int i = 1; i < iconCount; i++)
		{
			x += edgeWidth + iconSize.x;
			center = new Vector3 (x, 0f, midZ);
			size = new Vector3 (edgeWidth, depth, midH);
			AddCube (ref vOffset, ref iOffset, verts, normals, uvs, indices, baseIndices, center, size, blackUV);	
		}
		
		mMesh.vertices = verts;
		mMesh.normals = normals;
		mMesh.uv = uvs;
		mMesh.triangles = indices;
		
		GetComponent<MeshFilter>().mesh = mMesh;
		
		// The cached sizes are what Width, Height and BeginTransitIn use from here on.
		mHeight = totalHeight;
		mWidth = bgWidth;
		
		SlotPositions = new Vector3[iconCount];
		// Slot centres begin after the first gap and step by one gap plus one icon width. They sit
		// at half the magnet depth and at the vertical middle of the subject area.
		x = bgWidth * -0.5f + edgeWidth + iconSize.x * 0.5f;
		float halfDepth = depth * 0.5f;
		midZ = (halfHeight + bgTop) * 0.5f;
		for (int i = 0; i < iconCount; i++)
		{
			SlotPositions[i] = new Vector3 (x, halfDepth, midZ);
			x += edgeWidth + iconSize.x;
		}
		
		// The label object is created once and reused when the mesh is rebuilt.
		if (Text == null) {
			CreateEquippedText ();
		}
		Text.text = "Equipped " + equipType;
		
		// The label is centred in the white label strip at the magnet text depth.
		TextTx.localPosition = new Vector3 (0f, PlayAreaConstants.MagnetTextDepth, bgBottom + borderHeight * 0.5f);
	}
	/// <summary>
	/// Writes one axis-aligned box into the caller's arrays at vOffset and iOffset, then advances
	/// both offsets. The caller must size the arrays for every box. Each face has its own four
	/// vertices, and all 24 vertices share one UV, so the box shows a single flat colour.
	/// </summary>
	void 	AddCube (ref int vOffset, ref int iOffset, 
	               Vector3[] verts, Vector3[] normals, Vector2[] uvs, int[] indices, int[] baseIndices, 
	               Vector3 center, Vector3 size, Vector2 uv
	)
	{
		int vStart = vOffset;
		
		verts[vStart] 		= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f,  0.5f), size);
		verts[vStart + 1] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f,  0.5f), size);
		verts[vStart + 2] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f,  0.5f), size);
		verts[vStart + 3] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f,  0.5f), size);

		verts[vStart + 4] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f, -0.5f), size);
		verts[vStart + 5] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f, -0.5f), size);
		verts[vStart + 6] 	= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f, -0.5f), size);
		verts[vStart + 7] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f, -0.5f), size);
		
		verts[vStart + 8] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f,  0.5f), size);
		verts[vStart + 9] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f,  0.5f), size);
		verts[vStart + 10] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f, -0.5f), size);
		verts[vStart + 11] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f, -0.5f), size);

		verts[vStart + 12] 	= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f, -0.5f), size);
		verts[vStart + 13] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f,  0.5f), size);
		verts[vStart + 14] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f, -0.5f), size);
		verts[vStart + 15] 	= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f,  0.5f), size);

		verts[vStart + 16] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f,  0.5f), size);
		verts[vStart + 17] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f, -0.5f), size);
		verts[vStart + 18] 	= center + Vector3.Scale (new Vector3 ( -0.5f, -0.5f, -0.5f), size);
		verts[vStart + 19] 	= center + Vector3.Scale (new Vector3 ( -0.5f,  0.5f,  0.5f), size);
		
		verts[vStart + 20] 	= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f, -0.5f), size);
		verts[vStart + 21] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f,  0.5f), size);
		verts[vStart + 22] 	= center + Vector3.Scale (new Vector3 (  0.5f, -0.5f,  0.5f), size);
		verts[vStart + 23] 	= center + Vector3.Scale (new Vector3 (  0.5f,  0.5f, -0.5f), size);
		
		normals[vStart] 	= new Vector3 ( 0f,  0f,  1f);
		normals[vStart + 1] = new Vector3 ( 0f,  0f,  1f);
		normals[vStart + 2] = new Vector3 ( 0f,  0f,  1f);
		normals[vStart + 3] = new Vector3 ( 0f,  0f,  1f);
		
		normals[vStart + 4] = new Vector3 ( 0f,  1f,  0f);
		normals[vStart + 5] = new Vector3 ( 0f,  1f,  0f);
		normals[vStart + 6] = new Vector3 ( 0f,  0f, -1f);
		normals[vStart + 7] = new Vector3 ( 0f,  0f, -1f);
		
		normals[vStart + 8] = new Vector3 ( 0f,  1f,  0f);
		normals[vStart + 9] = new Vector3 ( 0f,  1f,  0f);
		normals[vStart + 10] = new Vector3 (0f,  0f, -1f);
		normals[vStart + 11] = new Vector3 (0f,  0f, -1f);
		
		normals[vStart + 12] = new Vector3 (0f,  -1f,  0f);
		normals[vStart + 13] = new Vector3 (0f,  -1f,  0f);
		normals[vStart + 14] = new Vector3 (0f,  -1f,  0f);
		normals[vStart + 15] = new Vector3 (0f,  -1f,  0f);
		
		normals[vStart + 16] = new Vector3 (-1f,  0f,  0f);
		normals[vStart + 17] = new Vector3 (-1f,  0f,  0f);
		normals[vStart + 18] = new Vector3 (-1f,  0f,  0f);
		normals[vStart + 19] = new Vector3 (-1f,  0f,  0f);
		
		normals[vStart + 20] = new Vector3  (1f,  0f,  0f);
		normals[vStart + 21] = new Vector3  (1f,  0f,  0f);
		normals[vStart + 22] = new Vector3  (1f,  0f,  0f);
		normals[vStart + 23] = new Vector3  (1f,  0f,  0f);
		
		for (int i = 0; i < 24; i++) {
			uvs[i + vStart] = uv;
		}
		
		for (int i = 0; i < 36; i++)
		{
			// The shared index pattern is shifted by vStart so it points at this box's vertices.
			indices[i + iOffset] = vStart + baseIndices[i];
		}
		
		vOffset += 24;
		iOffset += 36;
	}
}
