/*
 * Builds and animates a sheet of paper that rolls into a cylinder or lies flat, and carries an
 * illustration on a second mesh over the same vertex grid. CreatePaperMesh builds a two-sided
 * paper mesh and a one-sided illustration mesh. ApplyRollHorizontal then records each vertex's
 * fully rolled shape in mVerts. UpdateUnroll rebuilds every vertex from that record, with one
 * factor per half of the sheet running from 0 (flat) to 1 (rolled). UnrollIn and RollOut move and
 * spin the object with iTween while ExecuteRoll drives UpdateUnroll, and mRoll tracks the phase.
 */
#define _DEBUG
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RollingPaper : MonoBehaviour
{
	/// <summary>
	/// Read by the four-argument SetupIllustrationBounds to pin the texture offset, and by
	/// ZPosition to shift the paper.
	/// </summary>
	public enum VerticalAlignment
	{
		CENTER,
		TOP,
		BOTTOM
	}
	[SerializeField]
	public VerticalAlignment VAlign;

	public Transform PaperTx;
	public Mesh PaperMesh;
	public Material PaperMaterial;
	public Material IllustrationMaterial;
	public Transform IllustrationTx;
	public Mesh IllustrationMesh;
	
	/// <summary>
	/// World height of the paper; set by SetupIllustrationBounds and applied as a uniform scale to
	/// both generated meshes.
	/// </summary>
	public float Scale;
	/// <summary>
	/// ApplyRollHorizontal and UpdateUnroll index the meshes with these counts, so they need to
	/// match the counts the meshes were built with. With 21 columns the middle column is index 10,
	/// leaving 10 columns to roll on each side.
	/// </summary>
	public int RowVerts = 7;
	public int ColVerts = 21;
	/// <summary>
	/// Values above zero replace the texture's own pixel width and height when PixelScale is
	/// computed.
	/// </summary>
	public int OverrideIllustrationWidth = -1;
	public int OverrideIllustrationHeight = -1;
	protected float mIllustrationWidth;
	protected float mIllustrationHeight;
	protected Vector2 mIllustrationScale;
	protected Vector2 mIllustrationOffset;
	protected Vector2 mPixelScale;
	protected bool mUnloadImage;
	
	/// <summary>
	/// Optional per-vertex shift added to both the z position and the v texture coordinate; ZOffset
	/// returns zero while this is null.
	/// </summary>
	protected float[] mZOffsets;
	/// <summary>
	/// Paper size clamped to the visible area at the paper's height.
	/// </summary>
	protected Vector2 mUsedDimensions;
		
	/// <summary>
	/// Read only by ApplyCurl: the radius of the sphere the sheet is bent onto, how much the flat
	/// grid is shrunk first, and the random range added to that radius.
	/// </summary>
	public float CurlSphereSize = 4f;
	public float CurlShrink = 1f;
	public float CurlWrinkleLength = 0.025f;

	/// <summary>
	/// Paper width over height; the local mesh spans Ratio by 1 before scaling.
	/// </summary>
	public float Ratio = 5f / 3f;

	/// <summary>
	/// Per-vertex roll record built by ApplyRollHorizontal and updated by UpdateUnroll; it is sized
	/// to the whole paper mesh, but only the front-side indices are filled.
	/// </summary>
	protected PaperVert[] mVerts;
	
	public float UnrollTime = 3f;
	/// <summary>
	/// Sets how far the back side sits from the front: a radial factor on the rolled cylinder, and
	/// an offset of OtherSideCoeff minus 1 along the surface in UpdateUnroll (0.0025 local units
	/// with the default).
	/// </summary>
	public float OtherSideCoeff = 1.0025f;

	public bool DeactivateOnExit = true;

	/// <summary>
	/// RollParams drives rolling away and UnrollParams rolling in; each supplies the timings, eases
	/// and the sInside and sOutside curves.
	/// </summary>
	public RollParameters RollParams;
	public RollParameters UnrollParams;

	public PaperTextureSpaceButton[] Buttons;

	/// <summary>
	/// ROLL_OUT and UNROLL_IN mark a running animation and block new ones.
	/// </summary>
	protected RollDirection mRoll = RollDirection.INACTIVE;
	
	/// <summary>
	/// Height above the heart, converted by ShToWorld, at which the flat paper lies.
	/// </summary>
	public float PaperHeightOffsetSh = 1f;
	
	// Desired gap between the unrolled edge and the nearer margin of the illustration
	public float SubAreaOffset = 0.0075f;

	// Jitter applied to the vertices during the roll/unroll to add some realism
	public float MaxRollJitter;
	
	// Offset for the scale of the paper when in it's rolled position
	public float RollExpand = 0.01f;
	// Gap that remains unrolled, proportional to the whole sphere
	public float RollGap = 0.05f;
	
	/// <summary>
	/// Returns OtherSideCoeff unchanged; every back-side offset in the mesh code goes through this.
	/// </summary>
	public float ScaledOtherSideCoeff
	{
		get
		{
			return OtherSideCoeff;
		}
	}
	
	
	public float IllustrationWidth
	{
		get
		{
			return mIllustrationWidth;
		}
	}
	
	public float IllustrationHeight
	{
		get
		{
			return mIllustrationHeight;
		}
	}
	
	/// <summary>
	/// Looks up the optional z and v shift for a front-side vertex index.
	/// </summary>
	protected float ZOffset(int ndx)
	{
		if (mZOffsets == null)
		{
			return 0f;
		}
		
		return mZOffsets[ndx];
	}
	
	public Vector2 IllustrationScale
	{
		get
		{
			return mIllustrationScale;
		}
	}
	
	public Vector2 IllustrationOffset
	{
		get
		{
			return mIllustrationOffset;
		}
	}
	
	public Texture IllustrationTex
	{
		get
		{
			return IllustrationMaterial.GetTexture("_MainTex");
		}
	}
	public Texture PaperTex
	{
		get
		{
			return PaperMaterial.GetTexture("_MainTex");
		}
	}
	public Vector2 PixelScale
	{
		get
		{
			return mPixelScale;
		}
	}
		
	/// <summary>
	/// True only while a roll or unroll animation is running.
	/// </summary>
	public bool isBusy
	{
		get
		{
			return mRoll == RollDirection.ROLL_OUT || mRoll == RollDirection.UNROLL_IN;
		}
	}
	
	/// <summary>
	/// True from the start of unrolling until rolling away begins.
	/// </summary>
	public bool Showing
	{
		get
		{
			return mRoll == RollDirection.UNROLL_IN || mRoll == RollDirection.ACTIVE;
		}
	}
	
	public RollDirection Roll
	{
		get
		{
			return mRoll;
		}
	}

	public float PaperY
	{
		get
		{
			return Scale;
		}
	}

	/// <summary>
	/// Paper width in world units: Ratio times the height Scale.
	/// </summary>
	public float PaperX
	{
		get
		{
			return Ratio * Scale;
		}
	}

	public float UsedWidth
	{
		get
		{
			return mUsedDimensions.x;
		}
	}
	
	public float UsedHeight
	{
		get
		{
			return mUsedDimensions.y;
		}
	}

	// Radius of the cylinder
	public float ScaleRadius
	{
		// The paper width covers the whole circumference except the RollGap share, so Ratio 5/3,
		// Scale 1 and RollGap 0.05 give 1.667 / (2π × 0.95) ≈ 0.279.
		get
		{
			return this.Ratio * this.Scale / (2f * Mathf.PI * (1f - RollGap));
		}
	}
	
	// Position Y when completely unrolled
	public float UnrolledPaperHeight
	{
		get
		{
			// UpdateUnroll lays the flat sheet at local y = -R below the cylinder axis; scaled,
			// that is this value.
			return -ScaleRadius;
		}
	}
	
	// Circumference of the cylinder
	public float Circumference
	{
		get
		{
			// Equals PaperX / (1 - RollGap), about 1.754 for the example above, a little more than
			// the paper width.
			return Mathf.PI * this.ScaleRadius * 2f;
		}
	}
	
	/// <summary>
	/// Converts a travel distance into the angle a cylinder of ScaleRadius turns through when it
	/// rolls without slipping; a distance of one Circumference gives 360.
	/// </summary>
	public float RollDegrees(float rollDistance)
	{
		float r = this.ScaleRadius;
		float radians = rollDistance / r;
		return radians * Mathf.Rad2Deg;
	}
	
	public PaperVert[] VertData
	{
		get
		{
			return mVerts;
		}
	}

	void Start()
	{
		// Starts neither shown nor busy.
		mRoll = RollDirection.INACTIVE;		
	}

	public void SetupIllustrationBounds(Rect storyFrameBounds)
	{
		// Visible area at the height where the flat paper lies, so the paper can be sized to cover
		// it.
		float height = HeartManager.HeartHeight + PlayAreaConstants.ShToWorld(PaperHeightOffsetSh);
		Vector2 dim = PlayAreaConstants.instance.DimensionsAtHeight(height);
		float heartScale = dim.y;
		float imageScale = dim.x / Ratio;
		// Takes whichever value lets the paper cover both the visible height and, through Ratio,
		// the visible width.
		float sc = Mathf.Max(heartScale, imageScale);
		sc += PlayAreaConstants.ShToWorld(1.5f); // Heart and shifty slider will be overlayed
		this.Scale = sc;
		
		float iw = storyFrameBounds.width;
		float ih = storyFrameBounds.height;
		
		mIllustrationWidth = iw;
		mIllustrationHeight = ih;
		
		float paperY = PaperY;
		float paperX = PaperX;
		
		float usedPaperX = Mathf.Min(paperX, dim.x);
		float usedPaperY = Mathf.Min(paperY, dim.y);
		mUsedDimensions = new Vector2(usedPaperX, usedPaperY);
		float hr = dim.y / ih;
		float wr = dim.x / iw;
		
		// Fits the illustration inside the visible area and keeps its aspect: the axis with the
		// smaller ratio fills its side.
		float m = Mathf.Min(hr, wr);
		ih *= m;
		iw *= m;
		
		// Centres the fitted illustration on the paper. For example, paperX 2 and fitted width 1.6
		// give scale 1.25 and offset -0.125, so u runs from -0.125 to 1.125 across the paper and
		// the image sits in the middle.
		mIllustrationScale = new Vector2(paperX / iw, paperY / ih);
		mIllustrationOffset = new Vector2((iw - paperX) / (2f * iw), (ih - paperY) / (2f * ih));

		// Figure out the scale required to make the image +/- one pixel in size
		int iwidth, iheight;
		Texture tex = IllustrationMaterial.GetTexture("_MainTex");
		iwidth = (OverrideIllustrationWidth > 0 ? OverrideIllustrationWidth : tex.width);
		iheight = (OverrideIllustrationHeight > 0 ? OverrideIllustrationHeight : tex.height);
		// World units per texture pixel of the fitted illustration.
		mPixelScale = new Vector2(iw / iwidth, ih / iheight);
	}

	public void SetupIllustrationBounds(float screenHeightCoeff, float extraIllustrationCoeff, Rect imageBounds, Vector2 normalizedImageOffset)
	{
		float height = HeartManager.HeartHeight + PlayAreaConstants.ShToWorld(PaperHeightOffsetSh);
		Vector2 dim = PlayAreaConstants.instance.DimensionsAtHeight(height);
		// screenHeightCoeff scales how much of the visible height the paper must cover.
		float heartScale = dim.y * screenHeightCoeff;
		float imageScale = dim.x / Ratio;
		float sc = Mathf.Max(heartScale, imageScale);
		sc += PlayAreaConstants.ShToWorld(1.5f); // Heart and shifty slider will be overlayed
		this.Scale = sc;
		
		float iw = imageBounds.width;
		float ih = imageBounds.height;
		
		mIllustrationWidth = iw;
		mIllustrationHeight = ih;
		
		float paperY = PaperY;
		float paperX = PaperX;
		
		float usedPaperX = Mathf.Min(paperX, dim.x);
		float usedPaperY = Mathf.Min(paperY, dim.y);
		mUsedDimensions = new Vector2(usedPaperX, usedPaperY);
		// Unlike the Rect overload, the illustration is fitted inside the paper rather than the
		// visible area, then grown by extraIllustrationCoeff.
		float hr = paperY / ih;
		float wr = paperX / iw;
		
		float m = Mathf.Min(hr, wr);
		ih = ih*m*extraIllustrationCoeff;
		iw = iw*m*extraIllustrationCoeff;
		
		mIllustrationScale = new Vector2(paperX / iw, paperY / ih);
		// TOP sets the offset so that v = 1 maps to paperY/ih + (ih - paperY)/ih = 1, which lines
		// the image's top edge up with the paper's v = 1 edge. BOTTOM uses 0, so v = 0 lands on
		// the image's bottom edge.
		if (VAlign == VerticalAlignment.CENTER)
		{
			mIllustrationOffset = new Vector2((iw - paperX) / (2f * iw), (ih - paperY) / (2f * ih));
		}
		else if (VAlign == VerticalAlignment.TOP)
		{
			mIllustrationOffset = new Vector2((iw - paperX) / (2f * iw), (ih - paperY) / ih);
		}
		else
		{
			mIllustrationOffset = new Vector2((iw - paperX) / (2f * iw), 0);
		}
		// The caller's shift, in texture units, is applied after alignment.
		mIllustrationOffset -= normalizedImageOffset;

		// Figure out the scale required to make the image +/- one pixel in size
		int iwidth, iheight;
		Texture tex = IllustrationMaterial.GetTexture("_MainTex");
		iwidth = (OverrideIllustrationWidth > 0 ? OverrideIllustrationWidth : tex.width);
		iheight = (OverrideIllustrationHeight > 0 ? OverrideIllustrationHeight : tex.height);
		mPixelScale = new Vector2(iw / iwidth, ih / iheight);
	}

	public virtual Transform CreatePaperMesh(int rVerts, int cVerts)
	{
		// Destroys the objects from an earlier call, both together, before building new ones.
		if (PaperTx != null)
		{
			Destroy(PaperTx.gameObject);
			PaperTx = null;
			
			Destroy(IllustrationTx.gameObject);
			IllustrationTx = null;
		}
		
				
		PaperTx = new GameObject().transform;
		PaperTx.name = "GeneratedPaperMesh";
		PaperTx.parent = transform;
		PaperTx.localPosition = Vector3.zero;
		
		IllustrationTx = new GameObject().transform;
		IllustrationTx.name = "IllustrationPaperMesh";
		IllustrationTx.parent = transform;
		IllustrationTx.localPosition = Vector3.zero;
		
				
		MeshFilter pMeshFilter = PaperTx.gameObject.AddComponent<MeshFilter>();
		MeshRenderer pMeshRender = PaperTx.gameObject.AddComponent<MeshRenderer>();
		pMeshRender.material = PaperMaterial;
		
		// Uses the scale and offset from SetupIllustrationBounds, so that call must come first.
		IllustrationMaterial.SetTextureScale("_MainTex", mIllustrationScale);
		IllustrationMaterial.SetTextureOffset("_MainTex", mIllustrationOffset);

		MeshFilter iMeshFilter = IllustrationTx.gameObject.AddComponent<MeshFilter>();
		MeshRenderer iMeshRender = IllustrationTx.gameObject.AddComponent<MeshRenderer>();
		iMeshRender.material = IllustrationMaterial;
		
		Mesh pMesh = new Mesh();
		pMeshFilter.sharedMesh = pMesh;		
		
		Mesh iMesh = new Mesh();
		iMeshFilter.sharedMesh = iMesh;		
		
		int rows = rVerts;
		int cols = cVerts;
		
		// The paper gets the doubled vertex set and two-sided triangles; the illustration gets
		// only the front copy.
		pMesh.vertices = CreateVertices(rows, cols, true);
		pMesh.uv = CreateUvs(rows, cols, true);
		pMesh.triangles = CreateIndices(rows, cols, pMesh.vertices.Length, true);
		pMesh.RecalculateNormals();
		
		iMesh.vertices = CreateVertices(rows, cols, false);
		iMesh.uv = CreateUvs(rows, cols, false);
		iMesh.triangles = CreateIndices(rows, cols, pMesh.vertices.Length, false);
		iMesh.RecalculateNormals();
		
		PaperMesh = pMesh;
		IllustrationMesh = iMesh;
		
		// Records the rolled shape before anything reads it, then flattens the sheet fully.
		ApplyRollHorizontal();
		UpdateUnroll(0f, 0f);

		// Mesh geometry is in units of paper height, so scaling by Scale gives world size.
		PaperTx.localScale = new Vector3(Scale, Scale, Scale);
		IllustrationTx.localScale = PaperTx.localScale;

		SetupButtons();

		new MessagePaperSetup(this);

		return PaperTx;
	}
	
	public float OffscreenDistance
	{
		get
		{
			float R = ScaleRadius;
			// Three cylinder radii plus half the magnet area width along x.
			return R * 3f + PlayAreaConstants.magAreaWidth * 0.5f;
		}
	}
	
	public float PaperHeight
	{
		get
		{
			float R = ScaleRadius;
			// Adding R lifts the cylinder axis so the flat sheet, R below it, lies at the heart
			// height plus the offset used in SetupIllustrationBounds.
			return HeartManager.HeartHeight + R + PlayAreaConstants.ShToWorld(PaperHeightOffsetSh);
		}
	}

	protected void SetupButtons()
	{
		// A null array and null entries are skipped, the same as in EnableButtons and
		// DisableButtons.
		if (Buttons != null)
		{
			foreach (PaperTextureSpaceButton pb in Buttons)
			{
				if (pb != null)
				{
					pb.SetupButton();
				}
			}
		}
	}
	
	protected void EnableButtons()
	{
		if (Buttons != null)
		{
			foreach (PaperTextureSpaceButton pb in Buttons)
			{
				if (pb != null)
				{
					pb.EnableButton();
				}
			}
		}
	}
	
	protected void DisableButtons()
	{
		if (Buttons != null)
		{
			foreach (PaperTextureSpaceButton pb in Buttons)
			{
				if (pb != null)
				{
					pb.DisableButton();
				}
			}
		}
	}
			
	public float ZPosition
	{
		get
		{
			// TOP and BOTTOM move by half the difference between visible height and paper height,
			// in opposite directions; visible 10 and paper 12 give -1 for TOP and 1 for BOTTOM.
			if (VAlign == VerticalAlignment.CENTER)
			{
				return 0f;
			}

			float py = PaperY;
			float height = HeartManager.HeartHeight + PlayAreaConstants.ShToWorld(PaperHeightOffsetSh);
			Vector2 dim = PlayAreaConstants.instance.DimensionsAtHeight(height);
			if (VAlign == VerticalAlignment.TOP)
			{
				return (dim.y - py) * 0.5f;
			}
			else
			{
				return (py - dim.y) * 0.5f;
			}
		}
	}

	public string IllustrationName
	{
		get
		{
			// Falls back to a fixed name when no texture is assigned.
			if (IllustrationMaterial.mainTexture != null)
			{
				return IllustrationMaterial.mainTexture.name;
			}
			return "NoIllustration";
		}
	}
	
	public void SetImage(Texture2D img, bool requiresUnload)
	{
		// Unloads the previous image only if it was flagged when set; the new flag then applies to
		// img.
		if (mUnloadImage)
		{
			UnloadImage();
		}
		mUnloadImage = requiresUnload;
		Asserts.Assert(img!=null);
		if (IllustrationMaterial != null)
		{
			IllustrationMaterial.mainTexture = img;
		}
	}
	
	public void UnloadImage(bool force = false)
	{
		if (IllustrationMaterial != null)
		{
			// force unloads even an unflagged image; the material is cleared before
			// Resources.UnloadAsset releases the texture.
			if (mUnloadImage || force)
			{
				Texture t = IllustrationMaterial.mainTexture;
				IllustrationMaterial.mainTexture = null;
				Resources.UnloadAsset(t);
			}
		}
	}
	
	public void UnrollIn()
	{
		// Ignored with a warning while an animation runs. The object is activated first, because
		// Unity cannot start a coroutine on an inactive one.
		if (!isBusy)
		{
			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}
			StartCoroutine(DoUnrollIn());
		}
		else
		{
			Debug.LogWarning("Busy! "+mRoll);
		}
	}
	
	protected virtual IEnumerator DoUnrollIn()
	{
		mRoll = RollDirection.UNROLL_IN;
		new MessagePaperRoll(MessagePaperRoll.BeginEnd.BEGIN_IN, this);

		RollParameters p = UnrollParams;//get the in ones
		
		// Begins fully rolled, offscreen along x.
		UpdateUnroll(1f, 1f);
		float z = ZPosition;
		Vector3 pos = new Vector3(OffscreenDistance, PaperHeight, z);
		Vector3 target = new Vector3(0f, pos.y, z);
		transform.localPosition = pos;
		
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "time", p.MoveTime, "easetype", p.MoveEase));
		
		// Pre-rotates backwards by the angle the travel distance corresponds to, then spins
		// forwards by the same amount during the move, so the turn matches the distance covered.
		float theta = RollDegrees(pos.x);
		PaperTx.localRotation = Quaternion.Euler(0f, 0f, -theta);
		IllustrationTx.localRotation = Quaternion.Euler(0f, 0f, -theta);
		
		iTween.RotateAdd(PaperTx.gameObject, iTween.Hash("z", theta, "time", p.MoveTime, "easetype", p.MoveEase));
		iTween.RotateAdd(IllustrationTx.gameObject, iTween.Hash("z", theta, "time", p.MoveTime, "easetype", p.MoveEase));
		
		AudioMixer.Play("PaperRollIn");
		// Flattening begins only after MoveDelay; the coroutine then waits out the rest of
		// MoveFullTime before enabling buttons and marking ACTIVE.
		yield return new WaitForSeconds(p.MoveDelay);
		
		StartCoroutine(ExecuteRoll(p));
		
		float delay = p.MoveFullTime - p.MoveDelay;
		yield return new WaitForSeconds(delay);
		
		EnableButtons();
		mRoll = RollDirection.ACTIVE;
		new MessagePaperRoll(MessagePaperRoll.BeginEnd.END_IN, this);
	}
	
	public void RollOut()
	{
		// Unlike UnrollIn, a call while busy is dropped without a warning.
		if (!isBusy)
		{
			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}
			StartCoroutine(DoRollOut());
		}
	}
	
	protected virtual IEnumerator DoRollOut()
	{
		mRoll = RollDirection.ROLL_OUT;
		new MessagePaperRoll(MessagePaperRoll.BeginEnd.BEGIN_OUT, this);

		RollParameters p = RollParams;

		// Resets to a flat, unrotated sheet at the centre, whatever pose the previous animation
		// left.
		PaperTx.localRotation = Quaternion.identity;
		IllustrationTx.localRotation = Quaternion.identity;
		UpdateUnroll(0f, 0f);

		float z = ZPosition;
		Vector3 pos = new Vector3(0f, PaperHeight, z);

		float dist = OffscreenDistance;
		transform.localPosition = pos;

		AudioMixer.Play("PaperRollOut");
		// Rolling starts at once; the move along the path waits for MoveDelay.
		StartCoroutine(ExecuteRoll(p));

		yield return new WaitForSeconds(p.MoveDelay);

		Vector3[] positions = iTweenPath.GetPath("PaperRollOut");

		// Path points are lifted to the paper height and pinned to the paper's z.
		for (int i = 0; i < positions.Length; i++)
		{
			positions[i].y += pos.y;
			positions[i].z = z;
		}

		iTween.MoveTo(gameObject, iTween.Hash("path", positions, "time", p.MoveTime, "movetopath", false, "easetype", iTween.EaseType.linear));

		float theta = RollDegrees(dist);

		iTween.RotateAdd(PaperTx.gameObject, iTween.Hash("z", theta, "time", p.MoveTime, "easetype", p.MoveEase));
		iTween.RotateAdd(IllustrationTx.gameObject, iTween.Hash("z", theta, "time", p.MoveTime, "easetype", p.MoveEase));
		
		// Waits at least MoveTime, and long enough for ExecuteRoll, which started TotalTime before
		// the MoveDelay wait ended.
		float delay = Mathf.Max(p.MoveTime, p.TotalTime - p.MoveDelay);
		yield return new WaitForSeconds(delay);

		DisableButtons();
		mRoll = RollDirection.INACTIVE;
		new MessagePaperRoll(MessagePaperRoll.BeginEnd.END_OUT, this);
		if (DeactivateOnExit)
		{
			gameObject.SetActive(false);
		}
	}
	
	IEnumerator TestUnrollLoop()
	{
		// Alternates rolling and unrolling forever; each step waits for the previous ExecuteRoll
		// to finish.
		UpdateUnroll(0f, 0f);
		while (true)
		{
			yield return StartCoroutine(ExecuteRoll(RollParams));
			yield return StartCoroutine(ExecuteRoll(UnrollParams));
		}
	}

	protected IEnumerator ExecuteRoll(RollParameters p)
	{
		float t = 0f;
		float maxT = p.TotalTime;
		
		// Each frame evaluates the curves at the elapsed time. UNROLL_IN inverts them so the sheet
		// ends flat, while ROLL_OUT uses them as they are. Any other Dir only waits out TotalTime.
		while (t < maxT)
		{
			t += Time.deltaTime;
			
			if (p.Dir == RollDirection.UNROLL_IN)
			{
				this.UpdateUnroll(1f - p.sInside(t), 1f - p.sOutside(t));
			}
			else if (p.Dir == RollDirection.ROLL_OUT)
			{
				this.UpdateUnroll(p.sInside(t), p.sOutside(t));
			}
			yield return new WaitForEndOfFrame();
		}
		
		// Snaps to the exact end state, since the last frame's t can overshoot TotalTime.
		if (p.Dir == RollDirection.ROLL_OUT)
		{
			this.UpdateUnroll(1f, 1f);
		}
		else if (p.Dir == RollDirection.UNROLL_IN)
		{
			this.UpdateUnroll(0f, 0f);
		}
	}
	
	private Vector3[] CreateVertices(int rows, int cols, bool big = false)
	{
		Vector3[] vert;
		// The big version stores a second copy after the first rows*cols entries, 0.001 lower in
		// y, for the back side.
		if (big)
		{
			vert = new Vector3[rows * cols * 2];
		}
		else
		{
			vert = new Vector3[rows * cols];
		}
		int verts = rows * cols;
		float minX = -0.5f*Ratio;
		float maxY = 0.5f;
		// The grid spans x from -Ratio/2 to Ratio/2 and z from 0.5 down to -0.5; with 7 rows, 21
		// columns and Ratio 5/3, rows step 1/6 in z and columns 1/12 in x.
		float sr = 1f / (rows - 1);
		float sc = Ratio / (cols - 1);
		// row = x
		// col = z
		for (int i = 0; i < rows; i++)
		{
			float z = maxY - i * sr;
			for (int j = 0; j < cols; j++)
			{
				Vector3 v = new Vector3(minX + j * sc, 0f, z);
				vert[i*cols + j] = v;
			}
		}
		if (big)
		{
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
				{
					Vector3 v = vert[i*cols + j];
					v.y -= 0.001f;
					vert[verts + i*cols + j] = v;
				}
			}
		}
		return vert;
	}
	
	private Vector2[] CreateUvs(int rows, int cols, bool big = false)
	{
		Vector2[] uvs;
		if (big)
		{
			uvs = new Vector2[rows * cols * 2];
		}
		else
		{
			uvs = new Vector2[rows * cols];
		}
		
		int verts = rows * cols;
		float minX = 0f;
		float maxY = 1f;
		// u runs 0 to 1 across columns and v runs 1 to 0 down rows, plus ZOffset; the back copy
		// reuses the same coordinates.
		float sr = 1f / (rows - 1);
		float sc = 1f / (cols - 1);
		// row = x
		// col = z
		for (int i = 0; i < rows; i++)
		{
			float z = maxY - i * sr;
			for (int j = 0; j < cols; j++)
			{
				int ndx = i * cols + j;
				float zOffset = ZOffset(ndx);
				Vector2 v = new Vector2(minX + j * sc, z + zOffset);
				uvs[i*cols + j] = v;
				if (big)
				{
					uvs[verts + i*cols + j] = v;
				}
			}
		}
		return uvs;
	}
		
	private int[] CreateIndices(int rows, int cols, int nVerts, bool twoSided)
	{
		int r = rows - 1;
		int c = cols - 1;
		int vertsBefore = rows*cols;
		int[] indices;
		// Each grid cell takes two triangles of three indices, doubled for the back; 7 by 21
		// vertices give 6 × 20 cells and 720 indices, or 1440 two-sided.
		if (twoSided)
		{
			indices = new int[(r * c) * 3 * 2 * 2];
		}
		else
		{
			indices = new int[(r * c) * 3 * 2];
		}
		int ndx = 0;
		for (int i = 0; i < r; i++)
		{
			for (int j = 0; j < c; j++)
			{
				int v1 = (i * cols) + j;
				int v2 = v1 + 1;
				int v3 = ((i + 1) * cols) + j;
				int v4 = v3 + 1;
				Asserts.Assert(v4 < nVerts);
				
				indices[ndx] = v1;
				indices[ndx + 1] = v2;
				indices[ndx + 2] = v3;
				indices[ndx + 3] = v3;
				indices[ndx + 4] = v2;
				indices[ndx + 5] = v4;
				ndx += 6;
			}
		}
		
		
		// Back triangles use the second vertex copy with reversed winding, so they face the other
		// way.
		if (twoSided)
		{
			for (int i = 0; i < r; i++)
			{
				for (int j = 0; j < c; j++)
				{
					int v1 = (i * cols) + j;
					int v2 = v1 + 1;
					int v3 = ((i + 1) * cols) + j;
					int v4 = v3 + 1;
					Asserts.Assert(v4 < nVerts);
					
					indices[ndx + 2] = v1 + vertsBefore;
					indices[ndx + 1] = v2 + vertsBefore;
					indices[ndx + 0] = v3 + vertsBefore;
					indices[ndx + 5] = v3 + vertsBefore;
					indices[ndx + 4] = v2 + vertsBefore;
					indices[ndx + 3] = v4 + vertsBefore;
					ndx += 6;
				}
			}
		}
		
		return indices;
	}
			
	public void ApplyCurl()
	{
		Vector3[] pverts = PaperMesh.vertices;
		Vector3[] iverts = IllustrationMesh.vertices;
		int rows = RowVerts;
		int cols = ColVerts;
		
		float minX, maxY;
		// Lays out a shrunk flat grid, then moves each vertex to a random distance near
		// CurlSphereSize from a centre above the sheet, bending it onto a sphere. Only the front
		// vertices and the illustration move; mVerts is left unchanged.
		minX = -0.5f * CurlShrink * Ratio;
		maxY = 0.5f * CurlShrink;
		float sr, sc;
		sr = (CurlShrink / (rows - 1));
		sc = CurlShrink * Ratio / cols;

		// Centre
		Vector3 centre = Vector3.up * CurlSphereSize;
		// row = x
		// col = z
		for (int i = 0; i < rows; i++)
		{
			float z = maxY - i * sr;
			for (int j = 0; j < cols; j++)
			{
				Vector3 v = new Vector3(minX + j * sc, 0, z);
				
				Vector3 d = centre - v;
				d = d.normalized;
				
				float curl = Random.Range(-CurlWrinkleLength, CurlWrinkleLength) + CurlSphereSize;
				
				pverts[i * cols + j] = centre - d * curl;
				v = pverts[i * cols + j];
				
				iverts[i * cols + j] = v;
			}
		}
		PaperMesh.vertices = pverts;
		PaperMesh.RecalculateNormals();
		IllustrationMesh.vertices = iverts;
		IllustrationMesh.RecalculateNormals();
	}
	
	public void ApplyRollHorizontal()
	{
		Vector3[] pverts = PaperMesh.vertices;
		Vector3[] iverts = IllustrationMesh.vertices;
		mVerts = new PaperVert[pverts.Length];
		int rows = RowVerts;
		int cols = ColVerts;
		
		int vertsBefore = rows*cols;
		
		float maxY = 0.5f;
		float sr = 1f / (rows - 1);
		
		// End ones
		float R = Ratio / (2f * Mathf.PI * (1f - RollGap));
		// Sliver at each end left unrolled
		float GAP_RADIANS = RollGap * Mathf.PI;
		// Angles run from endAngle at column 0 to GAP_RADIANS at the last column, with π at the
		// middle, so the ends meet at the top with a gap of 2 × GAP_RADIANS, the RollGap share of
		// a turn.
		float endAngle = 2f * Mathf.PI - GAP_RADIANS;
		float dAngle = (endAngle - GAP_RADIANS) / (cols + 11);
		int nMiddle = (cols -1) / 2;
		
		// row = x
		// col = z
		for (int i = 0; i < rows; i++)
		{
			float z = maxY - i * sr;
			for (int j = 0; j < cols; j++)
			{
				float fj = (j / (cols -1f));
				
				// Angle of rotation
				float angle = Mathf.Lerp(endAngle, GAP_RADIANS, fj);

				// The radius is 1 + RollExpand times R at the first column and 1 - RollExpand
				// times R at the last, so the ends sit at different radii; the middle column keeps
				// R and lands at (0, -R).
				float sw = Mathf.Lerp(1 + RollExpand, 1 - RollExpand, fj);
				// Radius of the cylinder x value
				float r = sw * R;
				
				float rx = r * Mathf.Sin(angle);
				float ry = r * Mathf.Cos(angle);

				// The random jitter is stored as RolledOffset, while v keeps the undisturbed
				// position for the segment data below.
				Vector2 jit = Random.insideUnitCircle;
				jit *= MaxRollJitter;

				int ndx = i * cols + j;

				// Create the 'internal' vert
				Vector3 v = new Vector3(rx, ry, z + ZOffset(ndx));
				Vector3 v2 = new Vector3(rx + jit.x, ry + jit.y, z + ZOffset(ndx));
			
				pverts[ndx] = v2;
				// Create the 'external' vert
				pverts[vertsBefore + i*cols + j] = v2 * ScaledOtherSideCoeff;
				
				// Copy to illustration mesh
				iverts[i*cols + j] = v2;

				mVerts[ndx].UnoffsetPosition = v;
				mVerts[ndx].RolledOffset = jit;
			}
		}


		// Derives, per vertex, the segment length towards the middle column and the rotation from
		// the previous segment's direction to its own; UpdateUnroll replays these outward from the
		// middle.
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				int ndx = i * cols + j;
				if (j < nMiddle)
				{
					// -> left
					int dist = nMiddle - j;
					mVerts[ndx].RolledAngle = dist * dAngle;
					mVerts[ndx].RolledLength = (mVerts[ndx + 1].UnoffsetPosition - mVerts[ndx].UnoffsetPosition).magnitude;
					
					// Next to the middle, the previous direction is taken as straight left
					// (straight right on the other side), matching the flat sheet UpdateUnroll
					// starts from.
					if (j == nMiddle - 1)
					{
						// The one before the fold
						Vector3 ev = (mVerts[ndx].UnoffsetPosition - mVerts[ndx + 1].UnoffsetPosition).normalized;
						mVerts[ndx].RolledRot = Quaternion.FromToRotation(-Vector3.right, ev);
					}
					else
					{
						Vector3 ev = (mVerts[ndx].UnoffsetPosition - mVerts[ndx + 1].UnoffsetPosition).normalized;
						Vector3 fv = (mVerts[ndx + 1].UnoffsetPosition - mVerts[ndx + 2].UnoffsetPosition).normalized;
						mVerts[ndx].RolledRot = Quaternion.FromToRotation(fv, ev);
					}
				}
				else if (j > nMiddle)
				{
					int dist = j - nMiddle;
					mVerts[ndx].RolledAngle = Mathf.PI - dist * dAngle;
					
					mVerts[ndx].RolledLength = (mVerts[ndx - 1].UnoffsetPosition - mVerts[ndx].UnoffsetPosition).magnitude;
					if (j == nMiddle + 1)
					{
						Vector3 ev = (mVerts[ndx].UnoffsetPosition - mVerts[ndx - 1].UnoffsetPosition).normalized;
						mVerts[ndx].RolledRot = Quaternion.FromToRotation(Vector3.right, ev);
					}
					else
					{
						Vector3 ev = (mVerts[ndx].UnoffsetPosition - mVerts[ndx - 1].UnoffsetPosition).normalized;
						Vector3 fv = (mVerts[ndx - 1].UnoffsetPosition - mVerts[ndx - 2].UnoffsetPosition).normalized;
						mVerts[ndx].RolledRot = Quaternion.FromToRotation(fv, ev);
					}
				}
				else
				{
					// Middle of cylinder
					mVerts[ndx].RolledAngle = 0f;
					// The middle column has no segment; UpdateUnroll places it directly.
					mVerts[ndx].RolledLength = 0f;					
				}
			}
		}


		PaperMesh.vertices = pverts;
		PaperMesh.RecalculateNormals();
		IllustrationMesh.vertices = iverts;
		IllustrationMesh.RecalculateNormals();
	}
	
	public virtual void UpdateUnroll(float sInside, float sOutside)
	{
		// Reads mVerts, so ApplyRollHorizontal must have filled it first.
		Vector3[] pverts = PaperMesh.vertices;
		Vector3[] iverts = IllustrationMesh.vertices;
		
		int rows = RowVerts;
		int cols = ColVerts;
		int vertsBefore = rows*cols;
		float maxY;
		maxY = 0.5f;
		float sr, sc;
		sr = 1f / (rows - 1);
		sc = Ratio / (cols - 1);
		
		// End ones
		int nMiddle = (cols -1) / 2;

		// Radius
		float R = Ratio / (2f * Mathf.PI * (1f - RollGap));
		
		// row = x
		// col = z
		for (int i = 0; i < rows; i++)
		{
			float z = maxY - i * sr;
			// Each row is rebuilt outward from the middle column, which stays at (0, -R); its
			// jitter follows the average of the two factors.
			int ndx = i * cols + nMiddle;
			
			float offset = 0;
			Vector2 extraOffset = Vector2.Lerp(Vector2.zero, mVerts[ndx].RolledOffset, (sInside + sOutside) / 2);
			Vector3 v = new Vector3(offset, -R, z + ZOffset(ndx));
			// UnoffsetPosition is overwritten on every call, while RolledRot and RolledLength stay
			// fixed.
			mVerts[ndx].UnoffsetPosition = v;
			
			v.x += extraOffset.x;
			v.y += extraOffset.y;
			
			pverts[ndx] = v;
			iverts[ndx] = v;
			// The back copy sits OtherSideCoeff minus 1 above the front here.
			v.y += ScaledOtherSideCoeff - 1;
			pverts[ndx + vertsBefore] = v;
			
			// -> left
			for (int j = nMiddle - 1; j >= 0; j--)
			{
				ndx = i * cols + j;
				
				
				// Each vertex starts from its already-updated inner neighbour. The previous
				// segment direction is turned by a share of RolledRot, and the length moves
				// between the flat spacing sc and RolledLength. At 0 this gives straight steps of
				// sc at y = -R; at 1 it rebuilds the recorded rolled shape.
				Vector3 pv = mVerts[ndx + 1].UnoffsetPosition;
				Vector3 anchorV = -Vector3.right;
				if (j != nMiddle - 1)
				{
					anchorV = (mVerts[ndx + 1].UnoffsetPosition - mVerts[ndx + 2].UnoffsetPosition).normalized;
				}
				
				Quaternion q = Quaternion.Slerp(Quaternion.identity, mVerts[ndx].RolledRot, sOutside);
				anchorV = q * anchorV;
				Vector3 vi = anchorV * Mathf.Lerp(sc, mVerts[ndx].RolledLength, sOutside);
				
				Vector2 jit = Vector2.Lerp(Vector2.zero, mVerts[ndx].RolledOffset, sOutside);
				
				v = new Vector3(pv.x + vi.x, pv.y + vi.y, z + ZOffset(ndx));
				mVerts[ndx].UnoffsetPosition = v;
				
				v.x += jit.x;
				v.y += jit.y;
				
				pverts[ndx] = v;
				iverts[ndx] = v;

				// Turning the segment by -90 degrees about z gives the surface normal; a leftward
				// flat segment yields up, so the back copy goes above.
				anchorV = Quaternion.Euler(0f, 0f, -90f) * anchorV;
				pverts[ndx + vertsBefore] = v + anchorV * (ScaledOtherSideCoeff - 1);

				// Save the normal of the vert
				mVerts[ndx].SurfaceNormal = anchorV;
			}
			
			// -> right
			for (int j = nMiddle + 1; j < cols; j++)
			{
				ndx = i * cols + j;
				
				Vector3 pv = mVerts[ndx - 1].UnoffsetPosition;
				
				Vector3 anchorV = Vector3.right;
				if (j != nMiddle + 1)
				{
					anchorV = (mVerts[ndx - 1].UnoffsetPosition - mVerts[ndx - 2].UnoffsetPosition).normalized;
				}
				
				// The right half uses sInside, so the two halves can roll at different rates; no
				// SurfaceNormal is saved on this side.
				Quaternion q = Quaternion.Slerp(Quaternion.identity, mVerts[ndx].RolledRot, sInside);
				anchorV = q * anchorV;
				Vector3 vi = anchorV * Mathf.Lerp(sc, mVerts[ndx].RolledLength, sInside);
				
				Vector2 jit = Vector2.Lerp(Vector2.zero, mVerts[ndx].RolledOffset, sInside);
				
				v = new Vector3(pv.x + vi.x, pv.y + vi.y, z + ZOffset(ndx));
				mVerts[ndx].UnoffsetPosition = v;
				
				v.x += jit.x;
				v.y += jit.y;
				
				pverts[ndx] = v;
				iverts[ndx] = v;
				
				// +90 degrees turns a rightward segment upward, mirroring the left side.
				anchorV = Quaternion.Euler(0f, 0f, 90f) * anchorV;
				pverts[ndx + vertsBefore] = v + anchorV * (ScaledOtherSideCoeff - 1);
			}
		}

		// Normals are recalculated on every call, since the shape changes each frame of a roll.
		PaperMesh.vertices = pverts;
		PaperMesh.RecalculateNormals();
		IllustrationMesh.vertices = iverts;
		IllustrationMesh.RecalculateNormals();
	}
}
