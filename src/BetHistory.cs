using System;

namespace CasinoGames
{
    /// <summary>
    /// One stake of an earlier bet: the spot's bet number and the amount on it.
    /// </summary>
    [Serializable]
    public class BetHistory
    {
        public string betPosition;
        public double betAmount;

        public BetHistory(string m_betPosition, double m_betAmount)
        {
            betPosition = m_betPosition;
            betAmount = m_betAmount;
        }
    }
}
