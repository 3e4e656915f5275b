/*
 * Drives one timed betting table for the player: it takes table and player messages from the
 * socket, tracks the round state, and turns countdown ticks into betting locks, bet submission and
 * the result wheel spin. Start spawns a timer whose callback is OnCountDownFound.
 * OnTableMessageFound routes each message by state into the betting, stop-betting or result
 * branch, calling OnPlayerObjectFound and OnResultResponseFound on the way. The shared state is
 * the Flags object, the ResultData, the previous bet and the current room details. Every
 * assignment to either Flags property also re-evaluates whether BetHandller allows betting.
 * Leaving the table here goes through LoadMainMenu, which runs the leave request once before
 * loading the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames {
    public class InGameManager : MonoBehaviour {
        public SettingsData settingsData = new SettingsData();
        /// <summary>
        /// Its only use is as the last argument of the timer's UpdateCountDown in the betting
        /// branch of OnTableMessageFound.
        /// </summary>
        public const int EXTRA_TIME = 0;
        /// <summary>
        /// Singleton set in Awake; InGameUiManager reaches this manager through it.
        /// </summary>
        public static InGameManager instance;
        [SerializeField]
        private CountDownUiManager _countDownUiManagerScript;
        [SerializeField]
        private int betLockTime;
        /// <summary>
        /// Result of the current or last round: number and bonus come from the table message;
        /// lastGameId, balance and win amount come from the player object.
        /// </summary>
        private ResultData _resultData = new ResultData();
        /// <summary>
        /// Room details from the latest table message; in manual mode Start builds it locally with
        /// game id "1".
        /// </summary>
        private TableRoomDetails _tableRoomDetails;
        private TimerScript _timerObject;
        /// <summary>
        /// Last known server state string, compared against "stopbetting", "betting" and "result".
        /// It keeps the previous value when a message carries no gameState.
        /// </summary>
        private string _currentGameState = "";
        private string _betSubmissionGameId = "";
        [SerializeField]
        private Flags _flags = new Flags();
        private PreviousBetData _previousBetData = new PreviousBetData();
        /// <summary>
        /// Read once in Start. In take-bet mode, old bets are kept across lock windows and the
        /// submitted flag is not cleared when a new betting window opens.
        /// </summary>
        private bool IS_TAKE_BET_MODE;

        /// <summary>
        /// Most recent parsed table message; OnPlayerObjectFound reads its time block to decide
        /// whether the last bet may still be shown.
        /// </summary>
        private TableMessageData _currentTableMessage;
        [SerializeField]
        private Text _handIdText;

        void Awake() {
            instance = this;
        }

        // Use this for initialization
        void Start() {
            IS_TAKE_BET_MODE = GameManager.instance.GetCurrentRoomData().IsTakeBetMode();
            _timerObject = GameManager.instance.SpawnTimer();
            _timerObject.transform.parent = transform;
            _timerObject.SetCallBackMethod(OnCountDownFound);
            SocketController.instance.ConnectToTable();
            // In manual mode a local room record is built with game id "1" and the room's type and
            // id, and betting opens at once. The IsTimeAvailableToBet setter also tells
            // BetHandller to enable betting when no bet is marked submitted.
            if (GameManager.instance.GetCurrentRoomData().isManualMode) {
                _tableRoomDetails = new TableRoomDetails();
                _tableRoomDetails.gameId = "1";
                _tableRoomDetails.gameType = GameManager.instance.GetCurrentRoomData().gameType;
                _tableRoomDetails.roulleteRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId + "";
                GetFlags().IsTimeAvailableToBet = true;
            }
            SetHandIdText("");
        }

        public int GetBetLockTime() {
            return betLockTime;
        }

        public Flags GetFlags() {
            return _flags;
        }

        public PreviousBetData GetPreviousBet() {
            return _previousBetData;
        }

        public TableRoomDetails GetTableRoomDetails() {
            return _tableRoomDetails;
        }

        public ResultData GetResultData() {
            return _resultData;
        }

        /// <summary>
        /// Writes the label as two lines, prefix above the id; a scene without the label is
        /// skipped.
        /// </summary>
        public void SetHandIdText(string str) {
            if (_handIdText != null) {
                _handIdText.text = "HandId :\n" + str;
            }
        }

        /// <summary>
        /// Shows the loading screen, drops pending socket responses, asks to leave and waits for
        /// the leave callback before loading the main menu. isDisconectRoutineRunning stays true
        /// for the whole wait, so LoadMainMenu cannot start the sequence twice.
        /// </summary>
        IEnumerator WaitAndCloseConnection() {
            isDisconectRoutineRunning = true;
            InGameUiManager.instance.ToggleScreen(InGameScreens.Loading, true);
            bool isLeaveRoomRoutineEnded = false;
            if (SocketController.instance != null) {
                SocketController.instance.ClearAllPendingResponse();
                SocketController.instance.SendLeaveMatchRequest(delegate { isLeaveRoomRoutineEnded = true; });
            }
            yield return new WaitUntil(() => { return isLeaveRoomRoutineEnded; });
            isDisconectRoutineRunning = false;
            GameManager.instance.LoadScene(Scenes.MainMenu);
        }

        /// <summary>
        /// Runs on each timer tick, switching betting off once the remaining time reaches
        /// betLockTime and on while above it, and submitting unsent bets when the window closes.
        /// With betLockTime 5: at 6, betting is open. At 5, wasTimeAvailableToBet is true, so
        /// BetTimeOver is shown in FunTarget, the bet is submitted and the buttons refresh. At 4,
        /// the flag was already false, so the text is not repeated.
        /// </summary>
        public void OnCountDownFound(ProcessedTimeData m_processTimeData) {
            // The countdown display is held back only while a reward waits to be claimed for a
            // game other than the current one.
            if (!GetFlags().IsRewardAvailableToClaim || GetResultData().lastGameId == GetTableRoomDetails().gameId) {
                _countDownUiManagerScript.UpdateCountDown(m_processTimeData);
            }

            // Result-phase ticks only feed the display; the betting logic below serves the betting
            // countdown.
            if (m_processTimeData.isResultCountDown) { return; }
            // Captured before the overwrite below, because the lock-window branch needs the
            // previous tick's value to show BetTimeOver once.
            bool wasTimeAvailableToBet = _flags.IsTimeAvailableToBet;
            _flags.IsTimeAvailableToBet = m_processTimeData.remainingTime > betLockTime;

            // At exactly two seconds left, an unsent bet is also submitted in the background,
            // unless a reward is pending.
            if (GetFlags().IsRewardAvailableToClaim == false && !GetFlags().IsBetSubmited && m_processTimeData.remainingTime == 2) {
                BetHandller.instance.SubmitBetInBackground();
            }

            // Inside the lock window. BetTimeOver text is shown only once per window, on the first
            // tick after betting was open.
            if (m_processTimeData.remainingTime <= betLockTime) {

                if (wasTimeAvailableToBet) {
                    GetFlags().IsTimeAvailableToBet = false;
                    if (GameManager.instance.GetCurrentScene() == Scenes.FunTarget) {
                        BetHandller.instance.UpdateTableText(TableTextType.BetTimeOver);
                    }
                }

                // Any bet not yet submitted is sent inside the lock window, skipped while a reward
                // is pending.
                if (GetFlags().IsRewardAvailableToClaim == false && !GetFlags().IsBetSubmited) BetHandller.instance.SubmitBet(false, false);
                // Outside take-bet mode, old bets are reset on every tick inside the lock window.
                if (!IS_TAKE_BET_MODE)
                    BetHandller.instance.ResetOldBet();
                // Buttons refresh only on the tick where the remaining time equals betLockTime
                // exactly.
                if (m_processTimeData.remainingTime == betLockTime) {
                    BetHandller.instance.UpdateButtons();
                }
            } else {
                // Above the lock, betting is open; outside take-bet mode the submitted flag is
                // cleared so a new bet can be placed in this window. Each assignment re-runs
                // BetHandller.ToggleBetting through the Flags setters.
                GetFlags().IsTimeAvailableToBet = true;
                if (!IS_TAKE_BET_MODE) {
                    GetFlags().IsBetSubmited = false;
                }


            }

            // After entering or a successful reconnect, the first betting tick refreshes the
            // buttons once; the flag is then cleared.
            if (GetFlags().IsJustEnterOrResume) {
                BetHandller.instance.UpdateButtons();
            }

            GetFlags().IsJustEnterOrResume = false;
        }

        /// <summary>
        /// Handles a table message. Messages for another room are dropped by comparing room ids as
        /// strings. A success message updates room details and state, forwards any playerObj, then
        /// runs the stop-betting, betting or result branch.
        /// </summary>
        public void OnTableMessageFound(string resp) {
            JsonData responseData = JsonUtility.ParseIntoJsonObject(resp);
            var roomId = responseData["roulleteRoomId"].ToString();
            var currentRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId + "";
            if (roomId != currentRoomId) {
                return;
            }

            if (JsonUtility.IsSuccessValueGreaterThanOne(responseData)) {
                _currentTableMessage = JsonUtility.ParseIntoObject<TableMessageData>(JsonUtility.ExtractData(responseData).ToJson());

                if (_currentTableMessage != null) {
                    if (_currentTableMessage.roomDetails != null)
                        _tableRoomDetails = _currentTableMessage.roomDetails;
                    if (_currentTableMessage.gameState != null) {
                        _currentGameState = _currentTableMessage.gameState.state;
                    }
                }

                // playerObj is handled after room details and state are updated, because
                // OnPlayerObjectFound compares lastGameId with the new gameId and reads
                // _currentGameState and the current message's time.
                if (JsonUtility.ExtractData(responseData).Keys.Contains("playerObj")) {
                    OnPlayerObjectFound(JsonUtility.ExtractData(responseData)["playerObj"].ToJson());
                }

                if (_currentTableMessage != null) {
                    // Stop-betting clears the win display outside take-bet mode and resets old
                    // bets. It closes the info screen, hides the wheel overlay, refreshes history,
                    // stops win effects and locks betting.
                    if (_currentTableMessage.gameState != null && _currentTableMessage.gameState.state == "stopbetting") {
                        //Time to show winning animation and calculating result
                        if (!IS_TAKE_BET_MODE)
                            BetHandller.instance.GetBalanceUI().ShowWinAmount(0);
                        BetHandller.instance.ResetOldBet();
                        InGameUiManager.instance.ToggleScreen(InGameScreens.InfoScreen, false);
                        BetHandller.instance.UpdateTableText(TableTextType.BetTimeOver);
                        if (FunTargetTimerWheelController.instance != null) {
                            FunTargetTimerWheelController.instance.ToggleWheelOverlay(false);
                        }
                        HistoryUiManager.instance.FetchHistory(false);
                        InGameUiManager.instance.StopWinningAnimationRoutine();
                        BetHandller.instance.ToggleWinNumberHightLightEffect(false);

                        GetFlags().IsTimeAvailableToBet = false;
                        BetHandller.instance.UpdateButtons();
                    } else if (_currentTableMessage.time != null && _currentTableMessage.roomDetails != null && _currentGameState == "betting") {
                        //Time to place your bets
                        if (FunTargetTimerWheelController.instance != null) {
                            FunTargetTimerWheelController.instance.ToggleWheelOverlay(false);
                        }
                        HistoryUiManager.instance.FetchHistory(false);
                        InGameUiManager.instance.StopWinningAnimationRoutine();
                        // The timer is resynced from the message's time block; its ticks then
                        // drive OnCountDownFound.
                        _timerObject.UpdateCountDown(_currentTableMessage, false, EXTRA_TIME);
                        // Betting is enabled only while no reward is pending and the window is
                        // still open.
                        if (GetFlags().IsRewardAvailableToClaim == false && GetFlags().IsTimeAvailableToBet == true) {
                            BetHandller.instance.ToggleBetting(true);
                        }

                        // The warning needs more than five seconds beyond the lock: with
                        // betLockTime 5, a remaining time of 11 shows it and 10 does not.
                        if (_currentTableMessage.time.remainingTime > betLockTime + 5) {
                            // Show warning
                            InGameUiManager.instance.ShowWarningPopUP(TableTextType.PlaceYourBets);
                        }

                        BetHandller.instance.UpdateTableText(TableTextType.MinBet);
                        BetHandller.instance.UpdateButtons();
                    } else {
                        // The result number (empty when null) and bonus are stored and betting is
                        // locked. OnResultResponseFound then decides between spinning the wheel
                        // and only applying the balance.
                        if (_currentTableMessage.matchResult != null && _currentGameState == "result") {
                            HistoryUiManager.instance.FetchHistory(true);
                            BetHandller.instance.ToggleWinNumberHightLightEffect(false);
                            _resultData.number = _currentTableMessage.matchResult.number ?? "";
                            _resultData.bonus = _currentTableMessage.matchResult.bonusX;
                            GetFlags().IsTimeAvailableToBet = false;
                            BetHandller.instance.UpdateButtons();
                            OnResultResponseFound(_currentTableMessage.matchResult, _currentTableMessage.time);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spins the wheel only when the result arrives within two seconds of the result window
        /// starting: with totalTime 10, remainingTime 8 or more spins and 7 does not. Later
        /// arrivals skip the animation and apply the stored balance to the wallet and the balance
        /// UI.
        /// </summary>
        public void OnResultResponseFound(MatchResult matchResult, GameCountDown timerData) {
            // A missing time block becomes a zeroed GameCountDown; 0 >= 0 - 2 holds, so such a
            // result still spins the wheel.
            if (timerData == null) {
                timerData = new GameCountDown();
                Debug.LogError("Null Reference exception found timerData is null");

            }
            if (timerData.remainingTime >= timerData.totalTime - 2) {
                // A pending reward from a different game also blocks the spin and falls through to
                // the balance update.
                if (!GetFlags().IsRewardAvailableToClaim || GetResultData().lastGameId == _tableRoomDetails.gameId) {
                    _resultData.number = matchResult.number ?? "";
                    _resultData.bonus = matchResult.bonusX;
                    StartWheelRotation();
                    return;
                }
            }

            // userBalance here is the value stored by OnPlayerObjectFound.
            PlayerDataManager.GetPlayerData().totalWallet = _resultData.userBalance;
            BetHandller.instance.GetBalanceUI().UpdateAvailableBalance(_resultData.userBalance);

        }

        /// <summary>
        /// Plays the rotate sound and spins the wheel toward the stored result; a call while the
        /// wheel already turns is ignored. The completion callback wraps up the round: sounds,
        /// local history, chip cleanup, win highlight and text, and the maintenance or
        /// blocked-account exit.
        /// </summary>
        public void StartWheelRotation() {
            if (FunTargetTimerWheelController.instance.IsWheelAnimationRunning()) { return; }
            SoundManager.instance.PlaySound(SoundTypes.wheelRotate);
            FunTargetTimerWheelController.instance.RotateWheel(GetResultData(),
              (ResultData res) => {
                  // The result number is parsed as an integer here to pick the number sound.
                  SoundManager.instance.PlayNumberSound(int.Parse(GetResultData().number));
                  SoundManager.instance.StopSound(SoundTypes.wheelRotate);

                  // The history entry id joins the user id and hand id as strings.
                  HistoryUiManager.instance.AddLocalHistoryData(new LocalBetHistoryData(PlayerDataManager.GetPlayerData().userId + GetTableRoomDetails().handId,
                                                BetHandller.instance.GetBalanceUI().totalBet,
                                                _resultData.winningAmount,
                                                _resultData.number));

                  // In manual mode, a true Spin() submits another bet straight away; otherwise the
                  // flags reopen betting and the chips are cleared. IsBetSubmited is cleared
                  // before IsTimeAvailableToBet is set, so the second setter call enables betting.
                  if (GameManager.instance.GetCurrentRoomData().isManualMode) {
                      if (InGameUiManager.instance.GetManualModeUI().Spin() == true) {
                          BetHandller.instance.SubmitBet(true, false);
                      } else {
                          GetFlags().IsBetSubmited = false;
                          GetFlags().IsTimeAvailableToBet = true;
                          BetHandller.instance.DeleteChips();
                      }
                  } else {
                      BetHandller.instance.DeleteChips();
                  }



                  Scenes scene = GameManager.instance.GetCurrentScene();
                  BetHandller.instance.ToggleWinNumberHightLightEffect(true, GetResultData().number);

                  // On Spin2WinProTimer, the win sound and popup wait 2.2 seconds in a coroutine,
                  // and any earlier such coroutine is stopped first. Other scenes play the win
                  // sound at once.
                  if (GetResultData().winningAmount > 0) {
                      if (scene == Scenes.Spin2WinProTimer) {
                          StopWinSoundRoutine();
                          winningSoundPlayRoutine = WaitAndPlayWinningSound();
                          StartCoroutine(winningSoundPlayRoutine);
                      } else {
                          SoundManager.instance.PlaySound(SoundTypes.Win);
                      }
                      BetHandller.instance.UpdateTableText(TableTextType.Won);

                  } else {
                      GetFlags().IsBetSubmited = false; //Allow user to submit bet if he lost last game;
                      BetHandller.instance.UpdateTableText(TableTextType.MinBet);
                  }

                  BetHandller.instance.OnWheelAnimationEnded();

                  // Maintenance takes precedence over a blocked account; either one shows a
                  // message whose Ok closes the application.
                  if (settingsData.isAppUnderMaintenance) {
                      InGameUiManager.instance.ShowMessage(settingsData.maintenanceModeDesc, () => {
                          GameManager.instance.CloseApplicationInLoop();
                      }, "Ok");
                  } else if (PlayerDataManager.GetPlayerData().isAccountBlock) {
                      InGameUiManager.instance.ShowMessage(GameManager.ACCOUNT_BLOCK_TEXT, () => {
                          GameManager.instance.CloseApplicationInLoop();
                      }, "Ok");
                  }
              });
        }

        public string GetCurrentState() {
            return _currentGameState;
        }

        /// <summary>
        /// Applies the server's player object for this room: last game id, wallet, win amount,
        /// previous bet, and whether the last bet can be shown again. It reads _tableRoomDetails
        /// and _currentGameState, which OnTableMessageFound updates before calling it.
        /// </summary>
        public void OnPlayerObjectFound(string serverResponse) {
            JsonData responseData = JsonMapper.ToObject(serverResponse);
            var roomId = responseData["roulleteRoomId"].ToString();
            var currentRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId.ToString();
            if (roomId != currentRoomId) {
                return;
            }

            if (responseData.Keys.Contains("gameId") && responseData["gameId"] != null) {
                _resultData.lastGameId = responseData["gameId"].ToString();
            }

            // Starts from the stored wallet so the known balance stays when the message has no
            // wallet total. The balance UI is only updated when entering or resuming.
            _resultData.userBalance = PlayerDataManager.GetPlayerData().totalWallet; //New User Entry
            if (responseData["wallet"] != null && responseData["wallet"]["totalWallet"] != null) {
                _resultData.userBalance = double.Parse(responseData["wallet"]["totalWallet"].ToString());
                PlayerDataManager.GetPlayerData().totalWallet = _resultData.userBalance;
                if (GetFlags().IsJustEnterOrResume) {
                    BetHandller.instance.GetBalanceUI().UpdateAvailableBalance(_resultData.userBalance);
                }
            }


            // In take-bet mode, a positive win amount marks a reward as claimable and a zero one
            // clears that.
            if (responseData["winAmount"] != null) {
                _resultData.winningAmount = double.Parse(responseData["winAmount"].ToString()); //Previous Result
                if (IS_TAKE_BET_MODE)
                    GetFlags().IsRewardAvailableToClaim = _resultData.winningAmount > 0;
            }

            // Outside manual and take-bet mode, the win amount is dropped when lastGameId differs
            // from the current game.
            if (!GameManager.instance.GetCurrentRoomData().isManualMode && !IS_TAKE_BET_MODE && GetResultData().lastGameId != _tableRoomDetails.gameId) {
                _resultData.winningAmount = 0; // when other user counting remaining seconds
            }


            // Only the total is reset before parsing; the bet list is replaced when a bet block is
            // present.
            _previousBetData.totalBet = 0;
            if (responseData["bet"] != null) {
                _previousBetData.totalBet = double.Parse(responseData["bet"]["totalBet"].ToString());
                _previousBetData.previousBets = BetUtility.ParseServerGivenBetData(responseData["bet"]["betData"]);
            }
            // During the result state the last bet stays visible only in the window's first two
            // seconds: with totalTime 10, remaining 8 keeps it and 7 hides it.
            bool canShowLastBet = true;
            if (_currentGameState == "result" && _currentTableMessage != null) {
                if (_currentTableMessage.time != null)
                {
                    if (_currentTableMessage.time.remainingTime < _currentTableMessage.time.totalTime - 2)
                    {
                        canShowLastBet = false;
                    }
                }
            }
            // && binds tighter than ||: either a take-bet win is pending, or the last bet belongs
            // to the current game and canShowLastBet holds.
            if (IS_TAKE_BET_MODE && _resultData.winningAmount > 0
              || (canShowLastBet && GetResultData().lastGameId == _tableRoomDetails.gameId)) {
                // Marks the bet as submitted when the server holds a positive total, which also
                // updates betting through the Flags setter.
                GetFlags().IsBetSubmited = _previousBetData.totalBet > 0;

                if (_previousBetData.previousBets != null && _previousBetData.previousBets.Count > 0) {
                    // Outside take-bet mode, and while the state is not betting, -1 is passed
                    // instead of the balance.
                    double availableBalance = _resultData.userBalance;
                    if (!IS_TAKE_BET_MODE && _currentGameState != "betting") {
                        availableBalance = -1;
                    }
                    BetHandller.instance.ShowLastBet(_previousBetData.previousBets, _previousBetData.totalBet, availableBalance);
                }
            }
        }

        /// <summary>
        /// Handles the bet-submit reply; an empty reply is ignored. On success it shows the hand id
        /// and the submitted text and stores the new wallet. On failure it shows the error and
        /// returns to the main menu after Ok, unless the message contains "already" in any letter
        /// case.
        /// </summary>
        public void OnBetSubmitResponseFound(string serverResponse) {
            if (!string.IsNullOrEmpty(serverResponse)) {
                JsonData responseData = JsonMapper.ToObject(serverResponse);
                if (JsonUtility.IsSuccess(responseData)) {
                    SetHandIdText(responseData["data"]["playerObj"]["handId"].ToString());
                    BetHandller.instance.UpdateTableText(TableTextType.BetSubmited);
                    // Only the stored wallet changes here; this method does not update the balance
                    // UI.
                    PlayerDataManager.GetPlayerData().totalWallet = double.Parse(responseData["data"]["playerObj"]["wallet"]["totalWallet"].ToString()); //New User Entry
                } else {
                    if (!JsonUtility.GetMessage(responseData).ToLower().Contains("already")) {
                        InGameUiManager.instance.ShowMessage("Unable to submit bet : " + JsonUtility.GetMessage(responseData), () => {
                            LoadMainMenu();
                        }, "Ok");
                    }
                }
            }
        }

        /// <summary>
        /// The win amount is captured before it is zeroed and then passed on.
        /// </summary>
        public void OnTakeBetResponseFound(string socketResponse) {
            // On success the reward is cleared and the submitted flag lowered, each setter
            // re-evaluating betting. The wallet total from the reply goes to OnTakeBetSuccess with
            // the captured win. A failed reply changes nothing.
            JsonData apiResponse = JsonUtility.ParseIntoJsonObject(socketResponse);
            if (JsonUtility.IsSuccess(apiResponse)) {
                double winAmount = GetResultData().winningAmount;
                GetResultData().winningAmount = 0;
                GetFlags().IsBetSubmited = false;
                GetFlags().IsRewardAvailableToClaim = false;

                double availableBalance = double.Parse(JsonUtility.ExtractData(apiResponse)["playerObj"]["wallet"]["totalWallet"].ToString());


                BetHandller.instance.OnTakeBetSuccess(availableBalance, winAmount);
            }
        }

        /// <summary>
        /// Refreshes the balance on every reconnect attempt. Only a success sets
        /// IsJustEnterOrResume, so the next countdown tick refreshes the buttons and the next
        /// player object updates the balance UI.
        /// </summary>
        public void OnReconnected(bool isSuccess, string errorMessage, bool isReconnectedAtSartup) {
            PlayerDataManager.FetchUserBalance();
            if (isSuccess) {
                GetFlags().IsJustEnterOrResume = true;
            }
        }

        private void StopWinSoundRoutine() {
            if (winningSoundPlayRoutine != null)
                StopCoroutine(winningSoundPlayRoutine);
        }
        /// <summary>
        /// Waits 2.2 seconds, then plays the win sound and shows the win popup with the stored
        /// bonus and win amount.
        /// </summary>
        private IEnumerator WaitAndPlayWinningSound() {
            yield return new WaitForSeconds(2.2f);
            SoundManager.instance.PlaySound(SoundTypes.Win);
            InGameUiManager.instance.ShowWinningPopUpAnimation(_resultData.bonus, _resultData.winningAmount);
        }

        /// <summary>
        /// A reconnect cancels any pending delayed win sound.
        /// </summary>
        public void OnReconnectionProcedureStarted() {
            StopWinSoundRoutine();
        }

        /// <summary>
        /// ToggleAudio(false) is called on both pause and resume; on resume the wheel is stopped
        /// and the player is sent to the main menu.
        /// </summary>
        void OnApplicationPause(bool pause) {
            SoundManager.instance.ToggleAudio(false);
            if (pause == false) {
                if (FunTargetTimerWheelController.instance != null) {
                    FunTargetTimerWheelController.instance.StopWheelRotation();
                }

                LoadMainMenu();
            }
        }

        private bool isDisconectRoutineRunning;
        /// <summary>
        /// Starts the leave sequence unless it is already running, so repeated calls produce one
        /// leave request.
        /// </summary>
        public void LoadMainMenu() {
            if (isDisconectRoutineRunning == false) {
                StartCoroutine(WaitAndCloseConnection());
            }
        }

        private IEnumerator winningSoundPlayRoutine;
    }

    [Serializable]
    public class PreviousBetData {
        public List<BetHistory> previousBets;
        public double totalBet;

        public PreviousBetData(List<BetHistory> m_previousBets, double m_totalBet) {
            previousBets = m_previousBets;
            totalBet = m_totalBet;
        }

        public PreviousBetData() {

        }

        /// <summary>
        /// True only for a non-empty list with a positive total strictly below the balance: a total
        /// of 100 against a balance of 100 returns false.
        /// </summary>
        public bool CanUsePrevBet(double availableBalance) {
            return previousBets != null && previousBets.Count > 0 && totalBet > 0 && totalBet < availableBalance;
        }
    }

    /// <summary>
    /// Both properties call BetHandller.ToggleBetting on every set, enabling betting only while
    /// time is available and no bet is submitted. The plain fields IsRewardAvailableToClaim and
    /// IsJustEnterOrResume trigger nothing when assigned.
    /// </summary>
    [Serializable]
    public class Flags {
        [SerializeField]
        private bool _isBetSubmited;
        public bool IsBetSubmited {
            get {
                return _isBetSubmited;
            }
            set {
                _isBetSubmited = value;
                if (BetHandller.instance != null) {
                    BetHandller.instance.ToggleBetting(_isTimeAvailableToBet == true && _isBetSubmited == false);
                }
            }
        }

        public bool IsRewardAvailableToClaim;
        public bool IsJustEnterOrResume;

        [SerializeField]
        private bool _isTimeAvailableToBet;
        public bool IsTimeAvailableToBet {
            get {
                return _isTimeAvailableToBet;
            }
            set {
                _isTimeAvailableToBet = value;
                if (BetHandller.instance != null) {
                    BetHandller.instance.ToggleBetting(_isTimeAvailableToBet == true && IsBetSubmited == false);
                }
            }
        }
    }

    [Serializable]
    public class TableMessageData {
        public GameState gameState;
        public GameCountDown time;
        public TableRoomDetails roomDetails;
        public PlayerObjectData playerObj;
        public MatchResult matchResult;
        /// <summary>
        /// Write-only: an assigned list is passed straight to HistoryUiManager when it exists, and
        /// nothing is stored on this object.
        /// </summary>
        public List<TableHistoryData> matchHistory {
            set {
                if (HistoryUiManager.instance != null) {
                    HistoryUiManager.instance.SetServerGivenHistoryList(value);
                }
            }
        }

    }

    [Serializable]
    public class GameState {
        public string state;
    }

    [Serializable]
    public class TableRoomDetails {
        public string roulleteRoomId;
        public string roomTitle;
        public GameTypes gameType;
        public int bettingSeconds;
        public int resultSeconds;
        public string gameId;
        public string handId;
    }

    [Serializable]
    public class TableHistoryData {
        public int number;
        public int bonusX;
    }

    [Serializable]
    public class GameCountDown {
        public int remainingTime;
        public int totalTime;
        public double timeWhenDataStore;

        /// <summary>
        /// Write-only: assigning any value, even null, only records the current
        /// realtimeSinceStartupAsDouble into timeWhenDataStore; the timestamp itself is discarded.
        /// </summary>
        public long? currentTimestamp {
            set {
                timeWhenDataStore = Time.realtimeSinceStartupAsDouble;
            }
        }
    }

    [Serializable]
    public class PlayerObjectData {
        public Wallet wallet;
    }
    [Serializable]
    public class Wallet {
        public double mainWallet;
        public double winWallet;
        public double totalWallet;
    }
}
