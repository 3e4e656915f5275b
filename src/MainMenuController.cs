/*
 * Runs the lobby as a singleton that login, payment and room code reach to open panels, show
 * popups and refresh the user header. Start decides between the login screen and the lobby; for
 * the lobby it starts a balance fetch that repeats until it succeeds. A room button shows only
 * when both the admin room list (OnRoomDetailsDownloaded) and the player's availableRoomIds
 * (UpdateRooms) allow it, and RoomUiData combines the two. Wallet requests post through
 * WebServices and reply to OnServerResponseFound, which refetches the balance on success.
 * ToggleScreen and ShowMessage find panels in the serialized screens list by enum value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.EssentialKit;


namespace CasinoGames
{
    public class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; the login and payment managers call through it, so they rely on this
        /// object having woken first.
        /// </summary>
        public static MainMenuController instance;
        private const string FOOTER_TEXT = "A New lobby will be updated soon!!. If you have any complaints or suggestions, Contact Us - ";

        [SerializeField] private Canvas _canvas;
        [SerializeField] private GameObject _rootObject;
        /// <summary>
        /// Searched linearly by enum value. ToggleScreen acts on every matching entry, while
        /// ShowMessage uses only the first Message entry.
        /// </summary>
        [SerializeField] private List<Screens> screens;
        [SerializeField] private UserData _userData;
        [SerializeField] private List<RoomUiData> allRooms;
        [SerializeField] private GameObject loadingScreen;
        [SerializeField] private GameObject menuScreen;
        [SerializeField] private GameObject walleteDropDownObj;
        [SerializeField] private Text _headerText;
        [SerializeField] private Text _footerText;
        [SerializeField] private InputField _amtField;
        [SerializeField] private GameObject _androidUI;
        [SerializeField] private GameObject _exeUI;

        /// <summary>
        /// Set while WaitAndFetchUserRecords is looping, so that FetchUserRecords never starts a
        /// second loop.
        /// </summary>
        bool isRoutineRunning;
        /// <summary>
        /// The wallet dropdown's visibility, flipped on each call to ShowWalletMenu.
        /// </summary>
        bool isShowWalletMenu;
        #region default ...

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            ToggleMenuScreen(false);
            loadingScreen.SetActive(true);
            // Every room starts hidden through its admin flag until room details are applied.
            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetAdminActiveStatus(false);
            }
            SoundManager.instance.ToggleAudio(true);
            Camera.main.orthographic = false;
            AdjustCanvas();
            // If GameManager already holds room details, they are applied at once and the loading
            // screen is hidden; otherwise it stays up until OnRoomDetailsDownloaded is called.
            if (GameManager.instance.GetDownloadedRooms() != null && GameManager.instance.GetDownloadedRooms().Count > 0)
            {
                OnRoomDetailsDownloaded(GameManager.instance.GetDownloadedRooms());
            }
            // Perform condition checking
            if (!PlayerDataManager.IS_LOGED_IN || GameManager.instance.isShowLoginScreenAtStartup)
            {
                // The login screen wins when nobody is logged in or when GameManager has asked for
                // it. That request is cleared, so it only applies to this one Start.
                ToggleScreen(MainMenuScreens.Login, true, true);
                GameManager.instance.isShowLoginScreenAtStartup = false;
            }
            else
            {
                ToggleScreen(MainMenuScreens.Lobby, true, true);
                _userData.UpdateData(PlayerDataManager.GetPlayerData());
                // perform game manager related operation
                FetchUserRecords();
            }
            // Settings with a non-empty mobile count as already loaded, so the header and footer
            // texts are filled from them now.
            if (!string.IsNullOrEmpty(GameManager.instance.settingsData.mobile))
            {
                OnSettingsDownloaded();
            }
            _amtField.text = "";
            if (Application.platform == RuntimePlatform.Android)
            {
                _androidUI.SetActive(true);
                _exeUI.SetActive(false);
            }
            else
            {
                _exeUI.SetActive(true);
                _androidUI.SetActive(false);
            }
        }

        #endregion

        public void OnUserDataUpdatedFromAdmin()
        {
            Debug.Log("balance updated = " + PlayerDataManager.GetPlayerData().totalWallet);
            _userData.UpdateData(PlayerDataManager.GetPlayerData());
        }

        public void AddCashOnAndroid()
        {
            // Only emptiness is checked here; the raw field text is sent as the amount without
            // being parsed.
            if (string.IsNullOrEmpty(_amtField.text))
            {
                ShowMessage("Please enter amount");
                return;
            }
            var androidAddAmtModal = new
            {
                amount = _amtField.text,
                deviceId = "",
                payment_method = ""
            };
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.AddCash, JsonUtility.ParseIntoString(androidAddAmtModal), OnServerResponseFound));
        }

        public void OnSubmitWithdraw()
        {
            // TryParse rejects text that is not numeric, and the parsed value is compared as a
            // double with totalWallet. For example, "150.5" with a wallet of 100 is refused
            // locally. The request still sends the original text.
            if (string.IsNullOrEmpty(_amtField.text) || !decimal.TryParse(_amtField.text, out decimal amount))
            {
                ShowMessage("Please enter amount");
                return;
            }
            if ( (double)amount >  PlayerDataManager.GetPlayerData().totalWallet)
            {
                ShowMessage("Entered amount is greater than available balance");
                return;
            }
            var withdrawAmtModal = new
            {
                amount = _amtField.text,
                upi = "",
                playerName = "",
                payment_method = "",
                mobile = ""
            };
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.Withdraw, JsonUtility.ParseIntoString(withdrawAmtModal), OnServerResponseFound));
        }

        public void OnServerResponseFound(ResponseData serverResponse)
        {
            // A reply counts only when its body is non-empty and it has no error message. The
            // amount field is then cleared whether or not "success" prints as "1".
            if (serverResponse.response.Length > 0 && string.IsNullOrEmpty(serverResponse.errorMessage))
            {
                _amtField.text = "";
                JsonData data = JsonMapper.ToObject(serverResponse.response);
                if (data["success"].ToString() == "1")
                {
                    FetchUserRecords();
                    ShowMessage(data["message"].ToString());
                }
                else
                {
                    ShowMessage(data["message"].ToString());
                }
            }
            else
            {
                ShowMessage("Unhandled server response found");
            }
        }

        public void OnSettingsDownloaded()
        {
            _headerText.text = GameManager.instance.settingsData.depositWithdrawMsg;
            // The footer is the fixed text followed by the support mobile, a comma and the email.
            _footerText.text = FOOTER_TEXT + GameManager.instance.settingsData.mobile + "," + GameManager.instance.settingsData.email;
        }

    
        // Update is called once per frame
        void Update()
        {
            // Check for debug key press
            if (Input.GetKeyDown(KeyCode.A))
            {
                PlayerDataManager.FetchUserBalance(null);
            }
        }

        public void OpenChangePasswordScreen()
        {
            ToggleScreen(MainMenuScreens.ChangePassword, true);
            ToggleMenuScreen(false);
        }

        public void FetchUserRecords()
        {
            if (!isRoutineRunning)
            {
                StartCoroutine(WaitAndFetchUserRecords());
            }
        }

        /// <summary>
        /// Repeats until a fetch reports success. Each pass waits for the callback and then for the
        /// end of the frame, so after a failure the next request goes out right after the previous
        /// reply. On success the callback refreshes the header and the room buttons, and the flag
        /// is cleared both there and after the loop.
        /// </summary>
        private IEnumerator WaitAndFetchUserRecords()
        {
            bool isSuccess = false;
            isRoutineRunning = true;
            while (!isSuccess)
            {
                bool isResponseFound = false;
                PlayerDataManager.FetchUserBalance((double updatedBalance, bool m_isSuccess) =>
                {
                    isResponseFound = true;
                    isSuccess = m_isSuccess;
                    if (m_isSuccess)
                    {
                        isRoutineRunning = false;
                        _userData.UpdateData(PlayerDataManager.GetPlayerData());
                        // Update button active statuses
                        UpdateRooms();

                    }
                });
                yield return new WaitUntil(() => isResponseFound == true);
                yield return new WaitForEndOfFrame();
            }
            isRoutineRunning = false;
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// An id of -1 in availableRoomIds unlocks every room. Otherwise a room is allowed when the
        /// int value of its gameType is in the list; for example, [2, 5] allows only the game types
        /// with values 2 and 5. A room is still shown only if the admin flag is also set.
        /// </summary>
        public void UpdateRooms()
        {
            List<int> availableRoomIds = PlayerDataManager.GetPlayerData().availableRoomIds;
            bool isShowAllRooms = availableRoomIds.Contains(-1);
            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetUserActiveStatus(isShowAllRooms || availableRoomIds.Contains((int)allRooms[i].gameType));
            }
        }

        /// <summary>
        /// Scales the root horizontally against a 1366×768 base: x = canvasScale.x / (1366/768) ×
        /// (width/height). With a canvas x of 1, a 1920×1080 screen gives a ratio of about 1.778
        /// and x stays 1, while 2400×1080 (2.222) gives about 1.25. Y and Z are copied unchanged.
        /// </summary>
        private void AdjustCanvas()
        {
            _canvas.worldCamera = Camera.main;
            Vector3 rootObjectScale = _canvas.transform.localScale;
            float overAllScreenRatio = (float)Screen.width / Screen.height;
            float baseScreenRatio = 1366f / 768f;
            float newRatio = rootObjectScale.x / baseScreenRatio;
            rootObjectScale.x = newRatio * overAllScreenRatio;
            _rootObject.transform.localScale = rootObjectScale;
        }

        /// <summary>
        /// Called by LoginUiManager after the new player record is saved. Unlike Start, it starts
        /// no retrying balance fetch; it refreshes the header and rooms straight from the stored
        /// data.
        /// </summary>
        public void OnLoginSuccess()
        {
            SocketController.instance.Init();
            ToggleScreen(MainMenuScreens.Lobby, true, true);
            _userData.UpdateData(PlayerDataManager.GetPlayerData());
            UpdateRooms();
        }

        public void OnApplicationPause(bool pause)
        {
            // When the app resumes, room details and the balance are requested again.
            if (!pause)
            {
                GameManager.instance.DownloadRoomDetails();
                PlayerDataManager.FetchUserBalance(null);
            }
        }

        public void OnClickOnCloseButton()
        {
            GameManager.instance.CloseApplication();
        }

        public void ToggleMenuScreen(bool isShow)
        {
            menuScreen.SetActive(isShow);
        }

        /// <summary>
        /// Clears every room's admin flag, then enables only the rooms reported active whose
        /// subType matches a RoomUiData game type (the first match), and binds their click to
        /// OnClickOnRoom with that RoomData. Rooms that are absent or inactive stay hidden.
        /// </summary>
        public void OnRoomDetailsDownloaded(List<RoomData> roomData)
        {
            loadingScreen.SetActive(false);
            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetAdminActiveStatus(false);
            }
            for (int i = 0; i < roomData.Count; i++)
            {
                RoomData data = roomData[i];
                if (data.IsRoomActive())
                {
                    RoomUiData roomUiData = allRooms.Where(x => x.GetGameType() == data.subType).FirstOrDefault();
                    if (roomUiData != null)
                    {
                        roomUiData.SetAdminActiveStatus(true);
                        roomUiData.AssignClickListner(OnClickOnRoom, data);
                    }
                }
            }
        }

        #region buttons on click                                                                                                   

        /// <summary>
        /// The room is stored in GameManager before a scene loads. isGreenTable is reset first so
        /// that an earlier green-table choice does not carry over. GreenTable and manual mode both
        /// reuse the RouletteTimer scene, set apart by flags on the stored room, and an unknown
        /// subType only logs.
        /// </summary>
        public void OnClickOnRoom(RoomData roomData)
        {
            SoundManager.instance.ToggleAudio(true);
            GameManager.instance.SetCurrentRoomData(roomData);
            PlayerDataManager.FetchUserBalance(null);
            GameManager.instance.GetCurrentRoomData().isGreenTable = false;
            switch (roomData.subType)
            {
                case GameTypes.FunTargetTimer:
                    {
                        GameManager.instance.LoadScene(Scenes.FunTargetTimer);
                        break;
                    }
                case GameTypes.FunTarget:
                    {
                        GameManager.instance.LoadScene(Scenes.FunTarget);
                        break;
                    }
                case GameTypes.Spin2WinProTimer:
                    {
                        GameManager.instance.LoadScene(Scenes.Spin2WinProTimer);
                        break;
                    }
                case GameTypes.AmericanRoulette:
                    {
                        GameManager.instance.LoadScene(Scenes.AmericanRoulette);
                        break;
                    }
                case GameTypes.AB_Spin:
                    {
                        GameManager.instance.LoadScene(Scenes.AB_Spin);
                        break;
                    }
                case GameTypes.RouletteTimer:
                    {
                        GameManager.instance.LoadScene(Scenes.RouletteTimer);
                        break;
                    }
                case GameTypes.GreenTable:
                    {
                        GameManager.instance.GetCurrentRoomData().isGreenTable = true;
                        GameManager.instance.LoadScene(Scenes.RouletteTimer);
                        break;
                    }
                case GameTypes.RouletteTimerManualMode:
                    {
                        GameManager.instance.GetCurrentRoomData().isManualMode = true;
                        GameManager.instance.LoadScene(Scenes.RouletteTimer);
                        break;
                    }                                                                                                                                          
                case GameTypes.FunCasino:
                    {
                        GameManager.instance.LoadScene(Scenes.FunCasino);
                        break;
                    }
                case GameTypes.GoldenJackpot:
                    {
                        GameManager.instance.LoadScene(Scenes.GoldenJackpot);
                        break;
                    }
                default:
                    {
                        Debug.LogError("Unhandled request found = " + roomData.gameType);
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Open/Close popup by name
        /// </summary>
        /// <param name="screenName"></param>
        /// <param name="isShow"></param>
        public void ToggleScreen(MainMenuScreens screenName, bool isShow, bool isCloseOtherScreens =false, object parameters = null)
        {
            // iterate through all screens
            for (int i = 0; i < screens.Count; i++)
            {
                // With isCloseOtherScreens, every entry that does not match is deactivated, so
                // only the named screen stays open; without it, the other screens keep their
                // current state.
                if (screens[i].screenName == screenName)
                {
                    screens[i].screenObject.SetActive(isShow);
                    // for app download screen, activate download logic
                    if (screenName == MainMenuScreens.AppDownload)
                    {
                        Debug.Log("main menu parameters = " + JsonUtility.ParseIntoString(parameters));
                        screens[i].screenObject.GetComponent<AppUpdateManager>().DownloadApp(parameters);
                    }
                }
                else
                {
                    if (isCloseOtherScreens)
                    {
                        screens[i].screenObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Display popup with message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="okButtonText"></param>
        public void ShowMessage(string message, Action callBack = null, string okButtonText = "Ok")
        {
            // If no Message screen is configured, the message is dropped without being shown.
            Screens screenData = screens.Where(x => x.screenName == MainMenuScreens.Message).FirstOrDefault();
            if (screenData != null && screenData.screenObject != null)
            {
                screenData.screenObject.SetActive(true);
                screenData.screenObject.GetComponent<MessageScript>().ShowSingleButtonPopUp(message, callBack, okButtonText);
            }
        }

        public void ShowMessage(string message, Action yesButton, Action noButton, string yesButtonText = "Yes", string noButtonText = "No")
        {
            Screens screenData = screens.Where(x => x.screenName == MainMenuScreens.Message).FirstOrDefault();
            if (screenData != null && screenData.screenObject != null)
            {
                screenData.screenObject.SetActive(true);
                screenData.screenObject.GetComponent<MessageScript>().ShowDualButtonPopUp(message, yesButton, noButton, yesButtonText, noButtonText);
            }
        }

        /// <summary>
        /// Refreshes room visibility first. For a blocked account it shows a popup whose OK runs
        /// CloseApplicationInLoop and returns true, so the caller skips opening the lobby.
        /// </summary>
        public bool CheckIfUserAccountBlock()
        {
            UpdateRooms();
            if (PlayerDataManager.GetPlayerData().isAccountBlock)
            {
                ShowMessage(GameManager.ACCOUNT_BLOCK_TEXT, () =>
                {
                    GameManager.instance.CloseApplicationInLoop();
                }, "Ok");
                return true;
            }
            return false;
        }

        [Serializable]
        public class Screens
        {
            public MainMenuScreens screenName;
            public GameObject screenObject;
        }

        [Serializable]
        public class UserData
        {
            public Text userName;
            public Text balanceText;

            /// <summary>
            /// Besides the header texts, it copies referralCoins into
            /// GameManager.total_referral_amount, so each refresh updates that value too.
            /// </summary>
            public void UpdateData(PlayerPersonalData pData)
            {
                userName.text = pData.userName;
                balanceText.text = UIUtility.MakeString(pData.totalWallet);
                GameManager.instance.total_referral_amount = pData.referralCoins;
            }
        }

        #region right top corner dropdown

        /// <summary>
        /// This toggles rather than sets, so recharge, withdraw and referral each flip the
        /// dropdown; when they are picked from the open dropdown, it closes.
        /// </summary>
        private void ShowWalletMenu()
        {
            isShowWalletMenu = !isShowWalletMenu;
            walleteDropDownObj.SetActive(isShowWalletMenu);
        }
        #endregion

        public void OnClickOnButton(string eventName)
        {
            switch (eventName)
            {
                case "wallet":
                    ShowWalletMenu();
                    break;
                case "recharge":
                    ShowWalletMenu();
                    ToggleScreen(MainMenuScreens.AddCash, true);
                    break;
                case "withdraw":
                    ShowWalletMenu();
                    ToggleScreen(MainMenuScreens.Withdraw, true);
                    break;
                case "referral":
                    ShowWalletMenu();
                    ToggleScreen(MainMenuScreens.Referral, true);
                    break;
                case "share":
                    // The shared text is GameManager.refferLink with the player's referral code
                    // appended.
                    string rootLink = GameManager.instance.refferLink + PlayerDataManager.GetPlayerData().referralCode;
                    NativeFunctionalityIntegration.SharedInstance.ShareText(rootLink);
                    break;
                case "logout":
                    // The logout request has no callback. Local data is cleared and the login
                    // screen is shown without waiting for a reply, and the socket is disconnected
                    // if one exists.
                    WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.LogOut, "{}"));
                    PlayerDataManager.Logout();
                    ToggleScreen(MainMenuScreens.Login, true, true);
                    if (SocketController.instance != null)
                    {
                        SocketController.instance.DisconnectSocket();
                    }
                    break;
                default:
                    Debug.LogError("Unhandled event occured : " + eventName);
                    break;
            }
        }
    }
}
