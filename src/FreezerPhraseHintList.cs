/*
 * Shows phrase hint notices as a scrollable list that is built lazily the first time a phrase word
 * is selected. NoticeTypes sets which notice prefabs are instantiated and in what order. The list
 * is an instruction item followed by those notices. Holding a notice sends a MessageHintApplied
 * carrying its hint type.
 */
using UnityEngine;


public class FreezerPhraseHintList : FreezerScrollableList
{
    public static string NAME = "PhraseHints";
    protected void Awake()
    {
        name = NAME;
    }
	
	protected override void Start()
	{
		base.Start();
        Messenger.Register(typeof(MessagePhraseWordSelected), this.gameObject);

    }
	
	protected override void Update()
	{
		base.Update();
	}

    public HintType[] NoticeTypes;
    public FreezerHintNotice[] Notices;

	// Player held an item for a sufficient time.
	public override void OnHoldComplete(System.Object param)
	{
		base.OnHoldComplete(param);
		
		FreezerHintNotice hint = param as FreezerHintNotice;
		if (hint == null)
		{
			Debug.LogError("Passed non-FreezerHintNotice input parameter");
			return;
		}
        // Only the hint type comes from the notice; every other argument is fixed.
        new MessageHintApplied(null, hint.HType, true, 0, false);


	}

    private void _PhraseWordSelected(MessagePhraseWordSelected msg)
    {
        // Items stays null until the first build, so later selections reuse the list already
        // built.
        if (this.Items == null)
        {
            CreateHints();
            LayoutHints();
        }
		
	}

    private void CreateHints()
    {
        // One notice per type; an empty NoticeTypes leaves only the instruction item.
        Notices = new FreezerHintNotice[NoticeTypes.Length];
        int j = 0;
        foreach (HintType htype in NoticeTypes)
        {
            Transform noticeTx = Object.Instantiate(MagnetMaker.HintPrefab(htype)) as Transform;
            Notices[j++] = noticeTx.GetComponent<FreezerHintNotice>();
        }
        
    }

    private void LayoutHints()
    {
        Transform parent = transform;

        FreezerInstructionItem instructions = Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
        instructions.SetupInstructions(new string[] { "Purchase hints for", "the phrase" }, parent, MagnetMaker.Freezer.InstructionTextScale);

        // Slot 0 holds the instructions, so notice j sits at index j + 1.
        FreezerScrollItem[] items = new FreezerScrollItem[Notices.Length + 1];

        int k = 0;
        items[k++] = instructions;
        
        int j = 0;
        while (j < Notices.Length)
        {
            items[k] = Notices[j];
            j++;
            k++;
        }

        SetupList(items, null, 0f);

        SetToScrollToTop();

        DeactivateAllChildren();
	}
}
