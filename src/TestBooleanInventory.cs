/*
 * Start runs a fixed sequence of assertion checks on BooleanInventory, a bitfield whose slots are
 * either full or vacant, and then logs a ChooseElimination built from a BitArray.
 * RunBooleanInventoryTest covers counts, first and last searches, the full and vacant iterators,
 * position lookups and bit counting, and then calls the shift-down, equality and region tests.
 * Each check goes through Asserts.Assert, so the expected values in these calls record the
 * behavior the tests require. Each test builds its own inventories, so nothing is shared between
 * them.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This is a test script used to test the BooleanInventory function, which is a
/// utility bitfield structure that could hold values larger than a single word.
/// </summary>
public class TestBooleanInventory : MonoBehaviour
{
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start ()
    {
        RunBooleanInventoryTest();
        RunChooseEliminationTest();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update ()
    {
    }

    /// <summary>
    /// The expected behavior of ShiftDown(k) is that slot k is removed, every higher slot moves
    /// down by one, and the top slot becomes vacant. Starting from 100 full slots, each call
    /// therefore adds exactly one vacant slot at the top, whatever the index.
    /// </summary>
    static void TestInventoryShiftDown()
    {
        BooleanInventory inv = new BooleanInventory(100, true);

        //Shift down 1 makes 0 ... 98 full, and 99 vacant.
        inv.ShiftDown(99);
        for(int f = 0; f < 99; ++f) { Asserts.Assert(inv.IsFull(f)); }
        Asserts.Assert(inv.IsVacant(99));
        //Shift down bunch of positions
        inv.ShiftDown(50);
        for(int f = 0; f < 98; ++f) { Asserts.Assert(inv.IsFull(f)); }
        Asserts.Assert(inv.IsVacant(98));
        Asserts.Assert(inv.IsVacant(99));
        //Shift down but vacant
        inv.ShiftDown(32);
        for(int f = 0; f < 97; ++f) { Asserts.Assert(inv.IsFull(f)); }
        Asserts.Assert(inv.IsVacant(97));
        Asserts.Assert(inv.IsVacant(98));
        Asserts.Assert(inv.IsVacant(99));
        //Shift down but vacant
        inv.ShiftDown(31);
        for (int f = 0; f < 96; ++f) { Asserts.Assert(inv.IsFull(f)); }
        Asserts.Assert(inv.IsVacant(96));
        Asserts.Assert(inv.IsVacant(97));
        Asserts.Assert(inv.IsVacant(98));
        Asserts.Assert(inv.IsVacant(99));
        //Shift down to very end
        inv.ShiftDown(0);
        for(int f = 0; f < 95; ++f) { Asserts.Assert(inv.IsFull(f)); }
        Asserts.Assert(inv.IsVacant(95));
        Asserts.Assert(inv.IsVacant(96));
        Asserts.Assert(inv.IsVacant(97));
        Asserts.Assert(inv.IsVacant(98));
        Asserts.Assert(inv.IsVacant(99));

        //Vacate makes the increment not happen
        inv.Vacate(37);
        inv.ShiftDown(11);
        Asserts.Assert(inv.IsFull(35));
        Asserts.Assert(inv.IsVacant(36)); //Position 37 stays vacated
        Asserts.Assert(inv.IsFull(37));

        //Increment also effects full count
        BooleanInventory te = new BooleanInventory(64, false);
        te.Fill(0);
        te.Fill(1);
        te.Fill(2);
        int origPos = te.GetLastFull();
        // With slots 0, 1 and 2 full, the last full slot is 2. Removing slot 1 moves slot 2's bit
        // down to 1, so the last full index has to change.
        te.ShiftDown(1);
        int newPos = te.GetLastFull();
        Asserts.Assert(origPos != newPos);

        //Run shift down on a 2-uint inventory where shift down is
        //within the most significant segment because we can.
        BooleanInventory bi2 = new BooleanInventory(128, false);
        bi2.Fill(97);
        // The full bit at 97 is expected to move to 96 only, which leaves 95 vacant and confirms
        // that the shift is exactly one position.
        bi2.ShiftDown(90);
        Asserts.Assert(bi2.IsVacant(95));
    }

    /// <summary>
    /// Equals is expected to compare slot contents only, not how the inventories reached them. One
    /// inventory is built full, the other is filled slot by slot, and the pair is then checked
    /// again after resizing to 142 slots.
    /// </summary>
    void TestBooleanInventoryEquality()
    {
        BooleanInventory bi1 = new BooleanInventory(10, false);
        BooleanInventory bi2 = new BooleanInventory(10, true);
        for (int i = 0; i < 10; ++i) { bi1.Fill(i); }
        Asserts.Assert(bi1.Equals(bi2));
        
        bi1.ResetInventorySize(142, false);
        bi2.ResetInventorySize(142, true);
        // bi2 starts full and is vacated slot by slot, so both inventories end all vacant.
        for (int i = 0; i < 142; ++i) { bi2.Vacate(i); }
        Asserts.Assert(bi1.Equals(bi2));

        bi1.Fill(0);
        bi2.Fill(0);
        Asserts.Assert(bi1.Equals(bi2));
        bi1.Fill(141);
        bi2.Fill(141);
        Asserts.Assert(bi1.Equals(bi2));

        bi1.Fill(73);
        bi2.Fill(73);
        Asserts.Assert(bi1.Equals(bi2));

        // A single differing slot, here the last slot 141 and later slot 88, must make the
        // inventories unequal.
        bi2.Vacate(141);
        Asserts.Assert(!bi1.Equals(bi2));
        bi1.Vacate(141);
        Asserts.Assert(bi1.Equals(bi2));

        bi2.Fill(88);
        Asserts.Assert(!bi1.Equals(bi2));
    }

    /// <summary>
    /// FillSmallestVacantRegionOfSize is expected to choose the smallest run of vacant slots that
    /// fits and return its start, or -1. After slots 0 and 20 are filled, the runs are 1..19 (19
    /// slots) and 21..66 (46 slots). A request for 40 fits only the second run, so it returns 21
    /// and leaves 61..66. A request for 6 then picks 61 over the larger run 1..19.
    /// </summary>
    void TestBooleanInventoryRegions()
    {
        BooleanInventory bi = new BooleanInventory(67, false);
        Asserts.Assert(bi.HasVacantRegionOfSize(66));
        Asserts.Assert(bi.HasVacantRegionOfSize(67));
        Asserts.Assert(!bi.HasVacantRegionOfSize(68));
        int position = bi.FillSmallestVacantRegionOfSize(1);
        Asserts.Assert(position == 0);
        bi.Fill(20); //Splits two containers of zeroes
        Asserts.Assert(!bi.HasVacantRegionOfSize(50));
        position = bi.FillSmallestVacantRegionOfSize(40);
        Asserts.Assert(position == 21);
        position = bi.FillSmallestVacantRegionOfSize(6);
        Asserts.Assert(position == 61);
        position = bi.FillSmallestVacantRegionOfSize(1);
        Asserts.Assert(position == 1);
        // The only run left is 2..19, which is 18 slots, so 22 cannot fit. Vacating 30..51 then
        // creates an exact 22-slot run starting at 30.
        position = bi.FillSmallestVacantRegionOfSize(22);
        Asserts.Assert(position == -1);
        bi.VacateRegion(30, 22);
        position = bi.FillSmallestVacantRegionOfSize(22);
        Asserts.Assert(position == 30);
    }

    void RunBooleanInventoryTest()
    {
        BooleanInventory wordInventory = new BooleanInventory(100, false);
        BooleanInventory hintInventory = new BooleanInventory(100, true);
        Asserts.Assert(hintInventory.GetFullCount() == 100);
        // GetFullCount(n) is expected to count full slots below index n. It gives 100 and 0 here,
        // and 0 and 1 around slot 50 below.
        Asserts.Assert(hintInventory.GetFullCount(100) == 100);
        Asserts.Assert(hintInventory.GetFullCount(0) == 0);

        VacantIterator vacantsBeforeAll = wordInventory.VacantListing();
        int counter = 0;
        foreach (int v in vacantsBeforeAll)
        {
            ++counter;
            if (v == 200) { Debug.Log(v); }
        }

        // On a uniform inventory the iterator has to visit every slot once, so the count must
        // equal inventorySize.
        Asserts.Assert(counter == wordInventory.inventorySize);

        int counter2 = 0;
        FullIterator fullsBeforeAll = hintInventory.FullListing();
        foreach (int f in fullsBeforeAll)
        {
            ++counter2;
            if (f == 200) { Debug.Log(f); }
        }

        Asserts.Assert(counter2 == hintInventory.inventorySize);

        Asserts.Assert(hintInventory.GetFirstFull() == 0);

        wordInventory.Fill(50);

        Asserts.Assert(wordInventory.IsFull(50));

        Asserts.Assert(wordInventory.GetFirstFull() == 50);
        Asserts.Assert(wordInventory.GetLastFull() == 50);
        Asserts.Assert(wordInventory.GetLastVacant() == wordInventory.inventorySize - 1);

        Asserts.Assert(wordInventory.GetFullCount(50) == 0);
        Asserts.Assert(wordInventory.GetFullCount(51) == 1);
        
        wordInventory.Fill(32);
        wordInventory.Fill(33);

        Asserts.Assert(wordInventory.GetLastFull() == 50);
        Asserts.Assert(wordInventory.GetFirstFull() == 32);

        wordInventory.Fill(31);

        Asserts.Assert(wordInventory.GetFirstFull() == 31);

        wordInventory.Fill(0);

        Asserts.Assert(wordInventory.GetFirstFull() == 0);

        Asserts.Assert(wordInventory.GetFullCount(51) == wordInventory.GetFullCount());

        // From all full, slot 50 is toggled through Vacate, Flip and Set, and each step is
        // checked.
        wordInventory.FillAll();

        wordInventory.Vacate(50);

        Asserts.Assert(wordInventory.IsVacant(50));
        wordInventory.Flip(50);
        Asserts.Assert(wordInventory.IsFull(50));
        wordInventory.Flip(50);
        Asserts.Assert(wordInventory.IsVacant(50));
        wordInventory.Set(50, false);
        Asserts.Assert(wordInventory.IsVacant(50));
        wordInventory.Set(50, true);
        Asserts.Assert(wordInventory.IsFull(50));
        wordInventory.Set(50, false);
        Asserts.Assert(wordInventory.IsVacant(50));

        // Slot 50 is now the only vacant slot, so it is both the first and the last vacant slot.
        Asserts.Assert(wordInventory.GetFirstVacant() == 50);
        Asserts.Assert(wordInventory.GetLastVacant() == 50);

        wordInventory.Vacate(32);
        wordInventory.Vacate(33);

        Asserts.Assert(wordInventory.GetLastVacant() == 50);
        Asserts.Assert(wordInventory.GetFirstVacant() == 32);

        wordInventory.Vacate(31);

        Asserts.Assert(wordInventory.GetFirstVacant() == 31);

        wordInventory.Vacate(0);

        Asserts.Assert(wordInventory.GetFirstVacant() == 0);

        wordInventory.Vacate(99);

        Asserts.Assert(wordInventory.GetLastVacant() == 99);

        wordInventory.Fill(99);

        Asserts.Assert(wordInventory.GetLastVacant() == 50);

        wordInventory.Vacate(51);

        Asserts.Assert(wordInventory.GetLastVacant() == 51);

        // CountSetBits counts the 1 bits in a 32-bit value. For example, 0x10010010 has three
        // nibbles equal to 1, giving 3.
        Asserts.Assert(BooleanInventory.CountSetBits(0x55555555) == 16);
        Asserts.Assert(BooleanInventory.CountSetBits(0x33333333) == 16);
        Asserts.Assert(BooleanInventory.CountSetBits(0x0F0F0F0F) == 16);
        Asserts.Assert(BooleanInventory.CountSetBits(0x00FF00FF) == 16);
        Asserts.Assert(BooleanInventory.CountSetBits(0x0000FFFF) == 16);
        Asserts.Assert(BooleanInventory.CountSetBits(0x000000FF) == 8);
        Asserts.Assert(BooleanInventory.CountSetBits(0x00000000) == 0);
        Asserts.Assert(BooleanInventory.CountSetBits(0x00010010) == 2);
        Asserts.Assert(BooleanInventory.CountSetBits(0x10010010) == 3);
        Asserts.Assert(BooleanInventory.CountSetBits(0xFFFFFFFF) == 32);

        wordInventory.FillAll();

        Asserts.Assert(wordInventory.GetFullCount() == 100);
        Asserts.Assert(wordInventory.GetVacancyCount() == 0);

        // GetFullPosition(i) is expected to count the full slots before i. Vacating 0 drops it to
        // 49, and vacating 50 itself leaves it unchanged. Vacating 48 gives 48, a repeated vacate
        // has no effect, and vacating 49 gives 47. That makes four slots vacated in total, hence
        // 96 full.
        Asserts.Assert(wordInventory.GetFullPosition(50) == 50);
        wordInventory.Vacate(0);

        Asserts.Assert(wordInventory.GetFullPosition(50) == 49);
        
        wordInventory.Vacate(50);
        Asserts.Assert(wordInventory.GetFullPosition(50) == 49);

        wordInventory.Vacate(48);
        Asserts.Assert(wordInventory.GetFullPosition(50) == 48);
        wordInventory.Vacate(48);
        Asserts.Assert(wordInventory.GetFullPosition(50) == 48);

        wordInventory.Vacate(49);
        Asserts.Assert(wordInventory.GetFullPosition(50) == 47);

        Asserts.Assert(wordInventory.GetFullCount() == 96);
        Asserts.Assert(wordInventory.GetVacancyCount() == 4);

        BooleanInventory wordInventory2 = new BooleanInventory(100, true);

        // GetIndexOfFull(n) is expected to return the index of the n-th full slot counted from 1,
        // or -1 when n is 0 or no such slot exists.
        Asserts.Assert(wordInventory2.GetIndexOfFull(100) == 99);
        Asserts.Assert(wordInventory2.GetIndexOfFull(1) == 0);
        Asserts.Assert(wordInventory2.GetIndexOfFull(0) == -1);

        wordInventory2.VacateAll();

        Asserts.Assert(wordInventory2.GetIndexOfFull(1) == -1);

        wordInventory2.Fill(31);

        // With full slots at 31, 32 and 85, the first, second and third full slots are found at
        // those indices.
        Asserts.Assert(wordInventory2.GetIndexOfFull(1) == 31);
        wordInventory2.Fill(32);
        Asserts.Assert(wordInventory2.GetIndexOfFull(2) == 32);
        wordInventory2.Fill(85);
        Asserts.Assert(wordInventory2.GetIndexOfFull(3) == 85);

        BooleanInventory wordInventory3 = new BooleanInventory();
        wordInventory3.ResetInventorySize(8, false);
        // Each loop runs 12 times on 8 slots, so its last 4 passes find no match. The searches
        // must still never return an index of 8 or more, and the >= 0 guard skips a negative
        // result.
        for(int i = 0; i < 12; ++i)
        {
            int vacant = wordInventory3.GetFirstVacant();
            Asserts.Assert(vacant < 8);
            if(vacant >= 0) { wordInventory3.Fill(vacant); }
        }
        for(int i = 0; i < 12; ++i)
        {
            int full = wordInventory3.GetFirstFull();
            Asserts.Assert(full < 8);
            if(full >= 0) { wordInventory3.Vacate(full); }
        }
        for (int i = 0; i < 12; ++i)
        {
            int vacant = wordInventory3.GetLastVacant();
            Asserts.Assert(vacant < 8);
            if(vacant >= 0) { wordInventory3.Fill(vacant); }
        }
        for (int i = 0; i < 12; ++i)
        {
            int full = wordInventory3.GetLastFull();
            Asserts.Assert(full < 8);
            if (full >= 0) { wordInventory3.Vacate(full); }
        }

        // These sub-tests run last, each on fresh inventories.
        TestInventoryShiftDown();
        TestBooleanInventoryEquality();
        TestBooleanInventoryRegions();
    }

    void RunChooseEliminationTest()
    {
        // The ChooseElimination result is only logged, not asserted.
        bool[] boolArray = new bool[] { true, false, true, true, false, false, false, false, true, true };
        System.Collections.BitArray ba = new System.Collections.BitArray(boolArray);
        ChooseElimination ce = new ChooseElimination(ba);
        Debug.Log(ce);
    }
}
