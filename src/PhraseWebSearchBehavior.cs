/*
 * Implements the phrase web-search hint type; BeginHint only records the slot index.
 */
using UnityEngine;


public class PhraseWebSearchBehavior : HintBehavior 
{

	protected override void Start ()
	{
		base.Start();
	}
	
	public override HintType HType
	{
		get { return HintType.PHRASE_WEB_SEARCH; }
	}

	public override void BeginHint(PhraseWord word, int indexOfType)
	{
		mIndexOfType = indexOfType;
	}
}
