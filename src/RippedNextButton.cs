/*
 * A next-button on the ripped paper that, when tapped, broadcasts a message carrying its
 * configured ButtonMessage string.
 */
using UnityEngine;

public class MessageRippedPaperNext : Message {
	public string MessageString;
	
	/// <summary>
	/// The constructor sends the message itself, so creating an instance is enough to dispatch it.
	/// </summary>
	public MessageRippedPaperNext(string messageStr) : base(false) {
		this.MessageString = messageStr;
		this.Send();
	}
}

public class RippedNextButton : RippedPaperSubButton {
	public string ButtonMessage;
	
	protected override void OnButtonTapped() {
		new MessageRippedPaperNext(this.ButtonMessage);
	}
}
