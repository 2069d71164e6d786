/*
 * Tutorial instruction that teaches the player to scroll the freezer's eligible-word list. On
 * enable it starts a watcher that waits WaitOnWrongListCloseTime and then closes the instruction
 * once that list is no longer active. When the panel is revealed, it bounces the list's words,
 * tracks how far the player has scrolled, and listens for guesses. Dragging at least ThirdParent's
 * ListDragDistance, or making a correct guess, clears mBouncing and closes.
 */
using UnityEngine;
using System.Collections;

public class ScrollListTutorialInstruction : TutorialMessage
{
	public ThirdFlow ThirdParent;
	
	protected bool mBouncing = false;
	public float WaitOnWrongListCloseTime = 2.5f;
	
	//	-------------------------------------------------------------------------
	
	protected override void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(WaitForWrongList());
	}
	
	protected override void OnInstructionPanelReveal(int panelNdx)
	{
		mBouncing = true;
		StartCoroutine(BounceList());
		StartCoroutine(MonitorList());
		Messenger.Register(typeof(MessagePlayerGuess), gameObject);
	}

	private void _PlayerGuess(MessagePlayerGuess msg)
	{
		if(msg.Correct == true)
		{
			mBouncing = false;
			Close();
		}
	}
	
	private IEnumerator MonitorList()
	{
		//Input Handler
		var inputHandler = FreezerInputHandler.instance;
		
		//Order
		var order = inputHandler.GetOrder("GameplayOrders");
		// If either lookup fails, an error is logged and monitoring ends, so the scroll-distance
		// close is never reached.
		if(order == null)
		{
			Debug.LogError("No GameplayOrders");
			yield break;
		}
		//List
		var list = order.GetList( FreezerEligibleWordList.NAME );
		if(list == null)
		{
			Debug.LogError("No FreezerEligibleWordList");
			yield break;
		}

		// Polls once per frame until the player's scroll distance reaches the threshold.
		while(list.PlayerScrollDistance < ThirdParent.ListDragDistance)
		{
			yield return new WaitForEndOfFrame();
		}

		mBouncing = false;
		
		Close();
	}
	
	private IEnumerator BounceList()
	{
		float waveDelay = MagnetMaker.FridgeHint.WordBounceDelay;
		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		
		yield return new WaitForSeconds( waveDelay );
		
		while(mBouncing == true)
		{
			//Bounce The Freezer List
			var items = order.GetList( FreezerEligibleWordList.NAME ).Items;
			// Words are bounced one at a time, 0.1 seconds apart. The pass then waits the bounce
			// time plus the wave delay and repeats while mBouncing holds.
			foreach (var item in items)
			{
				MonoBehaviour mb = item as MonoBehaviour;
				if(mb)
				{
					var word = mb.GetComponent<FreezerEligibleWord>();
					if(word)
					{
						word.BounceMagnet();
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			
			yield return new WaitForSeconds( MagnetMaker.FridgeHint.FridgeHintBounceTime + waveDelay );
		}
	}
	
	private IEnumerator WaitForWrongList()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		if(order == null)
		{
			yield break;
		}
		//List
		var list = order.GetList( FreezerEligibleWordList.NAME );
		if(list == null)
		{
			yield break;
		}
		
		// The grace period comes first, so the list's active state is checked only after
		// WaitOnWrongListCloseTime has passed.
		yield return new WaitForSeconds(WaitOnWrongListCloseTime);
		
		while(list.isActive)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Close();
	}
}
