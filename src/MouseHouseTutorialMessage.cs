/*
 * Tutorial message that sets itself up as soon as it starts and keeps the default panel layout.
 */
using UnityEngine;
using System.Collections;

public class MouseHouseTutorialMessage : TutorialMessage {
    /// <summary>
    /// Deactivates its children, runs setup, then ends.
    /// </summary>
    protected override IEnumerator Start() {
        DeactivateAllChildren();
        StartSetup();
        yield break;
    }

    protected override Vector3 CalculateInstructionPanelLocalPos(
        int panelNdx, Transform panel, Vector3 panelSize) {

        return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
    }
}
