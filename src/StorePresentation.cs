using System;
using System.Collections.Generic;
using UnityEngine;

public class StorePresentation : RootHintPresentation
{
	public EquipmentInventory		Inventory;
	public int						IconRows;
	public int						IconsPerRow;
	
	public enum RowLayout
	{
		FILL_ROWS,
		FILL_COLS,
		FILL_EVEN_ROWS
	};
	
	public StoreFront 		Front = StoreFront.NONE;
	public RowLayout		Layout = RowLayout.FILL_COLS;

	public float			DescriptionLineHeight = 3.5f;
	protected float			mIconCostHeight = 0f;

	public StoreIcon		SelectedIcon = null;

	public StoreItemDescription	UseDescription = null;
	public StoreItemDescription	UpgradeDescription = null;

	public bool					PreventDescriptions = false;

	public enum CoinFlareShowRules
	{
		NEVER,
		ALWAYS,
		INTRO_ONLY
	};
	public CoinFlareShowRules	FlareRules;

	public static int MAX_ICONS_PER_ROW = 4;
	
	public override HintType		HType { get { return HintType.NONE; } }
	
	public override bool			isGameplayPresentation { get { return false; } }
	
	public bool	HasInventory { get { return Inventory != null; } }
	public int  InventorySlots { get { return (HasInventory ? Inventory.SlotCount : 0); } }

	public int			SupportedIconCount { get { return IconRows * IconsPerRow; } }
	public float		CostHeight { get { return mIconCostHeight; } }

	public bool hasSelection	{ get { return (SelectedIcon != null); } }

	public PurchaseIcon[]		Purchases = null;
	public EquipmentIcon[]		Equip = null;
	
	public GetMoreCoinsMagnet	CoinsMagnet = null;
	

	// When Start() runs, it'll set this, but we need
	// ways to determine whether exactly it needs to be hidden again
	protected int mCachedInvSlots = -1;


	public void OnInventoryInitialized()
	{
		mCachedInvSlots = InventorySlots;	// Inventory is in position by now
	}

    public override void OnPresentationActivated()
    {
	    base.OnPresentationActivated();

	    // Activate
		PreventDescriptions = false;
		gameObject.SetActive(true);
		
		// The equipment icons are rebuilt only when the slot count changed since it was last
		// cached. The cache is updated after setup so the icons are prepared before they move to
		// rest.
		if (HasInventory && mCachedInvSlots != InventorySlots) {
			ReadyEquipmentIcons();
			mCachedInvSlots = InventorySlots;	// must perform icon setup before icons
												// are moved into rest position
		}
		

		// Get rid of jumpy animation upon purchase to prep for next round
		// (also allows re-display of cleared icons after store demo)
		if (Purchases != null)
		{
			foreach (PurchaseIcon icon in Purchases)
			{
				// Icons left cleared by a selection would otherwise stay hidden on the next visit.
				icon.Cleared = false;
			}
		}

		// Time for this all store items' costs to be examined:
		// (also, once again, after store demo)
		foreach (PurchaseIcon prc in Purchases)
		{
			prc.UpdateCost();
			prc.UpdateUpgradeStars();
		}
		
		// Show torch at some times, none at others
		if (CoinsMagnet != null)
		{
			// Setting ShowFlareOnEnable only affects the next enable. If the magnet is already
			// active, the flare has to be requested directly.
			bool onEnableFlareVal = (FlareRules != CoinFlareShowRules.NEVER);
			// The OnEnable() corrector coroutine should run regardless of whether it'll be showing
			// a glow or not (the glow serves as magnetic flippiness handling)
			if (!CoinsMagnet.ShowFlareOnEnable && onEnableFlareVal)
			{
				if (CoinsMagnet.gameObject.activeSelf)
				{
					// In this case, OnEnable was called previously; we need to request a glow
					// immediately instead:
					CoinsMagnet.ShowFlare();
				}
			}
			
			CoinsMagnet.ShowFlareOnEnable = onEnableFlareVal;
		}
		else
			Debug.LogWarning("No coin magnet");
		}
			
	
	public override void OnPresentationDeactivated()
	{
		base.OnPresentationDeactivated();
 		StartCoroutine(InactivityDeactivate());    			// Last-second check for any stray persistent elts		
	}


	
	// Some state transitions take tx times to complete
	public override float TransitInBusyTime { get { return StoreManager.FridgeSink.TransitInTime; } }
	public override float TransitOutBusyTime { get { return StoreManager.FridgeSink.TransitOutTime; } }
	
	// Store element position specification
	public static float  Left { get { return PlayAreaConstants.FridgeProps.FridgeFarLeft; } }
	public static float Right { get { return PlayAreaConstants.FridgeProps.FridgeFarRight; } }
	// Vertical limits can change, y RIGHT NOW:
	public float          Top { get { return PlayAreaConstants.FridgeSize.Top - PlayAreaConstants.ShToWorld(StoreManager.Preso.TopOffsetSh); } }
	public float       Bottom { get { return PlayAreaConstants.FridgeSize.Bottom + PlayAreaConstants.ShToWorld(StoreManager.Preso.BottomOffsetSh); } }
	
	public float   IconLeft { get { return Left + PlayAreaConstants.ShToWorld(StoreManager.Preso.IconLeftRightOffsetSh); } }
	public float  IconRight { get { return Right - PlayAreaConstants.ShToWorld(StoreManager.Preso.IconLeftRightOffsetSh); } }

	public Rect  ItemDescriptionArea {
		get {
			float x = Left;
			
			// Generous area for an intro message plus description -
			// not much if any actual use of the full height, but these heights
			// are sometimes important for states with icons
			float y = Bottom;
			float h = PlayAreaConstants.GetFontHeights("Sans").FullHeight * StoreManager.Preso.DescriptionTextScale * DescriptionLineHeight;
			float w = Right - x;
			
			return new Rect(x, y, w, h);
		}
	}
	
	public Rect IconRowArea(int rowIndex, int totalRows = -1)
	{
		float z = RowCenterZ(rowIndex, TotalIconArea, totalRows);
		
		float h = IconHeight;
		float x = Left;
		return new Rect(x, z - h * 0.5f, Right - x, h);
	}	
	
	public Rect TotalIconArea {
		get {
			// Where the icons go:
			Rect descpArea = ItemDescriptionArea;

			// The equipment rectangon is intersected by the parent script based on the player's equipment
			// (i.e., how many slots there are going to be in the icon area) --> constant
			Rect equipArea = EquipmentArea;
			
			// The vertical space is the space between the description area and the equipment area
			float top = descpArea.yMax + PlayAreaConstants.ShToWorld(StoreManager.Preso.Description_RegionSpacingSh);
			float bottom = equipArea.yMin - PlayAreaConstants.ShToWorld(StoreManager.Preso.Equipment_RegionSpacingSh);
			float h = bottom - top;
			
			// The horizontal space is wide open:
			float left = IconLeft;
			float right = IconRight;
			float w = right - left;
			
			return new Rect(left, top, w, h);
		}
	}
	
	public float  IconHeight { get { return StoreManager.Prefabs.PurchaseBox.magnetHeight; } }
	public float   IconWidth { get { return StoreManager.Prefabs.PurchaseBox.magnetWidth; } }
	
	// How far apart our icons sit interior to the icon rectangle we discovered:
	public float RowBoundarySpacing (Rect totalIconArea, int totalRows = -1)
	{
		float iconsZLo = totalIconArea.yMin;
		float iconsZHi = totalIconArea.yMax;
		if (totalRows < 0) totalRows = IconRows;
		// Zero or one row needs no spacing, which also keeps the division below off a single-row
		// case.
		if (totalRows <= 1) return 0f;
		
		float  iconHeight = IconHeight;
		float iconHeights = iconHeight * totalRows;
		float totalSpace = iconsZHi - iconsZLo;
		float excessSpace = totalSpace - iconHeights;
		
		Asserts.Assert (excessSpace > 0f);
		// Splits the leftover height into totalRows + 1 equal gaps, so a gap also sits above the
		// first row and below the last. Example: area 30 high, 2 rows of height 10 gives 10 spare,
		// 10 / 3 ≈ 3.33 per gap.
		return excessSpace / (totalRows + 1);	// allow spacing at top/bottom of total area
	}
	
	// Row center vertical positions will be determined as follows:
	// n rows <= k rows
	public float RowCenterZ (int rowIndex, Rect tIconArea, int totalRows = -1)
	{
		Rect totalIconArea = tIconArea;
		if (totalRows < 0) totalRows = IconRows;
		
		// An out-of-range row index yields -1 rather than a position, so callers must keep
		// rowIndex in [0, totalRows).
		if ((rowIndex < 0) || (rowIndex >= totalRows))
			return -1f;
		
		if (totalRows == 1)
			return totalIconArea.center.y;
		
		float iconsZHi = totalIconArea.yMax;
		float spacing = RowBoundarySpacing(totalIconArea, totalRows);
		
		// Rows are counted from the top. Row 0 sits one gap plus half an icon below yMax, and each
		// later row drops by one gap plus one icon height.
		float rowCenter = iconsZHi - IconHeight * 0.5f;
		rowCenter -= spacing;		// subtract top spacing
		rowCenter -= rowIndex * (spacing + IconHeight);	// move down as many
														// (height+spacing) as necessary
		return rowCenter;
	}		


	public Rect EquipmentArea
	{
		get
		{
			Rect bankArea = BankArea;

			// Equipment is positioned just below the Bank:
			float xt = Left;
			// .. the size is the entire icon region interior parameterized wrt rows / icons per row
			if (HasInventory)
			{
				StoreInventoryBackground b = Inventory.Background;
				
				float z1 = bankArea.yMin - PlayAreaConstants.ShToWorld(StoreManager.Preso.Bank_RegionSpacingSh);
				float h = b.Height;
				float zt = z1 - h;
				
				return new Rect(xt, zt, Right - xt, h);
			}
			else
				return new Rect(xt, bankArea.yMin, Right - xt, 0f);
		}
	}
	public Vector3 EquipmentOnscreenPos
	{
		get
		{
			Rect ea = EquipmentArea;
			return new Vector3(ea.center.x, PlayAreaConstants.instance.MagnetDepth * 0.5f, ea.center.y);
		}
	}
	public Vector3 EquipmentAbovePos
	{
		get
		{
			Vector3 restPos = EquipmentOnscreenPos;
			
			// Retain x/y of onscreen pos (or for animations, should assign offscreen pos dynamically)
			restPos.z = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(10);
			
			return restPos;		
		}
	}
	public Vector3 EquipmentRightPos
	{
		get
		{
			Vector3 restPos = EquipmentOnscreenPos;
			
			// Retain z/y of onscreen pos (or for animations, should assign offscreen pos dynamically)
			restPos.x = PlayAreaConstants.FridgeSize.Right + PlayAreaConstants.ShToWorld(10);
			
			return restPos;		
		}
	}
	public Rect BankArea
	{
		get
		{
			BankDisplay bank = BankManager.instance.StoreBank;
			if (bank == null)
			{
				Debug.LogError("Illegal to set up a store presentation before store resources created");
				return new Rect();
			}
			
			// Position bank just above icons along the top edge of the screen:
			float l = Left;
			float t = Top;
			float h = bank.BankSize.z;
			return new Rect(l, t-h, Right - l, h);
		}
	}
	public Vector3 BankOnscreenPos
	{
		get
		{
			Rect bankArea = BankArea;
			float x = bankArea.center.x;
			
			return new Vector3(x, 0f, bankArea.center.y);
		}
	}

	public Vector3 BankAbovePos
	{
		get
		{
			Rect bankArea = BankArea;
			// Retain x/y of onscreen pos
			Vector3 p = EquipmentAbovePos;
			
			// Retain x/y of onscreen pos (or for animations, should assign offscreen pos dynamically)
			BankDisplay bank = BankManager.instance.StoreBank;
			p.z += (bank.BankSize.z * 0.5f + PlayAreaConstants.ShToWorld(StoreManager.Preso.Bank_RegionSpacingSh));
			
			float x = bankArea.center.x;
			return new Vector3(x, 0f, p.z);
		}
	}

	
	// How far apart our icons sit interior to the icon rectangle we discovered:
	public float ColBoundarySpacing (Rect totalIconArea, bool includeCost = false)
	{
		// The spacing is measured over the full Left..Right span, not over the rectangle that is
		// passed in.
		float iconsXLo = Left;
		float iconsXHi = Right;
		
		// In case of calculating parent's area: don't include cost height
		// otherwise, include cost height
		float cost = (includeCost ? CostHeight : 0f);
		float iconWidth = IconWidth + cost;
		float iconWidths = iconWidth * IconsPerRow;
		
		float totalSpace = iconsXHi - iconsXLo;
		float excessSpace = totalSpace - iconWidths;
		
		Asserts.Assert (excessSpace > 0f);
		
		// Below MAX_ICONS_PER_ROW, gaps are kept at both outer edges (IconsPerRow + 1 gaps). At or
		// above it, there are only the IconsPerRow - 1 gaps between icons, so the row reaches the
		// edges. Example: width 40, 4 icons of width 8 gives 8 spare, 8 / 3 ≈ 2.67.
		if (IconsPerRow < MAX_ICONS_PER_ROW)
		{
			// allow spacing at left/right of window
			return excessSpace / (IconsPerRow+1);
		}
		else
			// In case of Row - populated icons, don't spill over left/right edge of icon area
			// - superfluous space used split between ends / spaces btwn icons
			return excessSpace / (IconsPerRow-1);
	}

	// Col center horizontal positions will be determined as follows:
	// n cols <= k cols
	public float ColCenterX (int colIndex, Rect tIconArea, int totalCols = -1)
	{
		Rect totalIconArea = tIconArea;
		if (totalCols < 0) totalCols = IconsPerRow;
		// colIndex must be below totalCols. A single column is simply centred.
		Asserts.Assert(colIndex < totalCols);
		
		float iconsXLo = totalIconArea.xMin;
		float iconsXHi = totalIconArea.xMax;
		
		if (totalCols == 1)
			return (iconsXHi + iconsXLo) * 0.5f;
			
		float totalSpace = iconsXHi - iconsXLo;
		// The spacing comes from IconsPerRow even when this row has fewer columns, so a short row
		// keeps the same gaps as a full one and is centred instead of stretched.
		float spacing = ColBoundarySpacing(totalIconArea);
		float iconWidth = IconWidth;
		
		float iconWidths = 0;
		// For lightly populated configurations, show a static number of icons (avoid stretched effect).
		// Heavily populated configurations uniformly spread icons out on each row.
		bool tooManyIconsOnSingleRow = (IconsPerRow >= MAX_ICONS_PER_ROW);
		if (tooManyIconsOnSingleRow)
			iconWidths = iconWidth * totalCols + (totalCols - 1) * spacing;
		else
			iconWidths = iconWidth * totalCols + (totalCols + 1) * spacing;
	
		// = totalSpace - iconWidths	(extra space taken up by spacing between icons, left to right)
		float excessSpace = (totalSpace - iconWidths) * 0.5f;
		float colCenter = iconsXLo + excessSpace + iconWidth * 0.5f;
		colCenter += (tooManyIconsOnSingleRow ? 0 : spacing);
		
		colCenter += colIndex * (spacing + iconWidth);
		return colCenter;
	}

	
	
	protected virtual void Start()
	{
		Messenger.Register(typeof(MessageFridgeTapClear), gameObject);
		Messenger.Register(typeof(MessageFreezerItemPicked), gameObject);
		Messenger.Register(typeof(MessageStoreIconSelected), gameObject);
		Messenger.Register(typeof(MessageStoreAvailabilityChange), gameObject);
		Messenger.Register(typeof(MessageEquipmentChange), gameObject);
		Messenger.Register(typeof(MessageStorePurchase), gameObject);
		Messenger.Register(typeof(MessageFridgeSwiped), gameObject);
		
		Messenger.Register(typeof(MessagePurchaseIconSelector), gameObject);
		Messenger.Register(typeof(MessagePurchaseIconClear), gameObject);
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (UseDescription == null) 
			return;
			
		if (hasSelection && !PreventDescriptions)
		{
			// Re-describes only after the old descriptions have fully left and they show a
			// different item, so the two panels never overlap.
			if (!EquipmentMatches && !DescriptionsExposed)
				DescribeEquipment(SelectedEquipment);
		}
		else
		{
			if (UseDescription.Exposed && !UseDescription.inTransition)
				UseDescription.transitState = TransitionState.TRANSIT_OUT;
			if (UpgradeDescription.Exposed && !UpgradeDescription.inTransition)
				UpgradeDescription.transitState = TransitionState.TRANSIT_OUT;
		}
	}
	

	public void CreateResources(bool initActive = false)
	{
		if (Front == StoreFront.NONE)
		{
			Debug.LogError("Cannot create resources for NONE storefront");
			return;
		}
		// just a wrapper for ease of outside hints using the visuals in a special way,
		// like e.g. sample powers on bank
		CreateResources (Front, IconRows, IconsPerRow, RowLayout.FILL_EVEN_ROWS, initActive);
	}
	
	public void CreateResources(StoreFront front, int iconRows, int iconsPerRow, RowLayout layout = RowLayout.FILL_EVEN_ROWS, bool initActive = false)
	{
		Front = front;
		EquipmentInventory inv = StoreManager.GetInventory(front);
		if (inv != null)
		{
			inv.Parent = this;
			inv.Background.transform.localPosition = EquipmentOnscreenPos;
		}


		SetupPresentation(inv, iconRows, iconsPerRow, layout, front);
		
		// Time to determine the icons' transforms (this is the only way to get icons' local positioning
		// withing the new framework)
		ReadyPurchaseIcons();
		ReadyEquipmentIcons();
		
		// Keep it enabled only to run setup steps (we call ReadyPurchaseIcons, ReadyEquipmentIcons) and
		// to remain in sync with gameplay presos
		if(!initActive)
			gameObject.SetActive(false);
	}

	// This one is NOT A REPLACEMENT for Array.Sublist
	protected static T[]	ArraySegment<T> (T[] a, int offset, int count)
	{
		if (a == null)
			return null;
		
		// Asking for the whole array returns the same instance, not a copy. Callers that later
		// change the result also change the source.
		if ((offset == 0) && (count == a.Length))
			return a;	// don't make a new array in this degenerate user case
			
		// An over-long request is logged and clipped to the end of the array instead of throwing.
		// A negative count is not guarded and would fail at allocation.
		if (offset + count > a.Length)
		{
			Debug.LogError("Too long");
			count = a.Length - offset;	// user benefit of the doubt mapped to OOB segment end
		}
		
		T[] s = new T[count];
		// For each in {first str..first str+count-1} dst index starts at 0:
		for (int i = offset, j = 0; i < offset + count; ++i, ++j)		
			s[j] = a[i];
		return s;
	}
	
	
	// Reformat purchase icons on each new bank selection:
	// Bloated with visual element management due to limiting functionalities of the current
	// framework:
	// - return dot visuals to color
	// - set various statuses (some clearing, some not)
	// - absolute requirement for DESTROYING old items. Because securing the same storage slot
	//   will yield 2x the number of icons per configuration problems, failure to resolve
	//   same indicates a problem with the calling entity.
	public void ReadyPurchaseIcons()
	{
		if (Front == StoreFront.NONE)
		{Debug.LogError("Presentation not setup");return;}
		
		// Purchase slot i must always hold storeEquip[i]. Both the existing-icon assert and the
		// later concatenation rely on that index match.
		EquipmentType[] storeEquip = StoreManager.StoreEquipment(Front);
		int wantIconCount = storeEquip.Length;
		Texture2D[] circumstantialTex = new Texture2D[wantIconCount];
		for (int i = 0; i < circumstantialTex.Length; ++i)
			circumstantialTex[i] = MagnetMaker.AssociatedTexture(storeEquip[i]);
		
		// Two possible ways of taking the icons and stuffing them into the provided borders
		Vector3[] memberPositions;
		if (Layout == RowLayout.FILL_EVEN_ROWS)
			memberPositions = LayoutEvenRows(wantIconCount);
		else if (Layout == RowLayout.FILL_ROWS)
			memberPositions = LayoutHorizontally(wantIconCount);
		else
			memberPositions = LayoutVertically(wantIconCount);
		
		// Destroy any icons which won't have a position
		bool preserveMagnets = isActivePreso;
		int usedInSetupCount = 0;
		int indicateRoomForMoreIcons = wantIconCount;
		if (Purchases != null)
		{
			for (int i = 0; i < Purchases.Length; ++i)
			{
				// Guarantee no misassignment of storage slot
				Asserts.Assert(Purchases[i].EquipType == storeEquip[i]);
				
				if (preserveMagnets)
					Purchases[i].TransferTo(memberPositions[i]);
				else
					Purchases[i].MoveTo(memberPositions[i]);
			}
			// From here indicateRoomForMoreIcons counts only the new icons still needed beyond
			// those that already exist.
			usedInSetupCount = Purchases.Length;
			indicateRoomForMoreIcons = wantIconCount - usedInSetupCount;
			
			// Icons past the new wanted count are removed from mElements before they are
			// destroyed, so the element list never keeps destroyed objects.
			for (int i = wantIconCount; i < usedInSetupCount; ++i)
			{
				mElements.Remove(Purchases[i]);
				Destroy(Purchases[i].gameObject);
			}   
		}

		// Slot 0 is created on its own, as a heart icon when it holds the heart purchase. This needs
		// at least one store item, because index 0 is read with no check.
		PurchaseIcon he = storeEquip[0].Power == PowerType.HEART_PURCHASE
			? HeartPurchaseIcon.CreateHeartInstance(circumstantialTex[0], storeEquip[0], this, memberPositions[0])
			: PurchaseIcon.CreateInstance(circumstantialTex[0], storeEquip[0], this, memberPositions[0]);
		PurchaseIcon[] newSpawned = PurchaseIcon.CreateInstances(
			ArraySegment(circumstantialTex, 1, indicateRoomForMoreIcons - 1),
			ArraySegment(storeEquip, 1, indicateRoomForMoreIcons - 1),
			this,
			ArraySegment(memberPositions, 1, indicateRoomForMoreIcons - 1));
		
		// Rebuilds a single array with the heart icon first, followed by the generic icons in
		// store order.
		PurchaseIcon[] spawned = new PurchaseIcon[newSpawned.Length + 1]; // heartspecific
		spawned[0] = he;
		for (int i = 1; i < spawned.Length; ++i)
			spawned[i] = newSpawned[i-1];
		
		foreach (PurchaseIcon icon in spawned)
			mElements.Add(icon);

		// Reconfigure coins magnet, but do not reposition it unless necessary to do so
		if (CoinsMagnet == null)
		{
			CreateCoinsMagnet();
		}
		// The coins magnet is added to mElements on every call, including when it already existed.
		mElements.Add(CoinsMagnet);
		
		if (Purchases != null)
		{
			PurchaseIcon[] concatFrags = Purchases;
			// When the count grows, old icons keep their slots and the new ones are appended after
			// them. When it does not grow, the array is cut down to wantIconCount.
			Purchases = new PurchaseIcon[wantIconCount];	// and {a,b} -> NEWa -> {a,b,NEWa}
			if (wantIconCount > concatFrags.Length)
			{
				concatFrags.CopyTo(Purchases, 0);
				spawned.CopyTo(Purchases, concatFrags.Length);
				
				// Icons added while the screen is showing slide in flat on the surface, instead of
				// using the default drop-in.
				if (preserveMagnets)
				{
					// Override default movement mode to swirl on-screen, not above pop-down anim:
					foreach (PurchaseIcon icon in spawned)
					{
						icon.MoveMode = SinkAnimation.MovementMode.PLANAR;
						icon.transitState = TransitionState.TRANSIT_IN;
					}
				}
			}
			else
				Purchases = ArraySegment(concatFrags, 0, wantIconCount);
		}
		else
		{
			// Just spawned everything
			Purchases = spawned;
		}
			
		// Determine proper collider sizes
		float mWidth = IconWidth + PlayAreaConstants.ShToWorld(10);
		float mHeight = IconHeight + PlayAreaConstants.ShToWorld(10);
		float mDepth = PlayAreaConstants.instance.MagnetDepth;

		// Collider size is limited to the actual gap between neighbours, so touch areas do not
		// overlap. With 2 or fewer positions the padded icon size is used as it stands.
		if (memberPositions.Length > 2)
		{
			// Assumes positions 0 and 1 share a row. The vertical gap is taken from the first
			// position whose z differs from the first row.
			float xSep = Mathf.Abs(memberPositions[1].x - memberPositions[0].x);
			float ySep = mHeight;
			float zHiStd = memberPositions[0].z;
			for (int i = 1; i < memberPositions.Length; ++i)
			{
				if (memberPositions[i].z != zHiStd)
				{
					ySep = Mathf.Abs(memberPositions[i].z - zHiStd);
					break;
				}
			}
			
			mWidth = Mathf.Min(xSep, mWidth);	// xSep is the width of the icons
			mHeight = Mathf.Min(ySep, mHeight);	// ySep is the height with spacing included
		}
		
		Vector3 mSize = new Vector3(mWidth, mDepth, mHeight);
		
		foreach (PurchaseIcon i in Purchases)
		{
			i.SetColliderSize(mSize);
		}
	}
	
	// Reformat equipment icons as needed. Mainly, configure the type of equipment in
	// each slot, since this (unlike the purchase level of equipment) will likely vary over
	// time and even ahead of any animation-related illusion
	public void ReadyEquipmentIcons(bool tossIcons = false)
	{
		if (Front == StoreFront.NONE)
		{Debug.LogError("Presentation not setup");return;}
		
		if (Inventory != null)
		{
			StoreInventoryBackground invBackground = Inventory.Background;
			
			// The icon array is rebuilt only when the slot count changed. Otherwise the existing
			// icons are set up again in place.
			bool reallocEquipArray = (Equip == null) || !(Equip.Length == Inventory.SlotCount);
			
			// Check whether the inventory actually has different
			// icon types in its slots before going to a toss.
			// The only check performed is that icon[i].type == inventory[i]
			bool[] saveSlots = null;
			// With tossIcons set, only slots whose equipment type differs from the current icon,
			// or that are new, get tossed.
			if (tossIcons && Equip != null && Equip.Length > 0)
			{
				saveSlots = new bool[Inventory.SlotCount];
			
				if (Equip != null)
				{
					for (int i = 0; i < saveSlots.Length; ++i)
					{
						// walking off end of current array means icon must be restacked
						if (i < Equip.Length)
							saveSlots[i] = (Inventory.GetSlot(i) != Equip[i].EquipType);
						else
							saveSlots[i] = true;
					}
				}
			}
							
			// Reallocate if # of inventory positions has grown expanded or shrunk
			if (Equip != null && reallocEquipArray)
			{
				foreach (EquipmentIcon i in Equip)
					Destroy(i.gameObject);
			}
				
			
			// The inventory and its background must agree on slot count, because SetupIcon indexes
			// both with the same i.
			Asserts.Assert (Inventory.SlotCount == Inventory.Background.SlotCount);
			EquipmentIcon[] equip;
			
			// Sync icon instances to inventory
			if (reallocEquipArray)
				equip = EquipmentIcon.CreateInstances(Inventory.SlotCount, this);
			else
				equip = Equip;	// just setup icons
			
			for (int i = 0; i < equip.Length; ++i)
			{
				equip[i].SetupIcon(i, Inventory.GetSlot(i), invBackground);

				if (saveSlots != null && saveSlots[i])
					equip[i].Toss(0);		// do not wait when equipping during hints, etc.
			}
			
			Equip = equip;
		}
	}
	
	private void CreateCoinsMagnet()
	{
		// Now set it up with the right depth, position
		CoinsMagnet = GetMoreCoinsMagnet.CreateInstance(this, MagnetMaker.Freezer.MagnetTextScale);
		
		
		// Bottom edge of icons region:
		Rect total = TotalIconArea;
		// Places the magnet 55% of the way from the bottom of the screen area up to the lower edge
		// of the icon area.
		float z = Mathf.Lerp(PlayAreaConstants.FridgeSize.Bottom, total.yMin, 0.55f);
		Vector3 magnetPos = new Vector3(total.center.x, PlayAreaConstants.instance.MagnetDepth * 0.5f, z);
		
		CoinsMagnet.transform.position = magnetPos;
		CoinsMagnet.SetInterfacePos(magnetPos);
		
		StandardSinkBase ssb = CoinsMagnet.SinkAnim as StandardSinkBase;
		// The sink animation is configured before the magnet is parented, so it starts from the
		// world position set above.
		ssb.Setup(PlayAreaConstants.instance.FridgeGeometry, CoinsMagnet, CoinsMagnet.magnetSize * 0.5f,
		          StoreManager.FridgeSink, 0, CoinsMagnet);
		
		CoinsMagnet.transform.parent = transform;		// all our game item is a child of the store manager
		
	}
	
	
	private void _FreezerItemPicked(MessageFreezerItemPicked msg)
	{
		// Untap logic --> we want to untap when user takes his hand off the freezer; no/there is no picked object
		if (msg.Picked == null)
			ClearTaps();
	}
	
	private void _FridgeTapClear(MessageFridgeTapClear msg)
	{
		// We only get this message when user has tapped on the fridge background (not a purchase icon
		// or inventory icon)
		ClearTaps();
	}
	
	private void _StoreIconSelected(MessageStoreIconSelected msg)
	{
		if (Purchases != null)
		{
			SelectedIcon = msg.Icon;
			
			TransitOutDescriptions();		// Either starts tx out or doesn't, and hopefuly
											// will be restarted ASAP
			
			if (Equip != null)
			{
				foreach (EquipmentIcon icon in Equip)
				{
					if (msg.Icon != icon && icon.Untap())
						MarkBusy(StoreIcon.ZoomTime);
				}
			}
		}
		// Otherwise, we aren't the presentation associated with the message
	}
	
	private void _StoreAvailabilityChange(MessageStoreAvailabilityChange msg)
	{
		ReadyPurchaseIcons();
	}
	
	private void _EquipmentChange(MessageEquipmentChange msg)
	{
		// recreate the inventory icons whenever somebody anywhere changes the inventory
		if (msg.Inv == Inventory)
			ReadyEquipmentIcons(true);
	}
		
	
	private void _StorePurchase(MessageStorePurchase msg)
	{
		if (msg.Equipment == null) return;	// possible ->> not our problem
		if (msg.Equipment.Front != Front) return;	// not our problem
		
		EquipmentType equip = msg.Equipment;
		
		// If this method is being called, we have purchased one of our inventory items.  The
		// StoreIcon.PerformPurchase() all the work of actually granting the item, now
		// we need to upgrade the item graphics:
		PurchaseIcon purch = GetPurchaseIcon(equip);
		if (purch == null)
		{
			Debug.LogWarning("No purchase icon for equipment " + equip.Hint + "::" + equip.Power);
			return;
		}
		
		
		StartCoroutine(purch.DelayedUpdateUpgradeStars(0.85f));
		purch.DelayedUpdateCost();
		
		// NOTE: Sometimes hints turn the store visuals on for a moment, and a new purchase occurs.  In this case,
		// tx descriptions coordinates are now wrong and would use transit vector between two bad points,
		// displaying wrongly.  Re-setup all coordinates under this condition:
		TransitOutDescriptions();
	}

	private void _FridgeSwiped(MessageFridgeSwiped msg)
	{
		// swipe changes Store front
		EquipDragCollider dragCollider = StoreManager.Drag.DragCollider;
		// Swipes are ignored while dragging and for 0.1 s after a drag ends, so the end of a drag
		// is not read as a storefront swipe.
		if (dragCollider.isActive)
			return;
		
		float swipeRecencyInterval = Time.time - dragCollider.LastActiveTime;
		if (swipeRecencyInterval < 0.1f)
		{
			return;
		}

		// A left swipe goes to the previous storefront and a right swipe to the next one.
		if (msg.Direction == FingerGestures.SwipeDirection.Left)
		{
			StoreManager.PrevFront();
		}
		else if (msg.Direction == FingerGestures.SwipeDirection.Right)
		{
			StoreManager.NextFront();
		}
	}

	private void _PurchaseIconSelector(MessagePurchaseIconSelector msg)
	{
		bool anyTapped = false;
		PurchaseIcon tapped = null;
		// Only the icon named by the message may be the tapped one. A different tapped icon aborts
		// the selection.
		foreach (PurchaseIcon icontap in Purchases)
		{
			anyTapped |= icontap.IsTapped();
			if (icontap.IsTapped())
				tapped = icontap;
		}
		if (anyTapped && tapped != msg.Icon)
		{
			Debug.LogWarning ("Illegal tapped icon!");
			return;
		}
		
		// Regardless of which selector has been tapped, animate all off the screen
		// NOTE: temporarily get a quicker # of icons, then all at once sink presentation view
		SinkAnimationParams F = StoreManager.FridgeSink;
		float iconTransitIn = StoreManager.FreezerSink.TransitInTime;
		float storeTransitIn = StoreManager.Preso.FridgeTransitInTime;
		// Speeds up the fridge sink to match the icon transit time. Durations scale by the ratio
		// and velocity by its inverse. Example: icon 0.5 s against store 1.0 s gives ratio 0.5,
		// which halves the times and doubles the velocity.
		float ratio = iconTransitIn / storeTransitIn;
		
		F.TransitInTime = StoreManager.Preso.FridgeTransitInTime * ratio;
		F.TransitOutTime = StoreManager.Preso.FridgeTransitOutTime * ratio;
		F.AverageAnimationVelocity = StoreManager.Preso.FridgeAverageSinkVelocity / ratio; 
		
		foreach (PurchaseIcon icon in Purchases)
		{
			if (icon == msg.Icon)
				icon.ExecuteSelection();
			else
			{
				// Every icon that is not selected must be visible here. The clear handler below
				// reverses this exactly.
				Asserts.Assert(!icon.Cleared);
				
				icon.Cleared = true;
				icon.MoveMode = SinkAnimation.MovementMode.VERTICAL;
				icon.transitState = TransitionState.TRANSIT_OUT;
			}
		}
		
		if (CoinsMagnet != null)
		{
			CoinsMagnet.MoveMode = SinkAnimation.MovementMode.VERTICAL;
			CoinsMagnet.transitState = TransitionState.TRANSIT_OUT;
		}
		

		float transOut = StoreIcon.ZoomTime;
		float transIn = StoreManager.FridgeSink.TransitInTime;			// allow the icons to move fast, whereafter...
		// The screen stays busy for the longer of the zoom and the sink-in time, plus a 0.05 s
		// margin.
		float storesBusy = Mathf.Max(transOut, transIn);
		MarkBusy(storesBusy + 0.05f);									// ...out animation lasts a little longer
	}

	
	private void _PurchaseIconClear(MessagePurchaseIconClear msg)
	{
		bool anyTapped = false;
		foreach (PurchaseIcon icontap in Purchases)
		{
			anyTapped |= icontap.IsTapped();
		}
		// With nothing tapped, the subscreen is still closed, so the user is not left stranded.
		if (!anyTapped)
		{
			// NOT AN ERROR, can happen if one of the petsold things goes off with two touches
			Debug.LogWarning("No tapped item!");
			// Still go back to the fridge though, since the user was scared straight out of the peephole
			// Avoids issues with pet being fed item w/o reward going back to the fridge above its own empty fridge :-/
			StoreManager.ClearSubscreen();
			return;
		}
		
		SinkAnimationParams F = StoreManager.FridgeSink;
		float iconTransitIn = StoreManager.FreezerSink.TransitInTime;
		float storeTransitIn = StoreManager.Preso.FridgeTransitInTime;
		float ratio = iconTransitIn / storeTransitIn;
		
		F.TransitInTime = StoreManager.Preso.FridgeTransitInTime * ratio;
		F.TransitOutTime = StoreManager.Preso.FridgeTransitOutTime * ratio;
		F.AverageAnimationVelocity = StoreManager.Preso.FridgeAverageSinkVelocity / ratio; 
		
		foreach (PurchaseIcon icon in Purchases)
		{
			if (icon.IsTapped())
			{
				icon.OnUnselected();
			}
			else
			{
				// Mirrors the selector handler: only icons it cleared are brought back in.
				Asserts.Assert(icon.Cleared);
				
				icon.Cleared = false;
				icon.MoveMode = SinkAnimation.MovementMode.VERTICAL;
				icon.transitState = TransitionState.TRANSIT_IN;
			}
		}
		
		if (CoinsMagnet != null)
		{
			CoinsMagnet.MoveMode = SinkAnimation.MovementMode.VERTICAL;
			CoinsMagnet.transitState = TransitionState.TRANSIT_IN;
			// After an intro, the flare returns only under ALWAYS, so INTRO_ONLY shows it once.
			CoinsMagnet.ShowFlareOnEnable = (FlareRules == CoinFlareShowRules.ALWAYS);
		}

		float transOut = StoreIcon.ZoomTime;
		float transIn = StoreManager.FridgeSink.TransitInTime;			// allow the icons to move fast, whereafter...
		float storesBusy = Mathf.Max(transOut, transIn);
		MarkBusy(storesBusy + 0.05f);									// ...out animation lasts a little longer
	}

	
	public void ClearTaps()
	{
		SelectedIcon = null;
		
		TransitOutDescriptions();
		if (Purchases != null)
		{
			foreach (PurchaseIcon icon in Purchases)
			{
				icon.Untap();
			}
		}
		if (Equip != null)
		{
			foreach (EquipmentIcon icon in Equip)
			{
				if (icon.Untap())
					MarkBusy(StoreIcon.ZoomTime);
			}
		}
	}
	
	// We can settle ambiguities around (umm, fickle) tx down / tx up
	// messages; if the current equipment selection doesn't match the
	// descriptions we're showing, there's no reason to keep the descriptions
	private void TransitOutDescriptions()
	{
		if (UseDescription == null) 
			return;
			
		UseDescription.transitState = TransitionState.TRANSIT_OUT;
		UpgradeDescription.transitState = TransitionState.TRANSIT_OUT;
		
		// Once both descriptions have finished leaving, the current selection is described again.
		// This can be deferred to Update while they are still exposed.
		if (!DescriptionsExposed && hasSelection)
			DescribeEquipment(SelectedEquipment);
	}

	public PurchaseIcon	GetPurchaseIcon(EquipmentType eq)
	{
		if (Purchases == null) return null;
		foreach (PurchaseIcon icon in Purchases)
		{
			if (icon.EquipType == eq)
			{
				return icon;
			}
		}
		return null;
	}
	
	public bool SelectPurchaseIcon (EquipmentType eq)
	{
		// Find an icon by checking all StoreIcons
		PurchaseIcon icon = GetPurchaseIcon(eq);
		if (icon != null)
		{
			icon.Tap (null);
			return true;
		}
		return false;
	}
	
	protected EquipmentType SelectedEquipment
	{
		get
		{
			if (SelectedIcon != null)
				return SelectedIcon.EquipType;
			return null;
		}
	}
	protected EquipmentType DescriptionEquipment
	{
		get
		{
			if (UseDescription.ItemToDescribe != null)
				return UseDescription.ItemToDescribe;
			return UpgradeDescription.ItemToDescribe;
		}
	}
	protected bool EquipmentMatches
	{
		get
		{
			return (SelectedEquipment == DescriptionEquipment);
		}
	}
	protected bool DescriptionsExposed
	{
		get
		{
			return (UseDescription.Exposed || UpgradeDescription.Exposed);
		}
	}
	
	public void SetupPresentation(EquipmentInventory inv, int iconRows, int iconsPerRow, RowLayout layout, StoreFront front)
	{
		Inventory = inv;
		Layout = layout;
		IconRows = iconRows;
		IconsPerRow = iconsPerRow;
		
		// Need to capture the height of our cost texts - this is an estimate, and assumed to
		// remain constant
		FontHeights fh = PlayAreaConstants.GetFontHeights("Sans");
		// The cost text height is estimated once here and treated as constant afterwards.
		mIconCostHeight = fh.Ascender * fh.FullHeight * MagnetMaker.FridgeHint.SmallTextScale;

		UseDescription = StoreManager.Preso.UseDescription;
		UpgradeDescription = StoreManager.Preso.UpgradeDescription;
	}

	public Vector3[] LayoutEvenRows (int nIcons)
	{
		// We depend on some things being a certain way for the given rectangle:
		if ((IconRows == 2 && IconsPerRow >= 3) ||
			(IconRows == 3 && IconsPerRow == 3)) {}
		else throw new System.NotImplementedException();
		
		Vector3[] pos = new Vector3[nIcons];
		Rect box = TotalIconArea;
		
		int totalRows;
		// Up to 3 icons use one row. With a 3-row grid, 4 to 6 icons use two rows and 7 or more
		// use three.
		if (IconRows == 2)
			totalRows = ((nIcons > 3) ? 2 : 1);
		else
			totalRows = ((nIcons > 3) ? ((nIcons > 6) ? 3 : 2) : 1);
		
		// Determine # of icons/row - we fill rows in order so all
		// remaining rows will be equal
		int[] iconsPerRow;
		if (totalRows == 1)
			iconsPerRow = (new int[]{nIcons});
		else if (totalRows == 2)
			iconsPerRow = (new int[]{Mathf.FloorToInt((float)nIcons * 0.5f), Mathf.CeilToInt((float)nIcons * 0.5f)});
		else
		{
			// 7 splits as 3, 3, 1
			Asserts.Assert(totalRows == 3);
			iconsPerRow = new int[totalRows];
			// Three rows hold 3, 3 and nIcons - 6 icons. With nIcons from 7 to 9, row 0 always
			// gets 3. More than 9 icons would overflow the rows that were sized here.
			iconsPerRow[0] = (nIcons + 2) / 3;
			iconsPerRow[1] = nIcons > 6 ? 3 : 2;
			iconsPerRow[2] = nIcons - 6;
		}
		
		// Determine the positioning
		int cumIndex = 0;
		float defY = PlayAreaConstants.instance.MagnetDepth * 0.5f;
		for (int row = 0; row < totalRows; ++row)
		{
			float rowZ = RowCenterZ(row, box, totalRows);
			int colsInRow = iconsPerRow[row];
			for (int col = 0; col < colsInRow; ++col)
			{
				float colX = ColCenterX(col, box, colsInRow);
				
				pos[cumIndex++] = new Vector3(colX, defY, rowZ);
			}
		}

		return pos;
	}
	// Fill rows left to right:
	public Vector3[] LayoutHorizontally (int nIcons)
	{
		Vector3[] pos = new Vector3[nIcons];
		Rect box = TotalIconArea;
		
		// Iterate all icons, determining the iteration counts
		int totalRows = 1 + (nIcons - 1) / IconsPerRow;
		
		int cumIndex = 0;
		float defY = PlayAreaConstants.instance.MagnetDepth * 0.5f;
		for (int row = 0; row < totalRows; ++row)
		{
			float rowZ = RowCenterZ(row, box, totalRows);
			// The last row holds only the remainder, and that count is what ColCenterX centres on.
			int colsInRow = Mathf.Min(nIcons - row * IconsPerRow, IconsPerRow);
			for (int col = 0; col < colsInRow; ++col)
			{
				float colX = ColCenterX(col, box, colsInRow);
				
				pos[cumIndex++] = new Vector3(colX, defY, rowZ);
			}
		}

		return pos;
	}
	// Fill columns top to bottom
	public Vector3[] LayoutVertically (int nIcons)
	{
		Vector3[] pos = new Vector3[nIcons];
		Rect box = TotalIconArea;
		
		// Iterate all icons, determining the iteration counts
		int totalCols = 1 + (nIcons - 1) / IconRows;
		
		int cumIndex = 0;
		float defY = PlayAreaConstants.instance.MagnetDepth * 0.5f;
		for (int col = 0; col < totalCols; ++col)
		{
			float colX = ColCenterX(col, box, totalCols);
			int rowsInCol = Mathf.Min(nIcons - col * IconRows, IconRows);
			for (int row = 0; row < rowsInCol; ++row)
			{
				float rowZ = RowCenterZ(row, box, rowsInCol);
				
				pos[cumIndex++] = new Vector3(colX, defY, rowZ);
			}
		}

		return pos;
	}

	protected void DescribeEquipment(EquipmentType eq)
	{
		bool useReady, upgradeReady;
		PrepareDescriptions(eq, out useReady, out upgradeReady);
			
		if (useReady)
			UseDescription.transitState = TransitionState.TRANSIT_IN;
		if (upgradeReady)
			UpgradeDescription.transitState = TransitionState.TRANSIT_IN;
	}
	

	public void PrepareDescriptions(EquipmentType eq, out bool usePrepared, out bool upgradePrepared)
	{
		int whichDescs = 2;		// 1 = central, 2 = bottom / top
		// Case (a) - no upgrade --> central description
		if (!eq.IsPurchased || !eq.HasUpgrade)
			whichDescs = 1;
		
		if (whichDescs < 2)
		{
			if (!eq.IsPurchased)
			{PrepareUpgradeDescription(eq, CentralDescriptionPos(), 0f);		usePrepared = false;	upgradePrepared = true;}
			else
			{PrepareCurDescription(eq, CentralDescriptionPos(), 0f);			usePrepared = true;		upgradePrepared = false;}
		}
		else
		{
			PrepareCurDescription(eq, BottomDescriptionPos(), 0f);
			PrepareUpgradeDescription(eq, TopDescriptionPos(), StoreManager.Preso.SecondDescriptionDelay);
			
			usePrepared = true;
			upgradePrepared = true;
		}
	}

	private Vector3 CentralDescriptionPos()
	{
		Rect r = ItemDescriptionArea;
		float z = (r.yMin + r.yMax) * 0.5f;
		float x = Left + StoreManager.Preso.UseDescription.Width * 0.55f;
		return new Vector3(x, PlayAreaConstants.instance.MagnetDepth * 0.5f, z);
	}
	
	private Vector3 BottomDescriptionPos()
	{
		Rect r = ItemDescriptionArea;
		
		float h = StoreManager.Preso.UseDescription.Height;
		float z = r.yMin + h * 0.5f;
		float x = Left + StoreManager.Preso.UseDescription.Width * 0.575f;	// aid centering description
		
		return new Vector3(x, PlayAreaConstants.instance.MagnetDepth * 0.5f, z);
	}
	
	private Vector3 TopDescriptionPos()
	{
		Rect r = ItemDescriptionArea;

		float h = StoreManager.Preso.UseDescription.Height;
		float z = r.yMin + h * 1.735f;

		// Preso description depth determines space for label
		FontHeights fh = PlayAreaConstants.GetFontHeights("Sans");
		z += fh.FullHeight * StoreManager.Preso.UseDescription.LabelScale;
		
		float x = Left + StoreManager.Preso.UseDescription.Width * 0.525f;
		float y = StoreManager.Preso.UpgradeDescriptionHeight + PlayAreaConstants.instance.MagnetDepth * 0.5f;
		return new Vector3(x, y, z);
	}

	// Clipping
	protected float DistanceFromScreen(float x, float w)
	{
		// Return positive value of display off to the right
		x -= w;
		return (PlayAreaConstants.FridgeSize.Right - x  + PlayAreaConstants.ShToWorld(5));
	}
	
	private void PrepareCurDescription(EquipmentType eq, Vector3 p, float waitTime)
	{
		StoreItemDescription desp = StoreManager.Preso.UseDescription;
		
		string upgradeDsp = "Level " + eq.UpgradeLevel;
		// The level label is blank when an item has fewer than 2 upgrade levels.
		if (eq.UpgradeCount < 2)
			upgradeDsp = string.Empty;
			
		desp.Setup(eq.CurDescription, eq.UpgradeLevel, 0, PowerTypeUtils.DescriptionName(eq.Power), upgradeDsp);
		desp.WaitTime = waitTime;
		desp.OnscreenPos = p;
		
		// The offscreen start sits past the right edge of the screen, by the half-width plus a
		// small margin, so the panel slides in from the right.
		p.x += DistanceFromScreen(p.x, desp.Width * 0.5f);
		desp.OffscreenPos = p;
		desp.Tx.localPosition = p;
	}
	
	private void PrepareUpgradeDescription(EquipmentType eq, Vector3 p, float waitTime)
	{
		StoreItemDescription desp = StoreManager.Preso.UpgradeDescription;
		
		string upgradeDsp = "Level " + (eq.UpgradeLevel + 1);
		if (eq.UpgradeCount < 2)
			upgradeDsp = string.Empty;
		
		desp.Setup(eq.NextDescription, eq.UpgradeLevel + 1, eq.PurchaseCost, PowerTypeUtils.DescriptionName(eq.Power), upgradeDsp);
		desp.WaitTime = waitTime;
		desp.OnscreenPos = p;
		
		p.x += DistanceFromScreen(p.x, desp.Width * 0.5f);
		desp.OffscreenPos = p;
		desp.Tx.localPosition = p;
	}
	

	// Animations of the parent's presentation were executed during the store manager's preso -
	// set positions and start/end states according to the received animation
	public override TransitionState transitState
	{
		get
		{
			return mTransitState;
		}
		set
		{
			// The object is activated first, so transitions also run on a screen that is currently
			// hidden.
			if (!gameObject.activeSelf)
				gameObject.SetActive(true);
			
			base.transitState = value;		// not quite the same; still allow nested sink anim states
			
			bool inStore = StoreManager.isViewing;
			bool toss = ((value == TransitionState.TRANSIT_OUT));
			bool bankMoved = false;
			
			// Inventory display on/offscreen is determined __solely__ by store availability - if
			// your store shows equipment in any mode, the inventory icons need to show, otherwise
			// they don't (these are the rules)
			if (!inStore && toss)
			{
				TransitOutBankEquipment();
				bankMoved = true;
			}
			else if (inStore && !toss && !StoreManager.WasPriorStore)
			{
				// Only the first transit-in of a store visit moves the bank, because this flag
				// blocks repeats.
				StoreManager.WasPriorStore = true;		// flag a requirement when future hint orders Tx back in
				
				TransitInBankEquipment();
				bankMoved = true;
			}
			
			// prepare transits when we return to store
			if (Inventory != null && !bankMoved && !toss)
			{
				StoreInventoryBackground invBg = Inventory.Background;
				if (Front == StoreFront.POWERS)
					invBg.WaitingBackground = StoreManager.Equipage.PowersInventory.Background;
				else
				{
					Asserts.Assert(Front == StoreFront.CLUES);
					invBg.WaitingBackground = StoreManager.Equipage.CluesInventory.Background;
				}
			}
			
			// Other parts are quite different, and consistent across storefronts (only need
			// general animation style to determine offscreen pos, not that the tx moves
			// vertically and storefront moves horizontally)
			if (Inventory && !bankMoved)
			{
				if (toss)
					TransitOutEquipment(EquipmentRightPos);
				else
					TransitInEquipment(EquipmentRightPos);
			}
		}
	}

	private void TransitInBankEquipment()
	{
		// Position the tweezing interface until our big join transition is put back out
		// --> correctly locates element when join is returned
		TransitInEquipment(EquipmentAbovePos);
	}
	
	private void TransitOutBankEquipment()
	{
		// Assumption: You're exiting or entering the store and
		// need the bank to animate close / open in the usual, expected manner
		if (Inventory != null)
		{
			// Prepare bank inventory to transition out if relevant
			StoreInventoryBackground invBg = Inventory.Background;
			// Clears any pending background swap, so an equipment change does not play during the
			// store exit.
			invBg.WaitingBackground = null;			// cancel store equip change transit during store tx
			
			TransitOutEquipment(EquipmentAbovePos);
		}
	}
	
	private void TransitInEquipment(Vector3 offscreenPos)
	{
		if (Inventory == null) return;
		
		StoreInventoryBackground invBg = Inventory.Background;
		invBg.WaitingBackground = null;					// equip change sequencer transition starts; don't secretly swap here
		
		invBg.BeginTransitIn(offscreenPos, EquipmentOnscreenPos);
	}
	private void TransitOutEquipment(Vector3 offscreenPos)
	{
		if (Inventory == null) return;
		
		StoreInventoryBackground invBg = Inventory.Background;
		invBg.BeginTransitOut(StoreManager.Preso.DescriptionTransitTime * 1.25f);
	}
}
