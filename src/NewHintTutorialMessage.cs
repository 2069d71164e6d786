/*
 * Tutorial message that shows one textured panel while bouncing the freezer hint notices of a
 * single hint type, and moves to the next panel once the situation it describes has passed. Start
 * registers for freezer pick, freezer swipe and word-selection messages, starts the bounce
 * coroutine and sets up the panel. Each of those messages, and the checks in Update, go through
 * CloseOut. CloseOut clears the shared mBouncing flag, which ends the bounce loop, and then
 * advances the panel.
 */
using UnityEngine;
using System.Collections;

public class NewHintTutorialMessage : TutorialMessage
{
	public PhraseWord TargetWord;
	public HintType HType;
	
	//	Hints (except Fridge) don't have spring magnets, so the hint
	//	notice must be bounced instead.
	public FreezerHintNotice HintNotice;
	public Texture2D MessageTex;
	
	protected bool mBouncing = false;
	
	protected override IEnumerator Start()
	{
		LoadTextures();
		Messenger.Register(typeof(MessageFreezerItemPicked), gameObject);
		Messenger.Register(typeof(MessageFreezerSwiped), gameObject);
		Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
		
		mBouncing = true;
		StartCoroutine(BounceList());
		
		DeactivateAllChildren();
		
		StartSetup();
		yield break;
	}
	
	private void Update()
	{
		// Checks run only while bouncing, and CloseOut clears the flag, so later frames skip them.
		// A close is triggered when the selected word changes, when there is no target word, or
		// when the target word already has a true result for this hint type.
		if(mBouncing == true)
		{
			if(TargetWord != PhraseWord.SelectedWord)
			{
				CloseOut();
			}
			if(TargetWord == null)
			{
				CloseOut();
			}
			if(TargetWord != null && TargetWord.Hints.GetExistingTrueResult(HType, 0) != null)
			{
				CloseOut();
			}
		}
	}
	
	private void _FreezerItemPicked(MessageFreezerItemPicked msg)
	{
		CloseOut();
	}
	
	private void _FreezerSwiped(MessageFreezerSwiped msg)
	{
		CloseOut();
	}
	
	private void _PhraseWordSelected(MessagePhraseWordSelected msg)
	{
		CloseOut();
	}
	
	private void CloseOut()
	{
		//	We've got one look at all the possible words,
		//	so close up shop.
		mBouncing = false;
		NextPanel();
	}

	protected override Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
	{
		return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
	}
	
	private IEnumerator BounceList()
	{
		float waveDelay = MagnetMaker.FridgeHint.WordBounceDelay;
		yield return new WaitForSeconds( waveDelay );
		// Each pass bounces the notices of the matching hint type 0.1 seconds apart, skipping any
		// whose sink animation is busy. It then waits the bounce time plus the wave delay, and
		// repeats until CloseOut clears mBouncing.
		while(mBouncing == true)
		{
			//Bounce The Freezer List
			var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
			var items = order.GetList(FreezerWordHintList.NAME).Items;
			foreach (var item in items)
			{
				MonoBehaviour mb = item as MonoBehaviour;
				if(mb)
				{
					var n = mb.GetComponent<FreezerHintNotice>();
					if(n && !n.SinkAnim.IsBusy && n.HType == HType)
					{
						n.BounceMagnet();
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			
			yield return new WaitForSeconds( MagnetMaker.FridgeHint.FridgeHintBounceTime + waveDelay );
		}
	}
	
	/// <summary>
	/// After a 0.5 second wait, this punches the notice's scale by 15% every 1.5 seconds. The loop
	/// has no exit of its own.
	/// </summary>
	private IEnumerator BounceHintNotice()
	{
		if(HintNotice == null)
			yield break;
		
		float waveDelay = 1.5f;
		yield return new WaitForSeconds( waveDelay / 3.0f );
		while(true)
		{
			Vector3 scale = HintNotice.transform.localScale;
			
			iTween.PunchScale(HintNotice.gameObject, iTween.Hash(
				"amount", scale * 0.15f,
				"time", MagnetMaker.FridgeHint.FridgeHintBounceTime));
			
			yield return new WaitForSeconds( waveDelay );
		}
	}
	
	protected override Transform PreparePanelMessage(MessagePanel panel)
	{
		var panelTx = GetPanelTx();
		
		//Resize, trim padding so it fits more optimally
		int w = MessageTex.width;
		int h = MessageTex.height;
		// The longer texture side maps to InstrSize and the shorter side keeps the aspect ratio. A
		// 200x100 texture gives wPerH 2, so x = InstrSize and z = InstrSize/2; y takes the larger
		// of the two.
		float wPerH = (float)w / (float)h;
		
		float biggerSize = GameFlowManager.InstrSize;
		float shrinkageW = biggerSize * Mathf.Min(wPerH, 1.0f);
		float shrinkageH = biggerSize / Mathf.Max(wPerH, 1.0f);
		
		float maxOfBoth = Mathf.Max(shrinkageW, shrinkageH);
		panelTx.localScale = new Vector3(shrinkageW, maxOfBoth, shrinkageH);
		
		// Records the computed scale in both of the inherited fields mPanelScale and mPanelSize.
		mPanelScale = panelTx.localScale;
		mPanelSize = mPanelScale;
		
		mMaterial.mainTexture = MessageTex;
		
		return panelTx;
	}
}
