/*
 * Runs the opening tutorial puzzle: SetupPuzzle builds the eligible word lists and then launches
 * the tutorial message, whose closing panels drive the later steps. Closing panel 0 introduces the
 * prompt, which advances the tutorial and puts a flare around the prompt box. Closing panel 1
 * selects the first phrase word and turns the freezer to its eligible words. The two flare fields
 * hold the orbiting highlights, and ClearFlares runs before the prompt flare and on init and stop
 * so none is left orbiting. Taps are refused while a tutorial instruction exists, and "SecondFlow"
 * follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FirstFlow : GameFlow
{
    /// <summary>
    /// Orbiting highlights currently shown; ClearFlares ends their orbits and nulls both.
    /// </summary>
    public FlareOrbit Flare1, Flare2;

    private FirstTutorialInstruction mInstruction;
    /// <summary>
    /// Keeps IntroducePrompt from running the prompt introduction more than once per run;
    /// InitializeFlow resets it.
    /// </summary>
    private bool mPromptIntrod;

    public FirstFlow() : base()
    {
    }

    public override bool PermitBeginFromLoad
    {
        get
        {
            return false;
        }
    }


    public override bool AddStoreButtonToLists
    {
        get
        {
            return false;
        }
    }


    public override bool AddPuzzleTitle
    {
        get
        {
            return false;
        }
    }


    public override void Start()
    {
        // Default eligible-word count; SetupPuzzle uses the puzzle's ew_count instead whenever
        // that is positive.
        EligibleWordCount = 3;
        base.Start();
    }

    public override bool TapAllowed
    {
        get
        {
            // Taps are blocked from the moment the tutorial is created until StopFlow clears
            // mInstruction.
            return mInstruction == null;
        }
    }

    public override GameFlow GetNextGameFlow(GameFlowManager mgr)
    {
        return mgr.GetFlow("SecondFlow");
    }


    protected override void _PromptIntroduced(MessagePromptIntroduced msg)
    {
        MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
    }


    protected void LaunchTutorialOnWordIntro()
    {
        StartCoroutine(LaunchTutorial());
    }


    /// <summary>
    /// Needs exactly two phrase words and waits for the first to become active before timing the
    /// flares and the tutorial.
    /// </summary>
    protected IEnumerator LaunchTutorial()
    {
        FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
        if(phraseLayout.Words == null || phraseLayout.Words.Length != 2) {
            Debug.LogError("Incorrect number of words in phrase!");
            yield break;
        }

        FridgePhraseWord w = phraseLayout.Words[0];
        while(!w.gameObject.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.2f);
        // From the first word becoming active: the flare coroutine adds Flare1 at about 0.4 s,
        // before the tutorial exists at 0.725 s, and Flare2 at about 0.8 s, once the tutorial
        // exists and is still on panel 0.
        StartCoroutine(DoFlareToPhraseWords());
        yield return new WaitForSeconds(0.525f);

        // Tutorials[0] must carry a FirstTutorialInstruction, since mInstruction is used right
        // after the cast.
        Transform tx = Instantiate(Tutorials[0]) as Transform;
        TutorialMessage instr = tx.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
        instr.LoadTextures();
        mInstruction = instr as FirstTutorialInstruction;
        mInstruction.FirstParent = this;
    }


    public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
    {
        // Panel 0 closing starts the prompt and panel 1 closing selects the first word; other
        // panels do nothing here.
        if(panelIndex == 0) {
            IntroducePrompt();
        }
        else if(panelIndex == 1) {
            StartCoroutine(SendWordSelected());
        }
    }


    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter,
                StoryChapterPuzzle puzzle)
    {
        base.InitializeFlow(mgr, chapter, puzzle);

        Messenger.Register(typeof(MessageWordSolved), gameObject);

        mPromptIntrod = false;

        ClearFlares();
    }


    public override void StopFlow(GameFlowManager mgr)
    {
        mInstruction = null;

        Messenger.Unregister(typeof(MessageWordSolved), gameObject);

        base.StopFlow(mgr);

        ClearFlares();
    }

    /// <summary>
    /// Ends both orbits and drops the references, so a second call does nothing.
    /// </summary>
    public void ClearFlares()
    {
        if(Flare1 != null) {
            Flare1.EndOrbit();
        }
        if(Flare2 != null) {
            Flare2.EndOrbit();
        }
        Flare1 = null;
        Flare2 = null;
    }

    public void AddFlareToPrompt()
    {
        StartCoroutine(DoFlareToPrompt());
    }

    private IEnumerator DoFlareToPrompt()
    {
        ClearFlares();
        PromptBox pb = PhraseObject.PBox;
        // Polls each frame until the prompt box exists and is active, then waits 0.25 s before
        // attaching the flare.
        while(pb == null) {
            yield return new WaitForEndOfFrame();
            pb = PhraseObject.PBox;
        }

        while(!pb.gameObject.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.25f);
        Flare1 = PlayAreaConstants.Flares.NextFlare;
        // The orbit size is the first bottom bar's scale plus 0.1 on each axis, e.g. (1, 0.5, 1)
        // gives (1.1, 0.6, 1.1).
        Flare1.BeginOrbit(pb.SubjectParent, pb.BottomBars[0].transform.localScale + 
                    new Vector3(0.1f, 0.1f, 0.1f));
        Flare1.BrightnessMultiplier = 0.65f;
        Flare1.OrbitSpeedMultiplier = 1f;
    }

    public void AddFlareToPhraseWords()
    {
        StartCoroutine(DoFlareToPhraseWords());
    }

    private IEnumerator DoFlareToPhraseWords()
    {
        FridgePhraseLayout phraseLayout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
        if(phraseLayout.Words == null || phraseLayout.Words.Length != 2) {
            Debug.LogError("Incorrect number of words in phrase!");
            yield break;
        }

        FridgePhraseWord w = phraseLayout.Words[0];
        while(!w.gameObject.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.2f);
        // Each flare is added only before panel 1 is reached (the first one may come before
        // panel 0 is created), so a player who moves on fast gets no leftover flare.
        if(mInstruction == null || mInstruction.CurPanelIndex == 0) {
            Flare1 = PlayAreaConstants.Flares.NextFlare;
            Flare1.BeginOrbit(w.transform, w.magnetSize);
            Flare1.BrightnessMultiplier = 0.5f;
            Flare1.OrbitSpeedMultiplier = 0.5f;
        }
        yield return new WaitForSeconds(0.4f);
        if(mInstruction != null && mInstruction.CurPanelIndex == 0) {
            Flare2 = PlayAreaConstants.Flares.NextFlare;
            w = phraseLayout.Words[1];
            Flare2.BeginOrbit(w.transform, w.magnetSize);
            Flare2.BrightnessMultiplier = 0.5f;
            Flare2.OrbitSpeedMultiplier = 0.5f;
        }
    }


    protected override IEnumerator SetupPuzzle(StoryChapterPuzzle puzzle)
    {
        yield return new WaitForEndOfFrame();
        PhraseObject phrase = FlowMgr.Phrase;
        phrase.UpdatePermittedHints();
        GameStateManager gsm = GameStateManager.instance;

        // The freezer must have created its resources before the word lists are built and the
        // freezer order is changed.
        while(!StoreManager.Freezer.ResourcesCreated) {
            yield return new WaitForEndOfFrame();
        }

        mWorkingPuzzle = puzzle;
        mClues = ClueEquipment;
        mPowers = PowerEquipment;

        phrase.SetPuzzle(puzzle);

        PhraseWord[] pw = phrase.Words;
        int ewCount = EligibleWordCount;
        // A positive ew_count on the puzzle wins; zero or less keeps EligibleWordCount, 3 from
        // Start.
        if(puzzle.ew_count > 0) {
            ewCount = puzzle.ew_count;
        }
        for(int i = 0; i < pw.Length; ++i) {
            // puzzle.pword is indexed alongside the phrase words, so it needs at least as many
            // entries as phrase.Words.
            StoryChapterPuzzlePword pWord = puzzle.pword[i];
            WordSelectionSubset subset = RandomWordChooser.GetSubset(pWord.ew_algorithm, pWord);
            gsm.MakeListForWord(pw[i], ewCount, GameStateManager.Capitalization.MATCH_WORD_CASE,
                subset, pWord.EligibleInclusionList);
        }

        PhraseObject.ActivePhrase = phrase;

        // Constructed only for its side effect; the object is not kept.
        new MessagePhraseWordsReady(phrase.Words, true, true);

        //Order the freezer to display our new stuff.
        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        order.MakeSubsetAvailable(new string[] {FreezerEligibleWordList.NAME});

        //Begin talking!
        LaunchTutorialOnWordIntro();
    }


    public void IntroducePrompt()
    {
        // Only the first call starts DoPromptIntroduction; later calls are ignored until
        // InitializeFlow resets the flag.
        if(!mPromptIntrod) {
            mPromptIntrod = true;
            StartCoroutine(DoPromptIntroduction());
        }
    }


    protected override IEnumerator DoPromptIntroduction()
    {
        ClearFlares();
        // Builds the prompt presentation only when none exists and the working puzzle is set and
        // not empty.
        if(PhraseObject.ActivePhrase.PromptClue.Presentation == null && mWorkingPuzzle != null && !mWorkingPuzzle.isEmpty) {
            PhraseObject.ActivePhrase.CreatePromptPresentation();
        }
        PromptPresentation prompt = PhraseObject.ActivePhrase.PromptClue.Presentation
                    as PromptPresentation;
        if(prompt != null) {
            prompt.Prompt.IntroducePrompt();
            FridgeHintInput.HintListener.ActiveHint = prompt;
        }
        // When reached through panel 0 closing, the tutorial already exists, so mInstruction is
        // set.
        mInstruction.NextPanel(0.25f);
        AddFlareToPrompt();
        yield break;
    }


    protected override IEnumerator SendWordSelected()
    {
        PhraseObject phrase = FlowMgr.Phrase;
        if(phrase.Words == null || phrase.Words.Length == 0) {
            yield return new WaitForEndOfFrame();
        }

        // Announces the first phrase word as selected, then polls each frame until its fridge word
        // exists so it can be outlined.
        new MessagePhraseWordSelected(phrase.Words[0]);
        FridgePhraseWord fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(phrase.Words[0]);
        while(fpw == null) {
            yield return new WaitForEndOfFrame();
            fpw = MagnetMaker.FridgePhrase.PhraseInput.GetCorrespondingWord(phrase.Words[0]);
        }
        if(fpw != null) {
            fpw.NotifyAreaSelectionAndOutline();
        }
        // If GameplayOrders is already current, the freezer is ordered to the eligible list;
        // otherwise it switches orders and scrolls to the midpoint of the first two eligible
        // words, e.g. positions 0 and 2 give 1, so at least two eligible words are needed.
        if(FreezerInputHandler.CurOrderName == "GameplayOrders") {
            FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
        }
        else {
            FreezerInputHandler.CurOrderName = "GameplayOrders";
            FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            FreezerEligibleWordList list = order.GetList(FreezerEligibleWordList.NAME) as FreezerEligibleWordList;
            list.FirstScrollApplied = true;
            float z = (list.PositionOf<FreezerEligibleWord>(1)+list.PositionOf<FreezerEligibleWord>(0))*0.5f;
            list.ScrollTo(z);
        }
    }


    protected override IEnumerator AddHearts()
    {
        int heartCount = GetStartingHeartCount();
        Debug.LogWarning(heartCount);
        for(int i = 0; i < heartCount; ++i) {
            HeartManager.AddHeart(HeartManager.HeartEntrance.AUTO);
        }
        HeartManager.instance.SendHeartsOnAddDone = true;
        yield break;
    }
}
