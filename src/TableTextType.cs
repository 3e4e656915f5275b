using System;

namespace CasinoGames
{
    /// <summary>
    /// The messages a table shows in its table text and warning pop-up.
    /// </summary>
    [Serializable]
    public enum TableTextType
    {
        MinBet,
        ForAmusement,
        BetSubmited,
        Won,
        BetTimeOver,
        TakeBet,
        LastChance,
        NoMoreBets,
        PlaceYourBets
    }
}
