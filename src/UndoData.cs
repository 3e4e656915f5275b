/*
 * Pairs a bet slot with an amount, for use when reversing a stake.
 */
using System;
using UnityEngine;


namespace CasinoGames
{
    [System.Serializable]
    public class UndoData
    {
        public BetData betData;
        public double amt;

        public UndoData(BetData m_betData, double m_amt)
        {
            betData = m_betData;
            amt = m_amt;
        }

        public UndoData()
        {
        }
    }
}
