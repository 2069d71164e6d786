/*
 * Lists the phrase's words as magnets behind an instruction item and scrolls to a word when one is
 * selected. The list is filled when MessagePhraseWordsReady arrives. If a selection comes first,
 * it is filled from PhraseObject.ActivePhrase instead. Holding a word magnet sends
 * MessagePhraseWordSelected, which this list also handles by scrolling to that word.
 */
using UnityEngine;


public class FreezerPhraseWordList : FreezerScrollableList
{
    public static string NAME = "PhraseWords";
    protected void Awake()
    {
        name = NAME;
    }
	
	protected override void Start()
	{
		base.Start();

        Messenger.Register(typeof(MessagePhraseWordsReady), this.gameObject);
        Messenger.Register(typeof(MessagePhraseWordSelected), this.gameObject);

    }
	
	protected override void Update()
	{
		base.Update();
	}

    protected FreezerInstructionItem mInstructions;

	// Player held an item for a sufficient time.
	public override void OnHoldComplete(System.Object param)
	{
		base.OnHoldComplete(param);
		
        PhraseWord word = param as PhraseWord;
        if (word == null)
        {
            Debug.LogError("Passed non-PhraseWord input parameter");
            return;
        }

        // This list receives its own selection message too and scrolls in response.
        new MessagePhraseWordSelected(word);
    }

    private void _PhraseWordsReady(MessagePhraseWordsReady msg)
    {
        SetupListWords(msg.Words);
    }

    private void _PhraseWordSelected(MessagePhraseWordSelected msg)
    {
        if (msg == null || msg.Word == null)
            return;

        // Builds on demand when the selection arrives before the ready message.
        if (mItems == null)
            SetupListWords(PhraseObject.ActivePhrase.Words);

        // The word's PhraseIndex is passed to ScrollTo unchanged.
        int index = msg.Word.PhraseIndex;

        ScrollTo<FreezerPhraseWordMagnet>(index);
    }

    private void SetupListWords(PhraseWord[] words)
    {
        Transform parent = transform;

        // Put an instruction magnet first
        FreezerInstructionItem instructions = Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
        instructions.SetupInstructions("Select a word to solve", parent, MagnetMaker.Freezer.InstructionTextScale);

        FreezerPhraseWordMagnet[] magnets = FreezerPhraseWordMagnet.CreateInstances(words, -1, parent);

        // Slot 0 holds the instructions, so magnet k sits at k + 1; e.g. 4 words make 5 items.
        FreezerScrollItem[] items = new FreezerScrollItem[magnets.Length + 1];
        items[0] = instructions;

        for (int k = 0; k < magnets.Length; ++k)
        {
            items[k + 1] = magnets[k];
        }

        SetupList(items, null, 0f);

        SetToScrollToTop();

        DeactivateAllChildren();
    }
}
