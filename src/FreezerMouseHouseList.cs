using UnityEngine;


internal class MessageMouseHouseSelected : Message
{
    public string HouseName;
    /// <summary>
    /// Constructing the message sends it immediately.
    /// </summary>
    public MessageMouseHouseSelected(string hn) : base(false)
    {
        HouseName = hn;
        Send();
    }

}

internal class MessageMouseHouseChosen : Message
{
    public MouseHouseLocationData Location;
    /// <summary>
    /// Constructing the message sends it immediately.
    /// </summary>
    public MessageMouseHouseChosen(MouseHouseLocationData loc) : base(false)
    {
        Location = loc;
        Send();
    }

}

// Mouse Cafe chapter: player chooses a place to visit
public class FreezerMouseHouseList : FreezerScrollableList
{
    public static string NAME = "MouseHouse";
    protected TextMesh[] MagnetText;
    protected FreezerPlainMagnet[] SelectionMagnets;
    // The player's most recent selection
    protected int mChoiceIndex = -1;

    public string[] HouseNames
    {
        get
        {
            // Assumes a flow named "MouseHouseFlow" exists and is a MouseHouseFlow; otherwise this
            // throws.
            GameFlow f = GameStateManager.GameFlow.GetFlow("MouseHouseFlow");
            MouseHouseFlow mhf = f as MouseHouseFlow;
            return mhf.LocationNames;
        }
    }
        
    public static string INSTRUCTION_TEXT = "Choose a Place!";

    protected void Awake()
    {
        name = NAME;
        Available = false;
    }
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ClearList()
	{
		base.ClearList();
		SelectionMagnets = null;
		MagnetText = null;
		PlayerScrollDistance = 0f;
	}
	
	// Some lists need to be customized when they become active
	// For example, the Hint List uses the available words to configure itself
	public override void OnListActivated()
	{
		// Houses are laid out only once; ClearList nulls SelectionMagnets to force a rebuild.
		if (SelectionMagnets == null)
			LayoutHouses(HouseNames);
        // Each activation forgets the previous choice and re-enables every magnet.
        mChoiceIndex = -1;
        UncheckAndColorAll();
        
		base.OnListActivated();
	}

	// Clean up when this list is switched to
	public override void OnListDeactivated()
	{
		base.OnListDeactivated();
	}
	
	protected override void SetSpringPosition (float z)
	{
		base.SetSpringPosition (z);
	}
	
	// Player held an item for a sufficient time.
	public override void OnHoldComplete(System.Object param)
	{
		base.OnHoldComplete(param);
		
		FreezerEligibleWord eligibleWord = param as FreezerEligibleWord;
		if (eligibleWord == null)
		{
			Debug.LogError("Passed non-string input parameter");
			return;
		}
		
			
		// doesn't do anything right now
		
	}
	
	public void LayoutHouses(string[] houseNames)
	{
		DestroyAllChildren();

		Transform parent = transform;

		string[] labels = houseNames;
		
		// A null MagnetText means this is the first layout, so the new items are hidden
		// afterwards.
		bool deleteListAfter = (MagnetText == null);
		
		FreezerInstructionItem instructions = Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
		instructions.SetupInstructions(INSTRUCTION_TEXT, parent, MagnetMaker.Freezer.MenuTextScale);
		
		// Colors are taken by position, so there must be at least as many freezer colors as house
		// names.
		ColoredMagnet[] colors = new ColoredMagnet[labels.Length];
		for (int k = 0; k < colors.Length; ++k)
		{
			colors[k] = MagnetMaker.Freezer.Colors[k];
		}
		
		SelectionMagnets = FreezerPlainMagnet.CreateInstances(labels, MagnetMaker.SansBlack, MagnetMaker.Freezer.MagnetTextScale, colors, parent);
		MagnetText = new TextMesh[SelectionMagnets.Length];

        // One extra slot is reserved at index 0 for the instructions item.
        FreezerScrollItem[] items = new FreezerScrollItem[SelectionMagnets.Length + 1];
        
		int k2 = 0;
		items[k2] = instructions;
		k2++;
		
		int y = 0;
		int k4 = 0;
		while (y < SelectionMagnets.Length)
		{
			items[k2] = SelectionMagnets[y];
			MagnetText[k4] = SelectionMagnets[y].GetComponentInChildren<TextMesh>();
			
			// Stick them all together
            SelectionMagnets[y].transform.parent = parent;
			
			// Listen for tap events on magnets
			SelectionMagnets[y].OnMagnetTap = OnHouseTapped;
			// The tap parameter is the magnet's index in SelectionMagnets and in HouseNames.
			SelectionMagnets[y].OnMagnetTapParams = y;

            y++;
			k2++;
			k4++;
		}
		
		SetupList(items, null, 0f);
		FirstScrollApplied = true;
		
		// Move selection item to the magnet instructions, if there are other magnets besides the instructions item
		if (this.Items != null && this.Items.Length > 1)
			ScrollTo<FreezerPlainMagnet>(1);
		
		if (deleteListAfter)
			DeactivateAllChildren();
	}

    private void OnHouseTapped(object o)
    {
        // The tap parameter is always the int index set in LayoutHouses.
        int magIndex = (int)o;

        // Gray the magnet that was tapped, and unmark current choice
        UncheckAndColorAll();
        mChoiceIndex = magIndex;
        CheckAndGray(mChoiceIndex);

        // Constructing the message sends the selected house name.
        new MessageMouseHouseSelected(HouseNames[magIndex]);
    }

    private void UncheckAndColorAll()
    {
        // Restore color and tapping on every magnet
        foreach (var s in SelectionMagnets)
        {
            s.DestroyGuessMark();
            s.Magnet.Permanence = ColorPermanence.MUTABLE;
            s.PermitPlayerTap = true;
        }
    }

    private void CheckAndGray(int magIndex)
    {
        // Gray it out
        FreezerPlainMagnet curChoice = SelectionMagnets[magIndex];
        curChoice.CreateCheckMark();
        // The chosen magnet stops accepting taps until UncheckAndColorAll re-enables it.
        curChoice.PermitPlayerTap = false;

        curChoice.Magnet.Permanence = ColorPermanence.GRAY;

        // Scrolls by the house index; the instructions item occupies item 0.
        ScrollTo<FreezerPlainMagnet>(magIndex);
    }
}
