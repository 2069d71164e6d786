/*
 * OK button for a tutorial message. After Setup and a delay it becomes tappable, and a tap plays
 * the click sound and calls Close on the bound message rather than advancing a panel.
 */
using UnityEngine;
using System.Collections;

public class InstructionOkHandler : InstructionButton{

    TutorialMessage TutMessage;

    /// <summary>
    /// Activation is immediate, but interactivity waits InstructionButtonDelay in a coroutine on
    /// this object.
    /// </summary>
    public void Setup(TutorialMessage tut, bool doOverride) {
        ActivateButton();
        TutMessage = tut;
        StartCoroutine(MakeInteractive(MagnetMaker.Tutorial.InstructionButtonDelay, doOverride));
    }

    void OnDisable() {
        iTween.Stop(gameObject);
        FridgeFreezerInput.RemoveOverride(this);
    }
    protected override void OnDestroy() {
        FridgeFreezerInput.RemoveOverride(this);
        base.OnDestroy();
    }

    public override void ReceiveTap(int fingerIndex, Vector2 fingerPos) {
        AudioMixer.Play("ButtonClick");

        if(TutMessage != null) {
            TutMessage.Close();
        }
    }

    IEnumerator MakeInteractive(float delay, bool doOverride) {
        yield return new WaitForSeconds(delay);
        if(doOverride) {
            FridgeFreezerInput.MakeOverride(this, null);
        } else {
            FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        }
    }
}
