using System;
using System.Collections;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Counts a table phase down second by second from a table message and reports each tick to
    /// the callback. A new message restarts the count.
    /// </summary>
    public class TimerScript : MonoBehaviour
    {
        private Action<ProcessedTimeData> _callBackMethod;
        private Coroutine _countDownRoutine;

        public void SetCallBackMethod(Action<ProcessedTimeData> callBackMethod)
        {
            _callBackMethod = callBackMethod;
        }

        /// <summary>
        /// Starts from the message's remainingTime, less the whole seconds passed since the message
        /// was stored, plus extraTime, and ticks down to 0.
        /// </summary>
        public void UpdateCountDown(TableMessageData tableMessage, bool isResultCountDown, int extraTime)
        {
            if (tableMessage == null || tableMessage.time == null)
            {
                return;
            }
            if (_countDownRoutine != null)
            {
                StopCoroutine(_countDownRoutine);
            }
            GameCountDown time = tableMessage.time;
            int passedSeconds = 0;
            if (time.timeWhenDataStore > 0)
            {
                passedSeconds = (int)Math.Floor(Time.realtimeSinceStartupAsDouble - time.timeWhenDataStore);
            }
            int remainingTime = time.remainingTime - passedSeconds + extraTime;
            _countDownRoutine = StartCoroutine(CountDown(remainingTime, time.totalTime, isResultCountDown));
        }

        private IEnumerator CountDown(int remainingTime, int totalTime, bool isResultCountDown)
        {
            while (remainingTime >= 0)
            {
                _callBackMethod?.Invoke(new ProcessedTimeData(remainingTime, totalTime, isResultCountDown));
                yield return new WaitForSeconds(1);
                remainingTime--;
            }
            _countDownRoutine = null;
        }
    }
}
