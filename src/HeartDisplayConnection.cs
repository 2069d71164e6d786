using UnityEngine;

/// <summary>
/// Alternates between asking for the fridge no-hearts offer and the freezer list, at most one step
/// per player input.
/// </summary>
public class HeartDisplayConnection : FridgeFreezerDisplayConnection
{
	private bool mCheckForFridge;
	private bool mCheckForFreezer;
	private bool mDoChecks = true;

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		
		// Handle the "should/shouldn't activate
		if(mCheckForFridge)
		{
			// Checked every frame rather than once, so the request fires as soon as the restore
			// condition becomes true.
			if(ShouldRestoreFridge())
			{
				RequestFridgeActivate();
			}
		}
		else if( mCheckForFreezer )
		{
			if( ShouldRestoreFreezer() )
			{
				RequestFreezerActivate();	
			}
		}
	}

	public override void OnFreezerActivated()
	{
		base.OnFreezerActivated();
		
		// Each activation clears its own check and arms the other only if checks are still
		// allowed; after one hop mDoChecks is false, so fridge and freezer cannot keep reopening
		// each other.
		mCheckForFreezer = false;
		
		// Check for fridge
		if( mDoChecks )
			mCheckForFridge = true;
		
		// Don't do any more checks until the player has given input once
		mDoChecks = false;
	}
	
	private void RequestFridgeActivate()
	{
		FridgeHintInput.HintListener.RequestTo( StoreManager.NoHeartPreso, SinkDir.SINK_RANDOM );
	}

	public override void OnFridgeActivated()
	{
		base.OnFridgeActivated();
		
		mCheckForFridge = false;
		
		// Check for freezer
		if( mDoChecks )
			mCheckForFreezer = true;
		
		// Don't do any more checks until the player has given input once
		mDoChecks = false;
	}
	
	private void RequestFreezerActivate()
	{
		// Availability is added before ordering the list, which the order call needs to find it.
		FreezerInputHandler.CurOrder.AddAvailability(FreezerHeartInterruptList.NAME);
		FreezerInputHandler.OrderTo(FreezerHeartInterruptList.NAME);
	}
	
	protected override void ShutdownDisplay()
	{
		mDisplayState = DisplayState.INACTIVE;
		mPendingElapsed = 0f;
		// Re-arms the alternating checks for the next activation.
		mDoChecks = true;
		
		// The freezer list is only disabled when hearts are persistent and auto-disable is set.
		if( AutoDisableOnDeactivate && HeartManager.HasPersistentHearts )
        	DisableFreezerList();
	}
}
