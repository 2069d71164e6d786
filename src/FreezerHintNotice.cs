/*
 * Builds and runs one hint notice on the freezer shelf: a magnet image, one or more description
 * text lines below it, and a price or purchased label beside it. Awake creates the text meshes and
 * cost label, lays them out in world units and adds one sink animation per line. CompleteItemSetup
 * then tilts, right-aligns and sets up every sink so the lines move with the magnet. SetToType
 * switches the hint type either at once or through a flip, where Update fades the text out, swaps
 * the type at the midpoint and fades it back in. Update also retracts, rebuilds and shows the
 * label when purchase state or Cost changes.
 */
#define _DEBUG

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Overrides the base item's sink, transition, tap and hold hooks so the description lines follow
/// the magnet.
/// </summary>
public class FreezerHintNotice : FreezerBorderedItem
{
	public string Description;
	/// <summary>
	/// One entry per text line; each gets a holder and a text mesh, and the entries joined by
	/// single spaces become Description. ResetNoticeProperties rewrites it in place, so its length
	/// set at first layout is kept.
	/// </summary>
	public string[] LaidOutDescription;
	/// <summary>
	/// Clue power needed to buy the hint; zero or less counts as free. Update compares it with
	/// mOldCost to rebuild the label.
	/// </summary>
	public int Cost = 0;
	
	public Transform CluePowerPrefab;
	public Transform PurchasedBackground;
	public bool ShowLabels = true;
	
	protected string[] mDescriptionStrings;
	
	/// <summary>
	/// Parallel per-line arrays: each holder is a bare object under Tx that is positioned and
	/// tilted, with the line's text mesh as its child; mSinkHelpers pairs the two for that line's
	/// sink.
	/// </summary>
	protected Transform[] DescriptionHolders;
	protected Transform[] DescriptionTransforms;
	protected Material[] DescriptionMats;
	protected SinkAnimation[] mDescriptionSinks;
	protected Bounds[] mDescriptionBounds;
	/// <summary>
	/// Rest positions of the holders, filled by RealignDescriptions; RenormalizeToInterfacePosition
	/// and BeginEmerge read them, so CompleteItemSetup must run first.
	/// </summary>
	protected Vector3[] mDescriptionInterfacePositions;
	/// <summary>
	/// Bounds of the Magnet's children alone, without text; the offset from their centre to
	/// MagnetBase becomes the main sink's position offset.
	/// </summary>
	protected Bounds mMagnetBounds;
	protected Vector3 mMagnetBoundsOffset;
	
	/// <summary>
	/// Text lies flat at 90 degrees about X; cost text is also turned 270 degrees and cost icons
	/// 200 degrees about Y.
	/// </summary>
	protected static Vector3 DescriptionTextRotation = new Vector3(90.0f, 0, 0);
	protected static Vector3 CostTextRotation = new Vector3(90.0f, 270, 0);
	protected static Vector3 CostIconRotation = new Vector3(0, 200, 0);
	
	public Transform MagnetBase;
	public Transform PriceTx;
	public Transform[] CostTx;
	protected RetractableElement mRetractable;
	protected Transform mPurchasedBackground;
	protected Transform mPurchasedText;
	
	public Vector3 InstructionStartPos;
	public Vector3 InstructionEndPos;
	
	public HintType HType;

	/// <summary>
	/// Expected line count; a mismatch is only logged, and layout still uses every entry.
	/// </summary>
	public static int DESCRIPTION_LINE_COUNT = 1;
	
	protected MagnetImageContents mContents;
	
	protected bool mPurchased;
	/// <summary>
	/// Countdown in seconds from HintNoticeFlipTime to zero during a flip; above zero means a fade
	/// is running.
	/// </summary>
	protected float mFadeElapsed;
	
	/// <summary>
	/// Set when the text is rebuilt while inactive, because renderer bounds are measured later;
	/// OnTransitionInBegin does the deferred work.
	/// </summary>
	protected bool mDescriptionSinksRequireSetup;
	/// <summary>
	/// Z length of the "Price:" text, measured once while negative, before PositionPrice adds the
	/// cost suffix, and reused for later rebuilds.
	/// </summary>
	protected float mPriceLength = -1.0f;
	
	public int IndexOfType;
	
	/// <summary>
	/// Cost when the label was built or SetToType ran; -1 before that. A differing Cost makes
	/// shouldShowPrice false.
	/// </summary>
	protected int mOldCost = -1;
	
	protected SinkHelper[] mSinkHelpers;

	/// <summary>
	/// Type applied at the flip midpoint; mFlipStartHeight is MagnetBase's local y when the flip
	/// began, the base for BounceMagnet.
	/// </summary>
	HintType mTargetHintType;
	float mFlipStartHeight;

	public virtual bool Purchased {
		get {
			return mPurchased;
		}
		// A change only retracts the labels; Update rebuilds them for the new state once the
		// retractable is fully in, then shows them again.
		set {
			if (mPurchased == value)
				return;
			
			mPurchased = value;
			if (HType == HintType.NONE) {
				mRetractable.Showing = false;
			}
			else if (mPurchased && mRetractable != null) {
				mRetractable.Showing = false;
			}
			else if (!mPurchased && mRetractable != null) {
				mRetractable.Showing = false;
			}
		}
	}
	
	public override SinkAnimation.MovementMode MoveMode {
		// Sets the main sink and every line sink so all parts move in the same mode.
		set {
			mSink.Mode = value;
			foreach (SinkAnimation anim in mDescriptionSinks) {
				anim.Mode = value;
			}
		}
	}
	public override bool GrayedOut {
		set {
			base.GrayedOut = value;
			mContents.GrayedOut = value;
		}
	}
	
	/// <summary>
	/// Both spacings convert the same HintNoticeTextSpacingSh setting, so they are equal.
	/// </summary>
	public float HeightTextSpacing {
		get {
			return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintNoticeTextSpacingSh);
		}
	}
	public float WidthTextSpacing {
		get {
			return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintNoticeTextSpacingSh);
		}
	}

	/// <summary>
	/// With Cost 3 and 2 clue power this is false; with Cost 0 it is true without reading clue
	/// power.
	/// </summary>
	public virtual bool IsAffordable {
		get {
			if (Cost <= 0) return true;
			int availableHints = HeartManager.Clues.CurPower;
			return Cost <= availableHints;
		}
	}
	
	/// <summary>
	/// Holders and mDescriptionInterfacePositions are both sized from the line count, so the shared
	/// index stays in range.
	/// </summary>
	public override void RenormalizeToInterfacePosition() {
		// do this to kill any possible interpolation
		if (MagnetBase == null || mDescriptionInterfacePositions == null) {
			return;
		}
		
		MagnetBase.localPosition = mInterfacePos;
		MagnetBase.localRotation = Quaternion.Euler(0, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		
		int index = 0;
		foreach (Transform desc in DescriptionHolders) {
			desc.localPosition = mDescriptionInterfacePositions[index++];
			desc.localRotation = Quaternion.Euler(0, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		}
	}
	
	public virtual string CluePurchasedText {
	 	get { return "Clue Found"; }
	}
	
	public override bool isVisible {
		get {
			// Only renderers under MagnetBase are checked; Unity's Renderer.isVisible is true when
			// any camera, scene view included, draws it.
			Renderer[] renderers = MagnetBase.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers) {
				if (r.isVisible)
					return true;
			}
			return false;
		}
	}
	
	public override Transform sinkTarget {
		get { return MagnetBase; }
	}

	/// <summary>
	/// Runs the setup ResetNoticeText deferred: holders briefly get the shelf tilt so the
	/// world-space bounds match the layout from CompleteItemSetup, then their current rotations are
	/// put back.
	/// </summary>
	public override void OnTransitionInBegin(SinkAnimation sink) {
		GameObjectUtils.SetActiveRecursively(gameObject, true);
		ClearBorder();
		
		if (mDescriptionSinksRequireSetup) {
			Quaternion rot = Quaternion.Euler(0, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
			Quaternion[] origRots = new Quaternion[DescriptionHolders.Length];
			for (int i = 0; i < origRots.Length; i++) {
				origRots[i] = DescriptionHolders[i].localRotation;
				DescriptionHolders[i].localRotation = rot;
			}
			
			CreateDescriptionBounds();
			SetupDescriptionSinks();
			
			mDescriptionSinksRequireSetup = false;
			
			for (int i = 0; i < origRots.Length; i++) {
				DescriptionHolders[i].localRotation = origRots[i];
			}
		}
	}
	public override void OnTransitionOutComplete(SinkAnimation sink) {
		// MagnetBase is deactivated as well; OnTransitionInBegin reactivates this whole hierarchy
		// on the next entry.
		gameObject.SetActive(false);
		MagnetBase.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Order matters: bounds read the text meshes from the description step, PositionElements
	/// asserts the label from CreatePriceLabel, and SetupBounds measures the final layout.
	/// </summary>
	protected override void Awake() {
		Asserts.Assert(Magnet != null);
		Tx = transform;
		CreateDescriptionStrings();
		CreateDescriptionBounds();
		CreatePriceLabel();
		PositionElements();
		
		SetupBounds();
		
		// Reuses or adds a MagnetController and points it at this notice and the image contents.
		MagnetController c = Magnet.GetComponent<MagnetController>();
		mContents = Magnet.GetComponentInChildren<MagnetImageContents>();
		if (c == null) {
			c = Magnet.gameObject.AddComponent<MagnetController>();
		}
		c.Geometry = this;
		c.contents = mContents;
		mDescriptionSinks = new SinkAnimation[DescriptionTransforms.Length];
		for (int i = 0; i < DescriptionTransforms.Length; i++) {
			mDescriptionSinks[i] = DescriptionTransforms[i].gameObject.AddComponent<StandardFreezerSink>();
		}
		
		// get texture from prefab if null (for LOADING?)
		Texture tex = MagnetMaker.HintPrefabTex(HType);
		// When the prefab table has no texture for this type, the image renderer's texture is
		// written back into the first descriptor with this HType, which is then marked
		// initialized.
		if (MagnetMaker.instance != null && tex == null) {
			tex = GetComponentInChildren<MagnetImageContents>().renderer.sharedMaterial.mainTexture;
			if (tex != null) {
				foreach (HintNoticeDescriptor hnd in MagnetMaker.instance.HintPrefabs.Prefabs) {
					if (hnd.HType == HType) {
						if (hnd.Tex != tex) {
							Debug.LogWarning("Texture asset mismatch for hint type " + HType);
							hnd.Tex = tex;
						}
						hnd.Initialized = true;
						break;
					}
				}
			}
		}
		
		// The object is named after the hint type before the base Awake runs.
		name = HType.ToString();
		base.Awake();
	}

	void CreateDescriptionStrings() {
		CreateLaidOutDescription();
	}

	/// <summary>
	/// Returns false and changes nothing when there are no lines. The first call allocates the
	/// per-line arrays; later calls reuse holders and meshes and only replace text, so the line
	/// count must keep its first length. Lines {"Reveal", "a letter"} give Description "Reveal a
	/// letter".
	/// </summary>
	protected virtual bool CreateLaidOutDescription() {
		if (LaidOutDescription == null || LaidOutDescription.Length == 0)
			return false;
		
		if (DescriptionTransforms == null) {
			DescriptionTransforms = new Transform[LaidOutDescription.Length];
			DescriptionHolders = new Transform[LaidOutDescription.Length];
			DescriptionMats = new Material[LaidOutDescription.Length];
			mSinkHelpers = new SinkHelper[LaidOutDescription.Length];
		}
		
		float desiredScale = MagnetMaker.Freezer.HintNoticeTextScale;
			
		System.Text.StringBuilder desc = new System.Text.StringBuilder(64);
		if (LaidOutDescription.Length != DESCRIPTION_LINE_COUNT) {
			Debug.Log("Wrong number of descriptions for hint type " + HType);
		}
		int index = 0;
		foreach (string line in LaidOutDescription) {
			Transform trans;
			if (DescriptionHolders[index] == null) {
				// New holders are named Line_0, Line_1 and so on.
				trans = new GameObject() { name = string.Format("Line_{0}", index) }.transform;
				DescriptionHolders[index] = trans;
			}
			else {
				trans = DescriptionHolders[index];
			}
			
			Transform t;
			TextMesh tm;
			bool newOne = false;
			if (DescriptionTransforms[index] == null) {
				t = Instantiate(MagnetMaker.SansBlack) as Transform;
				tm = t.GetComponent<TextMesh>();
				tm.anchor = TextAnchor.LowerLeft;
				newOne = true;
			}
			else {
				t = DescriptionTransforms[index];
				tm = t.GetComponent<TextMesh>();
			}
			tm.text = line;
			
			// Only new meshes get scale, tilt, parenting and a sink helper; Renderer.material
			// gives this renderer its own material, so alpha changes reach this notice only.
			if (newOne) {
				t.localScale = new Vector3(desiredScale, desiredScale, desiredScale);
				t.localRotation = Quaternion.Euler(DescriptionTextRotation);
				trans.parent = Tx;
				t.parent = trans;
				
				mSinkHelpers[index] = new SinkHelper(trans, t.renderer);
				DescriptionMats[index] = t.renderer.material;
				DescriptionTransforms[index] = t;
			}
			
			if (index == 0) {
				desc.Append(line);
			}
			else {
				desc.Append(" ");
				desc.Append(line);
			}
			
			++index;
		}
		
		Description = desc.ToString();
		return true;
	}
	
	/// <summary>
	/// Stores world-space renderer bounds per line, so the result depends on the current rotation;
	/// the array is reallocated only when the line count changes.
	/// </summary>
	protected void CreateDescriptionBounds() {
		if (mDescriptionBounds == null || mDescriptionBounds.Length != DescriptionTransforms.Length)
			mDescriptionBounds = new Bounds[DescriptionTransforms.Length];
		
		for (int i = 0; i < DescriptionTransforms.Length; i++) {
			mDescriptionBounds[i] = DescriptionTransforms[i].renderer.bounds;
		}
	}

	/// <summary>
	/// Greedy wrap: takes the word at offset, then appends words while the rendered width stays
	/// within ItemLength. A word that would overflow is left for the next call, but the first word
	/// is always taken even if too wide. For {"Show","the","first","letter"} with only "Show the
	/// first" fitting, the line is "Show the first", offset becomes 3 and false is returned; the
	/// next call takes "letter" and returns true.
	/// </summary>
	protected bool SetupDescriptionLine(string[] desc, List<Transform> dMeshes, ref int offset) {
		Transform t = Instantiate(MagnetMaker.SansBlack) as Transform;
		TextMesh tm = t.GetComponent<TextMesh>();
		tm.anchor = TextAnchor.LowerLeft;
		float desiredScale = MagnetMaker.Freezer.HintNoticeTextScale;
		t.localScale = new Vector3(desiredScale, desiredScale, desiredScale);
		Renderer r = tm.renderer;
		
		int last_index = desc.Length;
		
		tm.text = desc[offset++];
		float maxWidth = PlayAreaConstants.FreezerProps.ItemLength;
		while (offset < last_index) {
			string beforeEnlarge = tm.text;
			tm.text = tm.text + " " + desc[offset];
			if (r.bounds.size.x > maxWidth) {
				tm.text = beforeEnlarge;
				break;
			}
			++offset;
		}
		
		t.localRotation = Quaternion.Euler(DescriptionTextRotation);
		t.parent = Tx;
		
		dMeshes.Add(t);
		
		return offset >= last_index;
	}
	
	void CreatePriceLabel() {
		CreateCostElements();
	}

	/// <summary>
	/// Records Cost in mOldCost so shouldShowPrice holds for this build, then builds the purchased
	/// label or the price label.
	/// </summary>
	protected virtual void CreateCostElements() {
		mOldCost = Cost;
		if (Purchased) {
			DoCreatePurchased();
			return;
		}

		DoCreatePrice();
		return;
	}

	/// <summary>
	/// PriceTx reads "Price:"; the cost part is red "Purchased", red "Free" for Cost of zero or
	/// less, or one clue power icon at 0.75 scale, whose count PositionPrice appends.
	/// </summary>
	protected virtual void DoCreatePrice() {
		PriceTx = Instantiate(MagnetMaker.SansBoldBlack) as Transform;
		PriceTx.localRotation = Quaternion.Euler(CostTextRotation);
		TextMesh tm = PriceTx.GetComponent<TextMesh>();
		tm.anchor = TextAnchor.LowerRight;
		if (Purchased) {
			tm.text = "Price:";
			Transform purchased = Instantiate(MagnetMaker.SansRed) as Transform;
			SetupCostText(purchased, "Purchased");
			CostTx = new Transform[] { purchased };
		}
		else if (Cost <= 0) {
			tm.text = "Price:";
			Transform free = Instantiate(MagnetMaker.SansRed) as Transform;
			SetupCostText(free, "Free");
			CostTx = new Transform[] { free };
		}
		else {
			tm.text = "Price:";
			Transform[] hints = new Transform[1];
			for (int i = 0; i < 1; i++) {
				hints[i] = Instantiate(CluePowerPrefab) as Transform;
				hints[i].localScale = new Vector3(0.75f, 0.75f, 0.75f);
			}
			CostTx = hints;
		}
	}
	
	/// <summary>
	/// Sends MessageBounceCluePower(4), optionally plays the denied sound, then starts
	/// HeartManager's clue purchase interrupt.
	/// </summary>
	public void GoToCluePowerPurchase(bool playSound)
	{
		new MessageBounceCluePower(4);
		if (playSound)
		{
			AudioMixer.Play("ActionDenied");
		}
		HeartManager.instance.DoCluePurchaseInterrupt();
	}
	
	/// <summary>
	/// Does nothing without cost elements, while the first element still carries an iTween (a punch
	/// in progress) or when the hint is free. Each punch is the element's current scale times
	/// CostHeartBounceScale.
	/// </summary>
	public void BounceCluePower(bool playSound) {
		if (CostTx == null || CostTx.Length <= 0) return;
		bool isPunching = CostTx[0].GetComponent<iTween>() != null;
		if (isPunching) return;
		if (Cost > 0)
		{
			if (playSound)
			{
				AudioMixer.Play("ActionDenied");
			}
			new MessageBounceCluePower(1);
			for (int i = 0; i < CostTx.Length; i++)
			{
				Vector3 scale = CostTx[i].localScale;
				iTween.PunchScale (CostTx[i].gameObject,
					iTween.Hash ("amount", scale * HeartManager.instance.CostHeartBounceScale,
									"time", HeartManager.instance.CostHeartBounceTime));
			}
		}
	}
	
	/// <summary>
	/// White bold CluePurchasedText plus a background instance; PositionPurchased places both.
	/// </summary>
	protected void DoCreatePurchased() {
		mPurchasedText = Instantiate(MagnetMaker.SansBoldWhite) as Transform;
		mPurchasedText.localRotation = Quaternion.Euler(CostTextRotation);
		TextMesh tm = mPurchasedText.GetComponent<TextMesh>();
		tm.anchor = TextAnchor.LowerRight;
		
		tm.text = CluePurchasedText;
		
		mPurchasedBackground = Instantiate(PurchasedBackground) as Transform;
		mPurchasedBackground.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Clearing these references makes priceCreated and purchaseCreated false; the price branch
	/// keeps mRetractable, which the next PositionCostElements replaces.
	/// </summary>
	protected void DestroyCostElements()
	{
		if (PriceTx != null)
		{
			mRetractable.DestroyElements(true);
			PriceTx = null;
			CostTx = null;
		}

		if (mPurchasedBackground != null)
		{
			mRetractable.DestroyElements(true);
			mPurchasedBackground = null;
			mPurchasedText = null;
			mRetractable = null;
		}
	}
	
	protected void SetupCostText(Transform text, string str) {
		TextMesh tm = text.GetComponent<TextMesh>();
		tm.text = str;
		tm.anchor = TextAnchor.LowerRight; // to align with head or tail
		float desiredScale = MagnetMaker.Freezer.HintNoticePriceScale;
		text.localScale = new Vector3(desiredScale, desiredScale, desiredScale);
		text.localRotation = Quaternion.Euler(CostTextRotation);
	}
	
	/// <summary>
	/// Lays the notice out along z, centred on Tx: total length is magnet depth plus spacing and
	/// character height per line plus leading above and below. With magnet depth 2, one line,
	/// spacing 0.1, character height 0.3 and 0.05 leading each side, length is 2.5 and the magnet
	/// centre sits at 1.25 - 1 = 0.25. The first line is placed below the magnet's near edge by
	/// spacing, 1.333 full heights minus corefudge, and each further line by spacing plus character
	/// height.
	/// </summary>
	protected void PositionElements() {
		PositionCostElements();
		
		// compute bounds that don't include the text
		mMagnetBounds = InterfaceUtils.CombinedOverallBoundsFromChildren(Magnet.transform, PlayAreaConstants.instance.MagnetDepth);
		mMagnetBoundsOffset = MagnetBase.position - mMagnetBounds.center;
		
		// desired length measured in world units
		float length = mMagnetBounds.size.z;
		
		float textScale = MagnetMaker.Freezer.HintNoticeTextScale;
		FontHeights fh;
		if (DescriptionTransforms.Length > 0) {
			fh = PlayAreaConstants.GetFontHeights(DescriptionTransforms[0].GetComponent<TextMesh>());
		}
		else {
			fh = PlayAreaConstants.GetFontHeights("Sans");
		}
		float charHeight = fh.CharacterHeight(textScale);
		float leadingAbove = fh.VacantSpaceAbove(textScale);
		float leadingBelow = fh.VacantSpaceBelow(textScale);
		
		float fullHeight = fh.FullHeight * textScale;
		
		float corefudge = (fh.Baseline + fh.Median) * fullHeight * 0.5f;
		
		length += (HeightTextSpacing + charHeight) * DescriptionTransforms.Length + leadingAbove + leadingBelow;
		
		float magnetLoc = length * 0.5f - mMagnetBounds.extents.z;
		MagnetBase.localPosition = new Vector3(0,0,magnetLoc);
		
		magnetLoc -= mMagnetBounds.extents.z + HeightTextSpacing + fullHeight * 1.333f - corefudge;
		
		foreach (Transform desc in DescriptionHolders) {
			desc.localPosition = new Vector3(0, PlayAreaConstants.MagnetTextDepth, magnetLoc);
			magnetLoc -= HeightTextSpacing + charHeight;
		}
	}
	
	/// <summary>
	/// Anchor is the magnet's -x, -z corner, raised by MagnetTextOffset, moved two spacings along
	/// +z and one further along -x.
	/// </summary>
	protected virtual void PositionCostElements() {
		Vector3 magnetSize = Magnet.magnetSize * 0.5f;
		Vector3 pos = new Vector3(
			-magnetSize.x, 
			PlayAreaConstants.MagnetTextOffset, 
			-magnetSize.z + HeightTextSpacing * 2.0f);
		
		pos.x -= WidthTextSpacing;
			
		if (!Purchased) {
			Asserts.Assert(PriceTx != null);
			PositionPrice(pos);
		}
		else {
			Asserts.Assert(mPurchasedText != null);
			PositionPurchased(pos);
		}
	}
	
	/// <summary>
	/// Lays out from posOffset along +z: the "Price:" text, then the cost items, each advancing
	/// item height plus half a spacing. For an icon, its centre shifts 0.925 of its half depth
	/// along z and 1.075 of its half width toward -x, and the text becomes "Price:      x{Cost}",
	/// e.g. "Price:      x2", the spaces leaving room for the icon. Everything is then grouped in a
	/// retractable on MagnetBase that retracts along +x in 0.1 s.
	/// </summary>
	protected virtual void PositionPrice(Vector3 posOffset) {
		PriceTx.localPosition = posOffset;
		float desiredScale = MagnetMaker.Freezer.HintNoticePriceScale;
		PriceTx.localScale = new Vector3(desiredScale, desiredScale, desiredScale);
		
		if (CostTx == null || CostTx.Length == 0) {
			Debug.LogError("No cost elements to position");
			return;
		}
		
		Vector3 newPos = PriceTx.localPosition;
		if (mPriceLength < 0.0f) {
			Vector3 pSize = PriceTx.renderer.bounds.size;
			mPriceLength = pSize.z;
		}
		
		newPos.z += mPriceLength
					+ HeightTextSpacing * 0.75f;
		
		float itemHeight = 0.0f;
		
		bool singleCostItem = true;
		if (CostTx[0].GetComponent<TextMesh>() == null) {
			Vector3 extents = CostTx[0].GetComponentInChildren<Renderer>().bounds.extents;
			newPos.z += extents.z * 0.925f;
			newPos.x -= extents.x * 1.075f;
			itemHeight = extents.z * 2.0f;
			singleCostItem = false;
			TextMesh tm = PriceTx.GetComponent<TextMesh>();
			tm.text = string.Format("Price:      x{0}", Cost);
		}
		else {
			float textScale = MagnetMaker.Freezer.HintNoticePriceScale;
			
			// Text cost items use the first description line's font at price scale for their
			// height.
			float charHeight = PlayAreaConstants.GetFontHeights(DescriptionTransforms[0].GetComponent<TextMesh>()).CharacterHeight(textScale);
			itemHeight = charHeight;
		}
		
		for (int i = 0; i < CostTx.Length; i++) {
			Transform item = CostTx[i];
			
			item.localPosition = newPos;
			// A text item at index 0 gets the cost text rotation; icons and any later items get
			// the icon rotation.
			if (i > 0 || !singleCostItem) {
				item.localRotation = Quaternion.Euler(CostIconRotation);
			}
			else {
				item.localRotation = Quaternion.Euler(CostTextRotation);
			}
			
			float thisLength = itemHeight + HeightTextSpacing * 0.5f;
			newPos.z += thisLength;
		}
		
		Transform[] elems = new Transform[CostTx.Length + 1];
		elems[0] = PriceTx;
		for (int i = 0; i < CostTx.Length; i++) {
			elems[i+1] = CostTx[i];
		}
		
		mRetractable = RetractableElement.CreateRetractableElement(
			elems, 
			MagnetBase, 
			RetractableElement.RetractAxis.XAXIS, 
			RetractableElement.RetractSign.POSITIVE,
		    true);

		mRetractable.RetractTime = 0.1f;
		mRetractable.ShowTime = 0.1f;
	}
	
	/// <summary>
	/// The background's localScale is treated as its size: for scale (1, 1, 0.5) and magnet size
	/// (2, _, 3) it is centred at (-1.5, 0, -1.25), one corner on the magnet's -x, -z corner.
	/// </summary>
	protected void PositionPurchased(Vector3 posOffset) {
		mPurchasedText.localPosition = posOffset;
		float desiredScale = MagnetMaker.Freezer.HintNoticePriceScale;
		mPurchasedText.localScale = new Vector3(desiredScale, desiredScale, desiredScale);
		
		Vector3 magnetSize = Magnet.magnetSize * 0.5f;

		Vector3 pTexCenter = new Vector3(
			-mPurchasedBackground.localScale.x * 0.5f,
			0.0f, 
			mPurchasedBackground.localScale.z * 0.5f);

		mPurchasedBackground.localPosition = new Vector3(
			-magnetSize.x, 
			0, 
			-magnetSize.z) + pTexCenter;
		
		mRetractable = RetractableElement.CreateRetractableElement(
			new Transform[] { mPurchasedText, mPurchasedBackground }, 
			MagnetBase, 
			RetractableElement.RetractAxis.XAXIS, 
			RetractableElement.RetractSign.POSITIVE,
		    true);
		
		mRetractable.RetractTime = 0.1f;
		mRetractable.ShowTime = 0.1f;
	}

	/// <summary>
	/// Returns true only when a flip started. On a type change the prefab's cost, instruction times
	/// and text are copied, or the text blanked when no prefab exists; instantaneous applies
	/// texture and text now, otherwise Update applies them at the flip midpoint. HType is set
	/// immediately either way. With a clue override the first existing result of the type is used
	/// regardless of index; no result means not purchased.
	/// </summary>
	public bool SetToType(PhraseWord pw, HintType target, int indexOfType, bool instantaneous) {
		bool flip = false;
		
		mOldCost = Cost;
		
		if (target != HType) {
			FreezerHintNotice prefabOfTargetType = GetPrefabOfType(target);
			
			ResetNoticeProperties(prefabOfTargetType);
			ClearInstructions();
			if (instantaneous) {
				PerformSwitchover(target);
			}
			else {
				BeginTextFadeOut();
				mTargetHintType = target;
				FlipMagnet();
				flip = true;
			}
			
			// this is now the blank notice, and it will never have a double tap
			TapPermitted = (target != HintType.NONE);
		}
		
		IndexOfType = indexOfType;
		HType = target;

		if (pw != null) {
			HintResult result = null;
			if (pw.HasClueOverride) {
				// there's an override
				result = pw.Hints.GetFirstExistingResult(target);
			} else {
				result = pw.Hints.GetExistingResult(target, indexOfType);
			}
			Purchased = result == null ? false : result.inUse;

			UpdateAffordability();
		}
		
		return flip;
	}
	
	/// <summary>
	/// Does not compare Cost with clue power; it makes the colour mutable and allows taps, and Tap
	/// enforces affordability.
	/// </summary>
	public void UpdateAffordability() {
		Magnet.Permanence = ColorPermanence.MUTABLE;
		TapPermitted = true;
	}
	
	/// <summary>
	/// Texture first, then text; the text reset rebuilds bounds and sinks, or defers them if
	/// inactive.
	/// </summary>
	void PerformSwitchover(HintType target) {
		HType = target;
		SetNoticeTexture(HType);
		ResetNoticeText();
	}
	
	FreezerHintNotice GetPrefabOfType(HintType target) {
		Transform hintPrefab = MagnetMaker.HintPrefab(target);
		if (hintPrefab != null) {
			return hintPrefab.GetComponent<FreezerHintNotice>();
		}
		return null;
	}
	
	/// <summary>
	/// Copies into the existing array so its length stays the same, blanking any lines past the
	/// prefab's; a null prefab blanks every line and keeps Cost and the instruction times.
	/// </summary>
	void ResetNoticeProperties(FreezerHintNotice prefabOfTargetType) {
		// might as well just reset the whole thing to the prefab values
		if (prefabOfTargetType != null) {
			Cost = prefabOfTargetType.Cost;
			InstructionsShowTime = prefabOfTargetType.InstructionsShowTime;
			InstructionsWithdrawTime = prefabOfTargetType.InstructionsWithdrawTime;
			
			Asserts.Assert(LaidOutDescription.Length == prefabOfTargetType.LaidOutDescription.Length);
			int copyLength = Mathf.Min(LaidOutDescription.Length, prefabOfTargetType.LaidOutDescription.Length);
			for (int i = 0; i < copyLength; i++) {
				LaidOutDescription[i] = prefabOfTargetType.LaidOutDescription[i];
			}
			for (int i = copyLength; i < LaidOutDescription.Length; i++) {
				LaidOutDescription[i] = string.Empty;
			}
		}
		else {
			// we want a blank hint
			for (int i = 0; i < LaidOutDescription.Length; i++) {
				LaidOutDescription[i] = string.Empty;
			}
		}
	}

	/// <summary>
	/// Bounds come from renderers, so they are only measured while active; otherwise
	/// OnTransitionInBegin finishes the work.
	/// </summary>
	public void ResetNoticeText() {
		CreateLaidOutDescription();
		if (gameObject.activeInHierarchy) {
			CreateDescriptionBounds();
			SetupDescriptionSinks();
		}
		else {
			mDescriptionSinksRequireSetup = true;
		}
	}
	
	void BeginTextFadeOut() {
		mFadeElapsed = MagnetMaker.Freezer.HintNoticeFlipTime;
	}
	void ResetTextFade() {
		mFadeElapsed = 0;
	}

	void SetNoticeTexture(HintType t) {
		Texture tex = MagnetMaker.HintPrefabTex(t);
		mContents.SetImage(tex as Texture2D);
	}
	
	/// <summary>
	/// Null before the first text build; each line's material alpha is replaced.
	/// </summary>
	void SetTextAlpha(float alpha) {
		if (DescriptionMats == null) {
			return; // perhaps we are still prefabbing
		}
		
		foreach (Material m in DescriptionMats) {
			Color c = m.color;
			c.a = alpha;
			m.color = c;
		}
	}
	
	/// <summary>
	/// Spins MagnetBase a full 360 degrees about local X over the flip time, with the sound delayed
	/// by a tenth of it, while a parallel 0 to 1 tween calls BounceMagnet to lift it.
	/// </summary>
	public void FlipMagnet() {
		float seconds = MagnetMaker.Freezer.HintNoticeFlipTime;
		AudioMixer.Play("TileFlip", seconds * 0.1f);
		
		iTween.RotateAdd(MagnetBase.gameObject, iTween.Hash(
			"x", 360,
			"time", seconds,
			"space", Space.Self,
			"easeType", iTween.EaseType.easeInOutQuad));
		
		mFlipStartHeight = MagnetBase.localPosition.y;
		iTween.ValueTo(MagnetBase.gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", seconds,
			"easetype", iTween.EaseType.linear,
			"onupdate", "BounceMagnet",
			"onupdatetarget", this.gameObject));
	}
	
	/// <summary>
	/// Folds s into a 0 to 1 to 0 triangle and eases with a square root, peaking at 0.55 magnet
	/// heights at s = 0.5. s = 0.25 and s = 0.75 both give 0.55 x 0.707, about 0.39 magnet heights;
	/// s = 1 returns to the start height.
	/// </summary>
	void BounceMagnet(float s) {
		float peakPos = magnetHeight * 0.55f;
		s *= 2.0f;
		if (s > 1.0f) {
			s = 2.0f - s;
		}
		float offset = (peakPos * Mathf.Sqrt(s));
		
		Vector3 loc = MagnetBase.localPosition;
		MagnetBase.localPosition = new Vector3(loc.x, mFlipStartHeight + offset, loc.z);
	}
	
	/// <summary>
	/// Sets size only; RealignContentsToRight sets the centre.
	/// </summary>
	void SetupBounds() {
		mBounds = new Bounds();
		mBounds.size = InterfaceUtils.CombinedBoundsSizeFromChildren(transform, PlayAreaConstants.instance.MagnetDepth);
		mBoundsInitialized = true;
	}
	/// <summary>
	/// The main sink uses the magnet-only extents and offset so text does not widen it; each line's
	/// sink is set up after.
	/// </summary>
	protected override void SetupSink() {
		if (mSink == null) {
			Asserts.Assert(false);
			return;
		}
		mSink.Setup(PlayAreaConstants.instance.FreezerGeometry, 
		            this, 
		            mMagnetBounds.extents, 
		            FridgeFreezerInput.instance.FreezerSinkParams,
		            PlayAreaConstants.FreezerProps.AngleOfTilt,
		            this);
		
		mSink.DepthInit = SinkAnimation.DepthInitialization.FROM_HALFDEPTH;
		mSink.OverallPosOffset = new Vector3(mMagnetBoundsOffset.x, 0.0f, mMagnetBoundsOffset.z);
		SetupDescriptionSinks();
	}
	
	/// <summary>
	/// Each line's offset is the holder's position minus a corner of the text's bounds (text
	/// position less extents.x plus extents.z), kept to x and z; mDescriptionBounds must match the
	/// current lines.
	/// </summary>
	void SetupDescriptionSinks() {
		for (int i = 0; i < DescriptionTransforms.Length; i++) {
			StandardFreezerSink sink = (StandardFreezerSink)(mDescriptionSinks[i]);
			sink.Setup(PlayAreaConstants.instance.FreezerGeometry, 
			           mSinkHelpers[i], 
			           mDescriptionBounds[i].extents, 
			           FridgeFreezerInput.instance.FreezerSinkParams,
			           PlayAreaConstants.FreezerProps.AngleOfTilt,
			           null);
			Vector3 extents = new Vector3(mDescriptionBounds[i].extents.x, 0.0f, -mDescriptionBounds[i].extents.z);
			Vector3 diff = DescriptionHolders[i].position - (DescriptionTransforms[i].position - extents);
			sink.OverallPosOffset = new Vector3(diff.x, 0.0f, diff.z);
		}
	}
	
	/// <summary>
	/// Each holder keeps its local y and z, takes MagnetBase.position.x as local x and stores that
	/// as its rest position; the text's world x is then set to RightAlignX.
	/// </summary>
	protected void RealignDescriptions() {
		int index = 0;
		float xPos = MagnetBase.position.x;
		
		mDescriptionInterfacePositions = new Vector3[DescriptionTransforms.Length];
		
		for (int i = 0; i < DescriptionTransforms.Length; i++) {
			Transform theOne = DescriptionHolders[i];
			Transform text = DescriptionTransforms[i];
			
			Vector3 oldPos = theOne.localPosition;
			mDescriptionInterfacePositions[index] = new Vector3(xPos, oldPos.y, oldPos.z);
			theOne.localPosition = mDescriptionInterfacePositions[index];
			
			float newX = PlayAreaConstants.FreezerProps.RightAlignX;
			oldPos = text.position;
			text.position = new Vector3(newX, oldPos.y, oldPos.z);
	
			++index;
		}
	}
	
	/// <summary>
	/// Moves MagnetBase so its side meets RightAlignX, adding the x shift the tilt gives half the
	/// magnet height. The box collider is fitted to MagnetBase's children relative to Tx, and
	/// mInterfacePos records MagnetBase's final local position.
	/// </summary>
	public override void RealignContentsToRight() {
		float halfWidth = Magnet.magnetWidth * 0.5f;
		
		Quaternion rot = MagnetBase.localRotation;
		Vector3 pos = MagnetBase.position;
		Vector3 offsetWAngle = rot * new Vector3(0, 0, Magnet.magnetHeight * 0.5f);
		
		MagnetBase.position = new Vector3(
			PlayAreaConstants.FreezerProps.RightAlignX - halfWidth + offsetWAngle.x,
			pos.y,
			pos.z);
		
		mCollider = this.collider as BoxCollider;
		if (mCollider == null) {
			Debug.LogError("Collider not setup!");
		}
		else {
			Bounds b = InterfaceUtils.CombinedOverallBoundsFromChildren(MagnetBase, PlayAreaConstants.instance.MagnetDepth);
			mCollider.size = b.size;
			mCollider.center = b.center - Tx.position;
		}
		
		RealignDescriptions();
		
		pos = InterfaceUtils.CombinedCenterFromChildren(Tx, false);
		mBounds.center = pos;
		mInterfacePos = MagnetBase.localPosition;
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		UpdateAffordability();
	}
	
	/// <summary>
	/// Needs SetupBounds from Awake. The tilt is applied before realigning because the realign
	/// reads MagnetBase's rotation, and sinks are set up after so their offsets use final
	/// positions.
	/// </summary>
	public override void CompleteItemSetup() {
		Asserts.Assert(mBoundsInitialized);
		
		Quaternion rot = Quaternion.Euler(0, PlayAreaConstants.FreezerProps.AngleOfTilt, 0f);
		MagnetBase.localRotation = rot;
		foreach (Transform trans in DescriptionHolders) {
			trans.localRotation = rot;
		}
		
		RealignContentsToRight();
		SetupSink();
		
		FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		SetupCompleteTransitionCheck();
	}

	/// <summary>
	/// Lets subclasses run the base update without this class's label and fade logic.
	/// </summary>
	protected void BorderedUpdate() {
		base.Update();
	}

	protected override void Update() {
		base.Update();

		// Labels retract for NONE, show when a label matching the state exists and hide when none
		// does. Rebuilds happen only while fully retracted and still, e.g. after purchase with no
		// background yet, or when Cost no longer equals mOldCost.
		if (mRetractable != null && ShowLabels)
		{
			if (HType == HintType.NONE)
			{
				mRetractable.Showing = false;
			}
			else if (!mRetractable.Showing)
			{
				if (shouldShowPurchased || shouldShowPrice)
				{
					mRetractable.Showing = true;
				}
			}
			else if (mRetractable.Showing && !shouldShowPurchased && !shouldShowPrice)
			{
				mRetractable.Showing = false;
			}

			if (!mRetractable.Showing && !mRetractable.InTransit)
			{
				if ((mPurchased && !purchaseCreated) || (!mPurchased && !priceCreated) || mOldCost != Cost)
				{
					DestroyCostElements();
					CreateCostElements();
					PositionCostElements();
				}
			}
		}
		
		// With a 1 s flip, half is 0.5: newElapsed 0.8 gives alpha 0.3 / 0.5 = 0.6 while fading
		// out; the step crossing 0.5 performs the switchover once; newElapsed 0.2 gives 1 - 0.4 =
		// 0.6 fading in, and zero ends at full alpha. SmoothStep eases the curve.
		if (mFadeElapsed > 0.0f) {
			float newElapsed = mFadeElapsed - Time.deltaTime;
			float percentAlpha = 1.0f;
			
			float half = MagnetMaker.Freezer.HintNoticeFlipTime * 0.5f;
			if (newElapsed <= 0) {
				newElapsed = 0;
				percentAlpha = 1.0f;
			}
			else if (newElapsed > half) {
				percentAlpha = (newElapsed - half) / half;
			}
			else {
				if (mFadeElapsed > half) {
					PerformSwitchover(mTargetHintType);
				}
				percentAlpha = 1.0f - (newElapsed / half);
			}
			
			percentAlpha = Mathf.SmoothStep(0f, 1f, percentAlpha);
			
			mFadeElapsed = newElapsed;
			SetTextAlpha(percentAlpha);
		}
	}
	
	public override float ItemSpacing {
		get { return PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintSpacingSh); }
	}
	
	/// <summary>
	/// Labels start retracted and any fade is finished at once on each enable, so a flip
	/// interrupted by deactivation does not resume mid-fade.
	/// </summary>
	protected override void OnEnable() {
		if (mRetractable)
		{
			mRetractable.ForceRetract();
		}
		// A flip disabled before its midpoint still applies the target type here, so text and
		// texture match HType.
		if (mFadeElapsed > MagnetMaker.Freezer.HintNoticeFlipTime * 0.5f) {
			PerformSwitchover(mTargetHintType);
		}
		if (mFadeElapsed > 0.0f) {
			SetTextAlpha(1.0f);
		}
		mFadeElapsed = 0.0f;
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
	}
	
	/// <summary>
	/// A purchased notice completes the hold at once; every path returns true.
	/// </summary>
	public override bool BeginHold(FingerHoldNotifier notifier) {
		if (Purchased) {
			TapResponse.ApplyTapResponse(MagnetBase.gameObject);
			notifier.OnHoldComplete(this);
		}
		else {
			base.BeginHold(notifier);
		}
		
		return true;
	}
	
	public override void EndHold(FingerHoldNotifier notifier, bool fingerDown) {
		base.EndHold(notifier, fingerDown);
	}
	
	/// <summary>
	/// Acts only when this item is the input override, passing ParentList as notifier.
	/// </summary>
	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos) {
		if (FridgeFreezerInput.IsOverride(this)) {
			Tap(ParentList);
		}
	}
	
	/// <summary>
	/// Checks in order: guessing not allowed clears the flare and returns false; purchased
	/// completes; unaffordable opens the clue purchase; a double tap still required goes to the
	/// base tap; otherwise the hold completes and instructions clear.
	/// </summary>
	public override bool Tap(FingerHoldNotifier notifier) {
		if( !HeartManager.GuessAllowed )
		{
			ClearFlare();
			return false;
		}

		if (Purchased) {
			TapResponse.ApplyTapResponse(MagnetBase.gameObject);
			notifier.OnHoldComplete(this);
		} else {
			if (!IsAffordable) {
				GoToCluePowerPurchase(true);
			} else if (!mInstructionsTapped && RequireDoubleTap) {
				base.Tap(notifier);
			} else {
				TapResponse.ApplyTapResponse(MagnetBase.gameObject);
				notifier.OnHoldComplete(this);
				ClearInstructions();
			}
		}

		return true;
	}

	public override float BounceScale {
		get { return 0.075f; }
	}
		
	public override Transform GetOutlineObjectTransform() {
		return MagnetBase;
	}
	
	public override Vector2 GetOutlineSize() {
		return new Vector2(Magnet.magnetSize.x, Magnet.magnetSize.z);
	}
	
	/// <summary>
	/// Instruction positions come straight from the inspector values.
	/// </summary>
	public override void CalculateInstructionPositions() {
		mInstructionsStartPos = InstructionStartPos;
		mInstructionsEndPos = InstructionEndPos;
	}

	/// <summary>
	/// Completes the hold through mHoldNotifier and marks the border filled before deactivating it.
	/// </summary>
	public override void OnBorderFilled() {
		TapResponse.ApplyTapResponse(MagnetBase.gameObject);
		mHoldNotifier.OnHoldComplete(this);
		ClearInstructions();
		mBorderFilled = true;
		ClearInstructions();
		ClearFlare();
		
		DeactivateBorder();
	}
	
	public override TransitionState transitState {
		// Before setup completes, the state is stored in mAnteTransition; during a transition it
		// is logged and ignored. TRANSIT_IN sends every sink to its rest position; TRANSIT_OUT
		// reaches the main sink and each line sink.
		set {
			if (!mSetupComplete) {
				mAnteTransition = value;
				return;
			}

			if (inTransition) {
				Debug.LogError("Unable to begin transition while already in transit");
				return;
			}
			
			if (value == TransitionState.TRANSIT_IN) {
				BeginEmerge();
			}
			else if (value == TransitionState.TRANSIT_OUT) {
				ApplyToSinks((x) => x.TransitionOut());
			}
		}
	}
	
	protected delegate void SinkApplicationFunc(SinkAnimation sa);
	/// <summary>
	/// The main sink runs first, then each line's sink.
	/// </summary>
	protected void ApplyToSinks(SinkApplicationFunc saf) {
		saf(mSink);
		foreach (SinkAnimation sink in mDescriptionSinks) {
			saf(sink);
		}
	}
	
	protected void BeginEmerge() {
		mSink.TransitionIn(interfacePos);
		for (int i = 0; i < mDescriptionSinks.Length; i++) {
			mDescriptionSinks[i].TransitionIn(mDescriptionInterfacePositions[i]);
		}
	}

	/// <summary>
	/// The purchased label shows only once its background exists.
	/// </summary>
	public virtual bool shouldShowPurchased {
		get { return Purchased && purchaseCreated; }
	}

	protected bool purchaseCreated {
		get { return mPurchasedBackground != null; }	
	}

	/// <summary>
	/// A price built for an older Cost does not show; if Cost goes from 2 to 3 this turns false,
	/// Update retracts the label and rebuilds it.
	/// </summary>
	public virtual bool shouldShowPrice {
		get { return !Purchased && priceCreated && mOldCost == Cost; }
	}

	protected bool priceCreated {
		get { return PriceTx != null; }	
	}
}
