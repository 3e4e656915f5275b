/*
 * Runs the add-cash flow across two panels. In the first, an amount is typed or picked from a
 * preset button; in the second, the UPI id is shown and the user enters a reference number and
 * attaches a gallery screenshot. "add" parses the amount into addingAmount and switches to the
 * payment panel, and "confirm" validates the inputs and posts the amount, platform and reference
 * number with the screenshot as PNG form data. On success, ResponseOfSubmitData has
 * MainMenuController refresh the balance and close the AddCash screen. OnEnable resets both panels
 * each time the screen opens.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class PaymentUiManager : MonoBehaviour
    {
        #region variables...
        [Header("Add cash...")]
        [SerializeField] private GameObject addCashScreenObj;
        [SerializeField] private GameObject paymentScreenObj;
        [SerializeField] private InputField addAmountInputField;
        [SerializeField] private Button[] predefineAddCashBtns;
        /// <summary>
        /// Captured only when "add" is pressed, and this is the amount that is submitted; later
        /// edits to the field do not change it.
        /// </summary>
        float addingAmount = 0;

        [Header("Payment...")]
        [SerializeField] private Text addCashText;
        [SerializeField] private InputField referralInputField;
        [SerializeField] private Text upiText;
        [SerializeField] private GameObject RemoveIndication;
        bool isPaymentScreenOn = false;
        private Sprite uploadedScreenShot;
        #endregion

        #region  predefine functions ...

        /// <summary>
        /// Runs on every enable. SetListenersToPredefineButtons clears the old listeners first, so
        /// reopening the screen does not stack click handlers.
        /// </summary>
        private void OnEnable()
        {
            isPaymentScreenOn = false;
            TogglePaymentScreen(false);
            SetListenersToPredefineButtons();
            ResetUI();
        }
        #endregion

        #region addcash screens management ...      

        private void TogglePaymentScreen(bool isShow)
        {
            paymentScreenObj.SetActive(isShow);
            addCashScreenObj.SetActive(!isShow);
            if (isShow)
            {
                upiText.text = GameManager.instance.settingsData.upiId;
                referralInputField.text = "";
                // Writes the captured amount back into the field through float.ToString, so
                // "100.50" reappears as "100.5".
                addAmountInputField.text = addingAmount.ToString();
                addCashText.text = addingAmount.ToString() + " Rs.";
            }
        }

        private void SetListenersToPredefineButtons()
        {
            for (int i = 0; i < predefineAddCashBtns.Length; i++)
            {
                Button btn = predefineAddCashBtns[i];
                // The closure holds the Text component rather than its string, so the amount is
                // read from the button's label at click time.
                Text predefineAmountText = btn.GetComponentInChildren<Text>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => { OnPredefineAddCashSelected(predefineAmountText.text); });
            }
        }

        /// <summary>
        /// Updates only the field and its label; addingAmount stays unchanged until "add" is
        /// pressed.
        /// </summary>
        private void OnPredefineAddCashSelected(string amount)
        {
            if (addAmountInputField != null && addCashText != null)
            {
                addAmountInputField.text = amount;
                addCashText.text = amount + " Rs.";
            }
        }
        #endregion

        #region on click events ...

        public void OnClickOnButton(string eventName)
        {
            switch (eventName)
            {
                case "cancel":
                    {
                        ResetUI();
                        MainMenuController.instance.ToggleScreen(MainMenuScreens.AddCash, false);
                        break;
                    }
                case "add":
                    {
                        if (string.IsNullOrEmpty(addAmountInputField.text))
                        {
                            MainMenuController.instance.ShowMessage("Please enter amount to add.");
                        }
                        else
                        {
                            // The amount is fixed here; the payment panel and the submission both
                            // use this value, not the field.
                            addingAmount = float.Parse(addAmountInputField.text);
                            TogglePaymentScreen(true);
                        }
                        break;
                    }
                case "closePayment":
                    {
                        TogglePaymentScreen(false);
                        break;
                    }
                case "copy":
                    {
                        GUIUtility.systemCopyBuffer = upiText.text;
                        break;
                    }
                case "confirm":
                    {
                        OnConfirmTransaction();
                        break;
                    }
                default:
                    break;
            }
        }

        public void LoadImageFromGallary()
        {
            // A null sprite, as from a cancelled pick, is ignored, so any earlier screenshot is
            // kept.
            NativeFunctionalityIntegration.SharedInstance.ChoosePhotoFromGallary((Sprite downloadedSprite) =>
            {
                if (downloadedSprite != null)
                {
                    OnImageLoadedSuccessfully(downloadedSprite);
                }
            });
        }

        public void OnImageLoadedSuccessfully(Sprite imageSprite)
        {
            if (imageSprite != null)
            {
                uploadedScreenShot = imageSprite;
                CheckForIndication();
            }
            else
            {
                uploadedScreenShot = null;
            }
        }

        /// <summary>
        /// The indicator is active exactly while a screenshot is held.
        /// </summary>
        private void CheckForIndication()
        {
            if (uploadedScreenShot != null)
            {
                RemoveIndication.SetActive(true);
            }
            else
            {
                RemoveIndication.SetActive(false);
            }
        }

        public void RemoveUploadedImage()
        {
            uploadedScreenShot = null;
            CheckForIndication();
        }


        private void OnConfirmTransaction()
        {
            // The reference number is checked before the screenshot, and only one message is shown
            // per attempt.
            if (string.IsNullOrEmpty(referralInputField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter Ref No.");
                return;
            }
            else if (uploadedScreenShot == null)
            {
                MainMenuController.instance.ShowMessage("Screenshot should not be empty.");
                return;
            }
            WWWForm requestParameters = new WWWForm();
            requestParameters.AddField("amount", addingAmount.ToString());
            // "via" carries the int value of the RuntimePlatform enum.
            requestParameters.AddField("via", ((int)Application.platform).ToString());
            requestParameters.AddField("transactionId", referralInputField.text);
            // The sprite's texture is duplicated before EncodeToPNG, and the copy is destroyed
            // once encoded because only the bytes are kept.
            Texture2D screenShotTexture = UIUtility.DuplicateTexture(uploadedScreenShot.texture);
            byte[] screenShotByteData = screenShotTexture.EncodeToPNG();
            Destroy(screenShotTexture);
            requestParameters.AddBinaryData("screenshot", screenShotByteData);
            // Sent as multipart form data through SetMethodType rather than as a JSON body.
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.AddCash, requestParameters, ResponseOfSubmitData).SetMethodType(WebRequestMethod.PostWithFormData));
        }

        public void ResponseOfSubmitData(ResponseData serverResponse)
        {
            // Success is the "success" field printing as "1". A failed transport only logs an
            // error and shows the user no popup.
            if (serverResponse.response.Length > 0 && string.IsNullOrEmpty(serverResponse.errorMessage))
            {
                JsonData data = JsonMapper.ToObject(serverResponse.response);
                if (data["success"].ToString() == "1")
                {
                    MainMenuController.instance.FetchUserRecords();
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.AddCash, false);
                    MainMenuController.instance.ShowMessage(data["message"].ToString());
                }
                else
                {
                    MainMenuController.instance.ShowMessage(data["message"].ToString());
                }
            }
            else
            {
                Debug.LogError("Unhandled server response found");
            }
        }

        private void ResetUI()
        {
            // RemoveUploadedImage also hides the indicator; the amount goes back to 0 and every
            // text is blanked.
            RemoveUploadedImage();
            addAmountInputField.text = "";
            referralInputField.text = "";
            addingAmount = 0;
            addCashText.text = "";
            upiText.text = "";
        }

        private void AddCashOnAndroid()
        {
            // Sends addingAmount as a number in JSON, with empty deviceId and payment_method; the
            // reply goes to ResponseOfSubmitData.
            var androidAddAmtModal = new
            {
                amount = addingAmount,
                deviceId = "",
                payment_method = ""
            };
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.AddCash, JsonUtility.ParseIntoString(androidAddAmtModal), ResponseOfSubmitData));
        }
        #endregion
    }
}
