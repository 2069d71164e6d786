/*
 * Keeps a display shared by a Freezer list and a Fridge presentation open or shuts it down. The
 * activation callbacks set the state to ACTIVE. Each frame, once one view is inactive while the
 * other is still active, it either restores that other view and shuts down, or waits in PENDING
 * and shuts down after one second. Shutdown resets the timer and, when AutoDisableOnDeactivate is
 * set, removes the Freezer's availability from the current order.
 */
using UnityEngine;

public class FridgeFreezerDisplayConnection : MonoBehaviour {
	public FreezerScrollableList Freezer;
	public RootHintPresentation Fridge;
	public bool AutoDisableOnDeactivate = true;

	public enum DisplayState{
		ACTIVE,
		PENDING,
		INACTIVE,
	}
	protected DisplayState mDisplayState;
	protected float mPendingElapsed;

	/// <summary>
	/// Checks for deactivation. Returns true if the display
	/// needs updating.
	/// </summary>
	/// <value><c>true</c> if check for deactivation; otherwise, <c>false</c>.</value>
	public bool CheckForDeactivation{
		get{
			return mDisplayState != DisplayState.INACTIVE;
		}
	}

	protected void Start(){
		mDisplayState = DisplayState.INACTIVE;
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// This runs in both ACTIVE and PENDING, so while pending the restore check is retried
		// every frame. When both views are active, nothing changes.
		if (CheckForDeactivation){
			bool a = Freezer.isActive;
			bool b = Fridge.isActivePreso;
			if (!a){
				//Fridge
				if (b){
					AttemptFridgeDeactivate();
				}
				else {ShutdownDisplay();}
			}
			else if (!b){
				//Freezer
				if (a){AttemptFreezerDeactivate();}
				else {ShutdownDisplay();}
			}
		}
		if (mDisplayState == DisplayState.PENDING){
			mPendingElapsed += Time.deltaTime;
			// The timer counts seconds through Time.deltaTime, so at 60 fps about 60 pending
			// frames pass before shutdown.
			if (mPendingElapsed >= 1){
				ShutdownDisplay();
			}
		}
	}
	
	public virtual void OnFreezerActivated(){
		ReadyDisplay();
	}
	
	protected void AttemptFreezerDeactivate(){
		if (ShouldRestoreFreezer()){RestoreFreezer();}
		else {mDisplayState = DisplayState.PENDING;}
	}
	/// <summary>
	/// Restoring needs a current order that is not busy, no store view and an empty operation
	/// queue; otherwise the caller goes to PENDING.
	/// </summary>
	protected virtual bool ShouldRestoreFreezer(){
		FreezerOrder order = FreezerInputHandler.CurOrder;
		if (order == null){
			return false;
		}
		if (order.isBusy){return false;}
		if (StoreManager.isViewing){return false;}
		return FreezerInputHandler.instance.IsOperationQueueEmpty();
	}
	protected void RestoreFreezer(){
		if (StoreManager.isViewing){
			FreezerInputHandler.OrderClear();
			StoreManager.PerformStoreTransition();
		}
		else {FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);}
		ShutdownDisplay();
	}
	
	public virtual void OnFridgeActivated(){
		ReadyDisplay();
	}
	
	protected void AttemptFridgeDeactivate(){
		if (ShouldRestoreFridge()){RestoreFridge();}
		else {mDisplayState = DisplayState.PENDING;}
	}
	protected virtual bool ShouldRestoreFridge(){
		FridgeHintListener listener = FridgeHintInput.HintListener;
		if (listener.isBusy){return false;}
		return listener.IsOperationQueueEmpty();
	}
	protected virtual void RestoreFridge(){
		if (StoreManager.isViewing){
			FreezerInputHandler.OrderClear();
			StoreManager.PerformStoreTransition();
			// Shuts the display down before returning early.
			ShutdownDisplay();
			return;
		}
		else {
			PhraseWord word = PhraseWord.SelectedWord;
			// With no selected word the method returns without calling ShutdownDisplay, so
			// mDisplayState keeps its previous value.
			if (word == null){
				return;
			}
			// Only the first non-null, non-PROMPT hint is requested; if none qualifies, the
			// display still shuts down.
			foreach (HintResult hint in word.Hints.Results){
				if ((hint != null)&&(hint.HType != HintType.PROMPT)){
					FridgeHintListener listener = FridgeHintInput.HintListener;
					listener.RequestTo(hint.HType, hint.IndexOfType);
					break;
				}
			}
		}
		ShutdownDisplay();
	}
	
	
	protected virtual void ReadyDisplay(){
		mDisplayState = DisplayState.ACTIVE;
		mPendingElapsed = 0f;
	}
	protected virtual void ShutdownDisplay(){
		mDisplayState = DisplayState.INACTIVE;
		mPendingElapsed = 0f;
		if (AutoDisableOnDeactivate){
			DisableFreezerList();
		}
	}
	
	protected void DisableFreezerList(){
		if (FreezerInputHandler.CurOrder != null){
			FreezerInputHandler.CurOrder.RemoveAvailability(Freezer.name);
		}
	}
}
