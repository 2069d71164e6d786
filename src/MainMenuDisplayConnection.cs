/*
 * Extends the fridge-freezer display connection so that shutting the display down also brings the
 * phrase input layout back in with a vertical transition.
 */
using UnityEngine;
using static MagnetMaker.Display;
public class MainMenuDisplayConnection : FridgeFreezerDisplayConnection
{
	protected override void Update()
	{
		base.Update();
	}

	protected override void ShutdownDisplay()
	{
		base.ShutdownDisplay();

		MagnetMaker.FridgePhrase.PhraseInput.Layout.TransitionIn(SinkAnimation.MovementMode.VERTICAL);
	}
}
