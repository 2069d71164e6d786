using UnityEngine;
using static MagnetMaker.FridgePhrase;

public class CluePowerPurchaseElement : ResourcePurchaseElement
{
	void Start()
	{
		// Registers for all gesture layers so taps reach ReceiveTap.
		FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
	}
	
	public override void ResizeCollider()
	{
		CluePowerManager cluePower = HeartManager.Clues;
		
		Bounds clueBounds = cluePower.AreaBounds;
		
		// The tap area is exactly the clue counter bounds.
		Collide.size = clueBounds.size;
		Collide.center = clueBounds.center;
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
			// Make sure the override hint isn't occupied
			RootHintPresentation hintOverride = FridgeHintInput.HintListener.OverridePresentation;
			// Unlike the coin element, any override at all blocks this offer.
			if( hintOverride != null )
				return false;
			
			// Make sure the story is playing (it's possible the gesture was cached before account clearing)
			GameFlow gameFlow = GameStateManager.GameFlow.CurFlow;
			if( gameFlow == null )
				return false;	// Possibly ClearAccount just occurred, and resulted in a cached gesture?
			
			// Make sure we're not showing a (general) hint
			if( FridgeFreezerInput.HasInstructions )
				return false;
			
			// We can't show if we don't have persistent hearts
			if( HeartManager.HasPersistentHearts == false )
				return false;
			
			// Make sure we're not busy purchasing or anything
			CluePowerManager cluePower = HeartManager.Clues;
			if( cluePower.isBusy )
				return false;
			
			// Don't show when the Clue counter is not active
			if( cluePower.Showing == false )
				return false;
			
			// We're not allowed to show when a phrase is actively moving, or if we aren't on the board
			FridgePhraseLayout layout = PhraseInput.Layout;
			if( layout.isBusy )
				return false;	// In-progress top cap rolling, or a *currently active* phrase move in the grid
			
			// Banned when not on the board, or relevantly banned when viewing a store selection menu
			if( layout.OnBoard == false )
				return false;
			
			// Don't show when the active phrase has been solved (waiting for the "no we didn't solve it" button to finish)
			PhraseObject activePhrase = PhraseObject.ActivePhrase;
			if( activePhrase == null || activePhrase.IsSolved() )
				return false;	// Weird stuff happens if you click off when you've just solved the clue, better to ban
			
			RootHintPresentation activeHint = FridgeHintInput.HintListener.ActiveHint;
			// Blocked when there is no active hint or the clue power offer is already active.
			if( activeHint == null || activeHint.GetType() == typeof(CluePowerPresentation) )
				return false;
			
			// Success!
			return true;
		}
	}
	
	public override bool isShowing
	{
		get
		{
			RootHintPresentation override_presentation = FridgeHintInput.HintListener.OverridePresentation;
			if( override_presentation != null && override_presentation.GetType() == typeof(CluePowerPresentation) )
				return true;
			
			return false;
		}
	}
	
	public override void Show()
	{
		new MessageBounceCluePower(1);
		HeartManager.instance.DoCluePurchaseInterrupt();
	}
}
