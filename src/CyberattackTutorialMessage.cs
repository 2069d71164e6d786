using UnityEngine;
using System.Collections; 

public class CyberattackTutorialMessage : TutorialMessage
{
	protected override IEnumerator Start()
	{
		LoadTextures();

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

	protected override void OnInstructionPanelReveal(int panelNdx)
	{
		if ( panelNdx == 0 ) {
			StartCoroutine(SneezeLoop());
		}
	}

	IEnumerator SneezeLoop()
	{
		yield return new WaitForSeconds(0.333f);
		// First sneeze plays once here and again at the top of the loop with no delay between.
		AudioMixer.Play("Achoo");
		
		// Loops only while the first panel is showing; a panel change ends it.
		while ( CurPanelIndex == 0 ) {
			AudioMixer.Play("Achoo");
			// get next delay
			float nextWait = Random.Range(4.5f, 7f);
			
			// pausing this when the tutorial is gone causes problems,
			// so the extra if -- passing removal of this object usually
			// doesn't cause a panel change -- only if the whole tutorial is gone
			if ( CurPanelIndex == 0 ) {
				// Skipping the wait once the panel changes lets the loop exit at once.
				yield return new WaitForSeconds(nextWait);
			}
		}	
	}
}
