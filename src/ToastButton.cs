/*
 * Tapping passes this button's ToastResponse string to the linked YesNoToast.
 */
using UnityEngine;

public class ToastButton : GestureReceiver {
	
	public YesNoToast Toast;
	public string ToastResponse;
	
	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos) {
		Toast.HandlePlayerInput(ToastResponse);
	}
}
