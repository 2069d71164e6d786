using UnityEngine;

/// <summary>
/// Internal powers manager
/// </summary>
public class PowerManager : StoreFrontManager <PowerType> {
    /// <summary>
    /// Singleton set in Awake; every static accessor below dereferences it, so none may be called
    /// before the first PowerManager has woken.
    /// </summary>
    public static PowerManager instance;
    public EquipmentInventory Inventory; /* Should this live here?  Should it live in store control? */
    public PowerEquipmentType[] PowerEquipment;
    
    private PartOfSpeechDetPower  mPartOfSpeech;
    private ExtraClueDetPower mExtraCluePower;
    private ButterflyDetPower mButterflies;
    private ShootingStarsDetPower mShootingStars;
    private ConfettiDetPower mConfetti;
    
    /// <summary>
    /// Data structure for power textures.
    /// </summary>
    [System.Serializable] public class PowerDescriptor {
        public PowerType PType;
        public Texture Tex;
    }
    /// <summary>
    /// Powe textures
    /// </summary>
    public PowerDescriptor[] Powers = new PowerDescriptor[0];
    
    /// <summary>
    /// Which store catalog are we?
    /// </summary>
    /// <value>The name of the store.</value>
    public override StoreFront Front {
        get {
            return StoreFront.POWERS;
        }
    }
    
    /// <summary>
    /// Which inventory object equips my powers?
    /// </summary>
    /// <value>The equip inventory.</value>
    public static EquipmentInventory EquipInventory {
        get {
            return instance.Inventory;
        }
    }
    
    /// <summary>
    /// Get representative image for manager
    /// </summary>
    /// <returns>The texture.</returns>
    public static Texture GetTexture(PowerType pt) {
        // Linear scan returning the first match; a power type listed twice yields its first
        // texture, and an unlisted type yields null.
        foreach (PowerDescriptor pd in instance.Powers) {
            if (pd.PType == pt) return pd.Tex;
        }
        return null;
    }
    /// <summary>
    /// Returns a complete list of types of equipment we bank -- whether available for purchase or not
    /// </summary>
    /// <returns>The equipment.</returns>
    public static PowerEquipmentType[] Equipment {
        get {
            return instance.PowerEquipment;
        }
    }
    
    /// <summary>
    /// Gets the type description for a given equipment
    /// </summary>
    /// <returns>The equipment.</returns>
    /// <param name="pt">Pt.</param>
    public static PowerEquipmentType GetEquipment(PowerType pt) {
        // First match wins; returns null when no equipment entry carries this power type.
        foreach (PowerEquipmentType pe in instance.PowerEquipment) {
            if (pe.PowerT == pt) return pe;
        }
        return null;
    }
    
    /// <summary>
    /// Returns a complete list of equipment types that are available for purchase
    /// </summary>
    /// <returns>The equipment.</returns>
    public static PowerEquipmentType[] StoreEquipment {
        get {
            int count = instance.StoreAvailable.Count;
            PowerEquipmentType[] equipment = new PowerEquipmentType[count];
            // Entries stay in StoreAvailable order; a type with no matching equipment leaves a
            // null element rather than shrinking the array.
            for (int i = 0; i < count; ++i) {
                equipment[i] = PowerManager.GetEquipment(instance.StoreAvailable[i]);
            }
            return equipment;
        }
    }
    
    /// <summary>
    /// Interface to get the currently available equipment.
    /// </summary>
    /// <value>The get available equipment.</value>
    public override EquipmentType[] GetAvailableEquipment
    {
        get {
	    return StoreEquipment;
        }
    }
    
    /// <summary>
    /// Make the given power type unavailable -- also has the side-effect of removing equipment if we have any equipped!
    /// </summary>
    /// <param name="ht">Ht.</param>
    public override void MakeUnavailable(PowerType ht) {
        // Base availability is updated before unequipping, so the inventory change happens after
        // the type is already unavailable.
        base.MakeUnavailable(ht);
        PowerEquipmentType pe = GetEquipment(ht);
        if (pe != null && Inventory != null) {
            Inventory.Unequip(pe);
        }
    }
    
    /// <summary>
    /// Returns an array that lists all equipped powers
    /// </summary>
    /// <returns>The player equipped powers.</returns>
    public PowerEquipmentType[] PlayerEquippedPowers {
        get {
            // The array is sized by EquippedCount but indexed by slot position, so filled slots
            // must come before empty ones; an equipped item in a slot at or beyond EquippedCount
            // would overflow the array.
            int count = Inventory.EquippedCount;
            PowerEquipmentType[] equippedPowers = new PowerEquipmentType[count];
            for (int i = 0; i < Inventory.Slots.Length; ++i) {
                // The "as" cast leaves null for any equipped item that is not a
                // PowerEquipmentType.
                if (Inventory.Slots[i].E != null) equippedPowers[i] = Inventory.Slots[i].E as PowerEquipmentType;
            }
            return equippedPowers;
        }
    }
    
    public static PartOfSpeechDetPower PartOfSpeech { get { return instance.mPartOfSpeech; } }
    public static ExtraClueDetPower ExtraCluePower { get { return instance.mExtraCluePower; } }
    public static ButterflyDetPower ButterflyPower { get { return instance.mButterflies; } }
    public static ShootingStarsDetPower ShootingStars { get { return instance.mShootingStars; } }
    public static ConfettiDetPower Confetti { get { return instance.mConfetti; } }
    
    private void CreatePowerDefinitions() {
	mPartOfSpeech  = new PartOfSpeechDetPower();
	mExtraCluePower = new ExtraClueDetPower();
	mButterflies = new ButterflyDetPower();
	mShootingStars = new ShootingStarsDetPower();
	mConfetti = new ConfettiDetPower();
	
	// Equipment lookup depends on PowerEquipment being assigned; a type missing from it leaves
	// that power's Equip null.
	mPartOfSpeech.Equip = GetEquipment(PowerType.PART_OF_SPEECH);
	mExtraCluePower.Equip = GetEquipment(PowerType.EXTRA_CLUE_POWER);
	mButterflies.Equip = GetEquipment(PowerType.BUTTERFLIES);
	mShootingStars.Equip = GetEquipment(PowerType.SHOOTING_STARS);
	mConfetti.Equip = GetEquipment(PowerType.CONFETTI);
    }
    
    
    void Awake() {
        // A duplicate manager, for example one from a reloaded scene, destroys its whole
        // GameObject and skips the rest of setup, so the first instance keeps its state.
        if (instance == null) {
            instance = this;
        } else {
            Destroy(this.gameObject);
            return;
        }
        StoreFrontManager<PowerType>.BaseInstance = this;
        // The startup availability is applied without recording, and power definitions are built
        // only after the base instance is set.
        DontDestroyOnLoad(this);
        SetAvailabilityTo(StartingAvailabile, /*record =*/false);
        CreatePowerDefinitions();
    }
    
    // Use this for initialization
    void Start () {
    }
	
    // Update is called once per frame
    void Update () {
    }
}
/* CATEGORY: PowerManager.

   REASON: Helper function to automate naming.
*/
public class PowerTypeUtils { 
    public static string DescriptionName(PowerType pt) {
	switch (pt) {
	case PowerType.HEART_PURCHASE: return "Puzzle Heart";
	case PowerType.PART_OF_SPEECH: return "Part of Speech";
        case PowerType.EXTRA_CLUE_POWER: return "Clue Power";
	case PowerType.BUTTERFLIES: return "Butterflies";
	case PowerType.SHOOTING_STARS: return "Shooting Stars";
	case PowerType.CONFETTI: return "Confetti";
	// Any power type not listed here, including new ones, gets the label "NONE".
	default: return "NONE";
	}
    }
}
