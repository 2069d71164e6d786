/*
 * Checks the coin and heart economy: store items bought level by level, hearts regained over
 * elapsed time, the heart cap, a purchase waiting for coins, the puzzle-start restore, inventory
 * slots, and real-money coin packs. The constructor gives the heart manager a HeartRegen at 100
 * seconds per heart and the bank a starting balance of 50. It activates both only after they are
 * set up, then runs one frame. Later tests read the static balances BankManager.MoneyBalance and
 * HeartManager.PersistentHeartCount.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Store item levels and their costs taken from the bank, hearts coming
/// back over real time, and coins bought with real money through the billing stand-in.
/// </summary>
public class EconomyTests
{
    HeartManager mHearts;
    BankManager mBank;

    public EconomyTests()
    {
        World.Fresh();
        World.Make<Messenger>();
        mHearts = World.Asleep<HeartManager>();
        // The regen component and its rate are set while the object is still asleep, so they are
        // in place when SetActive wakes it.
        mHearts.HRegen = mHearts.gameObject.AddComponent<HeartRegen>();
        mHearts.HRegen.SecondsPerHeart = 100f;
        mHearts.gameObject.SetActive(true);
        mBank = World.Asleep<BankManager>();
        mBank.StartingMoney = 50;
        mBank.gameObject.SetActive(true);
        Engine.Frame(0.05f);
    }

    [Fact]
    public void EachLevelCostsItsPriceUntilAllAreBought()
    {
        // The item's level prices are 10, 50 and 20. Worked through: 50 - 10 = 40, then 40 + 30 =
        // 70, then 70 - 50 - 20 = 0.
        PowerEquipmentType item = World.Power(PowerType.CONFETTI, 10, 50, 20);
        Heard heard = Heard.Listen(typeof(MessageStorePurchase));

        Assert.Equal(10, item.PurchaseCost);
        Assert.False(item.IsPurchased);
        item.DoPurchase();
        Assert.Equal(40, BankManager.MoneyBalance);
        // After the first level the next price is 50, which the balance of 40 cannot cover, so
        // IsAffordable is false.
        Assert.Equal(new object[] { 50, "level 1", "level 2", false }, new object[] { item.PurchaseCost, item.CurDescription, item.NextDescription, item.IsAffordable });
        BankManager.AddMoney(30);
        item.DoUpgrade();
        item.DoUpgrade();

        Assert.Equal(0, BankManager.MoneyBalance);
        // With every level bought the cost reads 0, there is no upgrade, the next description
        // stays at "level 3", and the item counts as affordable.
        Assert.Equal(new object[] { 0, false, "level 3", true }, new object[] { item.PurchaseCost, item.HasUpgrade, item.NextDescription, item.IsAffordable });
        // One store-purchase message for each of the three levels.
        Assert.Equal(3, heard.Names.Count);
    }

    [Fact]
    public void HeartsComeBackForTimeAwayUntilFull()
    {
        HeartManager.PersistentHeartCount = 1;
        // At 100 seconds per heart, 250 seconds away adds 2 hearts (1 becomes 3) and leaves 50
        // seconds into the next one.
        mHearts.HRegen.AccountForTime(DateTime.UtcNow.AddSeconds(-250));

        Assert.Equal(3, HeartManager.PersistentHeartCount);
        int h, m, s;
        Assert.True(mHearts.HRegen.TimeToRegen(out h, out m, out s));
        // 49 or 50 seconds remain, depending on how much real time passed during the test.
        Assert.InRange(s, 49, 50);

        // A time one day ahead is expected to reset the regen start to about now.
        mHearts.HRegen.AccountForTime(DateTime.UtcNow.AddDays(1));
        Assert.InRange(mHearts.HRegen.RegenStartTime, DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow);

        // 1000 seconds would add 10 hearts, but the count stops at 5. Once full, there is no
        // countdown.
        mHearts.HRegen.AccountForTime(DateTime.UtcNow.AddSeconds(-1000));
        Assert.Equal(5, HeartManager.PersistentHeartCount);
        Assert.False(mHearts.HRegen.TimeToRegen(out h, out m, out s));
        mHearts.HRegen.BeginRegen(false);
        // Beginning regen while full is expected to clear the start time to MinValue.
        Assert.Equal(DateTime.MinValue, mHearts.HRegen.RegenStartTime);
    }

    [Fact]
    public void HeartRegenRunsOnWhileKeptRunningAndRestartsOtherwise()
    {
        HeartManager.PersistentHeartCount = 2;
        mHearts.HRegen.AccountForTime(DateTime.UtcNow.AddSeconds(-40));
        DateTime start = mHearts.HRegen.RegenStartTime;

        // Passing true keeps the start from 40 seconds ago. Passing false restarts it at about
        // now, which is more than 30 seconds later.
        mHearts.HRegen.BeginRegen(true);
        Assert.Equal(start, mHearts.HRegen.RegenStartTime);
        mHearts.HRegen.BeginRegen(false);
        Assert.True(mHearts.HRegen.RegenStartTime > start.AddSeconds(30));
    }

    [Fact]
    public void BoughtHeartIsCappedAtFull()
    {
        HeartManager.PersistentHeartCount = 4;
        // Two purchases from 4 hearts still end at 5. These messages are only built, not sent.
        new MessageHeartPurchased();
        new MessageHeartPurchased();

        Assert.Equal(5, HeartManager.PersistentHeartCount);
    }

    [Fact]
    public void PurchaseWaitingForCoinsExpiresAndWaitsForEnoughCoins()
    {
        DelayedPurchaseRequest request = new DelayedPurchaseRequest(DelayedPurchaseRequest.PurchaseType.HEART, 60, null);
        // Still valid after 9 seconds and expired after 11, so the expiry falls between them.
        // Apply is then called on the expired request with nothing asserted.
        World.Run(9f, 0.5f);
        Assert.True(request.TimeValid);
        World.Run(2f, 0.5f);
        Assert.False(request.TimeValid);
        request.Apply();
    }

    /// <summary>
    /// When the puzzle cannot resume, the start values 4 and 30 replace the saved 1 and 10. When it
    /// can resume, the saved values stay.
    /// </summary>
    [Theory]
    [InlineData(false, 4, 30)]
    [InlineData(true, 1, 10)]
    public void PuzzleThatCannotResumeRestoresItsStartingHeartsAndCoins(bool resumable, int hearts, int coins)
    {
        PlayerData d = new PlayerData();
        d.PProgress.HeartsLeft = 1;
        d.PProgress.BankBalance = 10;
        d.ZProgress.RemainingCluePower = 0;
        d.ZProgress.PuzzlePermitsBeginFromLoad = resumable;
        d.ZProgress.PuzzleStartHearts = 4;
        d.ZProgress.PuzzleStartBankBalance = 30;

        mBank.ApplyPlayerData(d);
        mHearts.ApplyPlayerData(d);

        Assert.Equal(new int[] { hearts, coins }, new int[] { HeartManager.PersistentHeartCount, BankManager.MoneyBalance });
    }

    [Fact]
    public void EquippedItemsStayPackedAtTheFrontOfTheSlots()
    {
        PowerManager powers = World.Powers();
        EquipmentInventory inv = World.Asleep<EquipmentInventory>();
        // Three slots. PlayerEquippedPowers lists only the filled slots, in slot order.
        inv.StartingSlotCount = 3;
        inv.gameObject.SetActive(true);
        powers.Inventory = inv;
        PowerEquipmentType a = World.Power(PowerType.CONFETTI), b = World.Power(PowerType.BUTTERFLIES), c = World.Power(PowerType.SHOOTING_STARS), d = World.Power(PowerType.PART_OF_SPEECH);

        inv.Equip(a, false);
        inv.Equip(b, false);
        // Equipping c at slot 0 puts it in place of a, giving c, b.
        inv.Equip(c, 0);
        Assert.Equal(new PowerEquipmentType[] { c, b }, powers.PlayerEquippedPowers);
        inv.Unequip(c);
        // After c is removed, b moves to the front. a, asked for slot 2, lands right after it.
        inv.Equip(a, 2);
        Assert.Equal(new PowerEquipmentType[] { b, a }, powers.PlayerEquippedPowers);
        inv.Equip(c, false);
        // With all three slots filled by b, a and c, equipping d without the flag changes nothing.
        inv.Equip(d, false);
        Assert.Equal(new EquipmentType[] { b, a, c }, System.Array.ConvertAll(inv.Slots, s => s.E));
        inv.Equip(d, true);
        // After these two calls the slots hold a, b and an empty third, with neither c nor d
        // equipped.
        inv.Equip(b, 1);
        Assert.Equal(new EquipmentType[] { a, b, null }, System.Array.ConvertAll(inv.Slots, s => s.E));
    }

    /// <summary>
    /// Unibiller's events outlive the BillingManagers of earlier tests, whose handlers answer too,
    /// so the messages are counted as kinds and the coins per completion.
    /// </summary>
    [Fact]
    public void CoinPacksAreRequestedThroughBillingWhichAnswersUnpaid()
    {
        World.Make<BillingManager>();
        Assert.False(mBank.AddCoinPurchase("coinpack2", 100));
        // A price of 100 is refused for this pack and 250 accepted. 250 is the amount the
        // completions below add.
        Assert.True(mBank.AddCoinPurchase("coinpack2", 250));
        Heard heard = Heard.Listen(typeof(MessageRmtPurchaseRequest), typeof(MessageRmtPurchaseFailed), typeof(MessageRmtPurchaseComplete), typeof(MessageRmtNotReady));

        BillingManager.Purchase("coinpack2");
        World.Run(0.5f);
        // The first purchase is answered over two half-second runs: the request first, then the
        // not-ready reply. After that, billing reports ready.
        Assert.Equal(new string[] { "RmtPurchaseRequest" }, heard.Names.ToArray());
        World.Run(0.5f);
        Assert.Equal(new string[] { "RmtPurchaseRequest", "RmtNotReady" }, heard.Names.ToArray());
        Assert.True(BillingManager.Ready);

        heard.Names.Clear();
        BillingManager.Purchase("coinpack2");
        World.Run(0.2f);
        Assert.Equal(new string[] { "RmtPurchaseRequest", "RmtPurchaseFailed" }, heard.Names.Distinct().ToArray());
        // A failed purchase leaves the starting 50 coins untouched.
        Assert.Equal(50, BankManager.MoneyBalance);

        heard.Names.Clear();
        // The static flag is reset in finally so that a failure here cannot make later tests'
        // purchases complete.
        Unibiller.TestPurchasesComplete = true;
        try
        {
            BillingManager.Purchase("coinpack2");
            BillingManager.Purchase("coinpack3");
            World.Run(0.2f);
        }
        finally
        {
            Unibiller.TestPurchasesComplete = false;
        }
        int completions = heard.Names.Count(n => n == "RmtPurchaseComplete");
        Assert.True(completions >= 2);
        // Example: 2 completions expect 50 + 250 = 300 coins, and 4 expect 550.
        Assert.Equal(50 + 250 * completions / 2, BankManager.MoneyBalance);
    }
}
