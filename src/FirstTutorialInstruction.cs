/*
 * Runs the first tutorial's flow by reacting to which panel is revealed. On panel 0, the next
 * button stops advancing automatically. On panel 2, the tutorial listens for guesses, turns off
 * defeat, overrides the eligible word list and starts bouncing its words. Any later panel removes
 * the overrides and stops the bouncing, and panel 6 onward turns defeat back on. A correct guess
 * also removes the overrides and moves to the next panel at once. Moving to any next panel clears
 * the parent flow's flares.
 */
using UnityEngine;
using System.Collections;

public class FirstTutorialInstruction : TutorialMessage
{
	/// <summary>
	/// Holds the result of the most recent guess.
	/// </summary>
	public bool guessedCorrect = false;

    /// <summary>
    /// Keeps the BounceList loop running; setting it to false ends that loop after its current
    /// pass.
    /// </summary>
    protected bool mBouncing = false;

	/// <summary>
	/// Reset to false at each setup and set to true by any guess.
	/// </summary>
	protected bool mGuessed;

	public FirstFlow FirstParent;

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
		if ( panelNdx == 0 ) {
			// The button is asserted, and also checked at runtime, so a missing button or handler
			// skips the change rather than throwing.
			Asserts.Assert( mButton != null );

			if ( mButton != null ) {
				InstructionNextHandler h = mButton.GetComponentInChildren<InstructionNextHandler>();
				Asserts.Assert( h != null );
				if ( h != null ) {
					h.GoToNext = false;
				}
			}
		}
		else if ( panelNdx == 1 ) {
		}
		else if ( panelNdx == 2 ) {
			Messenger.Register( typeof(MessagePlayerGuess), gameObject );
			HeartManager.instance.DisableDefeat = true;

			// announce list to be intercepted
			StartCoroutine( MakeListOverride() );

			// get the eligible words bouncing
			mBouncing = true;
			StartCoroutine( BounceList() );
		}
		else {
            // This branch only sees panels other than 0, 1 and 2, so for any later panel the check
            // passes whenever bouncing is still on.
            if ( panelNdx >= 2 && mBouncing )
            {
                // stop bouncing
                // take off any overrides
                MakeListNormal();

                mBouncing = false;
            }

			if ( panelNdx >= 6 ) {
				HeartManager.instance.DisableDefeat = false;
			}
		}
    }

	public override int GetNextPanelIndex()
	{
		FirstParent.ClearFlares();

        // Always moves forward by one panel; no panels are skipped.
        return (mCurPanel + 1);
	}

	protected override Vector3 CalculateInstructionPanelLocalPos(
			int panelNdx, Transform panel, Vector3 panelSize)
	{
		return (base.CalculateInstructionPanelLocalPos(panelNdx, panel, panelSize));
	}

	Vector3 CalculatePhrasePos(Transform panel, Vector3 panelSize)
	{
		var pres = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;

		// the position of the phrase 
		var phraseLocalPos = pres.Prompt.LeadLines[0].Text.transform.localPosition.z;
		// The target is the first lead line's z, plus 2 units converted by ShToWorld, plus that
		// line's ascender height. The panel bottom sits on that target.
		float targetZ = phraseLocalPos + PlayAreaConstants.ShToWorld(2f) + pres.Prompt.LeadLines[0].AscenderHeight;

		float posZ = targetZ + panelSize.z * 0.5f;
        
		Rect hintBounds = FridgeHintInput.HintLowerRect;
		float posX = hintBounds.xMin + panelSize.x * 0.5f;

		return (new Vector3(
			posX,
			MagnetMaker.Tutorial.InstructionHeight,
			posZ
			));
	}

	Vector3 CalculateListPos(Transform panel, Vector3 panelSize)
	{
		var pres = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;

		// the position of the phrase 
		var phraseLocalPos = pres.Prompt.LeadLines[0].Text.transform.localPosition.z;
		float targetZ = phraseLocalPos + PlayAreaConstants.ShToWorld(2f) + pres.Prompt.LeadLines[0].AscenderHeight;

		float posZ = targetZ + panelSize.z * 0.5f;

		float rightBounds = PlayAreaConstants.FreezerSize.Right;
		// The centre is 0.65 panel widths past the freezer's right edge, which leaves a gap of
		// 0.15 widths between that edge and the panel.
		float posX = rightBounds + panelSize.x * 0.65f;

		return (new Vector3(
			posX,
			MagnetMaker.Tutorial.InstructionHeight,
			posZ
			));
	}

	Vector3 CalculateHeartPos(Transform panel, Vector3 panelSize)
	{
		float targetZ = FridgeHintInput.Icons.IconTop;

		// The centre is placed half a depth below the icons' top, so the panel's top edge lines up
		// with the top of the icons.
		float posZ = targetZ - panelSize.z * 0.5f;
		Rect hintBounds = FridgeHintInput.HintLowerRect;
		float posX = hintBounds.xMin + panelSize.x * 0.5f;
		
		return (new Vector3(
			posX,
			MagnetMaker.Tutorial.InstructionHeight,
			posZ
			));
	}

	void _PlayerGuess( MessagePlayerGuess msg )
	{
		mGuessed = true;
		guessedCorrect = msg.Correct;

        // A wrong guess is only recorded; the overrides stay and the panel does not change.
        if (msg.Correct)
        {
			// _PlayerGuess can get sent twice for some reason
			// revert the wordList
			MakeListNormal();

			NextPanel(0f);
		}
	}

	IEnumerator BounceList()
	{
        var delay = MagnetMaker.FridgeHint.WordBounceDelay;
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");

        // There is one initial delay before the first pass; after that, each pass ends with the
        // bounce time plus the delay.
        yield return new WaitForSeconds(delay);

		while (mBouncing)
        {
            // The list is fetched again on each pass, so words added or removed are picked up on
            // the next cycle.
            var items = order.GetList(FreezerEligibleWordList.NAME).Items;

            foreach (var item in items)
            {
                var mb = item as MonoBehaviour;
                if (mb)
                {
                    var word = mb.GetComponent<FreezerEligibleWord>();
                    if (word)
                    {
                        word.BounceMagnet();

                        // Words bounce 0.1 s apart, so a list of five spreads over 0.5 s.
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }

            yield return new WaitForSeconds(MagnetMaker.FridgeHint.FridgeHintBounceTime + delay);
        }
	}
	
	IEnumerator MakeListOverride()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
		var cont = order.GetList(FreezerEligibleWordList.NAME).Items;

        // Checks again at the end of each frame until the list exists and has items.
        while (cont == null || cont.Length == 0)
        {
            yield return new WaitForEndOfFrame();
            cont = order.GetList(FreezerEligibleWordList.NAME).Items;
        }

        // wait until the word is active in the heirarchy
        while (!cont[0].ItemTx.gameObject.activeInHierarchy)
        {
            yield return new WaitForEndOfFrame();
        }

        foreach (var item in cont)
        {
            var mb = item as MonoBehaviour;
            if (mb)
            {
                var word = mb.GetComponent<FreezerEligibleWord>();
                if (word)
                {
                    // Each word is overridden with its own text.
                    FridgeFreezerInput.MakeOverride(word, word.text);
                }
            }
        }
	}

	void MakeListNormal()
	{
		var order = FreezerInputHandler.instance.GetOrder("GameplayOrders");
        var cont = order.GetList(FreezerEligibleWordList.NAME).Items;

		// Reads the list as it is now and removes the override of every eligible word in it.
		foreach (var item in cont) {
			var mb = item as MonoBehaviour;
			if ( mb )
			{
				var word = mb.GetComponent<FreezerEligibleWord>();
				if ( word )
				{
					FridgeFreezerInput.RemoveOverride( word );
				}
			}
		}

	}
}
