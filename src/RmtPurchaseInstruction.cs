/*
 * Short-lived tutorial instruction that closes itself CloseDelayTime seconds after it is enabled.
 * It closes sooner when a hint presentation other than BuyCoinsPresentation opens, when the
 * current game ends, or when a real-money purchase is requested.
 */
using UnityEngine;
using System.Collections;

public class RmtPurchaseInstruction : TutorialMessage
{
	public float CloseDelayTime = 1.5f;

	protected override void OnEnable()
	{
		base.OnEnable();
		
		LoadTextures();
		Messenger.Register(typeof(MessageHintPresentationActivated), gameObject);
		Messenger.Register(typeof(MessageEndCurrentGame), gameObject);
		Messenger.Register(typeof(MessageRmtPurchaseRequest), gameObject);
		
		StartCoroutine(DelayedCloseInstruction());
	}
	
	private void _HintPresentationActivated(MessageHintPresentationActivated msg)
	{
		if(msg.Preso.GetType() != typeof(BuyCoinsPresentation))
			Close();
	}
	
    private void _EndCurrentGame(MessageEndCurrentGame msg)
	{
		Close();
    }

	private void _RmtPurchaseRequest(MessageRmtPurchaseRequest msg)
	{
		Close();		
	}
	
	private IEnumerator DelayedCloseInstruction()
	{
		yield return new WaitForSeconds(CloseDelayTime);
		
		Close();
	}
}
