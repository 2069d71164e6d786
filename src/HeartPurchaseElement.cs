using UnityEngine;

/// <summary>
/// Tap area over the hearts on the fridge; a tap opens the heart purchase (no-hearts) offer.
/// </summary>
public class HeartPurchaseElement : ResourcePurchaseElement
{
	void Start()
	{
		FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
	}

	public override void ResizeCollider()
	{
		// The tap area is exactly the hearts area.
		Bounds heartBounds = HeartManager.instance.HeartAreaBounds;
		Collide.size = heartBounds.size;
		Collide.center = heartBounds.center;
	}

	public override void ReceiveTap( int fingerIndex, Vector2 fingerPos )
	{
		if( canShow )
			Show();
	}

	public override bool canShow
	{
		get
		{
			// Any override presentation blocks the offer.
			if( FridgeHintInput.HintListener.OverridePresentation != null )
				return false;

			if( GameStateManager.GameFlow.CurFlow == null )
				return false;

			if( FridgeFreezerInput.HasInstructions )
				return false;

			FridgePhraseLayout layout = MagnetMaker.FridgePhrase.PhraseInput.Layout;
			if( layout.isBusy || layout.OnBoard == false )
				return false;

			PhraseObject activePhrase = PhraseObject.ActivePhrase;
			if( activePhrase == null || activePhrase.IsSolved() )
				return false;

			RootHintPresentation activeHint = FridgeHintInput.HintListener.ActiveHint;
			if( activeHint == null || activeHint.GetType() == typeof(NoHeartsPresentation) )
				return false;

			return true;
		}
	}

	public override bool isShowing
	{
		get
		{
			RootHintPresentation activeHint = FridgeHintInput.HintListener.ActiveHint;
			return activeHint != null && activeHint.GetType() == typeof(NoHeartsPresentation);
		}
	}

	public override void Show()
	{
		HeartManager.instance.DoNoHeartInterrupt();
	}
}
