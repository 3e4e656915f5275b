using System;

namespace CasinoGames
{
    /// <summary>
    /// One countdown tick from TimerScript: the seconds left of the phase and its whole length.
    /// </summary>
    [Serializable]
    public class ProcessedTimeData
    {
        public int remainingTime;
        public int totalTime;
        public bool isResultCountDown;

        public ProcessedTimeData(int m_remainingTime, int m_totalTime, bool m_isResultCountDown)
        {
            remainingTime = m_remainingTime;
            totalTime = m_totalTime;
            isResultCountDown = m_isResultCountDown;
        }
    }
}
