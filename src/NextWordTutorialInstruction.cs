/*
 * Tutorial step that points the player at the next unsolved word of the active phrase. Start goes
 * ahead only when a word is selected and it is the phrase's first word. In that case it finds the
 * first unsolved word other than the selected one, sets up the panel and puts an orbiting flare
 * around that word; otherwise it closes at once. Panel placement repeats that search to set the
 * panel above the word and start the word bouncing. Selecting a word, or the start of a no-heart
 * interrupt, clears the flare and closes; OnDestroy also clears the flare.
 */
using UnityEngine;
using System.Collections;

public class NextWordTutorialInstruction : TutorialMessage
{	
	public bool HighlightWordToSelect = true;
	
	private bool selectDone = false;
	private FlareOrbit mFlare = null;
	
	protected override IEnumerator Start()
	{
		LoadTextures();
		DeactivateAllChildren();
		Messenger.Register(typeof(MessagePhraseWordSelected), gameObject);
		Messenger.Register(typeof(MessageNoHeartInterruptBegin), gameObject);
		selectDone = false;
		
		PhraseWord cur = PhraseWord.SelectedWord;
		bool started = false;
		if(cur != null && !selectDone && cur.PhraseIndex == 0)
		{
			int unsolvedIndex = FirstUnsolvedWordIndex();
			if(unsolvedIndex >= 0)
			{
				StartSetup();
				AcquireFlare(unsolvedIndex);
				started = true;
			}
		}
		
		if(started == false)
			Close();
		yield break;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		ClearFlare();
	}
	
	protected override Vector3 CalculateInstructionPanelLocalPos(int panelNdx, Transform panel, Vector3 panelSize)
	{
		return CalculateNextWordPos(panel, panelSize);
	}
	
	private Vector3 CalculateNextWordPos(Transform panel, Vector3 panelSize)
	{
		//	As small as this is, it should do...
		int ndx = FirstUnsolvedWordIndex();
		
		// Expects the search to find a word, because an index of -1 would be out of range; Start
		// checks this before calling StartSetup.
		var w = MagnetMaker.FridgePhrase.PhraseInput.Layout.Words[ndx];
		
		float xPos = w.worldPos.x;
		
		//	Position at the top of the word.
		float topOfWord = w.worldPos.z + w.magnetHeight;
		
		//	Add in half the panel size.
		topOfWord += panelSize.z * 0.5f;
		
		// Bouncing starts as a side effect of placement, and the bounce loop has no exit condition
		// of its own.
		StartCoroutine(BounceNextWord(w));
		
		//	Bottom line of the prompt is the top of the panel.
		return new Vector3(xPos, MagnetMaker.Tutorial.InstructionHeight, topOfWord);
	}
	
	private int FirstUnsolvedWordIndex()
	{
		var phrase = PhraseObject.ActivePhrase;
		var selected = PhraseWord.SelectedWord;
		// Skips the selected word. With words 0 and 1 unsolved and word 0 selected, the result is
		// 1; the result is -1 when every other word is solved.
		for(int i=0; ; ++i)
		{
			if(i >= phrase.Words.Length)
				break;
			
			var w = phrase.Words[i];
			if(selected == w)
				continue;
			
			if(w.IsSolved == false)
				return i;
		}
		return -1;
	}
	
	IEnumerator BounceNextWord(FridgePhraseWord w)
	{
		float waveDelay = 1.5f;
		yield return new WaitForSeconds( waveDelay / 3.0f );
		while(true)
		{
			w.BounceWord();
			yield return new WaitForSeconds( MagnetMaker.FridgeHint.FridgeHintBounceTime + waveDelay );
		}
	}
	
	private void _PhraseWordSelected(MessagePhraseWordSelected msg)
	{
		selectDone = true;
		ClearFlare();
		Close();
	}
	
	private void _NoHeartInterruptBegin(MessageNoHeartInterruptBegin msg)
	{
		//	No heart - we get the help instead, so don't usurp it.
		selectDone = true;
		ClearFlare();
		Close();
	}
	
	private void AcquireFlare(int unsolvedIndex)
	{
		// Ignores indexes outside the phrase, so a -1 "none found" result places no flare.
		if(0 <= unsolvedIndex
		&& unsolvedIndex < PhraseObject.ActivePhrase.Words.Length)
		{
			var wa = MagnetMaker.FridgePhrase.PhraseInput.Layout.Words;
			var w = wa[unsolvedIndex];
			
			// Ends any earlier orbit before taking a new flare, so this component holds at most
			// one.
			ClearFlare();
			mFlare = PlayAreaConstants.Flares.NextFlare;
			// The orbit sits just outside the magnet, padded by 0.1 on each axis, and runs at half
			// speed.
			mFlare.BeginOrbit(w.transform, w.magnetSize + new Vector3(0.1f, 0.1f, 0.1f));
			mFlare.OrbitSpeedMultiplier = 0.5f;
		}
	}
	
	private void ClearFlare()
	{
		if(mFlare != null)
			mFlare.EndOrbit();
		
		mFlare = null;
	}
}
