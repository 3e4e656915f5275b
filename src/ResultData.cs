/*
 * Two plain data holders for a game round's outcome, with public fields and no behavior.
 */
using System;

namespace CasinoGames
{
    [Serializable]
    public class ResultData
    {
        public string number;
        public double winningAmount;
        public double userBalance;
        public int bonus;
        public string lastGameId;
    }

    /// <summary>
    /// Unlike ResultData, this class has no Serializable attribute.
    /// </summary>
    public class MatchResult
    {
        public string number;
        public double totalBet;
        public double winAmount;
        public int bonusX;
    }
}
