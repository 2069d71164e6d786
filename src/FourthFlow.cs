/*
 * Runs a tutorial puzzle with ten eligible words, where the tutorial message appears only after a
 * hint has been applied and the hint listener is idle. Closing panel 0 locks taps on the
 * eligible-word list, and closing panel 3 unlocks them and enables phrase input. StopFlow also
 * unlocks them so the list is not left locked. The first request to show a news hint first shows
 * NewClueTex as a temporary image, and solving a word moves to the next flow only once the
 * tutorial has launched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FourthFlow : GameFlow
{
    /// <summary>
    /// Lets the new-clue image appear only for the first news-hint request in a run.
    /// </summary>
    private bool mNewsClueShown;
    public Texture2D NewClueTex;
    private float mWaitElapsed;
    /// <summary>
    /// Guards CreateTutorialMessage and is also the answer of GoToNextOnSolve.
    /// </summary>
    private bool mTutLaunched;
    public float NewClueShowTime = 1f;


    public FourthFlow() : base()
    {
    }


    public override bool PermitBeginFromLoad
    {
        get
        {
            return false;
        }
    }


    public override void Start()
    {
        EligibleWordCount = 10;
        base.Start();
    }


    protected override void Update()
    {
        base.Update();
        mWaitElapsed += Time.deltaTime;
    }


    protected override void _PromptIntroduced(MessagePromptIntroduced msg)
    {
        // The word selection is sent as soon as the prompt is introduced, using the base
        // SendWordSelected.
        StartCoroutine(SendWordSelected());
    }


    public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
    {
        if(panelIndex == 0) {
            PreventEligibleWordTaps();
        }
        if(panelIndex == 3) {
            AllowEligibleWordTaps();
            MagnetMaker.FridgePhrase.PhraseInput.EnableInput();
        }
    }


    public override bool GoToNextOnSolve(int wordIndexSolved)
    {
        return mTutLaunched;
    }


    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter,
                    StoryChapterPuzzle puzzle)
    {
        mNewsClueShown = false;
        mTutLaunched = false;
        base.InitializeFlow(mgr, chapter, puzzle);
        Messenger.Register(typeof(MessageHintPresentationChangeExam), gameObject);
    }


    public override void StopFlow(GameFlowManager mgr)
    {
        AllowEligibleWordTaps();
        Messenger.Unregister(typeof(MessageHintPresentationChangeExam), gameObject);
        base.StopFlow(mgr);
    }


    private void CreateTutorialMessage()
    {
        // Launches once per run at most; several PrepareTutorialLaunch coroutines may reach this
        // point.
        if(mTutLaunched)
            return;
        mTutLaunched = true;
        Transform clone = Instantiate(Tutorials[0]) as Transform;
        var instr = clone.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
    }


    private void PreventEligibleWordTaps()
    {
        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerEligibleWordList list = order.GetList(FreezerEligibleWordList.NAME) as FreezerEligibleWordList;
        list.PreventTapAllowance = true;
        list.PreventTaps();
    }

    private void AllowEligibleWordTaps()
    {
        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerEligibleWordList list = order.GetList(FreezerEligibleWordList.NAME) as FreezerEligibleWordList;
        list.PreventTapAllowance = false;
        list.AllowTaps();
    }


    private IEnumerator PrepareTutorialLaunch()
    {
        // Each applied hint starts one of these; after 0.75 s, any that find the tutorial launched
        // quit, and the rest wait until the hint listener is no longer busy.
        yield return new WaitForSeconds(0.75f);
        if(mTutLaunched)
            yield break;
        while(FridgeHintInput.HintListener.isBusy) {
            yield return new WaitForEndOfFrame();
        }
        CreateTutorialMessage();
    }


    protected override void _HintApplied(MessageHintApplied msg)
    {
        base._HintApplied(msg);
        if(mTutLaunched)
            return;
        StartCoroutine(PrepareTutorialLaunch());
    }


    private void _HintPresentationChangeExam(MessageHintPresentationChangeExam msg)
    {
        HintChangeRequest req = msg.Req;
        if(req == null)
            return;
        // Only a WORD_NEWS_HINT request triggers the image, and only the first one in a run.
        if(req.ToShow == HintType.WORD_NEWS_HINT && !mNewsClueShown) {
            mNewsClueShown = true;
            IntroNewClueDisplay(req.ToShow, req.IndexOfType);
        }
    }


    private void IntroNewClueDisplay(HintType expectedType, int indexOfType)
    {
        // Shows NewClueTex for NewClueShowTime seconds on the selected word, labelled with the
        // hint type's name, and hands it to the hint listener as an override with SINK_LEFT.
        TemporaryImagePresentation show = TemporaryImagePresentation.GetInstance(NewClueTex,
                    NewClueShowTime, PhraseWord.SelectedWord, expectedType, indexOfType,
                    HintTypeUtils.GetName(expectedType), true);
        FridgeHintInput.HintListener.RequestOverride(show, SinkDir.SINK_LEFT);
    }
}
