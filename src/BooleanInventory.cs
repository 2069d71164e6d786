using System.Collections;
using UnityEngine;

public class BooleanInventory
{
    public static uint ALL_EMPTY_MASK = 0x00000000;
    public static uint ALL_FULL_MASK = 0xffffffff;
    /// <summary>
    /// Slots 0-15 of a word. BACK_HALF covers 16-31, and MIDPOINT is slot 16 alone, where
    /// upper-half scans start.
    /// </summary>
    public static uint FRONT_HALF_FULL_MASK = 0x0000ffff;
    public static uint BACK_HALF_FULL_MASK = 0xffff0000;
    public static uint MIDPOINT_MASK = 0x00010000;

    protected int mInventorySize;
    /// <summary>
    /// Slot i is bit i % 32 of word i / 32. Bits of the last word past mInventorySize are padding
    /// with no fixed value, so every read of the last word must stop at mInventorySize. The array
    /// is null when the size is 0, except after FromBitArray with an empty BitArray, which leaves a
    /// zero-length array.
    /// </summary>
    protected uint[] mInventory;



    #region Constructors

    public BooleanInventory(int inventorySize, bool fill)
    {
        this.mInventorySize = inventorySize;

        // A size of 0 or less gives an empty inventory whose array is null, so slot methods on it
        // throw.
        if (inventorySize <= 0)
        {
            this.mInventorySize = 0;
            this.mInventory = null;
            return;
        }

        this.mInventory = new uint[this.GetNumInventorySlots()];

        if (fill)
        {
            this.FillAll();
        }
        else
        {
            this.VacateAll();
        }
    }

    public BooleanInventory( BooleanInventory b )
    {
        this.Copy(b);
    }

    public BooleanInventory( BitArray bits )
    {
        this.FromBitArray( bits );
    }

    // Empty inventory
    public BooleanInventory()
    {
        this.mInventorySize = 0;
        this.mInventory = null;
    }

    #endregion

    #region Methods

    // Conversion method with BitArray
    public BitArray ToBitArray()
    {
        // Null only when the array is null; an inventory read from an empty BitArray returns an
        // empty BitArray.
        if ( this.mInventory == null )
            return null;

        BitArray result = new BitArray( this.mInventorySize );
        for ( int i = 0; i < this.mInventorySize; ++i )
        {
            result[i] = this.IsFull( i );
        }
        return result;
    }

    // Conversion method with BitArray
    public void FromBitArray( BitArray bits )
    {
        if ( bits == null )
        {
            this.mInventorySize = 0;
            this.mInventory = null;
            return;
        }

        this.mInventorySize = bits.Count;

        // The new array is all zeros, so padding starts vacant and each real slot is set from
        // bits. An empty BitArray gives a zero-length array, not null.
        this.mInventory = new uint[this.GetNumInventorySlots()];

        for ( int i = 0; i < this.mInventorySize; ++i )
        {
            this.Set( i, bits[i] );
        }
    }

    // Copy function
    public void Copy( BooleanInventory b )
    {
        if ( b == null )
        {
            this.mInventorySize = 0;
            this.mInventory = null;
            return;
        }

        this.mInventorySize = b.mInventorySize;
        // Clone gives this copy its own array, so later changes to either inventory don't reach
        // the other.
        this.mInventory = b.mInventory == null ? null : b.mInventory.Clone() as uint[];
    }

    // Comparison with another object
    public override bool Equals( object obj )
    {
        BooleanInventory bi = obj as BooleanInventory;
        if ( bi == null )
            return false;

        if ( bi.mInventorySize != this.mInventorySize )
            return false;

        // With no slots the array may be null or zero-length, so it is not touched.
        if ( this.mInventorySize == 0 )
            return true;

        int numInventorySlots = this.GetNumInventorySlots();
        for ( int i = 0; i < numInventorySlots - 1; ++i )
        {
            if ( this.mInventory[i] != bi.mInventory[i] )
            {
                return false;
            }
        }

        //mask out the extra bits on the last slot
        int n = 32 - ( this.mInventorySize - 32 * ( numInventorySlots - 1 ) );
        // Keeps only the real slots of the last word, since padding bits may differ between equal
        // inventories (FillAll sets them, FromBitArray leaves them 0). For example, 40 slots make
        // two words whose last holds 8 slots: n is 24 and the mask is 0x000000ff. For a multiple
        // of 32, n is 0 and the whole word is compared.
        uint bitmask = ALL_FULL_MASK;
        bitmask >>= n;

        if ( ( this.mInventory[numInventorySlots - 1] & bitmask ) != ( bi.mInventory[numInventorySlots - 1] & bitmask ) )
        {
            return false;
        }

        //in all other cases, they are equal
        return true;
    }

    public override int GetHashCode()
    {
        // Built from the same data Equals compares: the size and the real slots of each word.
        int hash = this.mInventorySize;
        if ( this.mInventorySize == 0 )
            return hash;

        int numInventorySlots = this.GetNumInventorySlots();
        unchecked
        {
            for ( int i = 0; i < numInventorySlots; ++i )
            {
                uint word = this.mInventory[i];
                if ( i == numInventorySlots - 1 )
                {
                    word &= ALL_FULL_MASK >> ( 32 * numInventorySlots - this.mInventorySize );
                }
                hash = hash * 31 + (int)word;
            }
        }
        return hash;
    }

    #endregion

    #region Properties

    public int inventorySize { get { return mInventorySize; } }

    /// <summary>
    /// Has no bounds check, like Set and IsFull.
    /// </summary>
    public bool this[int i]
    {
        get { return IsFull( i ); }
        set { Set( i, value ); }
    }

    #endregion

    #region Operations

    // reset the size of the inventory, all slots will be refilled/vacated depending on fill arg.
    public void ResetInventorySize( int inventorySize, bool fill )
    {
        // Previous contents are discarded. A size of 0 or less leaves an empty inventory with a
        // null array.
        if ( inventorySize <= 0 )
        {
            this.mInventorySize = 0;
            this.mInventory = null;
            return;
        }

        this.mInventorySize = inventorySize;
        this.mInventory = new uint[this.GetNumInventorySlots()];

        if ( fill )
        {
            this.FillAll();
        }
        else
        {
            this.VacateAll();
        }
    }

    // This is a no-deficit-checking version
    public void Fill( int slotIndex )
    {
        // slotIndex is checked neither against inventorySize nor below 0. An index in the last
        // word's padding changes a padding bit, and one past the array throws
        // IndexOutOfRangeException.
        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;
        mInventory[bitfieldIndex] |= (1u << posInBitField);
    }

    // This is a no-deficit-checking version
    public void Vacate( int slotIndex )
    {
        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;
        uint tempMask = (1u << posInBitField);
        mInventory[bitfieldIndex] &= ~tempMask;
    }

    // This is a no-deficit-checking version, returns true if ended slot is full
    public bool Flip( int slotIndex )
    {
        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;
        uint tempMask = (1u << posInBitField);
        // Returns the slot's new state.
        if ( ( mInventory[bitfieldIndex] & tempMask ) > (uint)0 )
        {
            mInventory[bitfieldIndex] &= ~tempMask;
            return false;
        }
        else
        {
            mInventory[bitfieldIndex] |= tempMask;
            return true;
        }
    }

    // This is a no-deficit-checking version
    public void Set( int slotIndex, bool value )
    {
        if ( value )
        {
            Fill( slotIndex );
        }
        else
        {
            Vacate( slotIndex );
        }
    }

    // Set all bits to true
    public void FillAll()
    {
        // Whole words are set, padding bits included.
        for ( int i = 0; i < mInventory.Length; ++i )
        {
            mInventory[i] = ALL_FULL_MASK;
        }
    }

    // Set all bits to false
    public void VacateAll()
    {
        for ( int i = 0; i < mInventory.Length; ++i )
        {
            mInventory[i] = ALL_EMPTY_MASK;
        }
    }

    // Shift all the bits above the destroyed bit down
    public void ShiftDown( int slotIndex )
    {
        // Removes slotIndex and moves every higher slot down by one, leaving the top slot vacant.
        // slotIndex must lie in [0, inventorySize) and the inventory must not be empty.
        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;
        int bitfieldCount = this.GetNumInventorySlots();

        uint bitfieldLowMask = ALL_FULL_MASK;
        bitfieldLowMask >>= ( 32 - posInBitField );
        // When posInBitField is 0 the shift above is by 32, which C# reduces to a shift by 0 and
        // leaves the mask full. So the mask is forced to 0 here, since no bits lie below bit 0 of
        // the word.
        if ( posInBitField == 0 )
        {
            bitfieldLowMask = 0;
        }

        //first shift the dominant bitfield
        uint lowfield = ( mInventory[bitfieldIndex] & bitfieldLowMask );
        // Bits above the removed one move down by one place. At position 31 the shift would be by
        // 32, which C# reduces to 0 and would leave the word unchanged, so highfield is 0 instead.
        uint highfield = posInBitField < 31 ? ( mInventory[bitfieldIndex] >> ( posInBitField + 1 ) ) << posInBitField : 0u;
        mInventory[bitfieldIndex] = lowfield | highfield;

        //then shift any bitfield inferiors
        uint lowbit = ( mInventory[bitfieldCount - 1] & 1u ) << 31;
        // Each later word gives its bit 0 to bit 31 of the word before it and then shifts down.
        // Going in ascending order reads every carry before its source word is shifted.
        for ( int i = bitfieldIndex; i < bitfieldCount - 1; ++i )
        {
            mInventory[i] |= ( ( mInventory[i + 1] & 1u ) << 31 );
            mInventory[i + 1] = mInventory[i + 1] >> 1;
        }

        if ( bitfieldIndex < bitfieldCount - 1 )
        {
            mInventory[bitfieldCount - 2] |= lowbit;
        }

        // Padding bits above the last real slot (set by FillAll, for instance) have just been
        // shifted into slot mInventorySize - 1, so that slot is cleared. For example, with 40
        // slots after FillAll, padding bit 8 of the last word lands in slot 39.
        Vacate( mInventorySize - 1 );
    }

    // Check if the bit slot is full (true)
    public bool IsFull( int slotIndex )
    {
        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;
        uint tempMask = (1u << posInBitField);
        return (mInventory[bitfieldIndex] & tempMask) != (uint)0;
    }

    // Slot is not full (false)
    public bool IsVacant( int slotIndex )
    {
        return !IsFull( slotIndex );
    }

    // Return the position with the bit set.
    public int GetFirstFull()
    {
        // An empty inventory has no words, so this returns -1 without touching the array.
        int numInventorySlots = GetNumInventorySlots();
        for ( int bitfieldIndex = 0; bitfieldIndex < numInventorySlots; ++bitfieldIndex )
        {
            if ( mInventory[bitfieldIndex] > ALL_EMPTY_MASK )
            {
                // bitfieldMaxPos bounds the scan to real slots; only the last word has fewer than
                // 32. If that word's only set bits are padding, -1 is returned, and there is no
                // later word to search.
                int bitfieldMaxPos = this.mInventorySize - bitfieldIndex * 32;
                if ( ( mInventory[bitfieldIndex] & FRONT_HALF_FULL_MASK ) > 0 )
                {
                    int posInBitField = 0;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField < 16 && posInBitField < bitfieldMaxPos )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) > 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        ++posInBitField;
                        tempMask <<= 1;
                    }

                    return -1;
                }
                else
                {
                    int posInBitField = 16;
                    uint tempMask = MIDPOINT_MASK;
                    while ( posInBitField < 32 && posInBitField < bitfieldMaxPos )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) > 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        ++posInBitField;
                        tempMask <<= 1;
                    }

                    return -1;
                }
            }
        }

        return -1;
    }

    // Return the position with the bit unset.
    public int GetFirstVacant()
    {
        int numInventorySlots = GetNumInventorySlots();
        for ( int bitfieldIndex = 0; bitfieldIndex < numInventorySlots; ++bitfieldIndex )
        {
            // Padding bits are 0 after VacateAll, so the last word can pass this test with every
            // real slot full. bitfieldMaxPos then ends the scan with -1.
            if ( mInventory[bitfieldIndex] < ALL_FULL_MASK )
            {
                int bitfieldMaxPos = this.mInventorySize - bitfieldIndex * 32;
                if ( ( mInventory[bitfieldIndex] & FRONT_HALF_FULL_MASK ) < FRONT_HALF_FULL_MASK )
                {
                    int posInBitField = 0;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField < 16 && posInBitField < bitfieldMaxPos )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) == 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        ++posInBitField;
                        tempMask <<= 1;
                    }

                    return -1;
                }
                else
                {
                    int posInBitField = 16;
                    uint tempMask = MIDPOINT_MASK;
                    while ( posInBitField < 32 && posInBitField < bitfieldMaxPos )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) == 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        ++posInBitField;
                        tempMask <<= 1;
                    }

                    return -1;
                }
            }
        }

        return -1;
    }

    // Return the last position with the bit set.
    public int GetLastFull()
    {
        int numInventorySlots = GetNumInventorySlots();
        if ( mInventorySize <= 0 )
        {
            return -1;
        }

        //the last bitfield is only partially used
        int posInLastField = mInventorySize - ( numInventorySlots - 1 ) * 32 - 1;
        // The last word is scanned from its highest real slot down, so padding bits are skipped.
        // For example, 40 slots give posInLastField = 40 - 32 - 1 = 7, and 32 slots give 31.
        uint lastMask = (1u << posInLastField);
        while ( posInLastField >= 0 )
        {
            if ( ( mInventory[numInventorySlots - 1] & lastMask ) > 0 )
            {
                return ( numInventorySlots - 1 ) * 32 + posInLastField;
            }

            --posInLastField;
            lastMask >>= 1;
        }

        for ( int bitfieldIndex = numInventorySlots - 2; bitfieldIndex >= 0; --bitfieldIndex )
        {
            if ( mInventory[bitfieldIndex] > ALL_EMPTY_MASK )
            {
                // Words before the last are fully used. If the high half has a set bit, the
                // highest one is there; otherwise it is in bits 0-15.
                if ( ( mInventory[bitfieldIndex] & BACK_HALF_FULL_MASK ) > 0 )
                {
                    int posInBitField = 31;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField >= 16 )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) > 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        --posInBitField;
                        tempMask >>= 1;
                    }
                }
                else
                {
                    int posInBitField = 15;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField >= 0 )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) > 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        --posInBitField;
                        tempMask >>= 1;
                    }
                }
            }
        }

        return -1;
    }

    // Return the last position with the bit unset.
    public int GetLastVacant()
    {
        int numInventorySlots = GetNumInventorySlots();
        if ( mInventorySize <= 0 )
        {
            return -1;
        }

        //the last bitfield is only partially used
        int posInLastField = mInventorySize - ( numInventorySlots - 1 ) * 32 - 1;
        uint lastMask = (1u << posInLastField);
        while ( posInLastField >= 0 )
        {
            if ( ( mInventory[numInventorySlots - 1] & lastMask ) == 0 )
            {
                return ( numInventorySlots - 1 ) * 32 + posInLastField;
            }

            --posInLastField;
            lastMask >>= 1;
        }

        for ( int bitfieldIndex = numInventorySlots - 2; bitfieldIndex >= 0; --bitfieldIndex )
        {
            if ( mInventory[bitfieldIndex] < ALL_FULL_MASK )
            {
                // A high half below all-ones means a vacant slot lies in bits 16-31.
                if ( ( mInventory[bitfieldIndex] & BACK_HALF_FULL_MASK ) < BACK_HALF_FULL_MASK )
                {
                    int posInBitField = 31;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField >= 16 )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) == 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        --posInBitField;
                        tempMask >>= 1;
                    }
                }
                else
                {
                    int posInBitField = 15;
                    uint tempMask = (1u << posInBitField);
                    while ( posInBitField >= 0 )
                    {
                        if ( ( mInventory[bitfieldIndex] & tempMask ) == 0 )
                        {
                            return bitfieldIndex * 32 + posInBitField;
                        }

                        --posInBitField;
                        tempMask >>= 1;
                    }
                }
            }
        }

        return -1;
    }

    // Int count of the bits that are set (not including array padding).
    public int GetFullCount()
    {
        //First count all of the bitfields with setbits
        int count = 0;

        int numInventorySlots = GetNumInventorySlots();

        if ( numInventorySlots <= 0 )
        {
            return 0;
        }

        // Whole words are counted at once; the last word is tested slot by slot so padding bits
        // are not counted.
        for ( int i = 0; i < numInventorySlots - 1; ++i )
        {
            count += CountSetBits( mInventory[i] );
        }

        //now count the setbits slot by slot for the inexact bitfieldsize
        for ( int j = ( numInventorySlots - 1 ) * 32; j < mInventorySize; ++j )
        {
            if ( IsFull( j ) )
            {
                ++count;
            }
        }

        return count;
    }

    // Int count of the bits that are set (not including array padding) given first position count to include.
    public int GetFullCount( int pos )
    {
        // Counts full slots among [0, pos); a pos above inventorySize is cut down to it.
        if ( pos <= 0 )
        {
            return 0;
        }

        pos = Mathf.Min( pos, this.mInventorySize );

        //First count all of the bitfields with setbits
        int count = 0;

        // Words touched by the first pos slots. For example, pos 40 gives 2: word 0 is counted
        // whole and slots 32..39 one by one.
        int bitfieldcount = (int)( Mathf.Ceil( pos / 32.0f ) + 0.5f );

        if ( bitfieldcount <= 0 )
        {
            return 0;
        }

        for ( int i = 0; i < bitfieldcount - 1; ++i )
        {
            count += CountSetBits( mInventory[i] );
        }

        //now count the setbits slot by slot for the inexact bitfieldsize
        for ( int j = ( bitfieldcount - 1 ) * 32; j < pos; ++j )
        {
            if ( IsFull( j ) )
            {
                ++count;
            }
        }

        return count;
    }

    // Int count of the bits that are not set (not including array padding).
    public int GetVacancyCount()
    {
        return mInventorySize - GetFullCount();
    }

    // Int count of the bits that are not set (not including array padding) given first position count to include.
    public int GetVacancyCount( int pos )
    {
        // With pos clamped to [0, inventorySize], this is the vacant count among the first pos
        // slots.
        pos = Mathf.Clamp( pos, 0, this.mInventorySize );
        return ( pos - this.GetFullCount( pos ) );
    }

    // Returns the index of the full count wherein the slotIndex position falls under. i.e. returns 0 if first element is set, etc.
    public int GetFullPosition( int slotIndex )
    {
        // Counts full slots strictly before slotIndex, which itself is not included. For example,
        // with slots 0, 2 and 3 full, slot 3 gives 2, its zero-based rank among full slots.
        // Indices below 0 count as slot 0, and those past the end as the last slot.
        slotIndex = Mathf.Clamp( slotIndex, 0, this.mInventorySize - 1 );

        int bitfieldIndex = slotIndex / 32;
        int posInBitField = slotIndex - bitfieldIndex * 32;

        //First count all of the bitfields with setbits
        int count = 0;
        for ( int i = 0; i < bitfieldIndex; ++i )
        {
            count += CountSetBits( mInventory[i] );
        }

        //now count the setbits slot by slot for the remaining
        uint tempMask = 1u;
        int j = 0;
        while ( j < posInBitField )
        {
            if ( ( mInventory[bitfieldIndex] & tempMask ) > (uint)0 )
            {
                ++count;
            }

            ++j;
            tempMask <<= 1;
        }

        return count;
    }

    // Returns the slot index of the fullCount-th full slot (1-based). Returns -1 if not found.
    public int GetIndexOfFull( int fullCount )
    {
        // fullCount is 1-based, so 1 gives the first full slot.
        if ( fullCount <= 0 )
        {
            return -1;
        }

        int numInventorySlots = GetNumInventorySlots();

        //now count the setbits slot by slot for the remaining
        int number_of_full = 0;

        int inventorySizeIter = mInventorySize;

        // Iterate slots
        for ( int i = 0; i < numInventorySlots; ++i )
        {
            uint tempMask = 1u;

            // Iterate bits
            int j = 0;
            while ( j < inventorySizeIter )
            {
                if ( ( mInventory[i] & tempMask ) > (uint)0 )
                {
                    ++number_of_full;
                    if ( number_of_full >= fullCount )
                    {
                        //then j is the index
                        return i * 32 + j;
                    }
                }

                ++j;
                tempMask <<= 1;
            }

            // Shrinking by 32 per word makes the last word stop at its last real slot, skipping
            // padding. In earlier words j runs past 31, but by then the mask has shifted out to 0,
            // so those steps count nothing.
            inventorySizeIter -= 32;
        }

        return -1;
    }

    #endregion

    #region Optimization Aids

    // Counts the set bits of a bitfield in parallel
    public static int CountSetBits( uint v )
    {
        // Parallel bit count: first each 2-bit pair holds its own count, then each 4-bit group,
        // then each byte. Multiplying by 0x1010101 sums the four byte counts into the top byte,
        // which the shift by 24 keeps. For example, 0xF0F0 gives 8.
        v = v - ( ( v >> 1 ) & 0x55555555 );                        // reuse input as temporary
        v = ( v & 0x33333333 ) + ( ( v >> 2 ) & 0x33333333 );       // temp
        return (int)( ( ( ( v + ( v >> 4 ) ) & 0xF0F0F0F ) * 0x1010101 ) >> 24 ); // count
    }

    // special access to modify mInventory array directly, use with caution.
    public bool ReplaceInventorySlot( uint invSlotIndex, uint replacementVal )
    {
        // invSlotIndex counts words, not slots: the value replaces slots invSlotIndex*32 through
        // invSlotIndex*32+31 at once, padding included.
        if ( invSlotIndex < this.GetNumInventorySlots() )
        {
            mInventory[invSlotIndex] = replacementVal;
            return true;
        }
        else
            return false;
    }

    // returns the first slot of the previously found smallest region
    public int FillSmallestVacantRegionOfSize( int regionSlotSize )
    {
        // Fills regionSlotSize slots from the start of the smallest vacant run that holds them.
        // Returns -1 and changes nothing when none does.
        int firstSlotIndex = FindSmallestVacantRegionOfSize( regionSlotSize );
        if ( firstSlotIndex >= 0 )
        {
            //fill this region now that it's been found
            for ( int i = firstSlotIndex; i < firstSlotIndex + regionSlotSize; ++i )
            {
                Fill( i );
            }
        }
        return firstSlotIndex;
    }

    // returns the first slot of the discovered region. Returns -1 if not found.
    public int FindSmallestVacantRegionOfSize( int regionSlotSize )
    {
        int firstSlotOfSmallestVacantRegion = -1;
        int smallestVacantRegionFound = int.MaxValue;

        VacantIterator it = this.VacantListing();
        foreach ( int iter in it )
        {
            int slotIndex = iter;
            int regionEnd;
            // regionEnd is the first full slot after the run, or inventorySize.
            int regionSize = VacantRegionSize( slotIndex, out regionEnd );
            it.SetCurSlot( regionEnd );

            if ( regionSize >= regionSlotSize )
            {
                if ( firstSlotOfSmallestVacantRegion >= 0 )
                {
                    // Strict < keeps the earliest run among equal sizes. For example, vacant runs
                    // of 5 and then 3 with a request of 3 pick the run of 3.
                    if ( regionSize < smallestVacantRegionFound )
                    {
                        smallestVacantRegionFound = regionSize;
                        firstSlotOfSmallestVacantRegion = slotIndex;
                    }
                }
                else
                {
                    smallestVacantRegionFound = regionSize;
                    firstSlotOfSmallestVacantRegion = slotIndex;
                }
            }
        }

        return firstSlotOfSmallestVacantRegion;
    }

    // Returns boolean determining if there is a region of specified regionSlotSize with all slots Vacant.
    public bool HasVacantRegionOfSize( int regionSlotSize )
    {
        FullIterator it = this.FullListing();
        int regionStart = 0;    //region includes regionStart
        int regionEnd = 0;      //region ends before regionEnd
        bool farEnd = true;
        foreach ( int iter in it )
        {
            regionEnd = iter;
            // A gap between two full slots excludes the earlier full slot, hence the -1. Before
            // the first full slot, regionStart is 0 and is itself vacant, so nothing is
            // subtracted. This relies on full slots arriving in ascending order.
            int gapSize = regionEnd - regionStart - ( farEnd ? 0 : 1 );
            if ( gapSize >= regionSlotSize )
            {
                return true;
            }
            regionStart = regionEnd;
            farEnd = false;
        }

        // The run after the last full slot follows the same rule; with no full slot it is the
        // whole inventory. For example, 10 slots with 3 and 7 full give gaps of 3, 3 and 2.
        int tailSize = mInventorySize - regionStart - ( farEnd ? 0 : 1 );
        if ( tailSize >= regionSlotSize )
        {
            return true;
        }

        return false;
    }

    // Vacates regionSlotSize slots after firstSlotIndex, if not possible, clamps furthest down.
    public void VacateRegion( int firstSlotIndex, int nSlots )
    {
        // Only the end is clamped to inventorySize; firstSlotIndex must be at least 0. For
        // example, start 38 with 5 slots in a 40-slot inventory touches slots 38 and 39.
        int lastSlot = Mathf.Min( firstSlotIndex + nSlots, this.mInventorySize );
        for ( int i = firstSlotIndex; i < lastSlot; ++i )
        {
            Vacate( i );
        }
    }

    // Fills regionSlotSize slots after firstSlotIndex, if not possible, clamps furthest down.
    public void FillRegion( int firstSlotIndex, int nSlots )
    {
        int lastSlot = Mathf.Min( firstSlotIndex + nSlots, this.mInventorySize );
        for ( int i = firstSlotIndex; i < lastSlot; ++i )
        {
            Fill( i );
        }
    }

    #endregion

    #region Iterators

    // Returns enumeration of iterator to FullListing
    public FullIterator FullListing()
    {
        return new FullIterator( 0, this );
    }

    // Returns enumeration of iterator to FullListing
    public FullIterator FullListing( int startSlot )
    {
        return new FullIterator( startSlot, this );
    }
    // Returns enumeration of iterator to VacantListing
    public VacantIterator VacantListing()
    {
        return new VacantIterator( 0, this );
    }

    // Returns enumeration of iterator to VacantListing
    public VacantIterator VacantListing( int startSlot )
    {
        return new VacantIterator( startSlot, this );
    }

    #endregion

    #region Internal Methods

    // How large should mInventory be?
    protected int GetNumInventorySlots()
    {
        // Rounds up to whole 32-slot words. For example, 40 slots give ceil(1.25) = 2 words, 32
        // give 1 and 0 give 0.
        return (int)( Mathf.Ceil( mInventorySize / 32.0f ) + 0.5f );
    }

    // Returns the size of the region after regionStart that returns true for IsVacant.
    protected int VacantRegionSize( int regionStart, out int regionEnd )
    {
        int regionSize = 0;
        regionEnd = regionStart;
        while ( regionEnd < this.mInventorySize )
        {
            if ( IsFull( regionEnd ) )
                break;
            ++regionSize;
            ++regionEnd;
        }
        return regionSize;
    }
    #endregion

    // Conversion method for casting BooleanInventory to a BitArray.
    public static implicit operator BitArray( BooleanInventory bi )
    {
        // Converting a null BooleanInventory throws NullReferenceException.
        return bi.ToBitArray();
    }
}
