/*
 * Tutorial message that keeps the cost hearts bouncing while its panels are shown, and places its
 * panels using the base layout.
 */
using UnityEngine;
using System.Collections;

public class ClueCostInstruction : TutorialMessage
{
	/// <summary>
	/// Each call starts a new heart-bounce loop, which never ends on its own.
	/// </summary>
	protected override Vector3 CalculateInstructionPanelLocalPos(
		int panelNdx, Transform panel, Vector3 panelSize)
	{
		// fire off the heart bouncing
		StartCoroutine(SendHeartBounceMessage());

        return (base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize));
	}

	Vector3 CalculatePos(Transform panel, Vector3 panelSize)
	{
        var pres = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
        float boxTop;
        // If the clue is not shown as a PromptPresentation, a warning is logged and -2 is used as
        // the box top.
        if (pres != null) {
            boxTop = pres.Prompt.BoxTop;
        }
        else {
            Debug.LogWarning("No prompt!");
            boxTop = -2;
        }

		// The panel centre sits half its depth above the target, so its bottom edge lines up with
		// a point 2 units above the box top. Its left edge lines up with the hint area's left
		// edge.
		float targetZ = boxTop + PlayAreaConstants.ShToWorld(2f);

		// align bottom with target
		float posZ = targetZ + panelSize.z * 0.5f;
		Rect hintBounds = FridgeHintInput.HintLowerRect;
		float posX = hintBounds.xMin + panelSize.x * 0.5f;

		return (new Vector3(
			posX,
			MagnetMaker.Tutorial.InstructionHeight,
			posZ
			));
	}

	IEnumerator SendHeartBounceMessage()
	{
		while (true)
		{
			new MessageBounceCostHearts();

			// Each wait is the bounce time plus 0.075 s, so one bounce ends before the next
			// message is sent.
			yield return new WaitForSeconds(HeartManager.instance.CostHeartBounceTime + 0.075f);
		}
	}
}
