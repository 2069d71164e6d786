/*
 * Drives a tutorial step through panels 0 to 3: the clue-power bounce, opening the freezer's word
 * hint list, applying a hint, and changing a hint's presentation. Each panel reveal first tears
 * down any gray-out. It then registers for the one message type that should move the step on and
 * unregisters the previous one, so each handler only reacts while its own panel is shown. Handlers
 * call NextPanel once the expected action happens. Panels 0 and 2 place themselves relative to the
 * freezer and the fridge bank instead of using the default layout.
 */
#define _DEBUG
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FourthTutorialInstruction : TutorialMessage {

    /// <summary>
    /// Current gray-out overlay, parented under this object; at most one exists at a time because
    /// both creators destroy the previous one first.
    /// </summary>
    protected Transform GrayOut;

    void CreateGrayOutFreezer() {
        DestroyGrayOut();
        GrayOut = GrayOutArea.GrayOutFreezer(false);
        // Parenting under this tutorial means the overlay is destroyed along with it.
        GrayOut.parent = transform;
    }

    void CreateGrayOutFridge() {
        DestroyGrayOut();
        GrayOut = GrayOutArea.GrayOutFridge(true);
        GrayOut.parent = transform;
    }

    /// <summary>
    /// Runs on every panel reveal, so swiping on both the freezer and fridge inputs is re-enabled
    /// even when no overlay existed.
    /// </summary>
    void DestroyGrayOut() {
        if (GrayOut) {
            Destroy(GrayOut.gameObject);
        }
        FreezerInputHandler.instance.SwipeAllowed = true;
        FridgeHintInput.instance.SwipeAllowed = true;
        GrayOut = null;
    }

    protected override void OnInstructionPanelReveal(int panelNdx) {
        DestroyGrayOut();

        if(panelNdx == 0) {
            StartCoroutine(SendCluePowerBounceMessage());
            FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
        }

        if(panelNdx == 1) {
            // Panel 1 waits for the player to open the hint list, so its next buttons are switched
            // to close the current panel rather than advance; the advance happens in
            // _ListActivated instead.
            Messenger.Register(typeof(MessageListActivated), gameObject);
            Asserts.Assert(mButton != null);
            if(mButton != null) {
                InstructionNextHandler[] iNext = mButton.GetComponentsInChildren<InstructionNextHandler>();
                Asserts.Assert(iNext != null);
                if(iNext != null) {
                    foreach(InstructionNextHandler i in iNext) {
                        i.GoToNext = false;
                    }
                }
            }
            CreateGrayOutFridge();
        } else if(panelNdx == 2) {
            // Each later panel swaps registrations so only the handler for the current panel's
            // action is registered.
            Messenger.Unregister(typeof(MessageListActivated), gameObject);
            Messenger.Register(typeof(MessageHintApplied), gameObject);
        } else if(panelNdx == 3) {
            Messenger.Unregister(typeof(MessageHintApplied), gameObject);
            Messenger.Register(typeof(MessageHintPresentationChangeExam), gameObject);
            CreateGrayOutFreezer();
        }
    }

    protected override Vector3 CalculateInstructionPanelLocalPos(
        int panelNdx, Transform panel, Vector3 panelSize) {
        if (panelNdx == 0) {
            MessagePanel mp = Panels[panelNdx];
            Vector3 offset = new Vector3(0, GameStateManager.GameFlow.InstructionPanelDepth, 0);
            float freezerCenter = (HeartManager.Clues.LeftLine + HeartManager.Clues.RightLineOne) * 0.5f;
            // Panel 0 sits a third of its width right of the freezer's midpoint; e.g. lines at -2
            // and 4 give a centre of 1, and a width of 3 puts x at about 2.
            float x = freezerCenter + panelSize.x * 0.333f;
            float z = GameFlowManager.CalculateInstructionPosition(panelSize, mp.Vertical);
            offset.z = z;
            offset.x = x;
            return offset;
        } else if (panelNdx == 2) {
            MessagePanel mp = Panels[panelNdx];
            Vector3 offset = new Vector3(0, GameStateManager.GameFlow.InstructionPanelDepth, 0);
            // Panel 2 hangs below the fridge bank: start from the fridge top less the store's top
            // offset, drop the bank's depth and half the region spacing, then subtract half the
            // panel depth so the panel's +z edge rests on that line.
            float fridgeTop = PlayAreaConstants.FridgeSize.Top - PlayAreaConstants.ShToWorld(StoreManager.Preso.TopOffsetSh);
            BankDisplay fridgeBank = BankManager.instance.StoreBank;
            float fTopZ = fridgeTop - fridgeBank.BankSize.z;
            fTopZ -= PlayAreaConstants.ShToWorld(StoreManager.Preso.Bank_RegionSpacingSh) * 0.5f;
            float x = GameFlowManager.CalculateInstructionPosition(panelSize, mp.Horizontal);
            offset.x = x;
            offset.z = fTopZ - panelSize.z * 0.5f;
            
            return offset;
        }
        return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
    }

    IEnumerator SendCluePowerBounceMessage() {
        // Keeps requesting the bounce for as long as panel 0 is current, spacing requests by the
        // bounce time plus 75 ms.
        while(CurPanelIndex == 0) {
            new MessageBounceCluePower(1);
            yield return new WaitForSeconds(HeartManager.instance.CostHeartBounceTime + .075f);
        }
    }

    /// <summary>
    /// Only registered between the panel 1 and panel 2 reveals.
    /// </summary>
    void _ListActivated(MessageListActivated msg) {
        if(msg.List.name == FreezerWordHintList.NAME) {
            // Advances only from panel 1; the scroll and highlight below run for any activation of
            // the hint list while registered.
            if(mCurPanel == 1) {
                NextPanel(0.25f);
            }

            // Scrolls to the hint notice at index 1 and registers an input override for it with
            // MakeOverride, which _HintApplied later removes.
            FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            FreezerWordHintList hintList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;
            hintList.FirstScrollApplied = true;
            bool didScroll = hintList.ScrollTo<FreezerHintNotice>(1);
            Asserts.Assert(didScroll);
            FreezerHintNotice flier1 = hintList.GetItem<FreezerHintNotice>(1);
            if(flier1 != null) {
                FridgeFreezerInput.MakeOverride(flier1, null);
                StartCoroutine(AttractNotice(flier1));
            }
        }
    }

    IEnumerator AttractNotice(FreezerHintNotice n) {
        // Waits for the notice to be shown and to finish transitioning in; a notice already
        // transitioning out gets no attract flare.
        while(!n.gameObject.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        while(n.transitState == TransitionState.TRANSIT_IN) {
            yield return new WaitForEndOfFrame();
        }
        if(n.transitState != TransitionState.TRANSIT_OUT) {
            n.ContinueAttract = true;
            n.AcquireFlare();
        }
    }

    void _HintApplied(MessageHintApplied msg) {
        // Ignored outside panel 2. Re-scrolls to the same notice as _ListActivated so its override
        // can be removed before advancing.
        if(mCurPanel == 2) {
            FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            FreezerWordHintList hintList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;
            hintList.FirstScrollApplied = true;
            bool didScroll = hintList.ScrollTo<FreezerHintNotice>(1);
            Asserts.Assert(didScroll);
            FreezerHintNotice flier1 = hintList.GetItem<FreezerHintNotice>(1);
            if(flier1 != null) {
                FridgeFreezerInput.RemoveOverride(flier1);
            }
            NextPanel(0);
        }
    }

    void _HintPresentationChangeExam(MessageHintPresentationChangeExam msg) {
        // Every non-null request advances the tutorial, whether or not it was redirected.
        Asserts.Assert(mCurPanel == 3);
        HintChangeRequest req = msg.Req;
        if(req == null) {
            return;
        }

        PhraseWord newWord = PhraseWord.SelectedWord;
        if(newWord == null) {
            Debug.LogError("No selected word!");
            NextPanel(0);
            return;
        }
        // A request to show PROMPT is redirected to the other hints.
        if(req.ToShow == HintType.PROMPT) {
            RequestToUsefulHint(newWord);
        } else {
            // For a step, wrap the new index into range; C# % keeps the sign, so with index 0,
            // direction -1 and 3 hints, (0 - 1) % 3 is -1 and becomes 2.
            if(req.ChangeDirection != 0) {
                int ndx = newWord.Hints.ActiveResultIndex;
                ndx = (ndx + req.ChangeDirection) % newWord.Hints.HintCount;
                if(ndx < 0) {
                    ndx += newWord.Hints.HintCount;
                }
                HintResult r = newWord.Hints.Results[ndx];
                if(r.HType == HintType.PROMPT) {
                    RequestToUsefulHint(newWord);
                }
            }
        }

        NextPanel(0);
    }

    /// <summary>
    /// Requests every non-PROMPT hint whose presentation exists but isn't active; this can issue
    /// several requests, or none if all are already showing.
    /// </summary>
    void RequestToUsefulHint(PhraseWord w) {
        foreach(HintResult r in w.Hints.Results) {
            if(r.HType != HintType.PROMPT && r.Presentation != null && !r.Presentation.isActivePreso) {
                FridgeHintInput.HintListener.RequestTo(r.HType, r.IndexOfType);
            }
        }
    }

}
