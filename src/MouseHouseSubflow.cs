/*
 * Runs a step-by-step puzzle sequence for one selected location. Step data is deserialized from an
 * XML asset and attached to the matching MhsLocation entries. Each step may show or clear a
 * ripped-paper image, show or clear a clue, and schedule its own advance. Paper and location state
 * live on the Parent flow, and this component tracks only the chosen location index and the
 * current step index. InitializeSubflow must run first, because it loads data, registers messages
 * and configures the freezer hint list, before BeginSubflow or LoadFlowFromStep. Steps advance on
 * a paper "next" message, a trigger delay or a matching clue purchase, and passing the last step
 * completes the puzzle through Parent.
 */
#define _DEBUG

using UnityEngine;
using System.Text;
using System.Collections;
using System.Xml.Serialization;

public class MouseHouseSubflow : MonoBehaviour
{
	//
	// TUNING PARAMETERS
	//
	public float PaperRollSpeedupCoeff = 0.85f;
	/// <summary>
	/// In sh units; converted with PlayAreaConstants.ShToWorld before the hint list is laid out.
	/// </summary>
	public float FreezerHintNoticeOffsetSh = 10f;
	/// <summary>
	/// Seconds between a matching intercepted clue purchase and the next step.
	/// </summary>
	public float AfterClueNextStep = 2f;
	public MouseHouseFlow Parent;

    [System.Serializable]
    public class ClueDescriptionTranslation
    {
        public HintType Clue;
        public string Description;
    }
	/// <summary>
	/// Incremented at the end of each InitializeSubflow. SetupRollParams reads it before the
	/// increment, so the speedup applies only on the first initialization.
	/// </summary>
	protected int mSessionPlaythrough = 0;
	public bool PrintLoadingDebug;
    public TextAsset SubflowXml;
	protected MouseHouseSubflowData mData;
    public ClueDescriptionTranslation[] ClueDescriptions;
	public MhsLocation[] Locations;
	/// <summary>
	/// Index into Locations. It is -1 until BeginSubflow or LoadFlowFromStep picks a location, and
	/// CurLoc returns null while it is negative.
	/// </summary>
	private int mChosenLoc = -1;
	/// <summary>
	/// Index into CurLoc.Steps. It is -1 before the subflow starts and equals Steps.Length once
	/// every step has run, which is how IsDone detects completion.
	/// </summary>
	private int mCurStep = -1;
	private RollParameters mStartingUnrollInParams;
	private RollParameters mStartingRollOutParams;
	private RollParameters mNextUnrollInParams;
	private RollParameters mNextRollOutParams;

	/// <summary>
	/// Location and LocData both forward to Parent.SelectedLocation.
	/// </summary>
	public MouseHouseLocationData Location
	{
		get
		{
			return Parent.SelectedLocation;
		}
	}
	public RippedPaper CurPaper
	{
		get
		{
			return Parent.CurPaper;
		}
	}
	public RippedPaper NextPaper
	{
		get
		{
			return Parent.NextPaper;
		}
	}
	public void RotatePapers()
	{
		Parent.RotatePapers();
	}
	public MouseHouseLocationData LocData
	{
		get
		{
			return Parent.SelectedLocation;
		}
	}
	public MhsLocation CurLoc
	{
		get
		{
			if (mChosenLoc < 0)
				return null;
			return Locations[mChosenLoc];
		}
	}
	/// <summary>
	/// The index is not range-checked, so read this only while IsDone is false.
	/// </summary>
	public MhsStep CurStep
	{
		get
		{
			if (mCurStep < 0)
				return null;
			return CurLoc.Steps[mCurStep];
		}
	}
	/// <summary>
	/// Clamped at 0, so at the first step this returns the current step.
	/// </summary>
	public MhsStep PrevStep
	{
		get
		{
			if (mCurStep < 0)
				return null;
			return CurLoc.Steps[Mathf.Max(mCurStep - 1, 0)];
		}
	}
	/// <summary>
	/// Clamped to the last step. For example, with 5 steps at index 4 it returns step 4 again.
	/// </summary>
	public MhsStep NextStep
	{
		get
		{
			if (mCurStep < 0)
				return null;
			return CurLoc.Steps[Mathf.Min(mCurStep + 1, CurLoc.Steps.Length - 1)];
		}
	}
	/// <summary>
	/// False before the subflow starts. It becomes true once DoNextStep increments past the final
	/// step.
	/// </summary>
	public bool IsDone
	{
		get
		{
			if (mCurStep < 0)
				return false;
			return mCurStep >= CurLoc.Steps.Length;
		}
	}
	public bool HasCode
	{
		get
		{
			return Parent.HasCode;
		}
	}
	public string SelectedCode
	{
		get
		{
			return Parent.SelectedCode;
		}
	}
	public string CurCode
	{
		get
		{
			return Parent.CurCode;
		}
	}
	public string NextCode
	{
		get
		{
			return Parent.NextCode;
		}
	}
    /// <summary>
    /// A linear search of the inspector table, where the first entry for a type wins. A type with
    /// no entry yields the fixed "No Description" text.
    /// </summary>
    public string GetClueDescription( HintType ht )
    {
        foreach (ClueDescriptionTranslation translation in ClueDescriptions)
        {
            if (translation.Clue == ht)
                return translation.Description;
        }
        return "No Description";
    }
	/// <summary>
	/// The object is activated first so coroutines can start on it. Resources and step data load
	/// next. Roll parameters are scaled before the session counter increments.
	/// </summary>
	public void InitializeSubflow()
	{
		gameObject.SetActive(true);
		LoadSubflowResources();
		SetupRollParams();
		StartCoroutine(SetupFreezerHintNotices());
		// Resets the clue expectation so a purchase cannot match a clue from an earlier run.
		mExpectedClue = HintType.NONE;
		mClueName = string.Empty;
		++mSessionPlaythrough;
		// Paired with the unregistrations in StopSubflow.
		Messenger.Register(typeof(MessagePaperRoll), gameObject);
		Messenger.Register(typeof(MessageRippedPaperNext), gameObject);
	}
	/// <summary>
	/// Restores normal scrolling and updating on the word hint list and removes the purchase
	/// intercept that SetupFreezerHintNotices installed.
	/// </summary>
	public void StopSubflow()
	{
		gameObject.SetActive(false);
		ReleaseSubflowResources();
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var scrollableList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;
		scrollableList.ScrollingEnabled = true;
		scrollableList.SuspendUpdate = false;
		scrollableList.ClueIntercept = null;
		Messenger.Unregister(typeof(MessagePaperRoll), gameObject);
		Messenger.Unregister(typeof(MessageRippedPaperNext), gameObject);
	}
	/// <summary>
	/// An unknown name yields -1, so GetLocation returns null for a missing name.
	/// </summary>
	public int LocationIndex( string locName )
	{
		int ret = 0;
	
		foreach (MhsLocation loc in Locations)
		{
			if (loc.LocationName == locName)
				return ret;
			++ret;
		}
		return -1;
	}
	public MhsLocation GetLocation( string locName )
	{
		var index = LocationIndex(locName);
		if (index >= 0)
			return Locations[index];
		return null;
	}
	/// <summary>
	/// Picks the location whose name equals the selected location's PlaceName1, numbers its steps
	/// and runs step 0. If no name matches, mChosenLoc is -1 and CurLoc is null.
	/// </summary>
	public void BeginSubflow()
	{
		mCurStep = 0;
		mChosenLoc = LocationIndex(LocData.PlaceName1);
		NumberSteps();
		PerformStep(CurStep);
	}
	/// <summary>
	/// Writes each step's position into Index, which ShowRippedImage sends as the paper button
	/// message.
	/// </summary>
	protected void NumberSteps()
	{
		if (CurLoc == null)
			return;
		int counter = 0;
		foreach (MhsStep step in CurLoc.Steps)
		{
			step.Index = counter;
			++counter;
		}
	}
	
    private void _PaperRoll( MessagePaperRoll msg ) {
    }
	/// <summary>
	/// The paper's next button advances one step.
	/// </summary>
	private void _RippedPaperNext( MessageRippedPaperNext msg ) {
		DoNextStep();
	}

	//
	//	Orchestrate what to do for each step as we go along
	//
	void PerformStep( MhsStep step )
	{
		// The image is updated first, then the clue, then the optional timed advance.
		UpdateRippedImage(step);
		UpdateStepClue(step);
		SetupTrigger(step);
	}
	/// <summary>
	/// For example, with 3 steps at index 2, mCurStep becomes 3, IsDone is true and CompletePuzzle
	/// runs instead of another step.
	/// </summary>
	void DoNextStep()
	{
		++mCurStep;
		if (IsDone)
			CompletePuzzle();
		else
			PerformStep(CurStep);
	}
	/// <summary>
	/// Steps with HasTrigger advance themselves after NextTriggerDelay seconds. Other steps wait
	/// for the paper message or a clue purchase.
	/// </summary>
	void SetupTrigger( MhsStep step )
	{
		if (!step.HasTrigger)
			return;
		StartCoroutine(DelayedNextStep(step.NextTriggerDelay));
	}
    IEnumerator DelayedNextStep( float delay )
    {
		yield return new WaitForSeconds(delay);
		DoNextStep();
    }
	/// <summary>
	/// Clears the hint override and rolls out the paper, then hands off to Parent.CompletePuzzle
	/// after half a second.
	/// </summary>
	void CompletePuzzle()
	{
		FridgeHintInput.HintListener.ClearOverride();
		ClearRippedPaper();
		StartCoroutine(DoParentCompletion());
	}
    IEnumerator DoParentCompletion()
    {
		yield return new WaitForSeconds(0.5f);
		Parent.CompletePuzzle();
    }

	/// <summary>
	/// SHOW and SHOW_INSTANT both load an image and differ only in the roll-in delay computed in
	/// ShowRippedImage.
	/// </summary>
	void UpdateRippedImage( MhsStep step )
	{
		switch (step.PAction)
		{
		case MhsStep.PanelAction.NONE:
			break;
		case MhsStep.PanelAction.CLEAR:
			ClearRippedPaper();
			break;
		case MhsStep.PanelAction.SHOW:
		case MhsStep.PanelAction.SHOW_INSTANT:
			ShowRippedImage(step);
			break;
		}
	}
	/// <summary>
	/// showOverride is used only when the step has no PanelName. With neither, the current paper is
	/// still rolled out and nothing new appears. The texture is loaded from Resources at
	/// MouseHouse/&lt;location code&gt;/&lt;name&gt; into NextPaper.
	/// </summary>
	void ShowRippedImage( MhsStep step, string showOverride = null )
	{
		ClearRippedPaper();
		string resName = step.PanelName;
		if (string.IsNullOrEmpty(resName))
		{
			resName = showOverride;
			if (resName == null)
				return;
		}
		string locCode = Parent.SelectedLocation.Code;
		string trueResName = @"MouseHouse/" + locCode + @"/" + resName;
		Texture2D tex = Resources.Load(trueResName, typeof(Texture2D)) as Texture2D;
		if (tex == null)
		{
			Debug.LogError(string.Format("Unable to load resource \"{0}\"", trueResName));
			if (!Application.isEditor)
				ErrorDialog.instance.ErrorString = string.Format("Unable to load resource \"{0}\"", trueResName);
		}
		else
		{
			NextPaper.SetImage(tex, true);
	        // The button carries the step index, and trigger steps hide the button because a timer
	        // advances them.
	        NextPaper.Next.ButtonMessage = step.Index.ToString();
	        if (step.HasTrigger)
	        {
	            NextPaper.Next.Hide = true;
	        }
	        else
	        {
	            NextPaper.Next.Hide = false;
	        }
		}
		// For example, UnrollTime 2 s and BeginDelay 0.5 s give 2 × 0.275 + 0.5 = 1.05 s before
		// roll-in, while SHOW_INSTANT gives 0.5 s. The roll-in is scheduled even when the texture
		// failed to load.
		float delay = (step.PAction == MhsStep.PanelAction.SHOW_INSTANT)? 0f : CurPaper.UnrollTime * 0.275f;
		StartCoroutine(WaitAndRollIn(delay + step.BeginDelay));
	}
	/// <summary>
	/// Only the current paper is rolled out, and only if it is showing.
	/// </summary>
	void ClearRippedPaper()
	{
		if (CurPaper.Showing)
			CurPaper.RollOut();
	}
	/// <summary>
	/// After the wait, NextPaper unrolls and the parent rotates the paper pair.
	/// </summary>
	IEnumerator WaitAndRollIn( float waitTime )
	{
		yield return new WaitForSeconds(waitTime);
		NextPaper.UnrollIn();
		RotatePapers();
	}
	void SetupRollParams()
	{
		if (mSessionPlaythrough == 0)
		{
			CurPaper.RollParams.MultiplyTimes(PaperRollSpeedupCoeff);
			NextPaper.RollParams.MultiplyTimes(PaperRollSpeedupCoeff);
			CurPaper.UnrollParams.MultiplyTimes(PaperRollSpeedupCoeff);
			NextPaper.UnrollParams.MultiplyTimes(PaperRollSpeedupCoeff);
		}
	}
	
	/// <summary>
	/// Polls each end of frame until the "GameplayOrders" order exists. It then locks the word hint
	/// list: no scrolling, no owner word, updates suspended, and purchases routed to
	/// InterceptCluePurchase.
	/// </summary>
	IEnumerator SetupFreezerHintNotices()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");

		// Give the order a frame to get everything set up
		while (order == null)
		{
			yield return new WaitForEndOfFrame();
			order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		}

		var scrollableList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;

		scrollableList.ScrollingEnabled = false;
		Asserts.Assert(scrollableList != null);
		scrollableList.OwnerWord = null;
		scrollableList.SuspendUpdate = true;
		scrollableList.ClueIntercept = InterceptCluePurchase;
		float offset = PlayAreaConstants.ShToWorld(FreezerHintNoticeOffsetSh);
		scrollableList.LayoutForMouseHouse(1, offset);
	}
	/// <summary>
	/// Returns true in both branches and never reports a purchase. A matching type activates the
	/// stored clue, clears the order, stops the flare loop and advances after AfterClueNextStep
	/// seconds. A mismatch only logs.
	/// </summary>
	bool InterceptCluePurchase( FreezerHintNotice notice, out bool reportPurchaseMade )
	{
		reportPurchaseMade = false;
		if (notice.HType != mExpectedClue)
		{
			Debug.LogError(string.Format("Mismatch on clue intercept. Expected {0}, got {1}", mExpectedClue, notice.HType));
			reportPurchaseMade = false;
			return true;
		}
		ActivateClue(mClueName);
		FreezerInputHandler.OrderClear();
		StartCoroutine(DelayedNextStep(AfterClueNextStep));
		mWaitingOnClue = false;
		return true;
	}
	/// <summary>
	/// After one bounce period plus the word bounce delay, pulses a flare on the first notice while
	/// mWaitingOnClue is set. For example, a bounce time of 1 s and an offset of 0.2 s give 0.4 s
	/// on and 0.8 s off.
	/// </summary>
	IEnumerator FlareClueNotice( FreezerWordHintList list )
	{
		float bounceOffset = MagnetMaker.FridgeHint.WordBounceDelay;
		yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + bounceOffset);
		if (list.Notices == null || list.Notices.Length <= 0)
			yield break;
		var noti = list.Notices[0];
		while (mWaitingOnClue)
		{
			noti.AcquireFlare();
			var fo = noti.GetFlare();
			if (fo != null)
				fo.OrbitSpeedMultiplier = 0.01f;
			float animTime = MagnetMaker.FridgeHint.FridgeHintBounceTime * 0.4f;
			yield return new WaitForSeconds(animTime);
			noti.ClearFlare();
			yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + bounceOffset - animTime);
		}
	}

    public RootHintPresentation Clue
    {
        get { return mClue; }
    }

	/// <summary>
	/// CLEAR_TO_TITLE shows the parent's title presentation, and CLEAR_EMPTY clears without a
	/// replacement.
	/// </summary>
	void UpdateStepClue( MhsStep step )
	{
		switch (step.CAction)
		{
		case MhsStep.ClueAction.NONE:
			break;
		case MhsStep.ClueAction.SHOW:
			DoClue(step.ClueName);
			break;
		case MhsStep.ClueAction.CLEAR_TO_TITLE:
			ClearClues(true);
			break;
		case MhsStep.ClueAction.CLEAR_EMPTY:
			ClearClues(false);
			break;
		}
	}
	/// <summary>
	/// Does nothing when the title is requested and already shown. An empty clear is skipped when
	/// no clue has been set.
	/// </summary>
	void ClearClues(bool showTitle = true)
	{
		if (mClue == Parent.TitlePreso && showTitle)
			return;
		FridgeHintInput.HintListener.ClearOverride();
		if (showTitle)
		{
			SetClue(Parent.TitlePreso);
		}
		else
		{
			if (mClue == null)
				return;
			FridgeHintInput.HintListener.RequestClear(true);
		}
	}
	/// <summary>
	/// Remembers the requested presentation in mClue, which ClearClues compares against the title.
	/// </summary>
	void SetClue( RootHintPresentation preso )
	{
		var hintListener = FridgeHintInput.HintListener;
		hintListener.RequestOverride(preso);
		mClue = preso;
	}
	protected RootHintPresentation mClue;
	/// <summary>
	/// Set by DoClue. InterceptCluePurchase compares purchases with mExpectedClue and activates
	/// mClueName.
	/// </summary>
	protected HintType mExpectedClue = HintType.NONE;
	protected string mClueName = string.Empty;
	/// <summary>
	/// Keeps the FlareClueNotice loop running until the expected clue is bought.
	/// </summary>
	private bool mWaitingOnClue = false;
	
	//
	//	Data loading and release
	//
	void LoadSubflowResources()
	{
		// The asset text is encoded as UTF-8 bytes and read back through a stream for
		// XmlSerializer. OnLoadComplete is given the builder, whose text is logged only when
		// PrintLoadingDebug is set.
		var ser = new XmlSerializer(typeof(MouseHouseSubflowData));
		byte[] data = System.Text.Encoding.UTF8.GetBytes(SubflowXml.text);
		var stream = new System.IO.MemoryStream(data);
		var reader = new System.IO.StreamReader(stream);
		StringBuilder sb = new StringBuilder();
		mData = ser.Deserialize(reader) as MouseHouseSubflowData;
		mData.OnLoadComplete(sb);
		// Steps must be attached here before BeginSubflow reads CurLoc.Steps.
		SetupStepsFromXml(mData);
		if (PrintLoadingDebug)
			Debug.Log(sb.ToString());
	}
	/// <summary>
	/// Drops the parsed data and unloads both paper images.
	/// </summary>
	void ReleaseSubflowResources()
	{
		mData = null;
		CurPaper.UnloadImage(false);
		NextPaper.UnloadImage(false);
	}

	/// <summary>
	/// Each clue block is matched to a location by name. Unmatched blocks log a warning and are
	/// skipped.
	/// </summary>
	public void SetupStepsFromXml( MouseHouseSubflowData data )
	{
		foreach (var clue in data.clues)
		{
			var loc = GetLocation(clue.loc_name);
			if (loc == null)
			{
				Debug.LogWarning("Could not find associated step data for " + clue.loc_name);
				continue;
			}
			loc.BuildSteps(clue.step_data);
		}
	}

	//
	//	Going to step and from step code will go here
	//
	public void CollectPlayerData( PlayerData data )
	{
		// Saves the location name and the current step index, or an empty name and -1 when no
		// location is chosen. A finished run saves Steps.Length, which LoadFlowFromStep treats as
		// complete.
		var progress = data.ZProgress;
		var loc = CurLoc;
		if (loc == null)
		{
			progress.MhChoice = string.Empty;
			progress.MhIndex = -1;
			return;
		}
		progress.MhChoice = loc.LocationName;
		progress.MhIndex = mCurStep;
	}
	/// <summary>
	/// The location is restored from the selected location; MhChoice is only asserted and logged.
	/// An index of 0 or less restarts, an index at or past Steps.Length shows the title and
	/// completes, and anything else rebuilds prior state. For example, with 5 steps and saved index
	/// 3, prior image and clue are restored, then step 3 runs.
	/// </summary>
	public void LoadFlowFromStep( PlayerData.PuzzleProgress zProgress )
	{
		Asserts.Assert(!string.IsNullOrEmpty(zProgress.MhChoice));
		Asserts.Assert(Parent.SelectedLocation != null);
		Debug.Log(string.Format("Loaded MHFlow Choice = {0}, Index = {1}", zProgress.MhChoice, zProgress.MhIndex));
		mChosenLoc = LocationIndex(LocData.PlaceName1);
		if (zProgress.MhIndex <= 0)
		{
			Debug.Log("Beginning subflow at load");
			BeginSubflow();
		}
		else if (zProgress.MhIndex >= CurLoc.Steps.Length)
		{
			Debug.Log("Completing puzzle at load");
			ActivateClue("title");
			CompletePuzzle();
		}
		else
		{
			mCurStep = ClampStep(zProgress.MhIndex);
			Debug.Log(string.Format("Going to step {0} of {1}", mCurStep, CurLoc.Steps.Length - 1));
			PreparePriorStep();
			PerformStep(CurStep);
		}
	}
	/// <summary>
	/// Replays earlier steps' effects that the current step does not set itself. With no panel
	/// action, the last image shown before it is displayed. With no clue action or SHOW, the last
	/// prior clue is activated.
	/// </summary>
	void PreparePriorStep()
	{
		//
		//	Deal with image
		//
		int imageStepIndex = -1;
		var imageName = ImagePriorToStep(mCurStep, out imageStepIndex);
		//
		//	Deal with hints
		//
		var hintName = FridgeCluePriorToStep(mCurStep);
		//
		//	Show it all
		//
		if (CurStep.PAction == MhsStep.PanelAction.NONE)
		{
			Asserts.Assert(imageName != null);
			if (imageStepIndex >= 0 && imageName != null)
				ShowRippedImage(CurLoc.Steps[imageStepIndex], imageName);
			else
				ShowRippedImage(CurStep, /*showOverride:*/ imageName);
		}
		if (CurStep.CAction == MhsStep.ClueAction.NONE ||
			CurStep.CAction == MhsStep.ClueAction.SHOW)
		{
			ActivateClue(hintName);
		}
	}
	IEnumerator PerformCurrentStep()
	{
		yield return new WaitForSeconds(1f);
		yield break;
	}
	/// <summary>
	/// Returns 0 when no location is chosen, otherwise limits the index to 0 through Steps.Length -
	/// 1.
	/// </summary>
	int ClampStep( int stepIndex )
	{
		if (CurLoc == null)
			return 0;
		return Mathf.Clamp(stepIndex, 0, CurLoc.Steps.Length - 1);
	}
	/// <summary>
	/// The last SHOW or SHOW_INSTANT before stepIndex wins. A later CLEAR nulls the name but leaves
	/// ndx at the earlier show. For example, SHOW a then CLEAR, queried at step 2, returns null
	/// with ndx 0.
	/// </summary>
	protected string ImagePriorToStep( int stepIndex, out int ndx )
	{
		string ret = null;
		ndx = -1;
		for (int i = 0; i < stepIndex; ++i)
		{
			switch (CurLoc.Steps[i].PAction)
			{
			case MhsStep.PanelAction.NONE:
				break;
			case MhsStep.PanelAction.SHOW:
			case MhsStep.PanelAction.SHOW_INSTANT:
				ret = CurLoc.Steps[i].PanelName;
				ndx = i;
				break;
			case MhsStep.PanelAction.CLEAR:
				ret = null;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// The same scan for clues, where CLEAR_TO_TITLE yields the "title" marker ActivateClue
	/// recognizes. For example, SHOW x, CLEAR_TO_TITLE, NONE before step 3 gives "title".
	/// </summary>
	protected string FridgeCluePriorToStep( int stepIndex )
	{
		string ret = null;
		for (int i = 0; i < stepIndex; ++i)
		{
			switch (CurLoc.Steps[i].CAction)
			{
			case MhsStep.ClueAction.NONE:
				break;
			case MhsStep.ClueAction.SHOW:
                ret = CurLoc.Steps[i].ClueName;
				break;
			case MhsStep.ClueAction.CLEAR_EMPTY:
				ret = null;
				break;
			case MhsStep.ClueAction.CLEAR_TO_TITLE:
				ret = "title";
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Offers one clue in the hint list at cost 0, described by the clue data or, when that is
	/// empty, by the ClueDescriptions table. It records the expected type and name, switches the
	/// order to the hint list and starts flaring.
	/// </summary>
	void DoClue(string clueName)
	{
		GenericClue clue = mData.GetClue(clueName);
		HintType[] types = new HintType[] { clue.Type };
		string[] descs = null;
		if (string.IsNullOrEmpty(clue.Description))
		{
			descs = new string[] { GetClueDescription(clue.Type) };
		}
		else
		{
			descs = new string[] { clue.Description };
		}
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var scrollableList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;

		order.MakeOnlyAvailable(scrollableList);
		mExpectedClue = clue.Type;
		mClueName = clue.Name;
		scrollableList.UpdateHintLabels(types, descs);
		scrollableList.SetNoticeCosts(new int[] { 0 });
		FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
		mWaitingOnClue = true;
		StartCoroutine(FlareClueNotice(scrollableList));
	}
	/// <summary>
	/// "title" selects the parent's title presentation. Any other name goes through GenerateClue,
	/// whose null result is still passed to SetClue.
	/// </summary>
	void ActivateClue(string clueName)
	{
		if (clueName == "title")
		{
			SetClue(Parent.TitlePreso);
		}
		else
		{
			var preso = GenerateClue(clueName);
			SetClue(preso);
		}
	}
	/// <summary>
	/// Builds a presentation from canned results for four search types. Other types, or unknown
	/// names, log and return null.
	/// </summary>
	RootHintPresentation GenerateClue(string clueName)
	{
		GenericClue ourClue = mData.GetClue(clueName);
		if (ourClue == null)
		{
			Debug.LogError("Unable to find clue " + clueName);
			return null;
		}
		RootHintPresentation preso = null;
		switch (ourClue.Type)
		{
		case HintType.WORD_NEWS_HINT:
			preso = NewsSearchBehavior.CreatePresentation(PhraseWord.CreateCan(ourClue.News).Result);
			break;
		case HintType.WORD_TWITTER_SEARCH:
			preso = TwitterHintBehavior.CreatePresentation(PhraseWord.CreateCan(ourClue.Twitter).Result);
			break;
		case HintType.WORD_WEB_SEARCH:
			preso = WebSearchBehavior.CreatePresentation(PhraseWord.CreateCan(ourClue.Web).Result);
			break;
		case HintType.WORD_WIKI_SEARCH:
			preso = WikipediaHintBehavior.CreatePresentation(PhraseWord.CreateCan(ourClue.Web).Result);
			break;
		default:
			Debug.LogWarning("Unable to handle clue type " + ourClue.Type);
			return null;
		}
		return preso;
	}
}
