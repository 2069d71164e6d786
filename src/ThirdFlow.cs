/*
 * Runs a tutorial-driven puzzle. SetupPuzzle builds eligible-word lists, adds hearts and shows the
 * first tutorial once two hearts are ready; closing it introduces the prompt. Update counts time
 * and, after WaitTimeBeforeNextWord seconds, tries to launch a second tutorial chosen by whether
 * any word is solved. Guesses and manual word selection can launch or suppress it earlier. The
 * mTutLaunched flag gates that tutorial and GoToNextOnSolve. Closing the next-word tutorial starts
 * a timed check that shows a scroll hint only if the player has not dragged the eligible-word list
 * far enough.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ThirdFlow : GameFlow
{
    private bool mWebShown = false;

    public Texture2D NewClueTex = null;
    public float NewClueShowTime = 1.0f;

    public float ListDragDistance = 1.0f;

    public ScrollListTutorialInstruction ScrollInstruction = null;

    public float TimeToScrollInstruct = 25.0f;

    private float mScrollCheckTime = 0.0f;

    public float WaitTimeBeforeNextWord = 45.0f;

    private float mWaitElapsed = 0.0f;
    private bool mTutLaunched = false;

    /// <summary>
    /// Read again on every frame of the wait loop, so selecting a word changes the remaining wait.
    /// With no selected word it returns MaxValue and the loop keeps waiting. The word at index 1
    /// waits the full time; any other word waits 40%, so 25 s becomes 10 s.
    /// </summary>
    public float ScrollInstructWaitTime
    {
        get
        {
            PhraseWord sWord = PhraseWord.SelectedWord;
            if (sWord == null)
            {
                return float.MaxValue;
            }
            else if (sWord.PhraseIndex == 1)
            {
                return TimeToScrollInstruct;
            }
            else
            {
                return TimeToScrollInstruct * 0.4f;
            }
        }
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
        // Set before base.Start; SetupPuzzle uses it unless the puzzle's ew_count is above zero.
        EligibleWordCount = 10;
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // If CreateTutorialMessage refuses because the layout is busy or off the board, the timer
        // restarts. The next try then comes a full wait later: a refusal at 45 s means a retry
        // near 90 s.
        mWaitElapsed += Time.deltaTime;
        if (!mTutLaunched && mWaitElapsed > WaitTimeBeforeNextWord)
        {
            CreateTutorialMessage();
            if (!mTutLaunched)
            {
                mWaitElapsed = 0.0f;
            }
        }
    }

    protected override void _PromptIntroduced(MessagePromptIntroduced msg)
    {
        MagnetMaker.FridgePhrase.PhraseInput.EnableInput();

        SendWordSelected();

        StartCoroutine(SendWordSelected());
    }

    public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
    {
        if (instr.GetType() == typeof(IntroHeartsInstruction))
        {
            // The message object is created only for its effect and is not kept.
            new MessagePhraseWordsReady(PhraseObject.ActivePhrase.Words, true, true);
            StartCoroutine(DoPromptIntroduction());
        }

        if (instr.GetType() == typeof(MultiClueInstruction))
        {
            // Clue presentations resume once the multi-clue instruction closes.
            FridgeHintInput.HintListener.Suspend = false;
        }

        if (instr.GetType() == typeof(NextWordTutorialInstruction))
        {
            StartCoroutine(WaitToDeployScrollInstruction());
        }

    }

    /// <summary>
    /// Advancing to the next word on solve is allowed only after the second tutorial has launched
    /// or the player has picked a word by hand.
    /// </summary>
    public override bool GoToNextOnSolve(int wordIndexSolved)
    {
        return mTutLaunched;
    }

    protected override IEnumerator SetupPuzzle(StoryChapterPuzzle puzzle)
    {
        yield return new WaitForEndOfFrame();

        PhraseObject phrase = FlowMgr.Phrase;
        phrase.UpdatePermittedHints();
        
        // Waits each frame until the freezer has created its resources, because the word lists
        // built below go into it.
        while (!StoreManager.Freezer.ResourcesCreated)
        {
            yield return new WaitForEndOfFrame();
        }
        
        mWorkingPuzzle = puzzle;
        
        mClues = ClueEquipment;
        mPowers = PowerEquipment;
        
        phrase.SetPuzzle(puzzle);

        PhraseWord[] pw = phrase.Words;

        int ewCount = EligibleWordCount;
        if (puzzle.ew_count > 0)
        {
            ewCount = puzzle.ew_count;
        }
        // puzzle.pword is indexed by phrase-word position, so the puzzle needs at least as many
        // pword entries as the phrase has words.
        for (int i = 0; i < pw.Length; ++i)
        {
            StoryChapterPuzzlePword pWord = puzzle.pword[i];

            WordSelectionSubset subset = RandomWordChooser.GetSubset(pWord.ew_algorithm, pWord);

            GameStateManager.instance.MakeListForWord(pw[i], ewCount,
                                                      GameStateManager.Capitalization.MATCH_WORD_CASE, subset,
                                                      puzzle.pword[i].EligibleInclusionList);
        }


        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");

        order.MakeSubsetAvailable(FreezerWordHintList.NAME, FreezerEligibleWordList.NAME);

        PhraseObject.ActivePhrase = phrase;

        // Both coroutines run side by side; LaunchHeartTutorial waits until AddHearts has produced
        // at least two ready hearts.
        StartCoroutine(AddHearts());

        StartCoroutine(LaunchHeartTutorial());
    }

    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter, StoryChapterPuzzle puzzle)
    {
        // Flags and the scroll timer are reset before the base initialisation so a restarted flow
        // begins fresh.
        mWebShown = false;

        mTutLaunched = false;
        mScrollCheckTime = 0.0f;

        base.InitializeFlow(mgr, chapter, puzzle);

        // These registrations pair with the handlers _HintPresentationChangeExam and
        // _PhraseWordSelected below and are undone in StopFlow.
        Messenger.Register(typeof(MessageHintPresentationChangeExam), gameObject);
        Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
    }

    public override void StopFlow(GameFlowManager mgr)
    {

        Messenger.Unregister(typeof(MessageHintPresentationChangeExam), gameObject);
        Messenger.Unregister(typeof(MessagePhraseWordSelected), gameObject);

        base.StopFlow(mgr);
    }

    private IEnumerator LaunchTutorialMessage()
    {
        yield return new WaitForSeconds(0.5f);

        CreateTutorialMessage();
    }

    private IEnumerator LaunchHeartTutorial()
    {
        while (HeartManager.instance.HeartReadyCount < 2)
        {
            yield return new WaitForEndOfFrame();
        }
        Transform tx = Object.Instantiate(Tutorials[0]) as Transform;
        TutorialMessage instr = tx.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
    }

    private void CreateTutorialMessage()
    {
        // Returns without setting the flag when the layout is busy or off the board, so Update and
        // guesses can try again later.
        if (mTutLaunched)
        {
            return;
        }
        FridgePhraseLayout layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
        if (layout.isBusy || !layout.OnBoard)
        {
            return;
        }
        mTutLaunched = true;
        


        Transform tx;
        // Tutorials[1] is shown while nothing is solved, and Tutorials[2] once at least one word
        // is.
        if (PhraseObject.ActivePhrase.SolvedCount <= 0)
        {
            tx = Object.Instantiate(Tutorials[1]) as Transform;
        }
        else
        {
            tx = Object.Instantiate(Tutorials[2]) as Transform;
        }
        TutorialMessage instr = tx.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
    }

	private IEnumerator WaitToDeployScrollInstruction()
	{
        // _PhraseWordSelected also zeroes this timer, so each new word selection restarts the
        // countdown.
        mScrollCheckTime = 0.0f;
        while (mScrollCheckTime < ScrollInstructWaitTime)
        {
            yield return new WaitForEndOfFrame();
            mScrollCheckTime += Time.deltaTime;
        }

        if (PhraseObject.ActivePhrase == null || PhraseObject.ActivePhrase.IsComplete)
        {
            yield break;
        }

		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        if (order == null)
        {
            yield break;
        }

		FreezerScrollableList list = order.GetList(FreezerEligibleWordList.NAME);
        if (list == null)
        {
            yield break;
        }
        // The drag distance is compared only once the eligible-word list is active.
        while (!list.isActive)
        {
            yield return new WaitForEndOfFrame();
        }

        if (list.PlayerScrollDistance < ListDragDistance)
        {
            ScrollListTutorialInstruction instr = Object.Instantiate(ScrollInstruction) as ScrollListTutorialInstruction;
            instr.FlowParent = this;
            instr.ThirdParent = this;
        }
	}

    protected override void _PlayerGuess(MessagePlayerGuess msg)
    {
        base._PlayerGuess(msg);
        if (!mTutLaunched)
        {
            StartCoroutine(LaunchTutorialMessage());
        }
    }

    private void _PhraseWordSelected(MessagePhraseWordSelected msg)
    {
        // Selecting any word other than the first counts as the player having found navigation, so
        // the timed tutorial is never launched.
        if (!mTutLaunched && msg.Word.PhraseIndex != 0)
        {
            Debug.Log("Manual player selection");
            mTutLaunched = true;
        }

        mScrollCheckTime = 0.0f;
    }

    private void _HintPresentationChangeExam(MessageHintPresentationChangeExam msg)
    {
        HintChangeRequest req = msg.Req;
        if (req == null)
        {
            return;
        }
        // Only the first web-search hint gets the new-clue overlay; later ones pass through.
        if (req.ToShow == HintType.WORD_WEB_SEARCH && !mWebShown)
        {
            mWebShown = true;
            IntroNewClueDisplay(req.ToShow, req.IndexOfType);
        }

    }

    private void IntroNewClueDisplay(HintType expectedType, int indexOfType)
    {
        // Overlays NewClueTex for NewClueShowTime seconds on the selected word, labelled with the
        // hint type's name; the listener sinks it to the left.
        TemporaryImagePresentation tip =
            TemporaryImagePresentation.GetInstance(NewClueTex, NewClueShowTime, PhraseWord.SelectedWord, expectedType, indexOfType, HintTypeUtils.GetName(expectedType), true);
        FridgeHintInput.HintListener.RequestOverride(tip, SinkDir.SINK_LEFT);
    }
}
