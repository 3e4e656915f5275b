using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The win pop-up; InGameUiManager scales it in and counts the win text up.
    /// </summary>
    [Serializable]
    public class WinningPopUP
    {
        public GameObject parentPopUp;
        public Text bonusText;
        public Text winText;

        public void ToggleScreen(bool isShow)
        {
            CommonUtility.SetActiveStatus(parentPopUp, isShow);
        }

        /// <summary>
        /// Shows the bonus ("2X"; blank for no bonus) and returns the win text, starting at 0.
        /// </summary>
        public Text UpdatePopUp(int bonus, double winAmount)
        {
            if (bonusText != null)
            {
                bonusText.text = bonus > 1 ? bonus + "X" : "";
            }
            if (winText != null)
            {
                winText.text = "0.00";
            }
            return winText;
        }
    }
}
