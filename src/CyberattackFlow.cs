/*
 * Runs a tutorial step where a word-image-search hint on a word with a clue override launches a
 * tutorial message. While the first phrase word is selected, the other phrase words bounce until a
 * different word is picked. Input overrides and looping bounce coroutines single out targets:
 * every hint notice after the first, or every phrase word but the selected one, gets an override
 * and bounces until its remove or stop method runs. InitializeFlow resets the flags and subscribes
 * to two message types, each handled by the matching underscore method. StopFlow unsubscribes,
 * destroys the tutorial and stops the bounce and blocker coroutines, and the flow named "Standard"
 * follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CyberattackFlow : GameFlow
{
    /// <summary>
    /// Set only when the instantiated tutorial is a CyberattackTutorialMessage; otherwise it stays
    /// null even though mTutLaunched is set.
    /// </summary>
    private CyberattackTutorialMessage mTutorial;
    /// <summary>
    /// Set by AskForNextWord; together with a live tutorial it makes _HintPresentationActivated
    /// ignore all later messages.
    /// </summary>
    private bool mSecondCat;
    private bool mTutLaunched;
    /// <summary>
    /// Becomes true once a word other than the phrase's first is selected, which stops _HintApplied
    /// from restarting the phrase-word bounce.
    /// </summary>
    private bool mWordSelected;

    public CyberattackFlow() : base()
    {
    }


    public override void Start()
    {
        base.Start();
    }


    public override bool PermitBeginFromLoad
    {
        get
        {
            return false;
        }
    }


    public override GameFlow GetNextGameFlow(GameFlowManager mgr)
    {
        return mgr.GetFlow("Standard");
    }


    public override void OnInstructionPanelClose(TutorialMessage instr, int panelIndex)
    {
    }


    /// <summary>
    /// Leaves the first FreezerHintNotice found without an override and overrides every later one;
    /// count grows only on notices, so other item types don't change which notice is spared.
    /// </summary>
    private void PrepareOverrideNotices(FreezerScrollableList list)
    {
        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerScrollableList notices = order.GetList(FreezerWordHintList.NAME);
        FreezerScrollItem[] hints = notices.Items;
        int count = 0;
        foreach(FreezerScrollItem item in hints) {
            FreezerHintNotice notice = item as FreezerHintNotice;
            if(notice) {
                if(count != 0)
                    FridgeFreezerInput.MakeOverride(notice, null);
                count++;
            }
        }
        // Started by name because StopCoroutine(string) in StopBouncingNotices only stops
        // coroutines started by name.
        StartCoroutine("BounceWordHints");
    }


    private void RemoveOverrideNotices()
    {
        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        FreezerScrollableList notices = order.GetList(FreezerWordHintList.NAME);
        FreezerScrollItem[] hints = notices.Items;
        foreach(FreezerScrollItem item in hints) {
            FreezerHintNotice notice = item as FreezerHintNotice;
            if(notice)
                FridgeFreezerInput.RemoveOverride(notice);
        }
        StopBouncingNotices();
    }


    private void StopBouncingNotices()
    {
        StopCoroutine("BounceWordHints");
    }


    /// <summary>
    /// Waits WordBounceDelay once, then loops until stopped: each pass refetches the notice list,
    /// bounces each unpurchased notice 0.1 s apart, then pauses FridgeHintBounceTime plus a tenth
    /// of the delay, e.g. delay 2 and bounce time 1 give 1.2 s.
    /// </summary>
    private IEnumerator BounceWordHints()
    {
        float delay = MagnetMaker.FridgeHint.WordBounceDelay;
        yield return new WaitForSeconds(delay);
        while(true) {
            FreezerOrder hintOrder = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            FreezerScrollItem[] hints = hintOrder.GetList(FreezerWordHintList.NAME).Items;
            foreach(FreezerScrollItem item in hints) {
                MonoBehaviour mb = item as MonoBehaviour;
                if(mb) {
                    FreezerHintNotice notice = mb.GetComponent<FreezerHintNotice>();
                    if(notice && !notice.Purchased) {
                        notice.BounceMagnet();
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + delay * 0.1f);
        }
    }

    /// <summary>
    /// Puts an override on every phrase word except the one owned by the selected word, then starts
    /// the phrase-word bounce.
    /// </summary>
    private void PrepareOverridePhraseWords()
    {
        FridgePhraseWord[] fpWords = MagnetMaker.FridgePhrase.PhraseInput.Layout.Words;
        foreach(FridgePhraseWord fpw in fpWords) {
            if(fpw.OwnerWord != PhraseWord.SelectedWord) {
                FridgeFreezerInput.MakeOverride(fpw, null);
                Debug.Log("Making override "+fpw.OwnerWord.Text);
            }
        }
        StartCoroutine("BouncePhraseWords");
    }


    private void RemoveOverridePhraseWords()
    {
        FridgePhraseWord[] fpWords = MagnetMaker.FridgePhrase.PhraseInput.Layout.Words;
        foreach(FridgePhraseWord fpw in fpWords) {
            FridgeFreezerInput.RemoveOverride(fpw);
        }
        StopBouncingPhraseWords();
    }


    private void StopBouncingPhraseWords()
    {
        StopCoroutine("BouncePhraseWords");
    }


    /// <summary>
    /// Same timing as BounceWordHints; the selected word is rechecked on each pass, so changing the
    /// selection changes which words bounce.
    /// </summary>
    private IEnumerator BouncePhraseWords()
    {
        float delay = MagnetMaker.FridgeHint.WordBounceDelay;
        yield return new WaitForSeconds(delay);
        while(true) {
            FridgePhraseWord[] words = MagnetMaker.FridgePhrase.PhraseInput.Layout.Words;
            foreach(FridgePhraseWord w in words) {
                if(w.OwnerWord != PhraseWord.SelectedWord) {
                    w.BounceWord();
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + delay * 0.1f);
        }
    }


    private void LaunchTutorialMessage()
    {
        // Set before instantiating so a second qualifying hint cannot launch another copy.
        mTutLaunched = true;
        Transform tx = Instantiate(Tutorials[0]) as Transform;
        TutorialMessage instr = tx.GetComponent<TutorialMessage>();
        instr.FlowParent = this;
        mTutorial = instr as CyberattackTutorialMessage;
    }


    /// <summary>
    /// Advances the tutorial at once, ends the blocker, marks the second stage and overrides the
    /// unselected phrase words.
    /// </summary>
    private void AskForNextWord()
    {
        if(mTutorial) {
            mTutorial.NextPanel(0f);
        }
        KillBlocker();
        mSecondCat = true;
        PrepareOverridePhraseWords();
    }

    public override void InitializeFlow(GameFlowManager mgr, StoryChapter chapter,
                StoryChapterPuzzle puzzle)
    {
        base.InitializeFlow(mgr, chapter, puzzle);
        mTutorial = null;
        mSecondCat = false;
        mWordSelected = false;
        mTutLaunched = false;
        StopBouncingPhraseWords();

        // Handled by _HintPresentationActivated and _PhraseWordSelected; StopFlow undoes both
        // registrations.
        Messenger.Register(typeof(MessageHintPresentationActivated), gameObject);
        Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
    }


    public override void StopFlow(GameFlowManager mgr)
    {
        //Destroy the objects we've made.
        Messenger.Unregister(typeof(MessageHintPresentationActivated), gameObject);
        Messenger.Unregister(typeof(MessagePhraseWordSelected), gameObject);
        if(mTutorial)
            Destroy(mTutorial.gameObject);
        StopBouncingNotices();
        StopBouncingPhraseWords();
        KillBlocker();
        // mTutLaunched and mWordSelected are not reset here; InitializeFlow resets them for the
        // next run.
        mTutorial = null;
        mSecondCat = false;

        base.StopFlow(mgr);
    }


    /// <summary>
    /// Runs DoBlockerDestroy after 15 s unless KillBlocker stops it first.
    /// </summary>
    private IEnumerator DestroyBlocker()
    {
        yield return new WaitForSeconds(15f);
        DoBlockerDestroy();
    }


    private void KillBlocker()
    {
        StopCoroutine("DestroyBlocker");
        DoBlockerDestroy();
    }

    private void DoBlockerDestroy()
    {
    }

    private void _HintPresentationActivated(MessageHintPresentationActivated msg)
    {
        //We're only trying to trigger on the CAT.
        if(mTutorial != null && mSecondCat)
            return;

        if(msg.Preso == null)
            return;

        // Launches the tutorial once per run at most, because mTutLaunched stays true even when
        // mTutorial ends up null.
        if(msg.Preso.HType == HintType.WORD_IMAGE_SEARCH && msg.Preso.OwnerWord.HasClueOverride 
                    && mTutorial == null && !mTutLaunched) {
            LaunchTutorialMessage();
        }
    }

    protected override void _HintApplied(MessageHintApplied msg)
    {
        base._HintApplied(msg);
        // Restarts the bounce after a newly bought, non-automatic clue while the first phrase word
        // is selected and no other word has been picked.
        if(msg.IsNewPurchase && !msg.IsAutoClue && PhraseWord.SelectedWord.PhraseIndex == 0 && !mWordSelected) {
            StartCoroutine("BouncePhraseWords");
        }
    }

    private void _PhraseWordSelected(MessagePhraseWordSelected msg)
    {
        // Picking any word but the active phrase's first ends the bounce for the rest of the run,
        // since mWordSelected is only cleared in InitializeFlow.
        if(msg.Word != PhraseObject.ActivePhrase.Words[0]) {

            mWordSelected = true;
            StopBouncingPhraseWords();
        }

    }
}
