/*
 * Drives the login and sign-up panels. Start restores any remembered credentials, and the two
 * submit handlers check the fields locally before posting JSON through WebServices. Both requests
 * reply to OnServerResponseFound, which branches on the request key. A successful login stores the
 * parsed player record along with the typed password, the remember flag and the token, saves it,
 * then notifies PlayerDataManager, GameManager and MainMenuController in that order, and stops
 * short of the lobby when the account is blocked. A successful sign-up clears the form and returns
 * to the login panel.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class LoginUiManager : MonoBehaviour
    {
        [SerializeField] private InputField _userName;
        [SerializeField] private InputField _password;
        [SerializeField] private Text errorText;
        [SerializeField] private GameObject _rememberMeIcon;
        [SerializeField] private GameObject LoginScreen;
        [SerializeField] private GameObject SignUpScreen;

        [Header("Register ...")]
        [SerializeField] private InputField usernameInputField_signup;
        [SerializeField] private InputField passwordInputField_signup;
        [SerializeField] private InputField confirmPassInputField_signup;
        [SerializeField] private Text errorText_signup;

        #region default ...

        private void Start()
        {
            // ShowLoginScreen calls ResetUI, which blanks the username and password fields, so it
            // has to run before the remembered credentials are copied in below; in the other order
            // the restored values would be wiped.
            ShowLoginScreen(true);
            // The icon's active state doubles as the remember-me flag: a successful login reads
            // activeInHierarchy from it when it builds the saved player record.
            _rememberMeIcon.SetActive(PlayerDataManager.GetPlayerData().isRememberMe);
            if (PlayerDataManager.GetPlayerData().isRememberMe)
            {
                _userName.text = PlayerDataManager.GetPlayerData().userName;
                _password.text = PlayerDataManager.GetPlayerData().password;
            }
            // On every platform except Android, the username field is selected from a coroutine
            // after a 0.1 s wait rather than directly in Start.
            if (Application.platform != RuntimePlatform.Android)
            {
                StartCoroutine(WaitAndSelectInputField());
            }
        }

        private IEnumerator WaitAndSelectInputField()
        {
            yield return new WaitForSeconds(0.1f);
            _userName.Select();
        }

        #endregion

        #region remember ...

        public void OnClickOnRemember()
        {
            // The icon follows the value returned by ToggleRememberMe, so it always mirrors the
            // stored flag after the toggle rather than flipping on its own.
            _rememberMeIcon.SetActive(PlayerDataManager.GetPlayerData().ToggleRememberMe());
        }

        #endregion

        #region Login acoount ... 

        public void OnClickOnLogin()
        {
            // The old error is cleared first, so a request that passes validation leaves no stale
            // message on screen.
            errorText.text = "";
            if (string.IsNullOrEmpty(_userName.text))
            {
                errorText.text = "Please enter username or mobile no";
                return;
            }
            if (_password.text == "")
            {
                errorText.text = "Password should not be empty";
                return;
            }
            if (string.IsNullOrEmpty(_userName.text) || string.IsNullOrEmpty(_password.text))
            {
                errorText.text = "All fields are require";
                return;
            }
            // The single username field is sent under both emailid and mobile, together with the
            // device's unique identifier and the current platform.
            var requestParameters = new
            {
                emailid = _userName.text,
                mobile = _userName.text,
                password = _password.text,
                deviceType = Application.platform,
                uniqueId = SystemInfo.deviceUniqueIdentifier
            };
            // The reply goes to OnServerResponseFound, which sign-up also uses; requestKey tells
            // the two apart.
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.Login, JsonUtility.ParseIntoString(requestParameters), OnServerResponseFound));
        }

        private void OnServerResponseFound(ResponseData responseData)
        {
            // A failed transport shows its message in the login error text for either request key,
            // before any JSON is parsed.
            if (!responseData.IsResponseFound(out string message))
            {
                errorText.text = message;
                return;
            }
            JsonData data = JsonMapper.ToObject(responseData.response);
            if (responseData.requestKey == WebRequestKey.Login)
            {
                if (JsonUtility.IsSuccess(data))
                {
                    if (JsonUtility.IsSuccess(data))
                    {
                        // The record is built from the extracted data node. The password and
                        // remember flag come from the local UI, and the token comes from the
                        // top-level "token" field rather than from that node.
                        PlayerPersonalData playerData = JsonUtility.ParseIntoObject<PlayerPersonalData>(JsonUtility.ExtractData(data).ToJson());
                        playerData.isRememberMe = _rememberMeIcon.activeInHierarchy;
                        playerData.password = _password.text;
                        playerData.token = data["token"].ToString();
                        PlayerDataManager.SetPlayerData(playerData);
                        if (SocketController.instance != null)
                        {
                            SocketController.instance.Connect();
                        }
                    }
                    // Save and the success callbacks run after the record is replaced, so each
                    // later step sees the new player data.
                    PlayerDataManager.Save();
                    PlayerDataManager.OnLoginSuccess();
                    GameManager.instance.OnLoginSuccess();
                    // CheckIfUserAccountBlock also refreshes room visibility. When it returns
                    // true, a blocking popup is already showing, the lobby is not opened, and the
                    // data stays saved.
                    if (MainMenuController.instance.CheckIfUserAccountBlock())
                    {
                        return;
                    }
                    MainMenuController.instance.OnLoginSuccess();
                }
                else
                {
                    // A rejected login shows the server's message and clears both fields,
                    // including any credentials restored from remember-me.
                    errorText.text = data["message"].ToString();
                    _userName.text = "";
                    _password.text = "";
                }
                return;
            }
            if (responseData.requestKey == WebRequestKey.SignUp)
            {
                if (JsonUtility.IsSuccess(data))
                {
                    ResetSignUp();
                    // No credentials carry over after sign-up; ShowLoginScreen clears every field,
                    // so the user types them again to log in.
                    MainMenuController.instance.ShowMessage("Sign up successfull. Please login");
                    ShowLoginScreen(true);
                }
                else
                {
                    errorText_signup.text = JsonUtility.GetMessage(data);
                    usernameInputField_signup.text = "";
                    passwordInputField_signup.text = "";
                    confirmPassInputField_signup.text = "";
                }
                return;
            }
            // A reply with any other request key is only logged.
            Debug.LogError("unhandled server response found in LoginUiManager");
        }

        #endregion

        #region 
        private void ResetSignUp()
        {
            usernameInputField_signup.text = "";
            passwordInputField_signup.text = "";
            confirmPassInputField_signup.text = "";
        }

        public void OnClickOnSignUp()
        {
            errorText_signup.text = "";
            if (string.IsNullOrEmpty(usernameInputField_signup.text) ||
                string.IsNullOrEmpty(passwordInputField_signup.text) ||
                string.IsNullOrEmpty(confirmPassInputField_signup.text))
            {
                errorText_signup.text = "All fields are require";
                return;
            }
            // Checks run in order: all fields filled, mobile format, matching passwords, then a
            // numeric value of zero. Only the first failing message is shown.
            if (!UIUtility.IsValidMobileNo(usernameInputField_signup.text))
            {
                errorText_signup.text = "Please enter valid Mobile Number";
                return;
            }
            if (!passwordInputField_signup.text.Equals(confirmPassInputField_signup.text))
            {
                errorText_signup.text = "Password and Confirm password does not match";
                return;
            }

            // Rejects numbers made only of zeros, such as "0000000000", which parses to 0.
            if (long.Parse(usernameInputField_signup.text) == 0)
            {
                errorText_signup.text = "Please enter valid Mobile Number";
                return;
            }

           
            // The mobile number is the account identifier, both password fields are sent, and
            // referralCode is always empty.
            var requestParameters = new
            {
                mobile = usernameInputField_signup.text,
                uniqueId = SystemInfo.deviceUniqueIdentifier,
                userPwd = passwordInputField_signup.text,
                confirmPwd = confirmPassInputField_signup.text,
                referralCode = ""
            };
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.SignUp, JsonUtility.ParseIntoString(requestParameters), OnServerResponseFound));
        }
        #endregion

        /// <summary>
        /// true shows login and hides sign-up, and false does the reverse. Either way, every input
        /// and error text is reset.
        /// </summary>
        private void ShowLoginScreen(bool isShow)
        {
            LoginScreen.SetActive(isShow);
            SignUpScreen.SetActive(!isShow);
            ResetUI();
        }

        private void ResetUI()
        {
            _userName.text = "";
            _password.text = "";
            confirmPassInputField_signup.text = "";
            errorText_signup.text = "";
            passwordInputField_signup.text = "";
            usernameInputField_signup.text = "";
            errorText.text = "";
        }

        /// <summary>
        /// Called from UI buttons with a string key; any key it does not recognise does nothing.
        /// </summary>
        public void OnClickOnButton(string eventName)
        {
            switch (eventName)
            {
                case "loginScreen":
                    ShowLoginScreen(true);
                    break;
                case "signUpScreen":
                    ShowLoginScreen(false);
                    break;
                default:
                    break;
            }
        }
    }
}
