using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The manual-mode panel of a roulette table: a spin button and an auto-spin toggle.
    /// </summary>
    [Serializable]
    public class ManualModeUI
    {
        public GameObject panel;
        public Button spinButton;
        public Button autoSpinButton;
        public GameObject autoSpinActiveEffect;

        private bool _isAutoSpinOn;

        public void Init(Action onSpin)
        {
            CommonUtility.SetActiveStatus(panel, true);
            _isAutoSpinOn = false;
            CommonUtility.SetActiveStatus(autoSpinActiveEffect, false);
            if (spinButton != null)
            {
                spinButton.onClick.RemoveAllListeners();
                spinButton.onClick.AddListener(() => { onSpin?.Invoke(); });
            }
            if (autoSpinButton != null)
            {
                autoSpinButton.onClick.RemoveAllListeners();
                autoSpinButton.onClick.AddListener(ToggleAutoSpin);
            }
        }

        /// <summary>
        /// True while auto spin is on: the caller then submits the same bet again.
        /// </summary>
        public bool Spin()
        {
            return _isAutoSpinOn;
        }

        private void ToggleAutoSpin()
        {
            _isAutoSpinOn = !_isAutoSpinOn;
            CommonUtility.SetActiveStatus(autoSpinActiveEffect, _isAutoSpinOn);
        }
    }
}
