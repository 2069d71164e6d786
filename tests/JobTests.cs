/*
 * Plays the game end to end through Play, with one xUnit test for each job the player can do. Each
 * test starts a fresh world, optionally from a PlayerData that Play writes as the save file, and
 * rolls out the menu paper. It then sends host commands such as tap, hold, drag, swipe, pause and
 * quit, and waits in game seconds between them. Assertions read back the host's screen dump as
 * texts, positions, the active presentation and the freezer list, or read hearts, clue power and
 * coins straight from the managers. Every class derives from PlayTests, whose Dispose disables the
 * last game's gesture recognizers and finger detectors before the next test builds its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, played through the program's start: scene 0 built by StartupScene, frames and
/// touches through the host, and what the player then sees or the game keeps.
/// </summary>
public class StartJobTests : PlayTests
{
    [Fact]
    public void MenuPaperRollsOutIntoTheFirstStoryPanel()
    {
        // No save is written, so the menu paper leads to the first story panel. The tap at 480 320
        // is the same one Start sends, but here the waits are checked step by step.
        Play play = new Play();
        play.Wait(6);
        Assert.Contains("menu paper unrolled", play.Screen());
        play.Do("tap 480 320");
        play.Wait(4);
        Assert.Contains("story panel: 1_1", play.Screen());
    }

    [Fact]
    public void StoryArrowsTurnThePanels()
    {
        Play play = new Play();
        play.Start();
        // The taps at x 927 and x 33 are near the right and left screen edges, where the story
        // arrows are. One turn goes forward to 1_2 and one goes back to 1_1.
        play.Do("tap 927 320");
        play.Wait(3);
        Assert.Contains("story panel: 1_2", play.Screen());
        play.Do("tap 33 320");
        play.Wait(3);
        Assert.Contains("story panel: 1_1", play.Screen());
    }

    [Fact]
    public void FirstStoryPanelTypesItsCaptionAndTurnsByItself()
    {
        Play play = new Play();
        play.Start();
        // The caption is on screen straight after Start. Six more seconds let the panel turn by
        // itself, and the caption goes with it.
        Assert.Contains("The Missing Words", play.Texts());
        play.Wait(6);
        Assert.Contains("story panel: 1_2", play.Screen());
        Assert.DoesNotContain("The Missing Words", play.Texts());
    }

    [Fact]
    public void UntickedReplayBoxSkipsTheSeenChaptersPuzzles()
    {
        // The current chapter stays 1 while the furthest reached and viewed chapters become 2, so
        // chapter 1 counts as already seen and the replay box opens ticked.
        PlayerData saved = Play.Saved(1, 2);
        saved.PProgress.FurthestChapterReached = saved.PProgress.FurthestChapterViewed = 2;
        Play play = new Play(saved);
        play.Start();
        // At returns the "x y" of the line that reads exactly "ReplayCheck [x]", so the tap lands
        // on the box itself.
        play.Do("tap " + play.At("ReplayCheck [x]"));
        play.Wait(2);
        Assert.Contains("ReplayCheck [ ]", play.Screen());
        play.Do("tap 927 320");
        play.Wait(4);
        Assert.Contains("story panel: 1_3", play.Screen());
        // A "?" text would be an unfilled blank. With none shown, the turn from 1_2 went to panel
        // 1_3 without opening a puzzle.
        Assert.DoesNotContain("?", play.Texts());
    }

    [Fact]
    public void SavedGameOpensAtItsPuzzleWithItsCoinsAndHeartsClampedIntoRange()
    {
        // Coins of 20000 and hearts of 9 are both above range. The start must clamp them to 9999
        // and 5.
        PlayerData saved = Play.Saved(1, 9, 20000);
        saved.PProgress.HeartsLeft = 9;
        // Play.At restarts the game until no word's automatic clue is an image search, so the
        // prompt can be read at once.
        Play play = Play.At(saved);
        Assert.Contains("the prize on the map", play.Texts());
        Assert.Equal(9999, play.Coins);
        Assert.Equal(5, play.Hearts);
    }

    [Fact]
    public void PauseSavesTheGameWhereItIs()
    {
        Play play = new Play();
        play.Start();
        // One arrow turn leaves the game on panel 1_2. Pause writes the save at once, recording 2
        // as the current chapter resource.
        play.Do("tap 927 320");
        play.Wait(3);
        play.Do("pause");
        Assert.Equal(2, play.SavedGame().PProgress.CurrentChapterResource);
    }

    [Fact]
    public void SaveFromAnOlderVersionOffersTheNewChapter()
    {
        PlayerData saved = Play.Saved(1, 1);
        // The save claims version 0.9.0 and a furthest chapter of 2 while its current chapter is
        // 1. The start then asks about the new chapter, and Yes jumps to panel 2_1.
        saved.GameVersion = "0.9.0";
        saved.PProgress.FurthestChapterReached = 2;
        Play play = new Play(saved);
        play.Start();
        Assert.Contains("The latest update includes a new chapter. Would you like to begin there?", play.Texts());
        play.Tap("Yes");
        play.Wait(3);
        Assert.Contains("story panel: 2_1", play.Screen());
    }

    [Fact]
    public void QuitSavesThePuzzleAndTheNextStartResumesIt()
    {
        // The resumed game uses plain Start rather than At, so it keeps whatever clue kinds it
        // loads. The DoesNotMatch names texts that the Twitter, News and Wikipedia clues show, so
        // none of the bought clue's text may be on screen after resuming.
        Play play = Play.AtBuriedGold();
        play.BuyClue("Twitter", "News", "Wikipedia");
        play.Guess("Hidden");
        play.Do("quit");
        play = new Play(play.SavedGame());
        play.Start();
        Assert.Contains("Hidden", play.Texts());
        Assert.Equal(1, play.Blanks);
        Assert.DoesNotMatch("Hiker Jo|Old Library|object game", play.Screen());
    }

    [Fact]
    public void OwnedExtraCluePowerRaisesTheStartingCluePower()
    {
        // Without upgrades the puzzle shows x6 clue power (see PuzzleJobTests), so an owned level
        // 2 of this upgrade must show x7.
        PlayerData saved = Play.Saved(1, 9);
        PlayerData.StoreUpgrade extra = new PlayerData.StoreUpgrade();
        extra.Power = PowerType.EXTRA_CLUE_POWER;
        extra.UpgradeLevel = 2;
        saved.PProgress.Upgrades = new PlayerData.StoreUpgrade[] { extra };
        Play play = Play.At(saved);
        Assert.Contains("x7", play.Texts());
    }

    [Fact]
    public void HeartsComeBackForTimeAwayAtTheNextStart()
    {
        PlayerData saved = Play.Saved(1, 9);
        saved.PProgress.HeartsLeft = 0;
        // With no hearts and a regen time 25 minutes in the past, the start must give back exactly
        // one heart. Since hearts are then above zero, the freezer shows the candidate list rather
        // than the heart interrupt.
        saved.PProgress.HeartRegenTime = DateTime.UtcNow.AddMinutes(-25);
        Play play = Play.At(saved);
        Assert.Equal(1, play.Hearts);
        Assert.Contains("freezer list: EligibleWords", play.Screen());
    }
}

public class PuzzleJobTests : PlayTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so this initializer starts every puzzle
    /// test afresh at Buried Gold with 20 coins.
    /// </summary>
    Play mPlay = Play.AtBuriedGold();

    [Fact]
    public void PuzzleShowsPromptBlanksHeartsCandidatesAndAFreeFirstClue()
    {
        List<string> texts = mPlay.Texts();
        Assert.Contains("the prize on the map", texts);
        // The two blanks are Hidden and Treasure. x5 is the heart count and x6 the clue power.
        Assert.Equal(2, mPlay.Blanks);
        Assert.Contains("x5", texts);
        Assert.Contains("x6", texts);
        // The free first clue may be any kind except an image, since At rejected image automatic
        // clues.
        Assert.Matches("(Twitter|News|Web)HintPresentation", mPlay.ActivePresentation());
        Assert.Contains("freezer list: EligibleWords", mPlay.Screen());
    }

    [Fact]
    public void CandidatesAreTwelveAdjectivesWithTheAnswer()
    {
        // Candidates keeps capitalised words in the freezer column (x 200 to 339, y 61 to 439),
        // leaving out the Store, Clues and Solve buttons. The HashSet count checks that all twelve
        // are distinct.
        List<string> words = mPlay.Candidates();
        Assert.Equal(12, words.Count);
        Assert.Contains("Hidden", words);
        Assert.Equal(12, new HashSet<string>(words).Count);
    }

    [Fact]
    public void TappingTheOtherBlankListsItsCandidates()
    {
        Assert.DoesNotContain("Treasure", mPlay.Texts());
        // The tap at 426 100 selects the second blank on the fridge's bottom row, whose candidates
        // include Treasure.
        mPlay.Do("tap 426 100");
        mPlay.Wait(3);
        Assert.Contains("Treasure", mPlay.Candidates());
    }

    [Fact]
    public void CandidatesListedAgainFromTheClueListAreTappedAtTheirText()
    {
        // The loop alternates between the two blanks twice. Each pass swipes to the clue list,
        // taps a blank there and swipes back, so the candidates are listed anew before each of
        // them is tapped.
        foreach (string blank in new string[] { "426 100", "395 103", "426 100", "395 103" })
        {
            mPlay.Do("swipe left 300 300");
            mPlay.Wait(2);
            mPlay.Do("tap " + blank);
            mPlay.Wait(2);
            mPlay.Do("swipe right 300 300");
            mPlay.Wait(3);
            foreach (string word in mPlay.Candidates())
            {
                mPlay.Do("tap " + mPlay.At(word));
                mPlay.Wait(1);
                // After tapping a word, the "Hold to choose" hint's y must fall between the word's
                // y minus 30 and the word's y. For example, a word at 250 needs the hint between
                // 220 and 250.
                Assert.InRange(mPlay.Height("Hold to choose"), mPlay.Height(word) - 30, mPlay.Height(word));
            }
        }
    }

    [Fact]
    public void DraggingScrollsTheListAndSwipingSwitchesIt()
    {
        // Passing an empty answer makes WrongCandidate return the first candidate not guessed yet.
        // The drag must move that word's y, and the swipe left must bring up the clue list.
        string word = mPlay.WrongCandidate("");
        float y = mPlay.Height(word);
        mPlay.Do("drag 300 200 300 300");
        Assert.NotEqual(y, mPlay.Height(word));
        mPlay.Wait(2);
        mPlay.Do("swipe left 300 300");
        mPlay.Wait(2);
        Assert.Contains("freezer list: WordHints", mPlay.Screen());
    }

    [Fact]
    public void RightGuessFillsTheBlankAndWrongGuessCostsAHeart()
    {
        // A wrong guess costs one heart (5 to 4) and leaves both blanks open. The right guess
        // fills one blank and costs nothing.
        mPlay.Guess(mPlay.WrongCandidate("Hidden"));
        Assert.Equal(4, mPlay.Hearts);
        Assert.Equal(2, mPlay.Blanks);
        mPlay.Guess("Hidden");
        Assert.Equal(1, mPlay.Blanks);
        Assert.Contains("Hidden", mPlay.Texts());
        Assert.Equal(4, mPlay.Hearts);
    }

    [Fact]
    public void BoughtClueCostsCluePowerAndShowsOnTheFridge()
    {
        // BuyClue returns the kind it bought. A Wikipedia clue is shown by WebHintPresentation.
        // Buying spends one clue power, taking 6 to 5.
        string type = mPlay.BuyClue("News", "Twitter", "Wikipedia");
        Assert.Equal(5, mPlay.CluePower);
        Assert.Contains("presentation: " + (type == "Wikipedia" ? "Web" : type) + "HintPresentation (active)", mPlay.Screen());
    }

    [Fact]
    public void SwipingTheFridgePagesThroughTheBoughtClues()
    {
        // The fridge holds the free clue first and then the bought one. A swipe right goes back to
        // the free clue, and a second swipe right reaches the prompt, which shows "Pirates bury
        // it:".
        string first = mPlay.ActivePresentation();
        mPlay.BuyClue("News", "Twitter", "Wikipedia");
        string second = mPlay.ActivePresentation();
        Assert.NotEqual(first, second);
        mPlay.Do("swipe right 650 400");
        mPlay.Wait(2);
        Assert.Equal(first, mPlay.ActivePresentation());
        mPlay.Do("swipe right 650 400");
        mPlay.Wait(4);
        Assert.Equal("PromptPresentation", mPlay.ActivePresentation());
        Assert.Contains("Pirates bury it:", mPlay.Texts());
    }

    [Fact]
    public void SolvedPhraseShowsTheResultsAndBanksTheHearts()
    {
        Solve();
        List<string> texts = mPlay.Texts();
        Assert.Contains("Puzzle Solved!", texts);
        Assert.Contains("Continue Story", texts);
        Assert.Contains("Chapter Select", texts);
        Assert.Contains("freezer list: ResultsMenu", mPlay.Screen());
        // The game starts from the 20 coins that Saved gives, so solving with all five hearts left
        // must bank 10 more.
        Assert.Equal(30, mPlay.Coins);
    }

    [Fact]
    public void SolvedWordsUrlStandsAboveThePromptsLines()
    {
        mPlay.Guess("Hidden");
        mPlay.BuyClue("News", "Web", "Wikipedia");
        mPlay.Tap("Solve");
        mPlay.Guess("Treasure");
        mPlay.Wait(15);
        // The URL's y must lie at least 4 above the prompt line's y and no higher than 400.
        Assert.InRange(mPlay.Height("URL"), mPlay.Height("Pirates bury it:") + 4, 400);
    }

    [Fact]
    public void ClueTextLeavesEachWordsMagnetAGapOfItsOwnWidth()
    {
        mPlay.Guess("Hidden");
        // The Bing result is made into a presentation directly. Its description contains both
        // answer words, which the box shows as magnets with runs of spaces left in the text for
        // them.
        WikipediaHintBehavior.CreatePresentation(new Web_BingResults { Title = "Maps", Description = "a treasure was hidden here", DisplayUrl = "example.org" });
        // The box is found by its first line ending in " here", since the puzzle's own clue boxes
        // are also in the scene.
        HintTextBox body = Array.Find((HintTextBox[])UnityEngine.Object.FindObjectsOfType(typeof(HintTextBox)), b => b.Lines != null && b.Lines.Length > 0 && b.Lines[0].Text.text.EndsWith(" here"));
        Match gaps = Regex.Match(body.Lines[0].Text.text, "^a ( *) was ( *) here$");
        // space is the width of one whitespace in the fridge's body font at its scale. Each gap's
        // space count times this width is compared with the width of that gap's magnet.
        float space = PlayAreaConstants.GetFontHeights("SerifSpaced").Whitespace(MagnetMaker.FridgeHint.BodyTextScale);
        Assert.NotEqual(body.GetMagnet(0).magnetWidth, body.GetMagnet(1).magnetWidth);
        for (int i = 0; i < 2; i++)
        {
            // Each gap must be the fewest spaces that cover its magnet. With a magnet width of 50
            // and a space of 6, nine spaces (54) pass, eight (48) fall short, and ten (60) exceed
            // 56.
            Assert.InRange(gaps.Groups[i + 1].Length * space, body.GetMagnet(i).magnetWidth, body.GetMagnet(i).magnetWidth + space);
        }
    }

    [Fact]
    public void ContinueStoryGoesToTheNextPanel()
    {
        Solve();
        mPlay.Tap("Continue Story");
        Assert.Contains("story panel: 1_6", mPlay.Screen());
    }

    [Fact]
    public void ChapterSelectListsTheChaptersAndAChaptersPagesAndPuzzles()
    {
        Solve();
        // Chapter Select lists chapters up to Chapter 3, and a chapter lists both its puzzles and
        // its pages. Tapping a page must open that story panel and close every freezer list.
        mPlay.Tap("Chapter Select");
        Assert.Contains("freezer list: PuzzleCategories", mPlay.Screen());
        Assert.Contains("Chapter 3", mPlay.Texts());
        mPlay.Tap("Chapter 1");
        Assert.Contains("freezer list: ChapterPuzzles", mPlay.Screen());
        Assert.Contains("2: Morning Start", mPlay.Texts());
        Assert.Contains("Page 6", mPlay.Texts());
        mPlay.Tap("Page 3");
        Assert.Contains("story panel: 1_3", mPlay.Screen());
        Assert.DoesNotContain("freezer list:", mPlay.Screen());
    }

    [Fact]
    public void ChapterSelectHoldOnAPuzzleStartsIt()
    {
        mPlay.Guess(mPlay.WrongCandidate("Hidden"));
        Solve();
        mPlay.Tap("Chapter Select");
        mPlay.Tap("Chapter 1");
        // The hold targets the puzzle line's coordinates, and OK confirms the start of Spy Games,
        // whose prompt mentions the password.
        mPlay.Do("hold " + mPlay.At("3: Spy Games"));
        mPlay.Wait(5);
        mPlay.Tap("OK");
        mPlay.Wait(3);
        Assert.Contains("the password", mPlay.Texts());
    }

    [Fact]
    public void StoreOpensAndItsItemScreenReturns()
    {
        mPlay.Tap("Store");
        mPlay.Wait(5);
        Assert.Contains("presentation: StorePresentation (active)", mPlay.Screen());
        Assert.Contains("freezer list: StoreList0", mPlay.Screen());
        // At's bound of 500 makes the tap take the first "20" whose y is below 500, ignoring any
        // later on screen.
        mPlay.Tap("20", 500);
        Assert.Contains("freezer list: StoreList1", mPlay.Screen());
        Assert.Contains("Shows the part of speech of the first word", mPlay.Texts());
        mPlay.Tap("Done");
        Assert.Contains("freezer list: StoreList0", mPlay.Screen());
        mPlay.Do("swipe left 650 250");
        mPlay.Wait(4);
        Assert.Contains("Equipped Clues", mPlay.Texts());
        mPlay.Tap("Exit Shop");
        Assert.Contains("the prize on the map", mPlay.Texts());
        Assert.DoesNotContain("StorePresentation", mPlay.Screen());
    }

    [Fact]
    public void StoreItemIsBoughtWithCoinsAndOffersItsNextLevel()
    {
        mPlay.Tap("Store");
        mPlay.Wait(5);
        mPlay.Tap("20", 500);
        // The Buy line is tapped at x 300, mid-column, at its own y. Its 20-coin price uses all 20
        // coins, and the next level then shows 40.
        mPlay.Do("tap 300 " + mPlay.At("Buy").Split(' ')[1]);
        mPlay.Wait(3);
        Assert.Equal(0, mPlay.Coins);
        Assert.Contains("40", mPlay.Texts());
    }

    [Fact]
    public void BoughtPowerIsEquippedAndUnequipped()
    {
        mPlay.Tap("Store");
        mPlay.Wait(5);
        mPlay.Tap("20", 500);
        mPlay.Do("tap 300 " + mPlay.At("Buy").Split(' ')[1]);
        mPlay.Wait(3);
        mPlay.Tap("Equip");
        // Assert.Single fails unless exactly one power is equipped, and it returns that power for
        // the type check.
        Assert.Equal(PowerType.PART_OF_SPEECH, Assert.Single(PowerManager.instance.PlayerEquippedPowers).Power);
        mPlay.Tap("Unequip");
        Assert.Empty(PowerManager.instance.PlayerEquippedPowers);
        Assert.Contains("Equip", mPlay.Texts());
    }

    [Fact]
    public void OutOfHeartsHaltsAndACoinBoughtHeartResumes()
    {
        LoseAllHearts();
        Assert.Contains("presentation: NoHeartsPresentation (active)", mPlay.Screen());
        Assert.Contains("freezer list: HeartInterrupt", mPlay.Screen());
        // The tap at 300 300 buys one heart, costing 10 of the 20 coins.
        mPlay.Do("tap 300 300");
        mPlay.Wait(3);
        Assert.Equal(1, mPlay.Hearts);
        Assert.Equal(10, mPlay.Coins);
    }

    [Fact]
    public void HeartListOpenedAtFullHeartsGoesBackToTheGame()
    {
        // x5 is the heart counter. At full hearts its list only offers the way back to the game.
        mPlay.Tap("x5");
        mPlay.Tap("Back to Game");
        Assert.Contains("freezer list: EligibleWords", mPlay.Screen());
    }

    /// <summary>
    /// Guess records each word and WrongCandidate skips recorded words, so the five guesses use
    /// five different wrong candidates and take all five hearts.
    /// </summary>
    void LoseAllHearts()
    {
        for (int i = 0; i < 5; i++)
        {
            mPlay.Guess(mPlay.WrongCandidate("Hidden"));
        }
        mPlay.Wait(3);
    }

    /// <summary>
    /// Fifteen seconds give the solve animation time to reach the results menu.
    /// </summary>
    void Solve()
    {
        mPlay.Guess("Hidden");
        mPlay.Tap("Solve");
        mPlay.Guess("Treasure");
        mPlay.Wait(15);
    }
}

/// <summary>
/// Each kind of recorded clue, bought on the word that records it and shown on the fridge. The
/// clue list offers three of a word's kinds at random, so a puzzle is started again until it
/// offers the kind or has bought it as the word's automatic clue.
/// </summary>
public class ClueJobTests : PlayTests
{
    [Theory]
    [InlineData(1, 9, null, "Twitter", "TwitterHintPresentation", "Hiker Jo")]
    [InlineData(1, 9, null, "Wikipedia", "WebHintPresentation", "object game - Wikipedia")]
    [InlineData(1, 9, null, "News", "NewsHintPresentation", "Room Found in Old Library")]
    [InlineData(1, 9, "426 100", "Web", "WebHintPresentation", "Maps Through History")]
    [InlineData(1, 9, null, "Image", "ImageHintPresentation", null)]
    [InlineData(2, 6, "426 100", "Hacker", "WebHintPresentation", "The Jargon File: cracker")]
    [InlineData(2, 4, "411 100", "Common Word", "CommonWordPresentation", null)]
    public void RecordedClueShowsOnTheFridge(int chapter, int resource, string word, string type, string presentation, string text)
    {
        // The clue list offers three random kinds, so the puzzle is started up to 20 times before
        // the test fails. Tutorial Next and OK buttons are dismissed when they show.
        for (int i = 0; i < 20; i++)
        {
            Play play = Play.At(Play.Saved(chapter, resource));
            foreach (string tutorialButton in new string[] { "Next", "OK" })
            {
                if (play.Texts().Contains(tutorialButton))
                {
                    play.Tap(tutorialButton);
                }
            }
            // Some kinds are recorded for a blank other than the first, which the word tap selects
            // before the clue list opens.
            if (word != null)
            {
                play.Do("tap " + word);
                play.Wait(3);
            }
            // BuyClue returns null when the kind is missing or already marked Clue Found. A kind
            // that is listed but not for sale is the automatic clue, so it is already on the
            // fridge and the test goes on.
            if (play.BuyClue(type) == null && !play.Texts().Contains(type))
            {
                continue;
            }
            play.Wait(8);
            Assert.Equal(presentation, play.ActivePresentation());
            // The screen dump is the failure message, to show what was on the fridge instead.
            Assert.True(text == null || play.Texts().Exists(t => t.Contains(text)), play.Screen());
            return;
        }
        Assert.Fail(type + " never offered");
    }
}

public class EconomyJobTests : PlayTests
{
    [Fact]
    public void FreeImageClueThatFailsToLoadLeavesTheCluePower()
    {
        Play play;
        // The game restarts until the first word's automatic clue is an image search. That image
        // fails to load, yet its presentation still shows, and clue power stays at 6 because the
        // free clue costs nothing.
        do
        {
            play = new Play(Play.Saved(1, 9));
            play.Start();
        } while (PhraseObject.ActivePhrase.Words[0].PermittedType(0) != HintType.WORD_IMAGE_SEARCH);
        play.Wait(3);
        Assert.Contains("presentation: ImageHintPresentation (active)", play.Screen());
        Assert.Equal(6, play.CluePower);
    }

    [Fact]
    public void CluePowerIsBoughtWithCoinsWhenNoneIsLeft()
    {
        // Quitting writes the save, and clue power is then zeroed in it. Plain Start keeps any
        // automatic clue kind, so BuyClue tries four kinds.
        Play play = Play.AtBuriedGold();
        play.Do("quit");
        PlayerData saved = play.SavedGame();
        saved.ZProgress.RemainingCluePower = 0;
        play = new Play(saved);
        play.Start();
        play.BuyClue("Twitter", "Web", "News", "Image");
        Assert.Contains("freezer list: CluePower", play.Screen());
        play.Do("tap 300 300");
        play.Wait(3);
        // Buying clue power at the prompt takes 3 of the 20 coins and leaves 3 clue power.
        Assert.Equal(3, play.CluePower);
        Assert.Equal(17, play.Coins);
    }

    [Fact]
    public void ShortOfCoinsOpensBuyCoinsWhereAnUnpaidPackAddsNothing()
    {
        // With only 5 coins, the heart that costs 10 elsewhere cannot be paid for, so the tap at
        // 300 300 opens Buy Coins instead.
        Play play = Play.AtBuriedGold(5);
        for (int i = 0; i < 5; i++)
        {
            play.Guess(play.WrongCandidate("Hidden"));
        }
        play.Wait(3);
        play.Do("tap 300 300");
        play.Wait(3);
        Assert.Contains("presentation: BuyCoinsPresentation (active)", play.Screen());
        Assert.Contains("freezer list: BuyCoins", play.Screen());
        // Heard records the names of these three messages as they are sent. The pack tap must send
        // a request, then a failure and never a completion, leaving coins and hearts as they were.
        Heard heard = Heard.Listen(typeof(MessageRmtPurchaseRequest), typeof(MessageRmtPurchaseFailed), typeof(MessageRmtPurchaseComplete));
        play.Do("tap 300 335");
        play.Wait(3);
        Assert.Equal("RmtPurchaseRequest", heard.Names[0]);
        Assert.Contains("RmtPurchaseFailed", heard.Names);
        Assert.DoesNotContain("RmtPurchaseComplete", heard.Names);
        Assert.Equal(5, play.Coins);
        Assert.Equal(0, play.Hearts);
    }
}

public class FlowJobTests : PlayTests
{
    [Fact]
    public void MouseHouseStepsThroughTheChosenPlaceToTheSolvedPuzzle()
    {
        // Chapter 2 resource 8 is the mouse house puzzle. Each story item is tapped at x 300 at
        // its own y, after PaperNext shows the next choice.
        Play play = new Play(Play.Saved(2, 8));
        play.Start();
        Assert.Contains("Choose a Place!", play.Texts());
        Assert.Contains("freezer list: MouseHouse", play.Screen());
        play.Tap("OK");
        play.Tap("Library");
        Assert.Contains("presentation: MouseHousePresentation (active)", play.Screen());
        Assert.Contains("Choose Library!", play.Texts());
        play.Tap("Choose Library!");
        play.Wait(2);
        play.Tap("PaperNext");
        play.Do("tap 300 " + play.At("A news story").Split(' ')[1]);
        play.Wait(1);
        Assert.Contains("Rare Book Missing From Library", play.Texts());
        play.Wait(3);
        play.Tap("PaperNext");
        play.Do("tap 300 " + play.At("A tweet").Split(' ')[1]);
        play.Wait(1);
        Assert.Contains("Shelf Mouse", play.Texts());
        play.Wait(3);
        play.Tap("PaperNext");
        play.Wait(3);
        Assert.Contains("Puzzle Solved!", play.Texts());
        Assert.Contains("freezer list: ResultsMenu", play.Screen());
    }

    [Fact]
    public void MouseHouseReachedThroughChapterSelectShowsNoEarlierPrompt()
    {
        // Reaching chapter 2 through Chapter Select needs chapter 2 unlocked, and reaching Chapter
        // Select needs Buried Gold solved first.
        PlayerData saved = Play.Saved(1, 9);
        saved.PProgress.FurthestChapterReached = saved.PProgress.FurthestChapterViewed = 2;
        Play play = Play.At(saved);
        play.Guess("Hidden");
        play.Tap("Solve");
        play.Guess("Treasure");
        play.Wait(15);
        play.Tap("Chapter Select");
        play.Tap("Chapter 2");
        play.Tap("Page 4");
        play.Wait(5);
        play.Do("tap 927 320");
        play.Wait(8);
        play.Tap("OK");
        play.Tap("Library");
        Assert.Contains("Choose Library!", play.Texts());
        Assert.DoesNotContain("The Missing Words", play.Texts());
    }

    [Fact]
    public void FirstPuzzlesTutorialFlaresItsFirstWord()
    {
        Play play = new Play(Play.Saved(1, 3));
        play.Start();
        // The cast holds only while the first puzzle's flow is current. Flare1 set means its first
        // word is flared.
        Assert.NotNull(((FirstFlow)GameStateManager.GameFlow.CurFlow).Flare1);
    }

    [Fact]
    public void FirstPuzzlesWrongGuessAfterItsTutorialCostsNoHeartAndDoesNotHalt()
    {
        Play play = new Play(Play.Saved(1, 3));
        play.Start();
        play.Tap("Next");
        play.Tap("Next");
        play.Tap("Hello");
        play.Tap("Hello");
        play.Wait(3);
        // The tutorial has a varying number of Next panels, so the loop taps at most six while one
        // shows.
        for (int i = 0; i < 6 && play.Texts().Contains("Next"); i++)
        {
            play.Tap("Next");
        }
        play.Tap("OK");
        // The hold names its target by quoted text rather than by coordinates. Hearts must stay at
        // 5, and no heart interrupt may open.
        play.Do("hold \"Wild\"");
        play.Wait(4);
        Assert.Equal(5, play.Hearts);
        Assert.DoesNotContain("freezer list: HeartInterrupt", play.Screen());
        Assert.Contains("freezer list: EligibleWords", play.Screen());
    }

    [Fact]
    public void ScrollTipStaysUntilTheListIsDragged()
    {
        Play play = Play.At(Play.Saved(1, 7));
        play.Tap("OK");
        play.Wait(2);
        play.Guess("Secret");
        play.Tap("OK");
        // The tip's OK must still show after 35 seconds, and only a drag of the list removes it.
        play.Wait(35);
        Assert.Contains("OK", play.Texts());
        play.Do("drag 300 200 300 300");
        play.Wait(3);
        Assert.DoesNotContain("OK", play.Texts());
    }

    [Fact]
    public void HackedPuzzleOpensTheBlackHatTutorialOnTheCatImage()
    {
        Play play = new Play(Play.Saved(2, 6));
        play.Start();
        play.Wait(8);
        Assert.Equal("ImageHintPresentation", play.ActivePresentation());
        Assert.Contains("Next", play.Texts());
    }

    [Fact]
    public void SecondTutorialsFirstPanelClosesOntoTheFirstClue()
    {
        Play play = new Play(Play.Saved(1, 5));
        play.Start();
        Assert.NotEqual("TwitterHintPresentation", play.ActivePresentation());
        play.Tap("Next");
        Assert.Equal("TwitterHintPresentation", play.ActivePresentation());
        // The first tweet shows one of two authors, so either name passes, and the screen dump is
        // the failure message.
        Assert.True(play.Texts().Contains("Sun Riser") || play.Texts().Contains("Train Fan"), play.Screen());
    }

    [Fact]
    public void TrailerOpensOnItsForcedTweetAndTakesTheFirstWord()
    {
        Play play = new Play(Play.Saved(3, 2));
        play.Start();
        play.Tap("Next");
        Assert.Equal("TwitterHintPresentation", play.ActivePresentation());
        Assert.Contains("Music Fan", play.Texts());
        play.Wait(5);
        play.Tap("Next");
        play.Guess("Come");
        Assert.Contains("Come", play.Texts());
        // Guessing Come fills the first word, leaving exactly one "?" blank on screen.
        Assert.Single(play.Texts().FindAll(t => t == "?"));
    }
}
