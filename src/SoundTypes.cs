using System;

namespace CasinoGames
{
    /// <summary>
    /// The sounds SoundManager plays; each has its own clip and audio source.
    /// </summary>
    [Serializable]
    public enum SoundTypes
    {
        ChipsSelection,
        Chips,
        ClearChips,
        TakeBet,
        Buttons,
        CountDownSound,
        NoMoreBets,
        wheelRotate,
        Win
    }
}
