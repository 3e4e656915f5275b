using CasinoGames;
using Xunit;
using static CasinoGames.Tests.GameRun;

namespace CasinoGames.Tests
{
    /// <summary>The rules the jobs rest on: the player record and room flags, caps per scene, the previous bet.</summary>
    public class RulesTests
    {
        [Fact]
        public void PlayerRecord_ReadsAssignedGames_AndLocksAtTheServersThresholds()
        {
            var record = JsonUtility.ParseIntoObject<PlayerPersonalData>("{\"assignGames\":\"1,6,-1\",\"isBetBlock\":1,\"status\":1}");
            Assert.Equal(new[] { 1, 6, -1 }, record.availableRoomIds);
            Assert.False(record.isBetLock);
            Assert.False(record.isAccountBlock);
            record = JsonUtility.ParseIntoObject<PlayerPersonalData>("{\"assignGames\":\"12\",\"isBetBlock\":2,\"status\":2}");
            Assert.Equal(new[] { 12 }, record.availableRoomIds);
            Assert.True(record.isBetLock);
            Assert.True(record.isAccountBlock);
            record.assignGames = "";
            Assert.Empty(record.availableRoomIds);
            Assert.False(new PlayerPersonalData { status = 3 }.isAccountBlock);
        }

        [Fact]
        public void Room_TakeBetModeIsOnlyExactlyOne_AndManualModeOverridesIt()
        {
            Assert.True(new RoomData { isTakeBet = 1 }.IsTakeBetMode());
            Assert.False(new RoomData { isTakeBet = 2 }.IsTakeBetMode());
            Assert.False(new RoomData { isTakeBet = 1, isManualMode = true }.IsTakeBetMode());
        }

        [Fact]
        public void FunTarget_CapsEachNumberAt5000_AndDoubleUpStaysWithinTheCap()
        {
            using var run = AtTable(GameTypes.FunTarget, Scenes.FunTarget);
            string s = run.Scene;
            run.Click(s + "Root/Chips/Chip500");
            for (int i = 0; i < 11; i++)
                run.Do("tap " + s + "Table/0/4");
            Assert.Equal(5000, run.Stake("4"));
            Assert.Equal("Maximum Bet is 5000", run.Text(s + "Root/Strip/Text"));

            run.Click(s + "Root/Buttons/DoubleUp");
            Assert.Equal(5000, run.Stake("4"));
            run.Click(s + "Root/Buttons/Clear");
            run.Click(s + "Root/Chips/Chip100");
            run.Do("tap " + s + "Table/0/4");
            run.Click(s + "Root/Buttons/DoubleUp");
            Assert.Equal(200, run.Stake("4"));
            Assert.Equal("9800", run.Text(s + "Root/Balance"));
        }

        [Fact]
        public void PreviousBet_IsOfferedInTheNextRound_AndPlacesLastRoundsStakes()
        {
            using var run = AtTable(GameTypes.RouletteTimer, Scenes.RouletteTimer);
            string s = run.Scene;
            Assert.False(run.Interactable(s + "Root/Buttons/PrevBet"));
            run.Click(s + "Root/Chips/Chip10");
            run.Do("tap " + s + "Table/6/red");
            run.Click(s + "Root/Chips/Chip50");
            run.Do("tap " + s + "Table/1/1st12");
            run.Click(s + "Root/Buttons/Submit");
            run.WaitFor(() => run.Text(s + "Root/HandId") != "HandId :\n", "the accepted bet");

            run.WaitForNextRound();
            run.WaitFor(() => run.Interactable(s + "Root/Buttons/PrevBet"), "the previous bet button");
            run.Click(s + "Root/Buttons/PrevBet");
            Assert.Equal(10, run.Stake("red"));
            Assert.Equal(50, run.Stake("1st12"));
            Assert.Equal("9880", run.Text(s + "Root/Balance"));
            Assert.False(run.Interactable(s + "Root/Buttons/PrevBet"));
        }
    }
}
