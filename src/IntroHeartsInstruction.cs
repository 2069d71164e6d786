/*
 * Places the first panel of the heart introduction beside the hearts; other panels use the default
 * layout.
 */
using UnityEngine;

public class IntroHeartsInstruction : TutorialMessage {
    protected override Vector3 CalculateInstructionPanelLocalPos(
        int panelNdx, Transform panel, Vector3 panelSize) {
        if (panelNdx == 0) {
            MessagePanel mp = Panels[panelNdx];
            Vector3 offset = new Vector3(0, GameStateManager.GameFlow.InstructionPanelDepth, 0);
            float x = HeartManager.instance.HeartLeftLine;
            float z = GameFlowManager.CalculateInstructionPosition(panelSize, mp.Vertical);
            offset.z = z;
            // Shifting by half the width puts the panel's left edge on HeartLeftLine; a line at -3
            // and a width of 4 centre it at -1.
            offset.x = x + panelSize.x * 0.5f;
            return offset;
        }
        return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
    }
}
