/*
 * Scripted trailer tutorial whose behavior depends on which panel is revealed. Panel 1 adds 99
 * clue power, and panel 2 disables defeat and is pinned at a fixed position. Any panel other than
 * 1, 2 or 3 stops list bouncing and overrides, and from panel 6 onward defeat is enabled again.
 * DoBounceList runs a timed sequence: it restores the zoom, switches the freezer to the gameplay
 * order, advances the panel, and bounces the eligible words until a correct guess clears
 * mBouncing. Every guess updates guessedCorrect, but only the first correct guess after StartSetup
 * closes the current panel.
 */
using UnityEngine;
using System.Collections;

public class TrailerInstruction : TutorialMessage
{
	public TrailerFlow TrailerParent;
	
	protected bool mBouncing = false;
	
	protected bool mGuessed = false;
	public bool guessedCorrect = false;
	
	public Texture2D CannedImage;
	
	protected override void StartSetup()
	{
		mGuessed = false;
		base.StartSetup();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	protected override void OnInstructionPanelReveal(int panelNdx)
	{
		if(panelNdx == 1)
		{
			HeartManager.Clues.AddPower(99);
		}
		else if(panelNdx == 2)
		{
			HeartManager.instance.DisableDefeat = true;
			StartCoroutine(ShowClue());
		}
		else if(panelNdx == 3)
		{
		}
		else
		{
			// In this branch panelNdx is 0 or above 3, so the list is made normal and bouncing is
			// stopped only from panel 4 on.
			if(panelNdx >= 2 && mBouncing == true)
			{
				MakeListNormal();
				mBouncing = false;
			}
			if(panelNdx >= 6)
			{
				HeartManager.instance.DisableDefeat = false;
			}
		}
	}

	public override int GetNextPanelIndex()
	{
		// Clears the trailer flow's flares whenever the next index is requested, then returns the
		// following panel.
		TrailerParent.ClearFlares();

		return mCurPanel + 1;
	}
	
	protected override Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
	{
		if(panelNdx == 2)
		{
			// Panel 2 uses a fixed local position instead of a computed placement.
			return new Vector3(0.88f, 0.4f, 0.47f);
		}
		return base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize);
	}
	
	/// <summary>
	/// Places the panel above the prompt's first lead line: the line's z, plus ShToWorld(2.0f),
	/// plus the ascender height, plus half the panel depth. The x value puts the panel's left edge
	/// at the hint area's left edge.
	/// </summary>
	private Vector3 CalculatePhrasePos(Transform panel, Vector3 panelSize)
	{
		PromptPresentation preso = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		
		//	Position the bottom of the prompt bounds...
		float topOfThingsZ = preso.Prompt.LeadLines[0].Text.transform.localPosition.z;
		
		//	as well as the font height above that.
		topOfThingsZ += PlayAreaConstants.ShToWorld(2.0f) + preso.Prompt.LeadLines[0].AscenderHeight;
		
		//	Add in half the panel size.
		float z = topOfThingsZ + (panelSize.z * 0.5f);

		Rect r = FridgeHintInput.HintLowerRect;
		float x = r.xMin + (panelSize.x * 0.5f);
		
		//	Bottom line of the prompt is the top of the panel.
		return new Vector3(x, MagnetMaker.Tutorial.InstructionHeight, z);
	}
	
	private Vector3 CalculateListPos(Transform panel, Vector3 panelSize)
	{
		PromptPresentation preso = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;

		//	Position the bottom of the prompt bounds...
		float topOfThingsZ = preso.Prompt.LeadLines[0].Text.transform.localPosition.z;
		
		//	as well as the font height above that.
		topOfThingsZ += PlayAreaConstants.ShToWorld(2.0f) + preso.Prompt.LeadLines[0].AscenderHeight;
		
		//	Add in half the panel size.
		float z = topOfThingsZ + (panelSize.z * 0.5f);
		
		float da = PlayAreaConstants.FreezerSize.Right;
		// The centre sits 0.65 panel widths past the freezer's right side, so the panel's left
		// edge is 0.15 widths clear of it.
		float x = da + (panelSize.x * 0.65f);
		
		//	Bottom line of the prompt is the top of the panel.
		return new Vector3(x, MagnetMaker.Tutorial.InstructionHeight, z);
	}
	
	private Vector3 CalculateHeartPos(Transform panel, Vector3 panelSize)
	{
		float topOfThingsZ = FridgeHintInput.Icons.IconTop;
		// The panel's centre sits half a panel depth below IconTop, so the panel's top edge lines
		// up with the icons' top.
		float z = topOfThingsZ - (panelSize.z * 0.5f);
		
		Rect r = FridgeHintInput.HintLowerRect;
		float x = r.xMin + (panelSize.x * 0.5f);
		
		//	Bottom line of the prompt is the top of the panel.
		return new Vector3(x, MagnetMaker.Tutorial.InstructionHeight, z);
	}
	
	private IEnumerator ShowClue()
	{
		yield return new WaitForSeconds( 0.75f);
	}
	
	public void DoBounceList(float delayTime)
	{
		Messenger.Register(typeof(MessagePlayerGuess), gameObject);
		mBouncing = true;
		StartCoroutine(BounceList(delayTime));
	}
	
	private IEnumerator BounceList(float delayTime)
	{
		// The steps run in order: delay, restore zoom, switch the order, advance the panel, and
		// only then start bouncing.
		yield return new WaitForSeconds( delayTime );

		TrailerParent.Zooms.ReturnZoom();
		yield return new WaitForSeconds( 0.75f);

		// The order is switched before it is fetched below, so the bounced items come from the
		// gameplay order's list.
		FreezerInputHandler.CurOrderName = "GameplayOrders";

		yield return new WaitForSeconds( 0.5f);

		NextPanel();

		float waveDelay = MagnetMaker.FridgeHint.WordBounceDelay;
		FreezerOrder order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		
		yield return new WaitForSeconds( waveDelay );
		
		while(mBouncing == true)
		{
			//Bounce The Freezer List
			var items = order.GetList( FreezerEligibleWordList.NAME ).Items;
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
	
	private IEnumerator MakeListOverride()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var items = order.GetList( FreezerEligibleWordList.NAME ).Items;
		// Waits frame by frame for a non-empty item array, then for its first item to be active in
		// the hierarchy. It then gives every eligible word an override that uses the word's own
		// text; MakeListNormal removes these overrides again.
		while(items == null || items.Length == 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		while(items[0].ItemTx.gameObject.activeInHierarchy == false)
		{
			yield return new WaitForEndOfFrame();
		}
		
		foreach (var item in items)
		{
			MonoBehaviour mb = item as MonoBehaviour;
			if(mb)
			{
				var word = mb.GetComponent<FreezerEligibleWord>();
				if(word)
				{
					FridgeFreezerInput.MakeOverride(word, word.text);
				}
			}
		}
	}
	
	private void MakeListNormal()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var items = order.GetList( FreezerEligibleWordList.NAME ).Items;
		foreach (var item in items)
		{
			MonoBehaviour mb = item as MonoBehaviour;
			if(mb)
			{
				var word = mb.GetComponent<FreezerEligibleWord>();
				if(word)
				{
					FridgeFreezerInput.RemoveOverride(word);
				}
			}
		}
	}
	
	private void _PlayerGuess(MessagePlayerGuess msg)
	{
		guessedCorrect = msg.Correct;
		// mGuessed is reset in StartSetup, so only the first correct guess stops bouncing and
		// closes; later guesses just update guessedCorrect.
		if(msg.Correct == true && mGuessed == false)
		{
			mGuessed = true;

			mBouncing = false;

			CloseCurrent();
		}
	}
}
