/*
 * Each test seats a logged-in player with AtTable, bets through chip and button clicks and tap
 * commands, and waits for the spin to end. It then compares InGameManager's result data with the
 * balance, win text, token position, history bar, sounds and panels. Static helpers read texts
 * under run.Scene, wait for the token that ends a spin or for a later round's betting, and check
 * Golden Jackpot cards. Amounts assume the 10000 starting balance, bets of 10, and 360 paid for 10
 * on a single roulette number.
 */
using System;
using System.Globalization;
using System.Linq;
using CasinoGames;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CasinoGames.Tests.GameRun;

namespace CasinoGames.Tests
{
    /// <summary>Results, take bet, history, table buttons, manual mode, reconnection and what follows a spin.</summary>
    public class RoundTests
    {
        /// <summary>
        /// The result data of the round last played.
        /// </summary>
        private static ResultData Result => InGameManager.instance.GetResultData();

        private static string SceneText(GameRun run, string path) => run.Text(run.Scene + path);

        /// <summary>
        /// The balance text is parsed with the invariant culture, so a '.' decimal point reads the
        /// same on any machine.
        /// </summary>
        private static double Balance(GameRun run) => double.Parse(SceneText(run, "Root/Balance"), CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the ten history slots Slot0 to Slot9; part selects the Number or Bonus text.
        /// </summary>
        private static string[] Slots(GameRun run, string part = "Number") => Enumerable.Range(0, 10).Select(i => SceneText(run, "Root/History/Slot" + i + "/" + part)).ToArray();

        /// <summary>
        /// Zero is green, numbers in GameScene.RedNumbers are red, and every other number is black.
        /// </summary>
        private static Color Colour(int n) => n == 0 ? Color.green : GameScene.RedNumbers.Contains(n) ? Color.red : Color.black;

        /// <summary>
        /// The token appears on the table where the ball stopped, which marks the end of the spin.
        /// </summary>
        private static void WaitForSpinEnd(GameRun run) => run.WaitFor(() => run.Active(run.Scene + "Table/Token"), "the wheel to stop", 30);

        /// <summary>
        /// Requires both the betting state and a different game id, so the betting phase of the
        /// round just played does not count.
        /// </summary>
        private static void WaitForRoundAfter(GameRun run, string gameId) => run.WaitFor(() => InGameManager.instance.GetCurrentState() == "betting"
            && InGameManager.instance.GetTableRoomDetails().gameId != gameId, "the next round", 30);

        private static void AssertTokenOver(GameRun run, string number)
        {
            // Spots sit under Table/0/<number>, and the token must be within 0.01 units of the
            // spot.
            Vector3 spot = run.Find(run.Scene + "Table/0/" + number).transform.position;
            Assert.True(Vector3.Distance(spot, run.Find(run.Scene + "Table/Token").transform.position) < 0.01f, number);
        }

        private static void BetOnAllTen(GameRun run)
        {
            // Chip10, then Odd, then Even puts 10 on each of the ten numbers, 100 in all. The
            // tests count the win as 100 times the result's bonus.
            run.Click(run.Scene + "Root/Chips/Chip10");
            run.Click(run.Scene + "Root/Buttons/Odd");
            run.Click(run.Scene + "Root/Buttons/Even");
        }

        // A Golden Jackpot card (history card or winning panel) for number n.
        private static void AssertCard(Transform card, int n)
        {
            // For 17 this gives 17, ODD, 1TO18, 2ND12 ((17 - 1) / 12 = 1), and 2NDCOL (17 % 3 =
            // 2). For 0 it gives four dashes after the number.
            string[] expected = n == 0 ? new[] { "0", "-", "-", "-", "-" } : new[] { n.ToString(), n % 2 == 0 ? "EVEN" : "ODD",
                n <= 18 ? "1TO18" : "19TO36", new[] { "1ST12", "2ND12", "3RD12" }[(n - 1) / 12], new[] { "3RDCOL", "1STCOL", "2NDCOL" }[n % 3] };
            // The labels are read from these named children of the card, in this order.
            Assert.Equal(expected, new[] { "NumberText", "OddEventText", "Result", "Result (1)", "Col" }.Select(c => card.Find(c).GetComponent<Text>().text));
            Assert.Equal(Colour(n), card.Find("ColorImg").GetComponent<Image>().color);
        }

        [Fact]
        public void Result_SpinsToTheNumber_PaysTheWinWithSoundAndPopUp_AndAddsItToTheHistory()
        {
            using var run = AtTable(GameTypes.Spin2WinProTimer, Scenes.Spin2WinProTimer, resultSeconds: 8);
            string s = run.Scene;
            string[] before = Slots(run);
            BetOnAllTen(run);
            run.Click(s + "Root/Buttons/Submit");
            // Sounds are cleared after the submit, so only the spin's and result's sounds are
            // checked.
            StandInHost.SoundsPlayed.Clear();
            WaitForSpinEnd(run);

            // The win is 100 times the bonus; a bonus of 2 gives 200 and a balance of 9900 + 200.
            int n = int.Parse(Result.number), win = 100 * Result.bonus;
            float angle = run.Find(s + "Root/Wheel/Disc").transform.localRotation.eulerAngles.z;
            // Number n sits at (n - 1) × 36 degrees. The difference is wrapped into -180..180 and
            // must be within one degree, so n = 4 needs a disc angle near 108.
            Assert.Equal(0, Mathf.Repeat(angle - (n - 1) * 36f + 180, 360) - 180, 1);
            AssertTokenOver(run, n.ToString());
            Assert.Contains("Number" + n, StandInHost.SoundsPlayed);
            // 9900 is the 10000 start less the 100 staked.
            Assert.Equal(9900 + win, Balance(run));
            Assert.Equal(win.ToString(), SceneText(run, "Root/Win"));
            Assert.Equal("Congratulations!!! you won.", SceneText(run, "Root/TableText"));
            Assert.Equal(before, Slots(run)); // the bar leaves the new number out while the wheel shows it
            string gameId = InGameManager.instance.GetTableRoomDetails().gameId;
            // The pop-up shows the win with two decimals, such as 200.00, and only the wait's five
            // seconds are allowed for it.
            run.WaitFor(() => run.Active(s + "Root/WinPopUp/Win") && SceneText(run, "Root/WinPopUp/Win") == win + ".00", "the win pop-up", 5);
            // A win above 100 means a bonus above 1 and shows 2X.
            Assert.Equal(win > 100 ? "2X" : "", SceneText(run, "Root/WinPopUp/Bonus"));
            Assert.Contains("Win", StandInHost.SoundsPlayed);
            WaitForRoundAfter(run, gameId);
            // In the next round the oldest slot drops off and n is appended as the newest.
            Assert.Equal(before.Skip(1).Append(n.ToString()), Slots(run));
        }

        [Fact]
        public void ALoss_HighlightsTheNumber_ClearsTheChips_AndKeepsTheStake()
        {
            using var run = AtTable(GameTypes.AmericanRoulette, Scenes.AmericanRoulette);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip10");
            // tap places the selected chip on the red spot, and Stake reads it back under the same
            // name.
            run.Do("tap " + s + "Table/6/" + Red);
            Assert.Equal(10, run.Stake(Red));
            run.Click(s + "Root/Buttons/Submit");
            StandInHost.SoundsPlayed.Clear();
            WaitForSpinEnd(run);

            string n = Result.number;
            AssertTokenOver(run, n);
            // Numbers 0 and 37 are left out of the highlight check.
            if (n != "0" && n != "37")
                Assert.True(run.Active(s + "Table/0/" + n + "/HighLightEffect"));
            run.WaitFor(() => run.Find(s + "ChipsOnTable/Chip") == null, "the chips to go");
            // The 10 staked is lost and nothing comes back.
            Assert.Equal(9990, Balance(run));
            Assert.Equal("0", SceneText(run, "Root/Win"));
            Assert.DoesNotContain("Win", StandInHost.SoundsPlayed);
        }

        [Fact]
        public void TakeBet_TheWinWaitsThroughTheNextRound_AndTakingItCountsTheBalanceUp()
        {
            using var run = AtTable(GameTypes.FunTarget, Scenes.FunTarget);
            string s = run.Scene, take = s + "Root/Buttons/TakeBet";
            // The take-bet button starts disabled.
            Assert.False(run.Interactable(take));
            BetOnAllTen(run);
            run.Click(s + "Root/Buttons/Submit");
            WaitForSpinEnd(run);
            int win = 100 * Result.bonus;
            // On this take-bet room the win stays in the Win text behind an enabled button instead
            // of going to the balance.
            run.WaitFor(() => run.Interactable(take), "the take button");
            Assert.Equal(win.ToString(), SceneText(run, "Root/Win"));
            // The win stays takeable into the next round, and the balance still leaves it out.
            WaitForRoundAfter(run, InGameManager.instance.GetTableRoomDetails().gameId);
            Assert.True(run.Interactable(take));
            Assert.Equal(9900, Balance(run));

            run.Click(take);
            bool between = false;
            // between records whether any step showed a balance strictly between the old and new
            // values, and |= keeps it true once seen. The wait ends only when it is true and the
            // full win has arrived.
            run.WaitFor(() => (between |= Balance(run) > 9900 && Balance(run) < 9900 + win) && Balance(run) == 9900 + win, "the balance to count up", 5);
            // After the take, a new bet can be placed: 10 on number 3.
            run.Do("tap " + s + "Table/0/3");
            Assert.Equal(10, run.Stake("3"));
        }

        [Fact]
        public void HistoryBar_ColoursAndAlignsRouletteNumbers_AndShowsTheBonusOnFunTargetTimer()
        {
            using var run = AtTable(GameTypes.RouletteTimer, Scenes.RouletteTimer);
            foreach (Text number in Enumerable.Range(0, 10).Select(i => run.Find(run.Scene + "Root/History/Slot" + i + "/Number").GetComponent<Text>()))
            {
                int n = int.Parse(number.text);
                // Zero is centred and green, red numbers are right-aligned, and black ones are
                // left-aligned.
                Assert.Equal((Colour(n), n == 0 ? TextAnchor.MiddleCenter : GameScene.RedNumbers.Contains(n) ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft), (number.color, number.alignment));
            }

            run.Click(run.Scene + "Root/CloseButton");
            run.WaitFor(() => run.Active(Lobby + "Rooms/FunTargetTimer"), "the lobby");
            run.EnterTable(GameTypes.FunTargetTimer, Scenes.FunTargetTimer);
            // The test waits for the last slot to fill before reading the bonuses.
            run.WaitFor(() => SceneText(run, "Root/History/Slot9/Number") != "", "the history bar");
            // Every bonus reads 1x or 2x.
            Assert.All(Slots(run, "Bonus"), b => Assert.Matches("^[12]x$", b));
        }

        [Fact]
        public void GoldenJackpot_CardsAndNumberStats_AndThePlayHistoryOfTheRoundPlayed()
        {
            using var run = AtTable(GameTypes.GoldenJackpot, Scenes.GoldenJackpot);
            string s = run.Scene;
            Transform cards = run.Find(s + "Root/History/List/Content").transform;
            // Card i shows history[5 - i], so the newest number is the last child, 5.
            var history = HistoryUiManager.instance.serverGivenTableHistoryList.Select(h => h.number).ToList(); // newest first
            run.WaitFor(() => cards.childCount == 6, "six cards");
            for (int i = 0; i < 6; i++)
                AssertCard(cards.GetChild(i), history[5 - i]);

            // Hot numbers come up at least as often as the rest, cold ones at most; shares count distinct numbers.
            var counts = history.GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
            int[] Stat(string kind) => Enumerable.Range(0, 5).Select(i => int.Parse(SceneText(run, "Root/History/Stats/" + kind + i + "/Text"))).ToArray();
            int[] hot = Stat("Hot"), cold = Stat("Cold");
            // Every number outside the hot five comes up no more often than the least frequent hot
            // one.
            Assert.All(counts.Keys.Except(hot), k => Assert.True(counts[k] <= hot.Min(h => counts[h])));
            // Every number outside the cold five comes up at least as often as the most frequent
            // cold one.
            Assert.All(counts.Keys.Except(cold), k => Assert.True(counts[k] >= cold.Max(c => counts[c])));
            var nonZero = counts.Keys.Where(k => k != 0).ToList();
            // The shown percentage times the number of distinct numbers, over 100, gives back a
            // count; 25% of 8 distinct numbers is 2.
            double Share(string name) => Math.Round(double.Parse(SceneText(run, "Root/History/Stats/" + name).TrimEnd('%'), CultureInfo.InvariantCulture) * counts.Count / 100, 1);
            // Zero is left out of all four shares, and each non-zero number not in RedNumbers
            // counts as black.
            Assert.Equal(new double[] { nonZero.Count(GameScene.RedNumbers.Contains), nonZero.Count(k => !GameScene.RedNumbers.Contains(k)), nonZero.Count(k => k % 2 == 0), nonZero.Count(k => k % 2 == 1) },
                new[] { "Red", "Black", "Even", "Odd" }.Select(Share));

            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/17");
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => SceneText(run, "Root/HandId") != "HandId :\n", "the hand id");
            // Substring(9) drops the nine-character "HandId :\n" prefix.
            string handId = SceneText(run, "Root/HandId").Substring(9);
            WaitForSpinEnd(run);
            string n = Result.number;
            run.WaitForNextRound();
            // The new result becomes the newest card, and the previous newest moves one place
            // left.
            AssertCard(cards.GetChild(5), int.Parse(n));
            AssertCard(cards.GetChild(4), history[0]);

            run.Click(s + "Root/PlayHistoryButton");
            Transform rows = run.Find(s + "Root/PlayHistory/Rows").transform;
            Assert.Equal(1, rows.childCount);
            // The single row holds serial 1, the hand id prefixed with 1, 10 played, 360 won only
            // when 17 came up, and the ball position.
            Assert.Equal(new[] { "1", "1" + handId, "10", n == "17" ? "360" : "0", n },
                new[] { "SrNo", "GameID", "Play", "Win", "BallPos" }.Select(c => rows.GetChild(0).Find(c).GetComponent<Text>().text));
        }

        // Manual mode: 10 on 17, the spin button, and the wheel's stop.
        private static void ManualSpin(GameRun run)
        {
            // Chip10 is clicked only while it is interactable; the tap then places the chip on 17.
            if (run.Interactable(run.Scene + "Root/Chips/Chip10"))
                run.Click(run.Scene + "Root/Chips/Chip10");
            run.Do("tap " + run.Scene + "Table/0/17");
            run.Click(run.Scene + "Root/ManualMode/SpinButton");
            // The token vanishing shows that the draw has started, and then the end of the spin is
            // awaited.
            run.WaitFor(() => !run.Active(run.Scene + "Table/Token"), "the draw", 5);
            WaitForSpinEnd(run);
        }

        [Fact]
        public void TableButtons_OpenTheirScreens_ZoomAfterTheSpinUnlessOff_AndClose()
        {
            using var run = AtTable(GameTypes.RouletteTimerManualMode, Scenes.RouletteTimer);
            string s = run.Scene;
            // Each screen button opens its panel, and that panel's close button shuts it again.
            foreach (string screen in new[] { "Info", "Rules", "PlayHistory" })
            {
                run.Click(s + "Root/" + screen + "Button");
                Assert.True(run.Active(s + "Root/" + screen));
                run.Click(s + "Root/" + screen + "/CloseButton");
            }

            Transform table = run.Find(s + "Table").transform;
            ManualSpin(run);
            // After a spin the table zooms to a scale of 1.2 within two seconds.
            run.WaitFor(() => Math.Abs(table.localScale.x - 1.2f) < 0.001f, "the table to zoom in", 2);
            run.Click(s + "Root/ZoomButton");
            Assert.True(run.Active(s + "Root/ZoomOff"));
            ManualSpin(run);
            // With zoom off, the table must not grow above 1.01 within one second.
            Assert.False(run.Until(() => table.localScale.x > 1.01f, 1), "zoomed in with the zoom off");

            run.Click(s + "Root/CloseButton");
            run.WaitFor(() => run.Active(Lobby + "UserName"), "the main menu");
        }

        [Fact]
        public void ManualMode_SpinDrawsAtOnce_AutoSpinRepeatsTheBet_AndTheHistoryIsLocal()
        {
            using var run = AtTable(GameTypes.RouletteTimerManualMode, Scenes.RouletteTimer);
            string s = run.Scene;
            // Manual mode starts with an empty history bar, and draws fill it from Slot0.
            Assert.All(Slots(run), t => Assert.Equal("", t));
            ManualSpin(run);
            // Slot0 holds the first draw, and Slot1 is still empty.
            Assert.Equal(new[] { Result.number, "" }, Slots(run).Take(2));
            // The chips are cleared after the draw.
            Assert.Equal(0, run.Stake("17"));

            run.Do("tap " + s + "Table/0/17");
            // Auto spin repeats the bet on each draw without any further clicks.
            run.Click(s + "Root/ManualMode/AutoSpinButton");
            Assert.True(run.Active(s + "Root/ManualMode/AutoSpinOn"));
            run.Click(s + "Root/ManualMode/SpinButton");
            run.WaitFor(() => Slots(run)[2] != "", "a spin repeated without a click", 15);
            Assert.Equal(10, run.Stake("17"));
            run.Click(s + "Root/ManualMode/AutoSpinButton");
            // After auto spin is turned off, the test waits until no bet is still submitted.
            run.WaitFor(() => !InGameManager.instance.GetFlags().IsBetSubmited, "the last spin", 10);

            string[] drawn = Slots(run).Where(t => t != "").ToArray();
            // Each draw cost 10 and each 17 paid 360; three draws with one 17 give 10000 - 30 +
            // 360 = 10330.
            Assert.Equal(10000 - 10 * drawn.Length + 360 * drawn.Count(t => t == "17"), Balance(run));
        }

        [Fact]
        public void AfterADroppedSocket_TheTableGoesOn_AndAResumeLeadsBackToTheMenu()
        {
            using var run = AtTable(GameTypes.AB_Spin, Scenes.AB_Spin);
            string s = run.Scene;
            // drop cuts the socket from the server side, and the table must still run rounds.
            run.Admin("drop", new { });
            run.WaitForNextRound();
            int left = int.Parse(SceneText(run, "Root/CountDown/Text"));
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/0/4");
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => SceneText(run, "Root/HandId") != "HandId :\n", "the accepted bet");
            // The countdown keeps falling after the bet is accepted.
            run.WaitFor(() => int.Parse(SceneText(run, "Root/CountDown/Text")) < left, "the countdown");

            // After the dropped socket, a resume leads back to the main menu.
            run.Do("pause");
            run.Do("resume");
            run.WaitFor(() => run.Active(Lobby + "UserName"), "the main menu");
        }

        [Fact]
        public void AfterASpin_GoldenJackpotShowsTheWinningPanel_AndMaintenanceQuitsOnOk()
        {
            using var run = AtTable(GameTypes.GoldenJackpot, Scenes.GoldenJackpot);
            string s = run.Scene;
            Assert.False(run.Active(s + "Root/WinningPanel"));
            // Maintenance is switched on mid-round, and its message must wait until after the
            // spin.
            run.Admin("settings", new { maintainance = 1, maintainanceMsg = "Back in ten minutes" });
            run.WaitFor(() => InGameManager.instance.GetCurrentState() == "stopbetting", "the end of betting", 20);
            // No message shows as betting stops.
            Assert.False(run.Active(s + "Root/Message"));

            run.WaitFor(() => run.Active(s + "Root/WinningPanel"), "the winning panel", 10);
            // The winning panel shows the card for the drawn number, and OK on the maintenance
            // message quits the app.
            AssertCard(run.Find(s + "Root/WinningPanel").transform, int.Parse(Result.number));
            Assert.Equal("Back in ten minutes", SceneText(run, "Root/Message/Text"));
            run.Click(s + "Root/Message/Single/OkButton");
            run.WaitFor(() => StandInHost.IsQuit, "the app to quit");
        }
    }
}
