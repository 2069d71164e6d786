using UnityEngine;

/// <summary>
/// The equipped slots of one store front (clues or powers). Filled slots always come first: an
/// item dropped on an empty slot takes the first empty one, and unequipping closes the gap. Every
/// change is announced with MessageChangeEquipment and MessageEquipmentChange.
/// </summary>
public class EquipmentInventory : MonoBehaviour
{
    /// <summary>
    /// One slot; E is null while the slot is empty.
    /// </summary>
    [System.Serializable]
    public class Slot
    {
        public EquipmentType E;
    }

    public int StartingSlotCount = 2;
    /// <summary>
    /// Shown on the background as "Equipped (label)".
    /// </summary>
    public string Label = "Items";
    /// <summary>
    /// The framed slot row drawn on the fridge; rebuilt whenever the slot count changes.
    /// </summary>
    public StoreInventoryBackground Background;
    /// <summary>
    /// The store presentation showing this inventory; set by the presentation.
    /// </summary>
    public StorePresentation Parent;

    public Slot[] Slots;

    void Awake()
    {
        Slots = new Slot[StartingSlotCount];
        for (int i = 0; i < Slots.Length; ++i) {
            Slots[i] = new Slot();
        }
    }

    void Start()
    {
        BuildBackground();
        if (Parent != null) {
            Parent.OnInventoryInitialized();
        }
    }

    /// <summary>
    /// Growing keeps every item and adds empty slots; shrinking drops the items past the end.
    /// </summary>
    public int SlotCount
    {
        get { return Slots.Length; }
        set {
            if (value == Slots.Length) {
                return;
            }
            Slot[] slots = new Slot[value];
            for (int i = 0; i < slots.Length; ++i) {
                slots[i] = (i < Slots.Length) ? Slots[i] : new Slot();
            }
            Slots = slots;
            BuildBackground();
            new MessageEquipmentChange(this);
        }
    }

    public int EquippedCount
    {
        get {
            int count = 0;
            foreach (Slot s in Slots) {
                if (s.E != null) {
                    ++count;
                }
            }
            return count;
        }
    }

    public EquipmentType GetSlot(int slotIndex)
    {
        return Slots[slotIndex].E;
    }

    /// <summary>
    /// Equips into the first empty slot. When every slot is full, replaceLast pushes out the item
    /// in the last slot; otherwise nothing changes.
    /// </summary>
    public void Equip(EquipmentType et, bool replaceLast)
    {
        if (IndexOf(et) >= 0) {
            return;
        }
        int slot = IndexOf(null);
        if (slot < 0) {
            if (!replaceLast || Slots.Length == 0) {
                return;
            }
            slot = Slots.Length - 1;
        }
        Equip(et, slot);
    }

    /// <summary>
    /// Puts the item in the given slot, pushing out what was there. An item already equipped
    /// elsewhere moves; a drop on an empty slot lands in the first empty slot.
    /// </summary>
    public void Equip(EquipmentType et, int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= Slots.Length) {
            Debug.LogError("No inventory slot " + slotIndex + " of " + Slots.Length);
            return;
        }
        int cur = IndexOf(et);
        if (cur == slotIndex) {
            return;
        }
        if (cur >= 0) {
            RemoveAt(cur);
        }
        EquipmentType removed = Slots[slotIndex].E;
        if (removed == null) {
            slotIndex = IndexOf(null);
        }
        Slots[slotIndex].E = et;

        new MessageChangeEquipment(et, removed);
        new MessageEquipmentChange(this);
    }

    public void Unequip(EquipmentType et)
    {
        int cur = IndexOf(et);
        if (cur < 0) {
            return;
        }
        RemoveAt(cur);

        new MessageChangeEquipment(null, et);
        new MessageEquipmentChange(this);
    }

    private int IndexOf(EquipmentType et)
    {
        for (int i = 0; i < Slots.Length; ++i) {
            if (Slots[i].E == et) {
                return i;
            }
        }
        return -1;
    }

    // Later items move down one slot so filled slots stay first.
    private void RemoveAt(int slotIndex)
    {
        for (int i = slotIndex; i < Slots.Length - 1; ++i) {
            Slots[i].E = Slots[i + 1].E;
        }
        Slots[Slots.Length - 1].E = null;
    }

    private void BuildBackground()
    {
        Background.ConstructMesh(StoreManager.Prefabs.EquipBox.magnetSize, Slots.Length, Label);
    }
}
