/*
 * Next button for a tutorial panel. Setup binds it to a TutorialMessage and, after a delay, makes
 * it tappable. A tap then either advances or closes the current panel, depending on GoToNext.
 */
using UnityEngine;
using System.Collections;

public class InstructionNextHandler : InstructionButton{
    
    /// <summary>
    /// Cleared by FourthTutorialInstruction so that a tap closes the current panel instead of
    /// advancing.
    /// </summary>
    public bool GoToNext = true;

    TutorialMessage TutMessage;
    public float NextDelay;
    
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

        // With no bound message a tap only plays the click sound.
        if(!GoToNext) {
            if(TutMessage != null) {
                TutMessage.CloseCurrent();
            }
            return;
        }

        if(TutMessage != null) {
            TutMessage.NextPanel(NextDelay);
        }
    }

    IEnumerator MakeInteractive(float delay, bool doOverride) {
        yield return new WaitForSeconds(delay);
        // doOverride selects an input override; otherwise the button joins the tap-gesture layer.
        if(doOverride) {
            FridgeFreezerInput.MakeOverride(this, null);
        } else {
            FridgeFreezerInput.MakeInteractive(this, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
        }
    }
}
