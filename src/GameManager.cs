/*
 * Runs the app's top-level flow. It spawns one scene prefab at a time, keeps the room list and
 * server settings, and refreshes them when socket events arrive. Start loads the main menu, then
 * downloads rooms and settings. Login and socket events start the same downloads again. Each
 * download is a coroutine that posts a request and, on failure, starts itself again after a
 * growing delay. Results go to whichever of MainMenuController or InGameManager has an instance:
 * the menu gets the data, while in-game code gets maintenance flags or a room check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CasinoGames
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no check for an existing instance, so the last GameManager to wake is
        /// the one other code reaches.
        /// </summary>
        public static GameManager instance;

        public const string BETTING_BLOCK_TEXT = "You cannot submit bet please contact with admin";
        public const string ACCOUNT_BLOCK_TEXT = "Your account is blocked by admin, please contact with admin to unlock your account";

        /// <summary>
        /// Pairs a Scenes value with the prefab that LoadScene spawns for it; entries come from the
        /// serialized _scenePrefabList.
        /// </summary>
        [System.Serializable]
        public class SceneData
        {
            public Scenes sceneName;
            public GameObject scenePrefab;
        }

        [SerializeField]
        private List<SceneData> _scenePrefabList;
        /// <summary>
        /// Root spawned by the previous LoadScene; it is destroyed before the next scene spawns, so
        /// only one scene prefab exists at a time.
        /// </summary>
        private GameObject _lastSpawnScene;
        public Scenes _currentScene;

        [SerializeField]
        private Camera _cam;

        [SerializeField]
        private GameObject timerPrefab;
        public bool isShowLoginScreenAtStartup;
        [SerializeField]
        private GameObject quizHistoryPerfab;
        [SerializeField]
        private List<RoomData> _roomData = new List<RoomData>();
        [SerializeField]
        private RoomData _currentRoomData = new RoomData();

        public float WithdrawFees = 5;
        public string refferLink = "";

        /// <summary>
        /// Replaced as a whole by each successful settings download.
        /// </summary>
        public SettingsData settingsData;
        public float total_referral_amount;
        /// <summary>
        /// Set from the settings response's upiId, or to empty when that key is missing or null.
        /// </summary>
        public string upiData;

        private void Awake()
        {
            instance = this;
            // Keeps the screen from dimming while a game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            refferLink = WebConstants.GetApiUrl(WebRequestKey.ReferralLink);
            upiData = "";
        }

        private void Start()
        {
            // The menu prefab is spawned before any download starts, so the download callbacks run
            // after it exists.
            LoadScene(Scenes.MainMenu);

            DownloadRoomDetails();
            DownloadSettingsDetails();
        }

        public void OnLoginSuccess()
        {
            DownloadSettingsDetails();
        }

        public void OnSocketValueChanged(string responseData)
        {
            // The event name is lowercased, matched by substring and checked in order, so a name
            // such as user_room_update takes only the balance branch; names containing none of the
            // words are ignored.
            string eventType = LitJson.JsonMapper.ToObject(responseData)["event"].ToString().ToLower();

            if (eventType.Contains("user") || eventType.Contains("distributor"))
            {
                // The callback reads neither the balance nor the success flag, so the menu and bet
                // handler are notified even when the fetch fails.
                PlayerDataManager.FetchUserBalance((balance, isSuccess) =>
                {
                    if (MainMenuController.instance != null)
                    {
                        MainMenuController.instance.CheckIfUserAccountBlock();
                        MainMenuController.instance.OnUserDataUpdatedFromAdmin();  
                    }

                    if (BetHandller.instance != null)
                        BetHandller.instance.OnUserBalanceUpdatedFromAdmin();


                });

            }

            else if (eventType.Contains("room"))
            {
                DownloadRoomDetails();
            }

            else if (eventType.Contains("settings"))
            {
                DownloadSettingsDetails();
            }
        }

        public void DownloadSettingsDetails()
        {
            StartCoroutine(WaitAndDownloadSettings());
        }

        public void DownloadRoomDetails()
        {
            StartCoroutine(WaitAndDownloadRoomDetails());
        }

        #region APP_CHECK
        /// <summary>
        /// Posts an empty JSON body to the settings endpoint and retries with no attempt limit: the
        /// first try waits 0 seconds, and later retries wait 0.1, 0.2 and so on, growing while the
        /// delay is below 1 second.
        /// </summary>
        private IEnumerator WaitAndDownloadSettings(float waitingTime = 0)
        {
            yield return new WaitForSeconds(waitingTime);

            // The increment comes after the wait, so the value passed to a retry is already the
            // next, longer delay.
            if (waitingTime < 1)
                waitingTime += 0.1f;

            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetSettings, "{}", responseData =>
            {
                if (responseData.IsResponseFound(out string response))
                {
                    var tempJsonData = LitJson.JsonMapper.ToObject(responseData.response);
                    // Only a success value whose text is exactly 1 counts; any other value, like a
                    // missing response, leads to a retry.
                    if (tempJsonData["success"].ToString() == "1")
                    {
                        settingsData = tempJsonData.ExtractData().ToJson().ParseIntoObject<SettingsData>();
                        if (MainMenuController.instance != null)
                            MainMenuController.instance.OnSettingsDownloaded();

                        string latestVersion="";
                        string apkLink="";

                        if(tempJsonData["data"].Keys.Contains("upiId") && tempJsonData["data"]["upiId"]!=null)
                        {
                            upiData = tempJsonData["data"]["upiId"].ToString();
                        }
                        else
                        {
                            upiData = "";
                        }
                        
                        latestVersion = tempJsonData["data"]["roulleteApkVersion"].ToString();
                        apkLink = tempJsonData["data"]["roulleteApk"].ToString();


                        // The update check comes first: an outdated build with the menu open shows
                        // the download screen and skips the maintenance check, but with no menu
                        // instance the maintenance check still runs.
                        if (!CommonUtility.IsAppUpToDate(latestVersion) && MainMenuController.instance!=null)
                        {

                            var updateAppParameters = new UpdateAppParameters(latestVersion, apkLink);
                            MainMenuController.instance.ToggleScreen(MainMenuScreens.AppDownload, true, false, updateAppParameters);

                        }
                        else if (tempJsonData["data"]["maintainance"].ToString() == "1")
                        {
                            if (MainMenuController.instance != null)
                            {
                                // Confirming the message starts the quit loop, so the app keeps
                                // trying to close.
                                MainMenuController.instance.ShowMessage(tempJsonData["data"]["maintainanceMsg"].ToString(), () =>
                                {
                                    CloseApplicationInLoop();
                                }, "Ok");
                            }

                            else if (InGameManager.instance != null)
                            {
                                // In game, the flags are written to InGameManager's own settings
                                // object, not to this class's settingsData.
                                InGameManager.instance.settingsData.isAppUnderMaintenance = true;
                                InGameManager.instance.settingsData.maintenanceModeDesc = tempJsonData["data"]["maintainanceMsg"].ToString();
                            }

                        }
                    }
                    else
                    {
                        StartCoroutine(WaitAndDownloadSettings(waitingTime));
                    }
                }
                else
                    StartCoroutine(WaitAndDownloadSettings(waitingTime));
            }));
           
            yield return new WaitForEndOfFrame();
        }
        public void CloseApplicationInLoop()
        {
            StartCoroutine(WaitAndCloseApplication());
        }

        /// <summary>
        /// Waits one frame, then calls Application.Quit every second for as long as the coroutine
        /// keeps running.
        /// </summary>
        private IEnumerator WaitAndCloseApplication()
        {
            yield return new WaitForEndOfFrame();

            while (true)
            {
                CloseApplication();

                yield return new WaitForSeconds(1);
            }

        }

        #endregion

        #region ROOM_DETAILS
        /// <summary>
        /// Uses the same retry scheme as the settings download: an empty JSON post, a delay that
        /// grows by 0.1 seconds while below 1, and no attempt limit.
        /// </summary>
        private IEnumerator WaitAndDownloadRoomDetails(float waitingTime = 0)
        {

            yield return new WaitForSeconds(waitingTime);

            if (waitingTime < 1)
                waitingTime += 0.1f;

            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetRoomDetails, "{}", responseData =>
            {
                if (responseData.IsResponseFound(out string response))
                {
                    var tempJsonData = LitJson.JsonMapper.ToObject(responseData.response);
                    if (tempJsonData.IsSuccess())
                    {
                        List<RoomData> roomsData = tempJsonData.ExtractData().ToJson().ParseIntoObject<List<RoomData>>();
                        SetRoomData(roomsData);
                    }

                    else if (tempJsonData.GetMessage().ToLower().Contains("no record found"))
                    {
                        SetRoomData(new List<RoomData>());
                    }
                    else
                    {
                        StartCoroutine(WaitAndDownloadRoomDetails(waitingTime));
                    }
                }

                else
                    StartCoroutine(WaitAndDownloadRoomDetails(waitingTime));

            }));
        
            yield return new WaitForEndOfFrame();
        }


        public void SetCurrentRoomData(RoomData m_roomData)
        {
            _currentRoomData = m_roomData;
        }

        public RoomData GetCurrentRoomData()
        {
            return _currentRoomData;
        }

        /// <summary>
        /// Stores the downloaded rooms and tells the active screen. subType is reset to gameType on
        /// every room, so an earlier subType change does not survive a refresh.
        /// </summary>
        private void SetRoomData(List<RoomData> m_roomData)
        {
            if(m_roomData != null)
            {
                for(int i = 0; i < m_roomData.Count; i++)
                {
                    m_roomData[i].subType = m_roomData[i].gameType;
                }
            }

            // A null list is stored as empty, so _roomData is not null after this.
            _roomData = m_roomData ?? new List<RoomData>();
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.OnRoomDetailsDownloaded(_roomData);
            }
            else if (InGameManager.instance != null)
            {
                // In game, the current room must be found by roulleteRoomId in the new list, and a
                // room missing from it stays inactive; IsRoomActive returns true for every room,
                // so presence alone decides this step.
                bool isActiveRoom = false;
                List<int> availableRoomIds = PlayerDataManager.GetPlayerData().availableRoomIds;
                // A -1 in the player's allowed list grants every game type and skips the per-type
                // check below.
                bool isGlobalControl = availableRoomIds.Contains(-1);

                for(int i = 0; i < _roomData.Count; i++)
                {
                    if (_roomData[i].roulleteRoomId == GetCurrentRoomData().roulleteRoomId)
                    {
                        isActiveRoom = _roomData[i].IsRoomActive();
                    }
                }

                // Example: allowed ids [2, 5] and a current gameType that casts to 3 fail this
                // check, so the player is sent to the main menu even though the room exists.
                if (isActiveRoom && !isGlobalControl && !availableRoomIds.Contains((int)GetCurrentRoomData().gameType))
                {
                    isActiveRoom = false;
                }

                if (!isActiveRoom)
                {
                    InGameUiManager.instance.ShowMessage("This room does not exist", () =>
                    {
                        InGameManager.instance.LoadMainMenu();
                    },"Ok");
                }
                   
            }
        }

        public List<RoomData> GetDownloadedRooms()
        {
            return _roomData;
        }
        #endregion
        /// <summary>
        /// The prefab is looked up by enum, the previous root is destroyed, the camera is set, and
        /// the new prefab is spawned at the origin. A scene with no entry only logs an error and
        /// leaves the old scene and _currentScene as they were.
        /// </summary>
        public void LoadScene(Scenes sceneName)
        {
            if(sceneName==Scenes.AmericanRoulette || sceneName == Scenes.FunTarget)
                SoundManager.instance.AvoidOnceAudio(); // Avoiding Once Audio

            // If several entries share a scene value, only the first one in the list is used.
            var sceneData = _scenePrefabList.Where(x => x.sceneName == sceneName).FirstOrDefault();
            if (sceneData != null)
            {
                if (_lastSpawnScene != null)
                {
                    Destroy(_lastSpawnScene);
                }

                AdjustCameraAccordingToScene(sceneName);
                _lastSpawnScene = Instantiate(sceneData.scenePrefab, Vector3.zero, Quaternion.identity);
                _currentScene = sceneName;
            }

            else
            {
                Debug.LogError("Null Reference exception found");
            }


        }

        /// <summary>
        /// Sets the camera to perspective for every scene; the argument is not read.
        /// </summary>
        private void AdjustCameraAccordingToScene(Scenes sceneName)
        {
            if (_cam != null)
            {
                _cam.orthographic = false;
            }
        }

        public Scenes GetCurrentScene()
        {
            return _currentScene;
        }

        /// <summary>
        /// True only while Spin2WinProTimer is the current scene.
        /// </summary>
        public bool IsRotateFirst()
        {
            return GetCurrentScene() == Scenes.Spin2WinProTimer;
        }

        public void CloseApplication()
        {
            Application.Quit();
        }


        /// <summary>
        /// Spawns a new timer at the origin on each call and returns its TimerScript, which is null
        /// if the prefab has none; nothing here keeps a reference to the spawned object.
        /// </summary>
        public TimerScript SpawnTimer()
        {
            return Instantiate(timerPrefab, Vector3.zero, Quaternion.identity).GetComponent<TimerScript>();
        }

    }

    /// <summary>
    /// Room record parsed from the room-details response and kept in GameManager's room list.
    /// </summary>
    [System.Serializable]
    public class RoomData
    {
        public int roulleteRoomId;
        public string roomTitle;
        public int bettingSeconds;
        public int resultSeconds;
        /// <summary>
        /// Sum of betting and result seconds, e.g. 30 + 10 gives 40.
        /// </summary>
        public int roomSecond { get => bettingSeconds + resultSeconds; }
        public int isTakeBet;
        public string status;
        public GameTypes gameType;
        /// <summary>
        /// Overwritten with gameType by GameManager.SetRoomData each time rooms are downloaded.
        /// </summary>
        public GameTypes subType;
        public bool isGreenTable;
        public int quiz_questionSeconds;
        public int quiz_totalNoOfQuestions;
        public double betLimit;
        public bool isManualMode;

        public bool IsRoomActive()
        {
            return true;
        }

        /// <summary>
        /// Manual mode overrides the flag; otherwise only an isTakeBet of exactly 1 counts, so 0 or
        /// 2 both give false.
        /// </summary>
        public bool IsTakeBetMode() 
        {
            if (isManualMode)
                return false;

            return isTakeBet == 1;
        }
    }

    /// <summary>
    /// Settings parsed from the settings response. GameManager also sets isAppUnderMaintenance and
    /// maintenanceModeDesc on InGameManager's copy.
    /// </summary>
    [System.Serializable]
    public class SettingsData
    {
        public bool isAppUnderMaintenance;
        public string maintenanceModeDesc;

        public string roulleteApk;
        public string roulleteExe;
        public string roulleteApkVersion;
        public string roulleteExeVersion;

        public int maintainance;
        public string maintainanceMsg;

        public float withdrawDeductPercent;
        public int withdrawCount;
        public int depositCount;

        public string upiId;

        public string mobile;
        public string email;

        public string depositWithdrawMsg;

        /// <summary>
        /// Sets only the two maintenance fields; all others keep their defaults.
        /// </summary>
        public SettingsData(bool m_isMaintenanceModeActive, string m_MaintenanceDesc)
        {
            isAppUnderMaintenance = m_isMaintenanceModeActive;
            maintenanceModeDesc = m_MaintenanceDesc;

        }

        public SettingsData() { }

    }
}
