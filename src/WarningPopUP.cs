/*
 * Holds a table's warning pop-up object and its text. Callers set the message with ShowPopUP and
 * show or hide the pop-up separately with ToggleScreen, because setting the text never activates
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The short warning pop-up of a table.
    /// </summary>
    [Serializable]
    public class WarningPopUP
    {
        public GameObject popUP;
        public Text warningText;

        public void ToggleScreen(bool isShow)
        {
            CommonUtility.SetActiveStatus(popUP, isShow);
        }

        public void ShowPopUP(string message)
        {
            if (warningText != null)
            {
                warningText.text = message;
            }
        }

        /// <summary>
        /// Only PlaceYourBets, LastChance and NoMoreBets have text here; every other type clears
        /// the text.
        /// </summary>
        public void ShowPopUP(TableTextType textType)
        {
            switch (textType)
            {
                case TableTextType.PlaceYourBets:
                    ShowPopUP("Place your bets");
                    break;
                case TableTextType.LastChance:
                    ShowPopUP("Last chance");
                    break;
                case TableTextType.NoMoreBets:
                    ShowPopUP("No more bets");
                    break;
                default:
                    ShowPopUP("");
                    break;
            }
        }
    }
}
