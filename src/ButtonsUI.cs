/*
 * Connects the betting control buttons to two callbacks: fixed buttons report a ButtonEvent, and
 * extra bet buttons report their configured event name. After Init every button is disabled. The
 * Show methods then switch on the set needed for each phase. Each ButtonData can either just
 * change interactability or also hide the button's GameObject, and it shows its activeEffect in
 * step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    [System.Serializable]
    public class ButtonsUI
    {
        public ButtonData submitBet;
        public ButtonData prevBet;
        public ButtonData takeBet;
        public ButtonData cancelBet;
        public ButtonData cancelSpecificBet;
        public ButtonData doubleUp;
        public AdditionalButtons[] betButtons;

        public void Init(Action<ButtonEvent> callBackMethodForEnum, Action<string> callBackMethodForString)
        {
            submitBet.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.SubmitBet);
            prevBet.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.PrevBet);
            takeBet.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.TakeBet);
            cancelBet.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.Clear);
            cancelSpecificBet.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.ClearLastBet);
            doubleUp.SetCallBackMethod(callBackMethodForEnum, ButtonEvent.DoubleUp);
            // The extra bet buttons pass their own eventName string instead of an enum value.
            for (int i = 0; i < betButtons.Length; i++)
                betButtons[i].SetCallBack(callBackMethodForString);
            // Everything is wired first and then disabled, so no button is usable until a Show
            // method runs.
            HideAll();
            for (int i = 0; i < betButtons.Length; i++)
                betButtons[i].ToggleButton(false);
        }

        public void ToggleBetPlaceButtons(bool isShow)
        {
            for (int i = 0; i < betButtons.Length; i++)
                betButtons[i].ToggleButton(isShow);
        }

        public void HideAll()
        {
            submitBet.ToggleButton(false);
            prevBet.ToggleButton(false);
            takeBet.ToggleButton(false);
            cancelBet.ToggleButton(false);
            cancelSpecificBet.ToggleButton(false);
            doubleUp.ToggleButton(false);
        }

        public void ShowTakeBetButton()
        {
            // Hides everything first so that only the take-bet button stays enabled.
            HideAll();
            takeBet.ToggleButton(true);
        }

        public void ShowPrevBetButton()
        {
            HideAll();
            prevBet.ToggleButton(true);
        }

        public void ShowBetSubmitButtons()
        {
            // This method does not call HideAll. It switches off the previous-bet and take-bet
            // buttons itself and enables the four bet-editing buttons.
            prevBet.ToggleButton(false);
            takeBet.ToggleButton(false);
            doubleUp.ToggleButton(true);
            submitBet.ToggleButton(true);
            cancelBet.ToggleButton(true);
            cancelSpecificBet.ToggleButton(true);
        }

        [System.Serializable]
        public class AdditionalButtons : ButtonData
        {
            public string eventName;

            public void SetCallBack(Action<string> callBackMethod)
            {
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    // The lambda reads eventName when the click happens, so changing the field
                    // later changes what is reported.
                    button.onClick.AddListener(() => { callBackMethod?.Invoke(eventName); });
                }
            }
        }

        [System.Serializable]
        public class ButtonData
        {
            public Button button;
            public GameObject activeEffect;
            public bool isChangeButtonActiveStatus;

            /// <summary>
            /// Interactability always follows isShow. The GameObject itself is shown or hidden only
            /// when isChangeButtonActiveStatus is set.
            /// </summary>
            public void ToggleButton(bool isShow)
            {
                if (button != null)
                {
                    button.interactable = isShow;
                    if (isChangeButtonActiveStatus)
                        CommonUtility.SetActiveStatus(button.gameObject, isShow);
                }

                if (activeEffect != null)
                    activeEffect.SetActive(isShow);
            }

            public void SetCallBackMethod(Action<ButtonEvent> callBackMethod, ButtonEvent eventName)
            {
                if (button != null)
                {
                    // Old listeners are removed so that repeated Init calls do not fire the
                    // callback more than once.
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => { callBackMethod?.Invoke(eventName); });
                }
            }
        }
    }
}
