/*
 * Hides all of its children, then starts the setup process, and places its panels exactly as the
 * base tutorial message does.
 */
using UnityEngine;
using System.Collections; 

public class BankIntroTutorialMessage : TutorialMessage
{
	protected override IEnumerator Start()
	{
		DeactivateAllChildren();

		// start the process
		StartSetup();
		yield break;
	}

	protected override Vector3 CalculateInstructionPanelLocalPos(
			int panelNdx, Transform panel, Vector3 panelSize)
	{
		return (base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize));
	}
}
