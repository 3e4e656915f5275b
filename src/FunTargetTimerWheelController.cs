using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The result wheel of a game scene. wheelNumbers lists the wheel's numbers in wheel order;
    /// the number at index i is under the pointer when the wheel's z angle is i * 360 / count.
    /// </summary>
    public class FunTargetTimerWheelController : MonoBehaviour
    {
        public static FunTargetTimerWheelController instance;

        public Transform wheel;
        public List<string> wheelNumbers;
        public Text lastWinText;
        public GameObject wheelOverlay;
        public int spinTurns = 3;
        public float spinDuration = 3f;

        private float _currentAngle;
        private bool _isWheelAnimationRunning;
        private Coroutine _spinRoutine;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Spins spinTurns whole turns and stops at the result's number, then calls back. While it
        /// spins the table zooms out to its initial pose, and back to the target when it stops.
        /// </summary>
        public void RotateWheel(ResultData result, Action<ResultData> callBack)
        {
            StopWheelRotation();
            _spinRoutine = StartCoroutine(Spin(result, callBack));
        }

        public bool IsWheelAnimationRunning()
        {
            return _isWheelAnimationRunning;
        }

        /// <summary>
        /// Sets the wheel at that number at once; an unknown number leaves it where it is.
        /// </summary>
        public void RotateWheelAt(string serverNumber, string bonus)
        {
            int index = GetNumberIndex(serverNumber);
            if (index >= 0)
            {
                SetAngle(GetAngle(index));
            }
        }

        public void ShowLastWin(string number)
        {
            if (lastWinText != null)
            {
                lastWinText.text = number;
            }
        }

        public void ToggleWheelOverlay(bool isShow)
        {
            CommonUtility.SetActiveStatus(wheelOverlay, isShow);
        }

        /// <summary>
        /// Stops a spin where it is, without its callback.
        /// </summary>
        public void StopWheelRotation()
        {
            if (_spinRoutine != null)
            {
                StopCoroutine(_spinRoutine);
                _spinRoutine = null;
            }
            _isWheelAnimationRunning = false;
        }

        private IEnumerator Spin(ResultData result, Action<ResultData> callBack)
        {
            _isWheelAnimationRunning = true;
            if (BetHandller.instance != null)
            {
                BetHandller.instance.GetPosChangeData().MoveToInitialPos();
            }

            float startAngle = _currentAngle;
            int index = GetNumberIndex(result.number);
            float targetAngle = index >= 0 ? GetAngle(index) : startAngle;
            float distance = Mathf.Repeat(targetAngle - startAngle, 360f) + 360f * spinTurns;
            float elapsed = 0;
            while (elapsed < spinDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / spinDuration);
                // Eases out: fast at first, slowing to a stop.
                float eased = 1 - (1 - t) * (1 - t);
                SetAngle(startAngle + distance * eased);
                yield return null;
            }
            SetAngle(targetAngle);

            _isWheelAnimationRunning = false;
            _spinRoutine = null;
            if (BetHandller.instance != null)
            {
                BetHandller.instance.GetPosChangeData().MoveToTargetPos();
            }
            callBack?.Invoke(result);
        }

        private int GetNumberIndex(string number)
        {
            return wheelNumbers == null ? -1 : wheelNumbers.IndexOf(number);
        }

        private float GetAngle(int index)
        {
            return index * 360f / wheelNumbers.Count;
        }

        private void SetAngle(float angle)
        {
            _currentAngle = Mathf.Repeat(angle, 360f);
            if (wheel != null)
            {
                wheel.localRotation = Quaternion.Euler(0, 0, _currentAngle);
            }
        }
    }
}
