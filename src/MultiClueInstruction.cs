/*
 * Tutorial message that keeps the default panel layout and also has a helper that places a panel
 * above the active prompt.
 */
using UnityEngine;

public class MultiClueInstruction : TutorialMessage {

    protected override Vector3 CalculateInstructionPanelLocalPos(
        int panelNdx, Transform panel, Vector3 panelSize) {

        return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
    }

    /// <summary>
    /// z sits half the panel depth past the prompt box top plus ShToWorld(2); x puts the panel's
    /// left edge on HintLowerRect.xMin.
    /// </summary>
    Vector3 CalculatePos(Transform panel, Vector3 panelSize) {
        PromptPresentation prez = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
        float top = prez.Prompt.BoxTop;
        top += PlayAreaConstants.ShToWorld(2);
        float z = top + panelSize.z * .5f;

        Rect playableArea = FridgeHintInput.HintLowerRect;
        float lx = playableArea.xMin + panelSize.x * .5f;

        return new Vector3(lx, MagnetMaker.Tutorial.InstructionHeight, z);
    }

}
