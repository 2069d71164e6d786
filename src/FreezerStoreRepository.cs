/*
 * Builds the shop's control magnets and instruction items, hands them out per store screen, and
 * routes their taps to the store. InternalLoad runs once as a coroutine. It makes two copies of
 * every magnet described in MagnetText and three instruction items, and hides them all. It then
 * triggers creation of the bank, inventories, item descriptions and presentation resources before
 * flagging readiness. Callers ask GetResources for the items a StoreScreen shows, and NextMagnet
 * flips a per-slot index between the two copies, so consecutive screens get different objects for
 * the same button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreezerStoreRepository : LazyLoadResource
{
	/// <summary>
	/// Indexed as [copy][slot]: the outer array holds two copies, and the inner one has one slot
	/// per MagnetText entry, in the same order.
	/// </summary>
	public FreezerInterfaceItem[][] MagnetRepository;
	public FreezerInstructionItem[] InstructionRepository;
	/// <summary>
	/// One entry per MagnetText slot, holding 0 or 1: the copy last handed out for that slot.
	/// </summary>
	public int[] ActiveMagnets;

	protected bool mResourcesCreated;
	public Texture InventoryBackTexture;
	protected bool mReady;

	public enum MagnetTextType
	{
		CLUES,
		POWERS,
		BANK,

		PURCHASE,
		UPGRADE,

		EQUIP,
		BACK,
		DONE,
	}

	protected enum MagnetBorderType
	{
		PLAIN,
		BORDERED
	}

	protected struct MagnetDescription
	{
		public MagnetTextType TextType;
		public MagnetBorderType Border;
		public string Text;

		public MagnetDescription(MagnetTextType mtt, MagnetBorderType border, string text)
		{
			this.TextType = mtt;
			this.Border = border;
			this.Text = text;
		}
	}

	/// <summary>
	/// Order matters: each entry's index is its slot in MagnetRepository and ActiveMagnets, the
	/// first three texts become the instruction items, and DoneMagnet takes the last entry. Border
	/// decides whether a slot gets a plain or a bordered magnet.
	/// </summary>
	protected MagnetDescription[] MagnetText = new MagnetDescription[]
	{ new MagnetDescription(MagnetTextType.POWERS, MagnetBorderType.PLAIN, "Welcome\nto the Shop!"),
	  new MagnetDescription(MagnetTextType.PURCHASE, MagnetBorderType.BORDERED, "Purchase"),
	  new MagnetDescription(MagnetTextType.UPGRADE, MagnetBorderType.BORDERED, "Upgrade"),
	  new MagnetDescription(MagnetTextType.EQUIP, MagnetBorderType.PLAIN, "Equip"),
	  new MagnetDescription(MagnetTextType.BACK, MagnetBorderType.PLAIN, "Done"),
	  new MagnetDescription(MagnetTextType.DONE, MagnetBorderType.PLAIN, "Exit Shop")
	};

	public FreezerStoreRepository()
	{
	}

	public int MagnetTypeCount
	{
		// Reads copy 0's length, which equals MagnetText.Length once CreateStoreMagnets has run.
		get { return this.MagnetRepository == null ? 0 : this.MagnetRepository[0].Length; }
	}

	public bool ResourcesCreated { get { return this.mResourcesCreated; } }

	public bool isReady { get { return this.mReady; } }

	private FreezerBaseStoreList[] FreezerLists;
	private int mActiveListIndex = 0;            // 0 or 1 are the only valid values, as we're double buffering

	public int ActiveListIndex { get { return mActiveListIndex; } set { mActiveListIndex = value; } }

	public int RotateActiveList()
	{
		// XOR with 1 turns 0 into 1 and 1 into 0.
		mActiveListIndex ^= 1;
		return mActiveListIndex;
	}

	/// <summary>
	/// Needs FreezerLists, which InternalLoad allocates.
	/// </summary>
	public FreezerBaseStoreList CurList { get { return FreezerLists[mActiveListIndex]; } }
	public FreezerBaseStoreList NextList { get { return FreezerLists[mActiveListIndex ^ 1]; } }

	/// <summary>
	/// Places the list in the first empty slot and returns that index. Returns -1 with an error
	/// before InternalLoad or once both slots are taken.
	/// </summary>
	public int RegisterList(FreezerBaseStoreList list)
	{
		if (FreezerLists == null)
		{
			Debug.LogError("Cannot regist list before repository setup");
			return -1;
		}
		for (int i = 0; i < FreezerLists.Length; i++)
		{
			if (FreezerLists[i] == null)
			{
				FreezerLists[i] = list;
				return i;
			}
		}
		Debug.LogError("Registration full");
		return -1;
	}

	/// <summary>
	/// Matches on display text, not type, and returns the copy currently marked active without
	/// flipping it; null when no entry has that text.
	/// </summary>
	public FreezerScrollItem GetCurMagnet(string magnetText)
	{
		for (int i = 0; i < MagnetText.Length; i++)
		{
			if (MagnetText[i].Text == magnetText)
			{
				int index = ActiveMagnets[i];
				return MagnetRepository[index][i];
			}
		}
		return null;
	}

	public FreezerScrollItem DoneMagnet()
	{
		// The last MagnetText slot of copy 0, which is the "Exit Shop" DONE magnet.
		return this.MagnetRepository[0][this.MagnetText.Length - 1];
	}

	/// <summary>
	/// Each call flips the buffer of every magnet slot it includes, so two calls for one screen
	/// alternate copies. Screens not listed return null, while BLANK and SHOP_IMAGE return an empty
	/// array.
	/// </summary>
	public FreezerScrollItem[] GetResources(StoreScreen screen, bool itemEquipped = true)
	{
		switch (screen)
		{
			case StoreScreen.CLUES:
			case StoreScreen.POWERS:
			case StoreScreen.BANK:
				return new FreezerScrollItem[]{ GetInstruction(MagnetTextType.POWERS), NextMagnet(MagnetTextType.DONE) };
			case StoreScreen.PURCHASE:
				return new FreezerScrollItem[]{ NextMagnet(MagnetTextType.PURCHASE), NextMagnet(MagnetTextType.BACK) };
			case StoreScreen.UPGRADE:
				return new FreezerScrollItem[]{ NextMagnet(MagnetTextType.UPGRADE) };
			case StoreScreen.EQUIP:
			case StoreScreen.UNEQUIP:
				// itemEquipped only changes the label; EQUIP and UNEQUIP share the same slot.
				return new FreezerScrollItem[]{ NextEquipMagnet(itemEquipped) };
			case StoreScreen.UPGRADE_EQUIP:
			case StoreScreen.UPGRADE_UNEQUIP:
				return new FreezerScrollItem[]{ NextEquipMagnet(itemEquipped), NextMagnet(MagnetTextType.UPGRADE) };
			case StoreScreen.BACK_ALONE:
				return new FreezerScrollItem[]{ NextMagnet(MagnetTextType.BACK) };
			case StoreScreen.BLANK:
				return new FreezerScrollItem[0];
			case StoreScreen.SHOP_IMAGE:
				return new FreezerScrollItem[0];
		}
		return null;
	}

	public FreezerInterfaceItem NextMagnet(MagnetTextType mtt)
	{
		for (int i = 0; i < MagnetText.Length; i++)
		{
			if (MagnetText[i].TextType == mtt)
			{
				// Flip first, then return: if slot 1 was on copy 0 it becomes 1 and
				// MagnetRepository[1][1] is returned, leaving copy 0 with the outgoing screen.
				this.ActiveMagnets[i] ^= 1;
				return this.MagnetRepository[this.ActiveMagnets[i]][i];
			}
		}
		return null;
	}

	/// <summary>
	/// Reads a given copy directly without touching ActiveMagnets; arrayIndex must be 0 or 1.
	/// </summary>
	public FreezerInterfaceItem GetMagnet(MagnetTextType mtt, int arrayIndex)
	{
		for (int i = 0; i < MagnetText.Length; i++)
		{
			if (MagnetText[i].TextType == mtt)
			{
				return this.MagnetRepository[arrayIndex][i];
			}
		}
		return null;
	}

	public FreezerInterfaceItem NextEquipMagnet(bool itemEquipped)
	{
		// The label is rewritten on whichever copy was just flipped in.
		FreezerInterfaceItem ret = this.NextMagnet(MagnetTextType.EQUIP);
		if (ret is FreezerPlainMagnet)
		{
			((FreezerPlainMagnet)ret).text = itemEquipped ? "Unequip" : "Equip";
		}
		return ret;
	}

	/// <summary>
	/// Scans InstructionRepository's indexes and checks the type at the same index of MagnetText,
	/// so the result relies on the instructions being built from MagnetText in order.
	/// </summary>
	protected FreezerInstructionItem GetInstruction(MagnetTextType mtt)
	{
		for (int i = 0; i < InstructionRepository.Length; i++)
		{
			if (MagnetText[i].TextType == mtt)
			{
				return InstructionRepository[i];
			}
		}
		return null;
	}

	protected override IEnumerator InternalLoad()
	{
		// Later loads finish at once, so everything below runs a single time.
		if (this.mResourcesCreated)
		{
			yield break;
		}
		// Generate the magnets & instructions
		this.FreezerLists = new FreezerBaseStoreList[2];

		yield return StartCoroutine(CreateStoreMagnets(this.transform));
		yield return StartCoroutine(CreateStoreInstructions(this.transform));
		// Leaves every created magnet and instruction hidden until a screen asks for it.
		this.DeactivateAllResources();
		this.mResourcesCreated = true;

		// Force creation of other resources
		BankManager.instance.CreateStoreBank();
		// Yielding a frame between stages spreads creation cost; when Urgent is set, every stage
		// runs without waiting.
		if (!Urgent)
		{
			yield return new WaitForEndOfFrame();
		}
		StoreManager.instance.InitializeInventories();
		yield return StartCoroutine(StoreManager.instance.CreateItemDescriptions(Urgent));
		if (!Urgent)
		{
			yield return new WaitForEndOfFrame();
		}
		StoreManager.PowerPreso.CreateResources(false);
		StoreManager.CluePreso.CreateResources(false);
		StoreManager.BankPreso.CreateResources(false);
		if (!Urgent)
		{
			yield return new WaitForEndOfFrame();
		}

		// Set only after all resources exist, just before MessageStoreReady is constructed.
		this.mReady = true;

		new MessageStoreReady();

	}


	/// <summary>
	/// Null checks let this run while the repositories are still being filled.
	/// </summary>
	public void DeactivateAllResources()
	{
		if (MagnetRepository != null)
		{
			for (int i = 0; i < MagnetRepository.Length; i++)
			{
				if (MagnetRepository[i] != null)
				{
					for (int j = 0; j < MagnetRepository[i].Length; j++)
					{
						if (this.MagnetRepository[i][j] != null)
						{
							this.MagnetRepository[i][j].gameObject.SetActive(false);
						}
					}
				}
			}
		}
		if (InstructionRepository != null)
		{
			for (int i = 0; i < InstructionRepository.Length; i++)
			{
				if (this.InstructionRepository[i] != null)
				{
					this.InstructionRepository[i].gameObject.SetActive(false);
				}
			}
		}
	}

	#region Creation

	private IEnumerator CreateStoreMagnets(Transform parentTx)
	{
		// Every magnet slot starts on copy 0.
		ActiveMagnets = new int[this.MagnetText.Length];
		this.MagnetRepository = new FreezerInterfaceItem[2][];

		List<string> plainText = new List<string>();
		List<string> borderedText = new List<string>();

		// Sort the strings into plain and bordered lists
		for (int i = 0; i < MagnetText.Length; i++)
		{
			// Splits the texts by border so each CreateInstances call gets one batch. With the
			// current table, each copy gets four plain and two bordered magnets.
			if (MagnetText[i].Border == MagnetBorderType.PLAIN)
			{
				plainText.Add(MagnetText[i].Text);
			}
			else
			{
				borderedText.Add(MagnetText[i].Text);
			}
		}

		for (int i = 0; i < 2; i++) // 2 copies of the group
		{
			// Create all the magnet game objects
			FreezerPlainMagnet[] plain = FreezerPlainMagnet.CreateInstances(plainText.ToArray(), MagnetMaker.Freezer.RedMagnet, parentTx);
			FreezerBorderedTextMagnet[] bordered = FreezerBorderedTextMagnet.CreateInstances(borderedText.ToArray(), MagnetMaker.Freezer.RedMagnet, MagnetMaker.SansBoldBlack, parentTx);
			this.MagnetRepository[i] = new FreezerInterfaceItem[MagnetText.Length];
			// Store them

			int curPlain = 0;
			int curBordered = 0;
			// Walks MagnetText in order, taking the next magnet from the matching batch. For
			// example, slot 1 PURCHASE takes bordered[0] and slot 3 EQUIP takes plain[1].
			for (int mag = 0; mag < MagnetText.Length; mag++)
			{
				if (MagnetText[mag].Border == MagnetBorderType.PLAIN)
				{
					plain[curPlain].OnMagnetTap = OnStoreMagnetTap;
					// The tap handler receives the slot's MagnetTextType back as its parameter.
					plain[curPlain].OnMagnetTapParams = MagnetText[mag].TextType;
					this.MagnetRepository[i][mag] = plain[curPlain];
					++curPlain;
				}
				else
				{
					bordered[curBordered].OnMagnetTap = OnStoreMagnetTap;
					bordered[curBordered].OnMagnetTapParams = MagnetText[mag].TextType;
					this.MagnetRepository[i][mag] = bordered[curBordered];
					++curBordered;
				}
				// The copy number is appended, giving names such as "Purchase0" and "Purchase1".
				this.MagnetRepository[i][mag].name = MagnetText[mag].Text + i;

			}

			this.DeactivateAllResources();
			if (!Urgent)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		// Both purchase copies are activated while a FreezerStorePurchaseMagnet is attached and
		// set up with the Star prefab's transform. The final DeactivateAllResources hides them
		// again.
		FreezerBorderedTextMagnet p1 = GetMagnet(MagnetTextType.PURCHASE, 0) as FreezerBorderedTextMagnet;
		FreezerBorderedTextMagnet p2 = GetMagnet(MagnetTextType.PURCHASE, 1) as FreezerBorderedTextMagnet;
		Asserts.Assert(p1 != p2);
		if (p1 != null)
		{
			p1.gameObject.SetActive(true);
		}
		if (p2 != null)
		{
			p2.gameObject.SetActive(true);
		}
		FreezerStorePurchaseMagnet fp1 = p1.gameObject.AddComponent<FreezerStorePurchaseMagnet>();
		fp1.Setup(StoreManager.Prefabs.Star.transform);
		p1.SinkRelistener = fp1;
		p1.ApplyTapBounce = false;

		FreezerStorePurchaseMagnet fp2 = p2.gameObject.AddComponent<FreezerStorePurchaseMagnet>();
		fp2.Setup(StoreManager.Prefabs.Star.transform);
		p2.SinkRelistener = fp2;
		p2.ApplyTapBounce = false;

		this.DeactivateAllResources();
	}

	private IEnumerator CreateStoreInstructions(Transform parentTx)
	{
		// Uses the first three MagnetText texts. A text with a line break, such as the welcome
		// text, becomes two instruction lines.
		string[] instructions = { MagnetText[0].Text, MagnetText[1].Text, MagnetText[2].Text };
		this.InstructionRepository = new FreezerInstructionItem[instructions.Length];

		for (int ndx = 0; ndx < instructions.Length; ndx++)
		{
			FreezerInstructionItem instruct = UnityEngine.Object.Instantiate(MagnetMaker.Freezer.InstructionItemPrefab) as FreezerInstructionItem;
			InstructionRepository[ndx] = instruct;
			string[] splitLines = instructions[ndx].Split(new char[] { '\n' });
			instruct.SetupInstructions(splitLines, parentTx, MagnetMaker.Freezer.MagnetTextScale);
			instruct.name = instructions[ndx] + "_instruct";
			this.DeactivateAllResources();
			if (!Urgent)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	#endregion Creation

	#region Calls From Magnets

	private void OnStoreMagnetTap(object obj)
	{
		// obj is the MagnetTextType set as OnMagnetTapParams in CreateStoreMagnets.
		MagnetTextType mtt = (MagnetTextType)obj;

		switch (mtt)
		{
			case MagnetTextType.CLUES:
				StoreManager.Screen = StoreScreen.CLUES;
				break;
			case MagnetTextType.POWERS:
				StoreManager.Screen = StoreScreen.POWERS;
				break;
			case MagnetTextType.BANK:
				StoreManager.Screen = StoreScreen.BANK;
				break;
			case MagnetTextType.EQUIP:
				StoreManager.instance.OnEquip();
				break;
			case MagnetTextType.PURCHASE:
				StoreManager.instance.OnPurchase();
				break;
			// Upgrades go through the same OnPurchase path as purchases.
			case MagnetTextType.UPGRADE:
				StoreManager.instance.OnPurchase();
				break;
			case MagnetTextType.BACK:
				new MessageFridgeTapClear();
				break;
			case MagnetTextType.DONE:
				StoreManager.isViewing = false;
				break;
			default:
				Debug.LogWarning(mtt);
				break;
		}
	}

	#endregion Calls From Magnets


}
