/*
 * Runs a location-choice puzzle on top of GameFlow and turns XML step records into typed steps.
 * InitializeFlow registers for the selected and chosen messages, resizes the fridge hint and
 * phrase inputs, starts the subflow and music, and builds two RippedPaper meshes. It then hands
 * off to the CompleteFlowSetup coroutine, which either resumes a saved location choice or shows
 * the intro tutorial and opens the mouse-house list. A selected message stores the location and
 * shows its presentation; a chosen message clears the hints and begins the subflow. MhsStep maps
 * XML action strings to enums, and MhsLocation builds a location's step array and warns about
 * incomplete steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A few behaviors that depend on XML structure.
/// </summary>
public class MouseHouseFlow : GameFlow
{
    /// <summary>
    /// Set only on a fresh start in CompleteFlowSetup; the first location selection closes it,
    /// disables swiping and nulls it.
    /// </summary>
    private MouseHouseTutorialMessage mIntroTut = null;

    public MouseHouseSubflow Subflow;
    public RippedPaper[] Papers;
    /// <summary>
    /// Index into Papers that is toggled with XOR 1, so Papers needs at least two entries;
    /// InitializeFlow resets it to 0 before CreatePapers.
    /// </summary>
    protected int mCurPaper = 0;

    /// <summary>
    /// Fraction of the visible height at paper depth that the paper rectangle takes up in
    /// CreatePapers.
    /// </summary>
    public float HeightCoefficient=1.0f/3;
    public float IllustrationSizeCoeff=.8f;
    public Vector2 NormalizedImageOffset=Vector2.zero;

    public PuzzleTitlePresentation TitlePreso;

    /// <summary>
    /// Appended as a number after the selected code: code "AB" with index 2 gives CurCode "AB2" and
    /// NextCode "AB3".
    /// </summary>
    protected int mCodeIndex = -1;

#region Locations
    /// <summary>
    /// Searched in array order by GetLocation (place name or code) and CodedLocation (code only).
    /// </summary>
    public MouseHouseLocationData[] AllLocations;		//value.  unique

    protected MouseHouseLocationData mSelectedLocation;
    public MouseHouseLocationData SelectedLocation { get { return mSelectedLocation; } }
    
    public RippedPaper CurPaper { get { return Papers[mCurPaper]; } }
    /// <summary>
    /// XOR 1 maps 0 to 1 and 1 to 0, so NextPaper is always the paper that CurPaper is not.
    /// </summary>
    public RippedPaper NextPaper { get { return Papers[mCurPaper ^ 1]; } }
    public void RotatePapers()
    {
        // A value of -1 leaves the index unchanged instead of toggling it.
        if (mCurPaper == -1) { return; }
        mCurPaper ^= 1;
    }

    /// <summary>
    /// SelectedCode, CurCode and NextCode dereference mSelectedLocation, so they need HasCode to be
    /// true first.
    /// </summary>
    public bool HasCode { get { return mSelectedLocation != null; } }
    public string SelectedCode { get { return mSelectedLocation.Code; } }
    public string CurCode { get { return mSelectedLocation.Code + mCodeIndex; } }
    public string NextCode { get { return mSelectedLocation.Code + (mCodeIndex + 1); } }
    #endregion
    
    /// <summary>
    /// Returns the first location, in array order, whose PlaceName1 or Code equals the argument;
    /// returns null when AllLocations is null or nothing matches.
    /// </summary>
    public MouseHouseLocationData GetLocation(string locName) {
        if (AllLocations == null) { return null; }
        foreach (var loc in AllLocations)
        {
            if (loc.PlaceName1 == locName)
            {
                return loc;
            }
            if (loc.Code == locName)
            {
                return loc;
            }
        }
        return null;
    }
    /// <summary>
    /// Like GetLocation but compares only Code.
    /// </summary>
    public MouseHouseLocationData CodedLocation(string code) {
        if (AllLocations == null) { return null; }
        foreach (var loc in AllLocations)
        {
            if (loc.Code == code)
            {
                return loc;
            }
        }
        return null;
    }
    /// <summary>
    /// A new array parallel to AllLocations, holding each PlaceName1; it is empty when AllLocations
    /// is null.
    /// </summary>
    public string[] LocationNames
    {
        get
        {
            if (AllLocations == null) { return new string[0]; }
            
            string[] names = new string[AllLocations.Length];

            for (int i = 0; i < AllLocations.Length; ++i)
            {
                names[i] = AllLocations[i].PlaceName1;
            }
            return names;
        }
    }

    #region GameFlow interface
    /// <summary>
    /// This flow always hands off to the flow named "Standard".
    /// </summary>
    public override GameFlow GetNextGameFlow(GameFlowManager mgr)
    {
        return mgr.GetFlow("Standard");
    }

    public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
    {
        if (panelIndex == 0)
        {
        }
    }
    public override void OnInstructionComplete(TutorialMessage instr)
    {
        
    }

    #region GameFlow Heck
    /// <summary>
    /// Overridden as empty, so the base class prepares no hints for this puzzle.
    /// </summary>
    protected override void PrepareExistingHints()
    {
        // no you don't
    }

    /// <summary>
    /// Ends at once, so no solved-puzzle data is applied.
    /// </summary>
    protected override IEnumerator ApplyPuzzleDataSolved()
    {
        yield break;
    }
    #endregion
    /// <summary>
    /// Calls the base first, then sets up messages, input bounds, the subflow, audio and papers;
    /// the rest waits in CompleteFlowSetup.
    /// </summary>
    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle)
    {
        base.InitializeFlow(mgr, chapter, puzzle);

        Messenger.Register(typeof(MessageMouseHouseSelected),gameObject);
        Messenger.Register(typeof(MessageMouseHouseChosen),gameObject);

		mCurPaper=0;

        mSelectedLocation = null;

        FridgeHintInput.instance.FillScreen();
        MagnetMaker.FridgePhrase.PhraseInput.Shrink();

        Subflow.gameObject.SetActive(true);
        Subflow.InitializeSubflow();

        AudioMixer.instance.StopAllBackgroundTracks(true,1.0f);
        AudioMixer.instance.DelayedPlayBackgroundTrack(0.75f,"JazzyLoop",false,null,true);

		CreatePapers();

        StartCoroutine(CompleteFlowSetup());
    }

    private void CreatePapers()
    {
        // Paper depth sits 3.5 screen units above the heart height, and the visible dimensions are
        // measured at that depth.
        float height = HeartManager.HeartHeight + PlayAreaConstants.ShToWorld(3.5f);
        Vector2 dimensions = PlayAreaConstants.instance.DimensionsAtHeight(height);
        // make it take up the top region of the screen
        Rect dest=new Rect();
        dest.height=dimensions.y*HeightCoefficient;
        // Width follows from height at a fixed ratio; for example a visible height of 9 gives a
        // height of 3 and a width of about 8.29.
        dest.width=dest.height*2.7631578f;
	    
        RippedPaper main = CurPaper;
        RippedPaper rev = NextPaper;
        // Meshes are built only once: both papers use main's row and column vertex counts, so
        // their grids match, and each is activated for setup and left inactive afterwards.
        if (main.PaperMesh == null)
        {        
            RippedPaper[] sisters = new RippedPaper[] { main, rev };
            foreach (RippedPaper sis in sisters){
                sis.gameObject.SetActive(true);
            }
            foreach (RippedPaper sis in sisters){
                sis.SetupIllustrationBounds(HeightCoefficient,IllustrationSizeCoeff,dest,NormalizedImageOffset);
                sis.CreatePaperMesh(main.RowVerts, main.ColVerts);
                sis.SetupSubAreas();
                sis.gameObject.SetActive(false);
            }      
        }
	    else 
	    {
		    // If the current paper already has a mesh, the other is expected to have one too.
		    Asserts.Assert(rev.PaperMesh != null);
	    }
    }

    private void CreateTitlePreso()
    {
        TitlePreso = PuzzleTitlePresentation.CreateInstance(FridgeHintInput.instance.PuzzleTitle);
    }
    
    public void CompletePuzzle()
    {
        MessagePhraseSolved msg = new MessagePhraseSolved(true);
        msg.Send();
    }

	#region Not Innovating End State : StopFlow

    /// <summary>
    /// Undoes InitializeFlow: restores the input bounds, clears the selection and title, stops the
    /// subflow and re-enables swiping.
    /// </summary>
    public override void StopFlow(GameFlowManager mgr)
    {
        base.StopFlow(mgr);

        FridgeHintInput.instance.RestoreToHintBounds();
        MagnetMaker.FridgePhrase.PhraseInput.RestoreToPhraseBounds();
	    TitlePreso=null;
        mSelectedLocation = null;

        Subflow.gameObject.SetActive(false);
        Subflow.StopSubflow();

        FreezerInputHandler.instance.SwipeAllowed=true;

        Messenger.Unregister(typeof(MessageMouseHouseSelected), gameObject);
    }
	#endregion

	/// <summary>
	/// A repeat selection of the current location does nothing; a new one replaces
	/// mSelectedLocation and shows its presentation after a short delay.
	/// </summary>
	private void _MouseHouseSelected(MessageMouseHouseSelected msg) {
        if (mIntroTut != null)
        {
            FreezerInputHandler.instance.SwipeAllowed = false;
            mIntroTut.Close();
            mIntroTut = null;
        }
        MouseHouseLocationData loc = GetLocation(msg.HouseName);
		Asserts.Assert(loc!=null);
        if (loc == null)
        {
            Debug.LogError("Failed to find location data for "+msg.HouseName);
            return;
        }
        if (loc == mSelectedLocation)
        {

        }
        else
        {
            mSelectedLocation = loc;

            MouseHousePresentation mhp = MouseHousePresentation.CreateInstance(loc);
            StartCoroutine(LaunchMouseHousePresentation(mhp));
        }
	}


    /// <summary>
    /// Restricts GameplayOrders to the word hint list, clears the order and hint override, and
    /// starts the subflow for the chosen location.
    /// </summary>
    private void _MouseHouseChosen(MessageMouseHouseChosen msg)
    {
        Asserts.Assert(mSelectedLocation!=null);
        Asserts.Assert(mIntroTut==null);
        MouseHouseLocationData loc = GetLocation(msg.Location.PlaceName1);
        Asserts.Assert(loc == mSelectedLocation);
        // One Layer Up
        FreezerOrder fo = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        fo.MakeOnlyAvailable(FreezerWordHintList.NAME);
        FreezerInputHandler.OrderClear();
        FridgeHintInput.HintListener.ClearOverride();
        FridgeHintInput.HintListener.RequestClear(true);
        Subflow.BeginSubflow();
        return;
    } 	
	
    /// <summary>
    /// Waits 0.25 seconds before the presentation overrides the fridge hint.
    /// </summary>
    private IEnumerator LaunchMouseHousePresentation(MouseHousePresentation mhp)
    {
        yield return new WaitForSeconds(.25f);
        FridgeHintInput.HintListener.RequestOverride(mhp);
    }
    #endregion
    
    #region Complex Flow

    private void IntroBank()
    {
        BankManager.instance.TransitInStoreBank();
    }
    

    protected IEnumerator CompleteFlowSetup()
    {
        yield return new WaitForSeconds(0.1f);

        // Polls once per frame until the store bank exists, then brings it in.
        while (BankManager.instance.StoreBank == null)
        {
            yield return new WaitForEndOfFrame();
        }
        IntroBank();
        
        bool useLoad = false;
        // Resuming needs PData, permission to begin from load, saved progress and a non-empty
        // MhChoice that resolves to a location; otherwise the fresh path runs.
        if (PData != null && PermitBeginFromLoad && PData.ZProgress != null)
        {
            if (!string.IsNullOrEmpty(PData.ZProgress.MhChoice))
            {
                mSelectedLocation = GetLocation(PData.ZProgress.MhChoice);
                if (mSelectedLocation == null)
                {
                    Debug.LogWarning("Unable to select location "+PData.ZProgress.MhChoice);
                }
                else
                {
                    useLoad = true;
                }
            }
            else
            {
                Debug.Log("No choice selected in MHFlow");
            }
        }
       
        if (useLoad == false)
        {
            // The "as" cast gives null if the tutorial is not a MouseHouseTutorialMessage, in
            // which case a selection cannot close it.
            Transform instructionXForm = Instantiate(Tutorials[0]) as Transform;
            TutorialMessage instr = instructionXForm.GetComponent<TutorialMessage>();
            instr.FlowParent = this;
            mIntroTut = instr as MouseHouseTutorialMessage;

            yield return new WaitForSeconds(0.5f);
            // one layer up
			FreezerOrder fo = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            fo.MakeOnlyAvailable(FreezerMouseHouseList.NAME);
        }
        // Swiping is disabled on both paths.
        FreezerInputHandler.instance.SwipeAllowed = false;
        CreateTitlePreso();

        if (useLoad == true)
        {
            // On resume every order is made unavailable and the subflow restarts from the saved
            // progress one frame later.
            FreezerOrder nullOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            nullOrder.MakeAllUnavailable();
            FreezerInputHandler.CurOrderName="GameplayOrders";
            yield return new WaitForEndOfFrame();
            Subflow.LoadFlowFromStep(PData.ZProgress);

            yield break;
        }

        // If GameplayOrders is already current, the flow moves straight to the list; otherwise it
        // clears the orders, sets the name, waits two frames, then enables only the list and moves
        // to it.
        if (FreezerInputHandler.CurOrderName=="GameplayOrders")
            FreezerInputHandler.OrderTo(FreezerMouseHouseList.NAME);
        else
        {           
            FreezerOrder nullOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            nullOrder.MakeAllUnavailable();
            FreezerInputHandler.CurOrderName="GameplayOrders";
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            nullOrder.MakeOnlyAvailable(FreezerMouseHouseList.NAME);                     
            FreezerInputHandler.OrderTo(FreezerMouseHouseList.NAME);
        }
        
    }



    protected override IEnumerator AddHearts()
    {
        yield break;
    }

    /// <summary>
    /// Leaving the store view shows the phrase prompt; entering it falls back to the base behavior.
    /// </summary>
    protected override void _StoreViewChange(MessageStoreViewChange msg)
    {
        if (msg.Viewing == false)
        {
            StartCoroutine(DoPromptRequest());
        }
        else
        {
            base._StoreViewChange(msg);
        }
    }

    IEnumerator DoPromptRequest()
    {
        yield return new WaitForSeconds(PlayAreaConstants.FridgeProps.TransitionEntranceDelay);

        // Copies the power presentation's movement mode, keeping VERTICAL and turning any other
        // mode into PLANAR.
        SinkAnimation.MovementMode mode = StoreManager.PowerPreso.MoveMode;

        if (mode == SinkAnimation.MovementMode.VERTICAL)
        {
            mode = SinkAnimation.MovementMode.VERTICAL;
        }
        else
        {
            mode = SinkAnimation.MovementMode.PLANAR;
        }

        // take the phrase's input clue and send it to the fridge
        PhraseObject po = PhraseObject.ActivePhrase;
        FridgeHintInput.HintListener.ActiveHint = po.PromptClue.Presentation;

        // show at current bounds (may not be clue bounds)
        if (po.PromptClue != null && po.PromptClue.Presentation != null)
        {
            po.PromptClue.Presentation.MoveMode = mode;
            po.PromptClue.Presentation.transitState = TransitionState.TRANSIT_IN;
        }
    }
    
    /// <summary>
    /// Saves no clue power and no hearts, keeps the starting bank balance, allows resume, and takes
    /// completion from the subflow, which then adds its own data.
    /// </summary>
    public override void CollectPlayerData(PlayerData data)
    {
        PlayerData.PuzzleProgress dex = data.ZProgress;

        dex.RemainingCluePower = 0; // no clues
        dex.PuzzleStartHearts = 0; // don't play hearts
        dex.PuzzleStartBankBalance = mPuzzleStartMoney;
        dex.PuzzlePermitsBeginFromLoad = true;
        dex.IsComplete = this.Subflow.IsDone;

        Subflow.CollectPlayerData(data);
    }
    #endregion  Flow
}


/// <summary>
/// One step read from an XML record: optional delays plus a panel action and a clue action, each
/// with a name.
/// </summary>
[System.Serializable]
public class MhsStep
{
	public float BeginDelay;
    public PanelAction PAction;
	public string PanelName;	// value

    public ClueAction CAction;
	public string ClueName;		// value
	
	/// <summary>
	/// HasTrigger is true only when this is above zero, so the default -1 or zero means no timed
	/// trigger.
	/// </summary>
	public float NextTriggerDelay=-1;
    public enum PanelAction { NONE, SHOW, CLEAR, SHOW_INSTANT };
    public enum ClueAction { NONE, SHOW, CLEAR_TO_TITLE, CLEAR_EMPTY };
    
    /// <summary>
    /// Stays -1 until the Index setter assigns it; nothing shown here sets it.
    /// </summary>
    protected int mStepIndex = -1;
    public MhsStep(MouseHouseXmlStep xml)
    {
        this.BeginDelay = xml.begin_delay;
        this.NextTriggerDelay = xml.next_trigger;
        PanelName = xml.panel_name;
        this.ClueName = xml.clue_name;

        PAction = GetPanelAction(xml.panel_action);
        CAction = GetClueAction(xml.clue_action);
    }
	
	public void Validate()
	{
	}
    public int Index { get { return mStepIndex; } set { mStepIndex = value; } }

    public bool HasTrigger { get { return this.NextTriggerDelay > 0; } }

    // simple string matches based on enum name
    public PanelAction GetPanelAction(string paName)
    {
        // Case-sensitive comparison with the enum names; any other string, null included, logs a
        // warning and gives NONE, so "show" maps to NONE.
        if (paName == PanelAction.SHOW.ToString()) { return PanelAction.SHOW; }
        if (paName == PanelAction.CLEAR.ToString()) { return PanelAction.CLEAR; }
        if (paName == PanelAction.NONE.ToString()) { return PanelAction.NONE; }
        if (paName == PanelAction.SHOW_INSTANT.ToString()) { return PanelAction.SHOW_INSTANT; }
        Debug.LogWarning("Unknown PANEL action: " + paName);
        return PanelAction.NONE;
    }
    public ClueAction GetClueAction(string clueAction)
    {
        // Same rule as GetPanelAction: an unrecognised string gives NONE after a warning.
        if (clueAction == ClueAction.NONE.ToString()) { return ClueAction.NONE;}
        if (clueAction == ClueAction.SHOW.ToString()) { return ClueAction.SHOW;}
        if (clueAction == ClueAction.CLEAR_TO_TITLE.ToString()) { return ClueAction.CLEAR_TO_TITLE;}
        if (clueAction == ClueAction.CLEAR_EMPTY.ToString()) { return ClueAction.CLEAR_EMPTY;}
        Debug.LogWarning("Unknown CLUE action: "+clueAction);
        return ClueAction.NONE;
    }

}


/// <summary>
/// A location's name and its ordered steps built from XML.
/// </summary>
[System.Serializable]
public class MhsLocation
{
    public string LocationName;
	public MhsStep[] Steps;

    public MhsLocation() {
    }

    /// <summary>
    /// Replaces Steps with one MhsStep per XML record in the same order; LocationName must be set
    /// before the call or the warnings show it as empty.
    /// </summary>
    public void BuildSteps(MouseHouseXmlStepData steps)
    {
        int len = steps.steps.Length;
        this.Steps = new MhsStep[len];
        for (int i = 0; i < len; ++i)
        {
            this.Steps[i] = new MhsStep(steps.steps[i]);
            // A SHOW step without a name is still kept; it only logs a warning.
            if (this.Steps[i].PAction == MhsStep.PanelAction.SHOW)
            {
                // make sure a panel name is also present on the xml
                if (this.Steps[i].PanelName == null || string.IsNullOrEmpty(this.Steps[i].PanelName))
                {
                        Debug.LogWarning(string.Format("Location {0} step {1} of {2}, PanelAction=SHOW but no PanelName",
                                                       this.LocationName, i, len));
                }
            }
            if (this.Steps[i].CAction == MhsStep.ClueAction.SHOW)
            {
                // make sure a clue name is also present on the xml
                if (this.Steps[i].ClueName == null || string.IsNullOrEmpty(this.Steps[i].ClueName))
                {
                        Debug.LogWarning(string.Format("Location {0} step {1} of {2}, ClueAction=SHOW but no ClueName",
                                                       this.LocationName, i, len));
                }
            }
        }
    }
}
