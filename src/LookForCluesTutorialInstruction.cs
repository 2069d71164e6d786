/*
 * Runs a tutorial step that opens the freezer's word hint list, scrolls to its hint notices and
 * flares them, and moves on when any hint is applied. Message registration, the clue-power bounce
 * and the opening of the list all start when panel 0 is revealed, and the notice overrides follow
 * once the list activates. ClearOverrides undoes the overrides and stops every coroutine. It runs
 * from CloseOutPanel and OnDisable, and OnDisable also unregisters both messages.
 */
using UnityEngine;
using System.Collections;

public class LookForCluesTutorialInstruction : TutorialMessage {

    protected override void OnInstructionPanelReveal(int panelNdx) {

        if(panelNdx == 0) {
            Messenger.Register(typeof(MessageHintApplied), gameObject);
            Messenger.Register(typeof(MessageListActivated), gameObject);
            StartCoroutine(SendCluePowerBounceMessage());
            FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        }
    }

    protected override Vector3 CalculateInstructionPanelLocalPos(
        int panelNdx, Transform panel, Vector3 panelSize) {

        return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
    }

    IEnumerator SendCluePowerBounceMessage() {
        // Repeats the bounce request while panel 0 is current, spacing requests by the bounce time
        // plus 75 ms.
        while(CurPanelIndex == 0) {
            new MessageBounceCluePower(1);
            yield return new WaitForSeconds(HeartManager.instance.CostHeartBounceTime + .075f);
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        ClearOverrides();
        Messenger.Unregister(typeof(MessageHintApplied), gameObject);
        Messenger.Unregister(typeof(MessageListActivated), gameObject);
    }

    public override void CloseOutPanel(Transform panel) {
        base.CloseOutPanel(panel);
        ClearOverrides();
    }

    void ClearOverrides() {
        if(FreezerInputHandler.instance == null) {
            return;
        }

        FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        if(order == null) {
            return;
        }
        FreezerWordHintList hintList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;

        // Also stops the bounce and attract coroutines started by this component.
        StopAllCoroutines();
        // Walks the notices from index 1 upward and stops at the first index with no notice.
        int ndx = 1;
        while(true) {
            FreezerHintNotice flier = hintList.GetItem<FreezerHintNotice>(ndx);
            if(flier != null) {
                FridgeFreezerInput.RemoveOverride(flier);
            } else {
                break;
            }
            ndx++;
        }
    }

    void _ListActivated(MessageListActivated msg) {
        if(msg.List.name == FreezerWordHintList.NAME) {
            FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
            FreezerWordHintList hintList = order.GetList(FreezerWordHintList.NAME) as FreezerWordHintList;
            hintList.FirstScrollApplied = true;

            // With two or fewer notices the list scrolls to the one at index 1; with more, it
            // centres between indices 1 and 2, e.g. positions 3 and 5 give a scroll of -4.
            int fliers = 0;
            foreach(FreezerScrollItem fsi in hintList.Items) {
                FreezerHintNotice n = fsi as FreezerHintNotice;
                if(n != null) {
                    fliers++;
                }
            }
            if(fliers <= 2) {
                bool didScroll = hintList.ScrollTo<FreezerHintNotice>(1);
                Asserts.Assert(didScroll);
            } else {
                float distFlier1 = hintList.PositionOf<FreezerHintNotice>(1);
                float distFlier2 = hintList.PositionOf<FreezerHintNotice>(2);
                float display = (distFlier1 + distFlier2) * -0.5f;
                hintList.ScrollTo(display);
            }

            // Every notice from index 1 up to the first gap gets an override and an attract
            // coroutine; ClearOverrides removes them.
            int ndx = 1;
            while(true) {
                FreezerHintNotice flier = hintList.GetItem<FreezerHintNotice>(ndx);
                if(flier != null) {
                    FridgeFreezerInput.MakeOverride(flier, null);
                    StartCoroutine(AttractNotice(flier));
                } else {
                    break;
                }
                ndx++;
            }
        }
    }
    IEnumerator AttractNotice(FreezerHintNotice n) {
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

    /// <summary>
    /// Any applied hint advances straight away; there is no panel check.
    /// </summary>
    void _HintApplied(MessageHintApplied msg) {
        NextPanel(0f);
    }

}
