/*
 * Checks betting limits through a scripted GameRun table session: the per-number cap on FunTarget
 * and the previous-bet button on the roulette timer table.
 */
using CasinoGames;
using Xunit;
using static CasinoGames.Tests.GameRun;

namespace CasinoGames.Tests
{
    /// <summary>Betting rules: the caps per scene and the previous bet.</summary>
    public class RulesTests
    {
        [Fact]
        public void FunTarget_CapsEachNumberAt5000_AndDoubleUpStaysWithinTheCap()
        {
            using var run = AtTable(GameTypes.FunTarget, Scenes.FunTarget);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip500");
            // Ten taps of 500 reach exactly 5000; the eleventh would make 5500, so it is refused
            // with the cap message.
            for (int i = 0; i < 11; i++)
                run.Do("tap " + s + "Table/0/4");
            Assert.Equal(5000, run.Stake("4"));
            Assert.Equal("Maximum Bet is 5000", run.Text(s + "Root/Strip/Text"));

            // Doubling 5000 would pass the cap, so the stake stays 5000.
            run.Click(s + "Root/Buttons/DoubleUp");
            Assert.Equal(5000, run.Stake("4"));
        }

        [Fact]
        public void PreviousBet_IsOfferedInTheNextRound_AndPlacesLastRoundsStakes()
        {
            using var run = AtTable(GameTypes.RouletteTimer, Scenes.RouletteTimer);
            string s = run.Scene;
            Assert.False(run.Interactable(s + "Root/Buttons/PrevBet"));
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/6/" + Red);
            run.Click(s + "Root/Chips/Chip50");
            run.Do("tap " + s + "Table/1/1_2_3_4_5_6_7_8_9_10_11_12");
            run.Click(s + "Root/Buttons/Submit");
            // The hand id label reads "HandId :\n" until the bet is accepted.
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the accepted bet");

            run.WaitForNextRound();
            run.WaitFor(() => run.Interactable(s + "Root/Buttons/PrevBet"), "the previous bet button");
            run.Click(s + "Root/Buttons/PrevBet");
            Assert.Equal(10, run.Stake(Red));
            Assert.Equal(50, run.Stake("1_2_3_4_5_6_7_8_9_10_11_12"));
            // 10000 less 60 for the first round and 60 for the replayed stakes gives 9880, and the
            // button turns off once used.
            Assert.Equal("9880", run.Text(s + "Root/Balance"));
            Assert.False(run.Interactable(s + "Root/Buttons/PrevBet"));
        }
    }
}
