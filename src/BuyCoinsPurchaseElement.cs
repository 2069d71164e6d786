using UnityEngine;
using static MagnetMaker.FridgePhrase;

public class BuyCoinsPurchaseElement : ResourcePurchaseElement
{
	void Start()
	{
		FridgeFreezerInput.MakeInteractive( this, FridgeFreezerInput.INTERACTIVE_LAYER.ALL_GESTURES );
	}
	
	public override void ResizeCollider()
	{
		// The tap area spans from the right edge of the clue counter to the left edge of the SFX
		// icon. Example: clue centre x 2, width 2 gives right = 3; icon left 7 gives width 4,
		// centre 5.
		CluePowerManager cluePower = HeartManager.Clues;
		
		Bounds clueBounds = cluePower.AreaBounds;
		
		float right = clueBounds.center.x + clueBounds.size.x * 0.5f;
		
        OverlayIcon sfxIcon = null;
        foreach( OverlayIcon icon in FridgeFreezerInput.instance.OverlayIcons )
        {
            if( icon.Name == "SfxIcon" )
            {
                sfxIcon = icon;
            }
        }
        // The collider depends on an overlay icon named "SfxIcon"; if several match, the last one
        // wins.
        Asserts.Assert( sfxIcon != null );
		float left = sfxIcon.WorldLeft;
		
		Collide.size = new Vector3( left - right, clueBounds.size.y, clueBounds.size.z );
		Collide.center = new Vector3( (left + right) * 0.5f, clueBounds.center.y, clueBounds.center.z );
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
			// The shop and power presentations may still be the override; any other override
			// blocks the offer.
			if( hintOverride != null && hintOverride.name != "ShopImage" && hintOverride.name != "PowerPresentation" )
				return false;
			
			// Make sure the story is playing (it's possible the gesture was cached before account clearing)
			GameFlow gameFlow = GameStateManager.GameFlow.CurFlow;
			if( gameFlow == null )
				return false;	// Possibly ClearAccount just occurred, and resulted in a cached gesture?
			
			// Make sure we're not showing a (general) hint
			if( FridgeFreezerInput.HasInstructions )
				return false;
			
			// Make sure we're not busy purchasing or anything
			BankDisplay storeBank = BankManager.instance.StoreBank;
			if( storeBank.isBusy )
				return false;
			
			// Don't show when the Bank is not active
			if( storeBank.isShowing == false )
				return false;
			
			// We're not allowed to show when a phrase is actively moving, or if we aren't on the board
			FridgePhraseLayout layout = PhraseInput.Layout;
			if( layout.isBusy )
				return false;	// In-progress top cap rolling most likely
			
			// Banned while returning to the fridge, or when we're selecting a store without having the fridge on board
			if( layout.OnBoard == false && StoreManager.isViewing == false )
				return false;
			
			// Don't show when the active phrase has been solved (waiting for the "no we didn't solve it" button to finish)
			PhraseObject activePhrase = PhraseObject.ActivePhrase;
			if( activePhrase == null || activePhrase.IsSolved() )
				return false;	// Weird stuff happens if you click off when you've just solved the clue, better to ban
			
			RootHintPresentation activeHint = FridgeHintInput.HintListener.ActiveHint;
			// No active hint, or the coin offer already active, blocks a repeat.
			if( activeHint == null || activeHint.GetType() == typeof(BuyCoinsPresentation) )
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
			if( override_presentation != null && override_presentation.GetType() == typeof(BuyCoinsPresentation) )
				return true;
			
			return false;
		}
	}
	
	public override void Show()
	{
		new MessageBounceCoins();
		
		// Check for a delayed store purchase on the current store
		DelayedPurchaseRequest.PurchaseType delayedPurchaseType = DelayedPurchaseRequest.PurchaseType.NONE;
		// When opened from a store view, the purchase is marked as a delayed store purchase.
		if( StoreManager.isViewing )
			delayedPurchaseType = DelayedPurchaseRequest.PurchaseType.STORE;
		
		HeartManager.instance.DoBuyCoinsInterrupt( delayedPurchaseType, -1 );
	}
}
