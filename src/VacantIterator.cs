using System.Collections;

/// <summary>
/// Walks the vacant (unset) slots of a BooleanInventory in ascending order, from a start slot.
/// SetCurSlot moves the walk while it runs; the next slot returned is the first vacant one at or
/// after the given slot.
/// </summary>
public class VacantIterator : IEnumerable
{
    protected int mCurSlot;
    protected BooleanInventory mInventory;

    public VacantIterator( int startSlot, BooleanInventory inventory )
    {
        this.mCurSlot = startSlot;
        this.mInventory = inventory;
    }

    // Continue the walk from slotIndex.
    public void SetCurSlot( int slotIndex )
    {
        this.mCurSlot = slotIndex;
    }

    public IEnumerator GetEnumerator()
    {
        // The bound is read each step, so the walk never reads the padding past inventorySize.
        while ( mCurSlot < mInventory.inventorySize )
        {
            int slotIndex = mCurSlot;
            ++mCurSlot;
            if ( mInventory.IsVacant( slotIndex ) )
            {
                yield return slotIndex;
            }
        }
    }
}
