/*
 * Drives one reusable popup that shows either a single-button or a two-button layout over a shared
 * message text. A show method fills in the text, stores the button callbacks and picks the default
 * action. A button handler then hides the whole popup object and runs its stored callback. Neither
 * show method activates this object, so after a handler hides it, the object must be made active
 * again for the next popup to appear.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class MessageScript : MonoBehaviour
    {
        public Text descText;
        public Text yesButtonText;
        public Text noButtonText;
        public Text okButtonText;

        public GameObject singleButtonPopUp;
        public GameObject dualbuttonPopUp;

        private Action okButtonCallBackMethod;
        private Action yesButtonCallBackMethod;
        private Action noButtonCallBackMethod;
        /// <summary>
        /// Set by the last show call to OnClickOnOk or OnClickOnNo and run by ExecuteDefaultMethod,
        /// so the default on a two-button popup is the no answer.
        /// </summary>
        private Action defaultCallBackMethod;

        public void ShowSingleButtonPopUp(string message, Action callBackMethod,string okButtonMessageText)
        {
            singleButtonPopUp.SetActive(true);
            dualbuttonPopUp.SetActive(false);
            descText.text = message;
            okButtonText.text = okButtonMessageText;
            okButtonCallBackMethod = callBackMethod;
            defaultCallBackMethod = OnClickOnOk;

        }

        public void ShowDualButtonPopUp(string message, Action clickYes, Action clickNo,string yesText,string noText)
        { 
            singleButtonPopUp.SetActive(false);
            dualbuttonPopUp.SetActive(true);
            descText.text = message;
            yesButtonCallBackMethod = clickYes;
            noButtonCallBackMethod = clickNo;
            defaultCallBackMethod = OnClickOnNo;

            // An empty label keeps whatever text the button already had.
            if (yesText.Length > 0)
            {
                yesButtonText.text = yesText;
            }

            if (noText.Length > 0)
            {
                noButtonText.text = noText;
            }
        }

        public void OnClickOnOk()
        {
            // The popup is hidden before the callback runs, and each callback is cleared
            // before it runs, so it runs at most once per show and a popup it shows keeps its own.
            DestroyScreen();
            if (okButtonCallBackMethod != null)
            {
                Action callBack = okButtonCallBackMethod;
                okButtonCallBackMethod = null;
                callBack();
            }

        }

        public void OnClickOnYes()
        {
            DestroyScreen();
            if (yesButtonCallBackMethod != null)
            {
                Action callBack = yesButtonCallBackMethod;
                yesButtonCallBackMethod = null;
                callBack();
            }
        }

        public void OnClickOnNo()
        {
            DestroyScreen();
            if (noButtonCallBackMethod != null)
            {
                Action callBack = noButtonCallBackMethod;
                noButtonCallBackMethod = null;
                callBack();
            }

        }

        private void DestroyScreen()
        {
           gameObject.SetActive(false);
        }

        /// <summary>
        /// Acts as if the default button were clicked, including hiding the popup.
        /// </summary>
        public void ExecuteDefaultMethod()
        {
            defaultCallBackMethod();
        }
    }
}
