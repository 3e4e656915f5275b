using System;

namespace CasinoGames
{
    /// <summary>
    /// The bet action buttons of a table, reported by ButtonsUI to BetHandller.
    /// </summary>
    [Serializable]
    public enum ButtonEvent
    {
        SubmitBet,
        PrevBet,
        TakeBet,
        Clear,
        ClearLastBet,
        DoubleUp
    }
}
