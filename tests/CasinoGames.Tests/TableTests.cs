/*
 * Drives whole table sessions through GameRun: AtTable opens a scene, Click and Do send buttons,
 * taps, holds, right-clicks and keys, and Stake, Text, Active and Interactable read the result
 * back. Each test checks one rule of the betting table, from entering and the countdown to
 * placing, removing and submitting bets. WaitFor takes a description and an optional timeout in
 * seconds for changes that arrive later, such as an accepted hand id or the next round. Admin
 * calls change the account while the table runs, and StandInHost records the sounds played and
 * whether the app quit.
 */
using System.Linq;
using CasinoGames;
using UnityEngine;
using Xunit;
using static CasinoGames.Tests.GameRun;

namespace CasinoGames.Tests
{
    /// <summary>Entering a table, the countdown, placing and submitting bets.</summary>
    public class TableTests
    {
        [Fact]
        public void EnterTable_ShowsThePlayer_AndRestoresTheBetOfThisRound()
        {
            using var run = AtTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer);
            string s = run.Scene;
            Assert.NotNull(run.Find(s + "Timer(Clone)"));
            Assert.Equal("User : player1", run.Text(s + "Root/UserName"));
            Assert.NotEqual("", run.Text(s + "Root/DateTime"));
            Assert.Equal("10000", run.Text(s + "Root/Balance"));
            // This table uses a perspective camera, while the roulette test below expects an
            // orthographic one.
            Assert.False(Camera.main.orthographic);

            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/7");
            run.Click(s + "Root/Buttons/Submit");
            // The hand id stays "HandId :\n" until a bet is accepted, so any other text proves the
            // submit went through.
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the hand id");
            run.Click(s + "Root/CloseButton");
            run.WaitFor(() => run.Active(Lobby + "Rooms/FunTargetTimer"), "the lobby");

            // Re-entering during the same round must bring back the accepted 10 chip and the
            // balance after it, 10000 - 10 = 9990.
            run.EnterTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer);
            run.WaitFor(() => run.Active(s + "ChipsOnTable/Chip(Clone)/Text"), "the restored chips");
            Assert.Equal("10", run.Text(s + "ChipsOnTable/Chip(Clone)/Text"));
            Assert.Equal("9990", run.Text(s + "Root/Balance"));
        }

        [Fact]
        public void Countdown_WarnsBlinksAndClosesBetting_SubmittingTheBetLeftOnTheTable()
        {
            using var run = AtTable(GameTypes.Spin2WinProTimer, Scenes.Spin2WinProTimer);
            string s = run.Scene;
            // The countdown reads as an integer; after 1.2 seconds it must have dropped, and the
            // bar must be part-filled, neither empty nor full.
            int first = int.Parse(run.Text(s + "Root/CountDown/Text"));
            run.Wait(1.2f);
            Assert.True(int.Parse(run.Text(s + "Root/CountDown/Text")) < first);
            Assert.InRange(run.Find(s + "Root/CountDown/Bar").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.01f, 0.99f);

            // The chip on 3 is never submitted by hand; the wait for the hand id below proves it
            // goes in when betting closes.
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/3");
            Assert.Equal(10, run.Stake("3"));

            // Waits up to 15 seconds for the warning, and by then the countdown blink must already
            // be on.
            run.WaitFor(() => run.Active(s + "Root/Warning/Text") && run.Text(s + "Root/Warning/Text") == "Last chance", "the last chance warning", 15);
            Assert.True(run.Active(s + "Root/CountDown/Blink"));
            run.WaitFor(() => run.Active(s + "Root/Strip/Text") && run.Text(s + "Root/Strip/Text") == "No more bets", "the no more bets strip", 10);
            Assert.Contains("NoMoreBets", StandInHost.SoundsPlayed);
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the bet submitted at the lock time");

            // Betting is closed now, so a new tap adds nothing.
            run.Do("tap " + s + "Table/0/4");
            Assert.Equal(0, run.Stake("4"));
        }

        [Fact]
        public void PlaceBets_OnRouletteSpotsSplitsAndStreets_WithinTheLimits_AndRemoveThem()
        {
            using var run = AtTable(GameTypes.RouletteTimer, Scenes.RouletteTimer);
            string s = run.Scene;
            Assert.True(Camera.main.orthographic);
            run.Click(s + "Root/Chips/Chip10");
            // A straight on 17, a split on 1 and 2 and a street on 4, 5 and 6 each put 10 on every
            // number they cover, so six numbers show 10 and the balance drops by 60 to 9940.
            run.Do("tap " + s + "Table/0/17");
            run.Do("tap " + s + "Table/50/1_2");
            run.Do("tap " + s + "Table/51/4s5s6");
            Assert.Equal(new double[] { 10, 10, 10, 10, 10, 10 }, new[] { "17", "1", "2", "4", "5", "6" }.Select(run.Stake));
            Assert.Equal("9940", run.Text(s + "Root/Balance"));
            Assert.Equal("60", run.Text(s + "Root/TotalBet"));

            run.Click(s + "Root/Chips/Chip5");
            // A 5 chip on a split is below the minimum of 10, so it is refused and 3 stays empty.
            run.Do("tap " + s + "Table/50/2_3");
            Assert.Equal("Outer min bet limit is 10", run.Text(s + "Root/Strip/Text"));
            Assert.Equal(0, run.Stake("3"));

            run.Click(s + "Root/Chips/Chip500");
            // 17 already holds 10: three 500 chips take it to 1510, and a fourth would make 2010,
            // over the 2000 cap, so it is refused.
            for (int i = 0; i < 4; i++)
                run.Do("tap " + s + "Table/0/17");
            Assert.Equal(1510, run.Stake("17"));
            Assert.Equal("Maximum Bet is 2000", run.Text(s + "Root/Strip/Text"));

            // Holding for 0.8 seconds removes the whole stake on 17 and a right-click removes 4,
            // so the total falls from 1560 to 40.
            run.Do("tap " + s + "Table/0/17 0.8");
            Assert.Equal(0, run.Stake("17"));
            run.Do("rightclick " + s + "Table/0/4");
            Assert.Equal(0, run.Stake("4"));
            Assert.Equal("40", run.Text(s + "Root/TotalBet"));

            // The highlight follows the last spot under the pointer: first 4 alone, then both
            // numbers of the split once 1_2 is held.
            run.WaitFor(() => run.Active(s + "HighLights/4") && !run.Active(s + "HighLights/17"), "the highlight under the pointer", 5);
            run.Do("tap " + s + "Table/50/1_2 0.8");
            run.WaitFor(() => run.Active(s + "HighLights/1") && run.Active(s + "HighLights/2") && !run.Active(s + "HighLights/4"), "the split's highlight", 5);
        }

        [Fact]
        public void OutsideSpots_KeepTheOuterMinimum_AndHighlightTheNumbersTheyCover()
        {
            using var run = AtTable(GameTypes.RouletteTimer, Scenes.RouletteTimer);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip5");
            // A 5 chip on red is refused by the outer minimum, while 10 chips on red and on the
            // spot covering 1 to 12 are placed for a total of 20.
            run.Do("tap " + s + "Table/6/" + Red);
            Assert.Equal("Outer min bet limit is 10", run.Text(s + "Root/Strip/Text"));
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/1/1_2_3_4_5_6_7_8_9_10_11_12");
            run.Do("tap " + s + "Table/6/" + Red);
            Assert.Equal("20", run.Text(s + "Root/TotalBet"));
            run.WaitFor(() => run.Active(s + "HighLights/1") && run.Active(s + "HighLights/36") && !run.Active(s + "HighLights/2"), "red's highlight", 5);
        }

        [Fact]
        public void ABlockedAccount_PlacesNoBet_AndOkQuits()
        {
            using var run = AtTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer);
            string s = run.Scene;
            // Setting status 2 for player1 blocks the account while the table is open; the wait
            // ends once the local player data shows the block.
            run.Admin("user", new { userName = "player1", status = 2 });
            run.WaitFor(() => PlayerDataManager.GetPlayerData().isAccountBlock, "the block");
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/7");
            Assert.Equal("0", run.Text(s + "Root/TotalBet"));
            // The tap is refused with a message naming the block, and its OK button quits the app.
            Assert.Contains("blocked", run.Text(s + "Root/Message/Text"));
            run.Click(s + "Root/Message/Single/OkButton");
            run.WaitFor(() => StandInHost.IsQuit, "the app to quit");
        }

        [Fact]
        public void PlaceBets_OnNumberButtons_RefusesAChipAboveTheBalance_AndRemovesByHold()
        {
            // player2 starts with 500, so a single 500 chip spends the whole balance and any
            // further chip is refused.
            using var run = AtTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer, "player2", "pass456");
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip500");
            run.Do("tap " + s + "Table/0/7");
            Assert.Equal(500, run.Stake("7"));
            Assert.Equal("0", run.Text(s + "Root/Balance"));
            run.Do("tap " + s + "Table/0/8");
            Assert.Equal("You don't have enough chips to bet", run.Text(s + "Root/Strip/Text"));
            Assert.Equal(0, run.Stake("8"));

            // A 0.8 second hold removes the 500 chip and refunds it; a right-click likewise
            // removes the bet placed on 8.
            run.Do("tap " + s + "Table/0/7 0.8");
            Assert.Equal(0, run.Stake("7"));
            Assert.Equal("500", run.Text(s + "Root/Balance"));
            run.Do("tap " + s + "Table/0/8");
            run.Do("rightclick " + s + "Table/0/8");
            Assert.Equal(0, run.Stake("8"));
        }

        [Fact]
        public void Keyboard_BetsOnNumberKeys_RepeatsWhileHeld_AndEnterSubmits()
        {
            using var run = AtTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            // Number keys bet the chosen chip on their number, with Alpha0 standing for 10.
            run.Do("key Alpha3");
            run.Do("key Alpha0");
            Assert.Equal(10, run.Stake("3"));
            Assert.Equal(10, run.Stake("10"));
            // Holding Alpha1 for 1.2 seconds repeats the bet: the range 40 to 120 allows 4 to 12
            // chips of 10, and the two 0.3 second waits check the stake stops growing once the key
            // is released.
            run.Do("key Alpha1 1.2");
            Assert.InRange(run.Stake("1"), 40, 120);
            run.Wait(0.3f);
            double held = run.Stake("1");
            run.Wait(0.3f);
            Assert.Equal(held, run.Stake("1"));

            // Return submits like the Submit button.
            run.Do("key Return");
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the submitted bet");
        }

        [Fact]
        public void BetButtons_DoubleUndoClearOddEvenAndColour()
        {
            using var run = AtTable(GameTypes.Spin2WinProTimer, Scenes.Spin2WinProTimer);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/1");
            run.Do("tap " + s + "Table/0/2");
            // Doubling 10 on 1 and 10 on 2 gives 20 each, total 40; Undo reverts only the step on
            // 2, leaving 30, and ClearLast then removes 2 entirely.
            run.Click(s + "Root/Buttons/DoubleUp");
            Assert.Equal(20, run.Stake("2"));
            Assert.Equal("40", run.Text(s + "Root/TotalBet"));
            run.Click(s + "Root/Buttons/Undo");
            Assert.Equal(10, run.Stake("2"));
            Assert.Equal("30", run.Text(s + "Root/TotalBet"));
            run.Click(s + "Root/Buttons/ClearLast");
            Assert.Equal(0, run.Stake("2"));
            Assert.Equal(20, run.Stake("1"));
            // Clear takes every stake off and refunds it, so the balance is back to 10000.
            run.Click(s + "Root/Buttons/Clear");
            Assert.Equal("0", run.Text(s + "Root/TotalBet"));
            Assert.Equal("10000", run.Text(s + "Root/Balance"));

            // Odd, Even, Red and Green put one chip of the selected 10 on each number in their
            // group; among 1 to 10, Red covers 1, 3, 7 and 9 and Green covers 5.
            run.Click(s + "Root/Buttons/Odd");
            Assert.Equal(new double[] { 10, 0, 10, 0, 10, 0, 10, 0, 10, 0 }, Enumerable.Range(1, 10).Select(n => run.Stake(n.ToString())));
            run.Click(s + "Root/Buttons/Clear");
            run.Click(s + "Root/Buttons/Even");
            Assert.Equal(10, run.Stake("10"));
            Assert.Equal("50", run.Text(s + "Root/TotalBet"));
            run.Click(s + "Root/Buttons/Clear");
            run.Click(s + "Root/Buttons/Red");
            Assert.Equal(new double[] { 10, 0, 10, 0, 0, 0, 10, 0, 10, 0 }, Enumerable.Range(1, 10).Select(n => run.Stake(n.ToString())));
            // Green is added on top of Red without a Clear, so both groups' stakes are taken from
            // the balance.
            run.Click(s + "Root/Buttons/Green");
            Assert.Equal(10, run.Stake("5"));
            Assert.Equal("9940", run.Text(s + "Root/Balance"));
        }

        [Fact]
        public void UndoAfterARemoval_GivesNoStakeBackTwice()
        {
            using var run = AtTable(GameTypes.AB_Spin, Scenes.AB_Spin);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/3");
            run.Do("tap " + s + "Table/0/5");
            // Undo after ClearLast leaves nothing on the table, and a right-click on the empty 3
            // followed by Undo refunds nothing more, so the balance ends at exactly 10000 and
            // never above it.
            run.Click(s + "Root/Buttons/ClearLast");
            run.Click(s + "Root/Buttons/Undo");
            Assert.Equal("0", run.Text(s + "Root/TotalBet"));
            run.Do("rightclick " + s + "Table/0/3");
            run.Click(s + "Root/Buttons/Undo");
            Assert.Equal("0", run.Text(s + "Root/TotalBet"));
            Assert.Equal("10000", run.Text(s + "Root/Balance"));
        }

        [Fact]
        public void Submit_IsAcceptedOnce_AndARefusalLeadsBackToTheMenu()
        {
            using var run = AtTable(GameTypes.AmericanRoulette, Scenes.AmericanRoulette);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/37");
            // Placing a chip switches the table prompt to the choice between betting more and
            // pressing BETOK.
            Assert.Equal("You Can Either Make Bet Or Press BETOK Button", run.Text(s + "Root/TableText"));
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => run.Text(s + "Root/TableText") == "Your Bet has been Accepted", "the accepted bet");
            // An accepted hand id is the label followed by digits.
            Assert.Matches("HandId :\n[0-9]+", run.Text(s + "Root/HandId"));

            run.WaitForNextRound();
            run.Do("tap " + s + "Table/0/17");
            run.Do("tap " + s + "Table/0/17");
            // Setting isBetBlock 2 after the chips are placed makes the next submit refused; the
            // one second wait gives the change time to arrive.
            run.Admin("user", new { userName = "player1", isBetBlock = 2 });
            run.Wait(1);
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => run.Active(s + "Root/Message/Text"), "the refusal");
            Assert.Equal("Unable to submit bet : You cannot submit bet please contact with admin", run.Text(s + "Root/Message/Text"));
            run.Click(s + "Root/Message/Single/OkButton");
            // OK on the refusal leads to the main menu, where the user name is shown.
            run.WaitFor(() => run.Active(Lobby + "UserName"), "the main menu");
        }

        [Fact]
        public void ASubmitAfterAddedChips_ReplacesTheBetOfThisRound()
        {
            using var run = AtTable(GameTypes.AB_Spin, Scenes.AB_Spin);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/3");
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the accepted bet");
            string handId = run.Text(s + "Root/HandId");
            // After the accepted 10 on 3, chips on 4 and, through Alpha6, on 6 make 30 for the
            // round.
            run.Wait(1.2f);
            run.Do("tap " + s + "Table/0/4");
            run.Do("key Alpha6");
            run.Do("key Return");
            // The second submit replaces the first rather than adding to it: the wallet shows
            // 10000 - 30 = 9970, not 9960, and the hand id stays the same.
            run.WaitFor(() => PlayerDataManager.GetPlayerData().totalWallet == 9970, "the second bet taken");
            Assert.Equal(handId, run.Text(s + "Root/HandId"));

            run.Click(s + "Root/CloseButton");
            run.WaitFor(() => run.Active(Lobby + "Rooms/AB_Spin"), "the lobby");
            // Re-entering restores the round's chips with the same 9970 balance.
            run.EnterTable(GameTypes.AB_Spin, Scenes.AB_Spin);
            run.WaitFor(() => run.Active(s + "ChipsOnTable/Chip(Clone)/Text"), "the restored chips");
            Assert.Equal("9970", run.Text(s + "Root/Balance"));
        }
    }
}
