/*
 * Checks how clue power moves: what a bought clue costs, the cap when power is added, what the
 * extra-clue-power item adds at each level, and which starting value GameFlowManager reports. The
 * constructor registers the powers, gives the shared MagnetMaker a single hint prefab (web search
 * at cost 2) and creates the CluePowerManager. After one frame, power is set to 3. Each test then
 * builds hint-applied, word-solved or store-purchase messages, or fills in the flow manager, and
 * reads the resulting power.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Clue power at a puzzle's start, spent on bought clues, and added by the
/// extra-clue-power item.
/// </summary>
public class CluePowerTests
{
    CluePowerManager mPower;
    PowerEquipmentType mExtra;
    PhraseWord mWord = new PhraseWord();

    public CluePowerTests()
    {
        World.Fresh();
        World.Make<Messenger>();
        World.Powers();
        // Kept so the theory can set the item's upgrade level before any bonus is read.
        mExtra = PowerManager.GetEquipment(PowerType.EXTRA_CLUE_POWER);
        MagnetMaker maker = World.Asleep<MagnetMaker>();
        // The static instance points at the prepared maker, so the cost lookup finds the
        // web-search prefab set up below.
        MagnetMaker.instance = maker;
        HintNoticeDescriptor web = new HintNoticeDescriptor();
        web.HType = HintType.WORD_WEB_SEARCH;
        web.Prefab = World.Asleep<FreezerHintNotice>().transform;
        // This price is what the purchase at index 1 later subtracts: 3 - 2 leaves 1.
        web.Prefab.GetComponent<FreezerHintNotice>().Cost = 2;
        maker.HintPrefabs.Prefabs = new HintNoticeDescriptor[] { web };
        mPower = World.Make<CluePowerManager>();
        Engine.Frame(0.05f);
        // Set after the frame, so every test starts from 3 whatever the first frame did.
        mPower.CurPower = 3;
    }

    [Fact]
    public void OnlyANewlyBoughtClueThatIsNotAutomaticCosts()
    {
        // None of these three messages is sent explicitly; the test relies on building them being
        // enough. The first is not newly bought, the second is automatic, and the twitter clue has
        // no prefab in the maker, so power stays at 3.
        new MessageHintApplied(mWord, HintType.WORD_WEB_SEARCH, false, 0, false);
        new MessageHintApplied(mWord, HintType.WORD_WEB_SEARCH, true, 0, true);
        new MessageHintApplied(mWord, HintType.WORD_TWITTER_SEARCH, true, 0, false);
        Assert.Equal(3, mPower.CurPower);

        new MessageHintApplied(mWord, HintType.WORD_WEB_SEARCH, true, 1, false);
        Assert.Equal(1, mPower.CurPower);
        // A second cost of 2 against 1 is expected to stop at 0, not go negative.
        new MessageHintApplied(mWord, HintType.WORD_WEB_SEARCH, true, 2, false);
        Assert.Equal(0, mPower.CurPower);
        mPower.AddPower(120);
        // Adding 120 is expected to land exactly on MAX_POWER, so added power is capped.
        Assert.Equal(CluePowerManager.MAX_POWER, mPower.CurPower);
    }

    /// <summary>
    /// Example, level 3: starts at 4 + 2 = 6, a solved word takes power from 3 to 4, and buying the
    /// item while a word is unsolved takes it to 5.
    /// </summary>
    [Theory]
    [InlineData(1, 1, 0, 1)]
    [InlineData(2, 1, 1, 0)]
    [InlineData(3, 2, 1, 1)]
    public void ExtraCluePowerLevelsGiveStartSolveAndPurchaseBonuses(int level, int startBonus, int solveBonus, int purchaseBonus)
    {
        mExtra.UpgradeLevel = level;
        GameFlowManager flows = World.Asleep<GameFlowManager>();
        flows.CurPuzzle = new StoryChapterPuzzle();
        flows.CurPuzzle.clue_power = 4;
        Assert.Equal(4 + startBonus, flows.StartingCluePower);

        new MessageWordSolved() { Word = mWord }.Send();
        Assert.Equal(3 + solveBonus, mPower.CurPower);

        // The purchase bonus depends on the active phrase. Here its only word is unsolved, so the
        // bonus applies once; after the word is marked solved, a second purchase adds nothing.
        PhraseObject.ActivePhrase = new PhraseObject();
        PhraseObject.ActivePhrase.Words = new PhraseWord[] { mWord };
        new MessageStorePurchase(mExtra, false, 0);
        Assert.Equal(3 + solveBonus + purchaseBonus, mPower.CurPower);
        mWord.IsSolved = true;
        new MessageStorePurchase(mExtra, false, 0);
        Assert.Equal(3 + solveBonus + purchaseBonus, mPower.CurPower);
    }

    [Fact]
    public void SavedCluePowerIsKeptWhenTheFlowMayResume()
    {
        GameFlowManager flows = World.Asleep<GameFlowManager>();
        flows.CurPuzzle = new StoryChapterPuzzle();
        flows.CurPuzzle.clue_power = 4;
        flows.CurFlow = World.Asleep<StandardFlow>();
        flows.CurFlow.PData = new PlayerData();
        flows.CurFlow.PData.ZProgress.RemainingCluePower = 1;
        // With StandardFlow the saved RemainingCluePower (1) replaces the puzzle's 4. With
        // FirstFlow the same saved value is ignored.
        Assert.Equal(1, flows.StartingCluePower);

        flows.CurFlow = World.Asleep<FirstFlow>();
        flows.CurFlow.PData = new PlayerData();
        flows.CurFlow.PData.ZProgress.RemainingCluePower = 1;
        Assert.Equal(4, flows.StartingCluePower);
    }
}
