using System.Collections;

/// <summary>
/// Walks the full (set) slots of a BooleanInventory in ascending order, from a start slot.
/// </summary>
public class FullIterator : IEnumerable
{
    protected int mCurSlot;
    protected BooleanInventory mInventory;

    public FullIterator( int startSlot, BooleanInventory inventory )
    {
        this.mCurSlot = startSlot;
        this.mInventory = inventory;
    }

    public IEnumerator GetEnumerator()
    {
        // The bound is read each step, so the walk never reads the padding past inventorySize.
        while ( mCurSlot < mInventory.inventorySize )
        {
            int slotIndex = mCurSlot;
            ++mCurSlot;
            if ( mInventory.IsFull( slotIndex ) )
            {
                yield return slotIndex;
            }
        }
    }
}
