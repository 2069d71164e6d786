/*
 * Shows or hides the store bank by the active hint: with no hint or a prompt it transits the bank
 * in unless the story has been continued, and with any other hint it transits it out.
 */
using UnityEngine;

public class BankDisplayWatcher : MonoBehaviour {
	FridgeHintListener mListener;
	BankDisplay mDisplay;
	float mExistElapsed;
	bool mStoryStarted;

	void Start() {
		mListener = FridgeHintInput.HintListener;
		mDisplay = BankManager.instance.StoreBank;
		mExistElapsed = 0f;
		Messenger.Register(typeof(MessageContinueStoryPressed), gameObject);
	}

	void Update() {
		mExistElapsed += Time.deltaTime;
		// Waits a second after start and does nothing while the display is busy.
		if (mExistElapsed < 1f) {
			return;
		}
		if (!mDisplay.isBusy) {
			HintType ht = mListener.ActiveHintType;
			if (ht == HintType.NONE || ht == HintType.PROMPT) {
				if (!mDisplay.isShowing && !mStoryStarted) {
					BankManager.instance.TransitInStoreBank();
				}
			} else {
				if (mDisplay.isShowing) {
					BankManager.instance.TransitOutStoreBank();
				}
			}
		}
	}	
	
	void _ContinueStoryPressed(MessageContinueStoryPressed msg) {
		mStoryStarted = true;
	}
}
