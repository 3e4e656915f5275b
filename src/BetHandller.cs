/*
 * Drives the betting table for several casino scenes. It builds the per-scene list of BetData
 * places and turns clicks, long presses, held digit keys and UI buttons into chip placements,
 * keeping the balance UI, the undo list and the button set in step with each change. Placement
 * paths pass through CanBet, then ResetOldBet, then PlaceBet, and finish with UpdateButtons, so
 * the first click of a new round clears leftover chips instead of adding to them. SubmitBet turns
 * all BetData totals into a payload through BetUtility, sends it on the socket and sets the
 * submitted flag, which blocks further betting. Round results come back through
 * OnWheelAnimationEnded, OnTakeBetSuccess and ShowLastBet, which settle balances and decide
 * whether old chips stay on the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class BetHandller : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recently awakened handler, so only one handler should exist per
        /// scene.
        /// </summary>
        public static BetHandller instance;

        /// <summary>
        /// Scene references for the table. betParentTransform goes to the BetUtility table
        /// builders, betClickDetector gets the click callbacks in roulette scenes, and chipsPrefab
        /// is cloned under chipsSpawnParent the first time a place gets a bet.
        /// </summary>
        [Serializable]
        public class BettingPlaceData
        {
            public Transform betParentTransform;
            public BetClickDetector betClickDetector;
            public Transform chipsSpawnParent;
            public GameObject chipsPrefab;
        }
        /// <summary>
        /// OnClickOnPlaceBet refuses any bet whose number contains an underscore when the selected
        /// chip is below this amount.
        /// </summary>
        private const int MIN_BET_ON_OUTER = 10;

        #region private fields start
        /// <summary>
        /// Per-place caps, compared against a place's existing total plus the new chip. Start
        /// raises them for FunTarget and Spin2WinProTimer, so they are not constants.
        /// </summary>
        private double MAX_BET_ON_SINGLE_NUMBER = 2000;
        private double MAX_BET_ON_OUTER_NUMBER = 5000;

        [SerializeField]    private BalaneUi _balanceUI = null;
        [SerializeField]    private ButtonsUI _buttonsUI = null;
        /// <summary>
        /// Stack of (place, amount) pairs, one per PlaceBet call. Undo pops the newest pair,
        /// RemoveBet drops all pairs for a place, and DeleteChips empties the stack.
        /// </summary>
        [SerializeField]    private List<UndoData> _undoData = new List<UndoData>();
        [SerializeField]    private List<BetData> _betData = null;
        [SerializeField]    private BettingPlaceData _bettingPlaceData = null;
        [SerializeField]    private AmountChipsData _amountChipsData = null;
        [SerializeField]    private List<ChipsSpriteData> _chipsSpriteData = null;
        [SerializeField]    private Text tableText = null;
        [SerializeField]    private PositionChangeData _positionChangeData;
        [SerializeField]     private GameObject token;
        [SerializeField]     private GameObject winningScreenPanel;

        /// <summary>
        /// Game id of the round the player last bet in. UpdateButtons offers the previous-bet
        /// button only when the current round id differs from it.
        /// </summary>
        private string _lastBetGameId="";
        /// <summary>
        /// Bet number of the most recent placement made outside a previous-bet replay. The
        /// ClearLastBet button uses it and then blanks it.
        /// </summary>
        private string _lastBetNumber="";
        /// <summary>
        /// SubmitBet compares the new payload with this value and does not send a payload equal to
        /// it.
        /// </summary>
        private string _lastBet = "";
        /// <summary>
        /// Master switch read by CanBet, by keyboard input and by the held-key loop; only
        /// ToggleBetting changes it.
        /// </summary>
        private bool _isBettingAvailable = false;
        private Scenes _currentScene;
        /// <summary>
        /// Set once a round's result has been shown. The next placement attempt then clears the old
        /// chips through ResetOldBet instead of adding to them.
        /// </summary>
        private bool _isNeedToDeleteOldBets = false;

        private bool _canUseKeyBoardForBetting = false;
        /// <summary>
        /// True while a held digit key is repeating bets. It guards ToggleLoopBetting so only one
        /// repeat coroutine runs; _loopBetRoutine keeps the handle used to stop it.
        /// </summary>
        private bool _isLoopRunning = false;
        private IEnumerator _loopBetRoutine = null;
        /// <summary>
        /// Last state applied by ToggleWinNumberHightLightEffect, which lets a repeated call with
        /// the same state return early.
        /// </summary>
        private bool _winningNumberHighLightStatus = false;
        #endregion  //private fields end

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Start reads the scene from GameManager, so GameManager must be ready before it runs. The
        /// table is built first because every later step and all click handlers work on _betData.
        /// </summary>
        private void Start()
        {
            _canUseKeyBoardForBetting = CanUseKeyboardInputs();
            _currentScene = GameManager.instance.GetCurrentScene();
            // Clears the shared static chip prefix on BetData before any table is built, in every
            // scene.
            BetData.CHIPS_PREFIX = "";
            // The four roulette-style scenes share one table builder and route input through the
            // single betClickDetector. The other scenes hand the callbacks to their builder
            // directly.
            if (_currentScene == Scenes.AmericanRoulette || _currentScene == Scenes.RouletteTimer||_currentScene == Scenes.FunCasino|| _currentScene == Scenes.GoldenJackpot)
            {
                _betData = BetUtility.InitialiszeRouletteTable(_bettingPlaceData.betParentTransform);
                _bettingPlaceData.betClickDetector.Init(OnClickOnPlaceBet, OnLongPressOrRightClick);
            }
            else if (_currentScene == Scenes.FunTarget)
            {
                // FunTarget uses 5000 for both the single and outer caps, Spin2WinProTimer uses
                // 5000 and 10000, and every other scene keeps 2000 and 5000.
                MAX_BET_ON_SINGLE_NUMBER = MAX_BET_ON_OUTER_NUMBER = 5000;
                _betData = BetUtility.InitializeFunTargetTable(_bettingPlaceData.betParentTransform, OnClickOnPlaceBet, OnLongPressOrRightClick);
            }
            else if (_currentScene == Scenes.Spin2WinProTimer)
            {
                MAX_BET_ON_SINGLE_NUMBER = 5000;
                MAX_BET_ON_OUTER_NUMBER = 10000;
                _betData = BetUtility.InitializeSpin2WinProTimer(_bettingPlaceData.betParentTransform, OnClickOnPlaceBet, OnLongPressOrRightClick);
            }
            else
            {
                _betData = BetUtility.InitializeFunTargetTimerTable(_bettingPlaceData.betParentTransform, OnClickOnPlaceBet, OnLongPressOrRightClick);
            }
            _balanceUI.Init();
            _buttonsUI.Init(HandleClickByEnum, HandleClickByString);
            _amountChipsData.Init();
            // Opening the table here also enables the click detector.
            ToggleBetting(true);
            UpdateTableText(TableTextType.MinBet);
            GetPosChangeData().Init();
            if(winningScreenPanel != null)
            {
                winningScreenPanel.SetActive(false);
            }
        }
        /// <summary>
        /// Recomputes spendable money as the wallet minus the chips already on the table. For
        /// example, a wallet of 1000 with 300 staked shows 700 available.
        /// </summary>
        public void OnUserBalanceUpdatedFromAdmin()
        {
            GetBalanceUI().availableBalance = PlayerDataManager.GetPlayerData().totalWallet - GetBalanceUI().totalBet;
            GetBalanceUI().UpdateAllText();
        }

        public PositionChangeData GetPosChangeData()
        {
            return this._positionChangeData;
        }

        //Keyboard betting is not available on iPhone and in American Roulette
        private bool CanUseKeyboardInputs()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return false;
            }
            if (GameManager.instance.GetCurrentScene() == Scenes.AmericanRoulette)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closing betting also stops any held-key repeat loop, so a player still holding a digit
        /// when betting closes stops placing chips.
        /// </summary>
        public void ToggleBetting(bool isOn)
        {
            _isBettingAvailable = isOn;
            if (_bettingPlaceData.betClickDetector != null)
            {
                _bettingPlaceData.betClickDetector.ToggleBetting(isOn);
            }
            if (!isOn)
            {
                ToggleLoopBetting(false);
            }
        }

        public void Update()
        {
            CheckKeyboardInput();
        }

        #region private methods start
        /// <summary>
        /// Runs every frame. A digit pressed this frame starts a repeat loop for that number, with
        /// 0 mapping to "10", and Enter submits as the submit button does. Releasing all keys stops
        /// the loop. ToggleLoopBetting ignores a start while a loop runs, so pressing a second
        /// digit while still holding the first keeps betting on the first.
        /// </summary>
        private void CheckKeyboardInput()
        {
            if (!_isBettingAvailable || !_canUseKeyBoardForBetting)
            {
                return;
            }
            // Input.anyKey stays true while any key or mouse button is held, so the loop runs
            // until every key is released, not just the digit.
            if (Input.anyKey)
            {
                if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1))
                {
                    ToggleLoopBetting(true, "1");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.Alpha2))
                {
                    ToggleLoopBetting(true, "2");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad3) || Input.GetKeyDown(KeyCode.Alpha3))
                {
                    ToggleLoopBetting(true, "3");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.Alpha4))
                {
                    ToggleLoopBetting(true, "4");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Alpha5))
                {
                    ToggleLoopBetting(true, "5");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad6) || Input.GetKeyDown(KeyCode.Alpha6))
                {
                    ToggleLoopBetting(true, "6");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad7) || Input.GetKeyDown(KeyCode.Alpha7))
                {
                    ToggleLoopBetting(true, "7");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad8) || Input.GetKeyDown(KeyCode.Alpha8))
                {
                    ToggleLoopBetting(true, "8");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad9) || Input.GetKeyDown(KeyCode.Alpha9))
                {
                    ToggleLoopBetting(true, "9");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Alpha0))
                {
                    ToggleLoopBetting(true, "10");
                }
                else if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    SubmitBet(false,true);
                }
            }
            else
            {
                ToggleLoopBetting(false);
            }
        }

        /// <summary>
        /// Starts a repeat loop only when none is running and stops it only when one is. The flag
        /// is then set to the requested state in every case.
        /// </summary>
        private void ToggleLoopBetting(bool isShow, string num="")
        {
            if (isShow && (!_isLoopRunning))
            {
                _loopBetRoutine = WaitAndMakeBetsInLoop(num);
                StartCoroutine(_loopBetRoutine);
            }
            else if ((!isShow) && _isLoopRunning)
            {
                if(_loopBetRoutine != null)
                {
                    StopCoroutine(_loopBetRoutine);
                }
            }

            _isLoopRunning = isShow;
        }

        /// <summary>
        /// Places one bet at once, waits 0.5 s, then repeats every 0.1 s while betting is open, so
        /// holding a key for one second gives the first bet plus about five more. Each call still
        /// passes through OnClickOnPlaceBet's checks, so a limit or low balance refuses chips
        /// without ending the loop.
        /// </summary>
        private IEnumerator WaitAndMakeBetsInLoop(string num)
        {
            OnClickOnPlaceBet(num);
            yield return new WaitForSeconds(0.5f);
            while (true)
            {
                if (_isBettingAvailable)
                {
                    OnClickOnPlaceBet(num);
                }
                else
                {
                    // Ends the loop from inside when betting closes. ToggleLoopBetting clears the
                    // flag so the next key press can start a new loop.
                    ToggleLoopBetting(false);
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        public BalaneUi GetBalanceUI()
        {
            return _balanceUI;
        }
        #endregion //private methods end

        #region public methods start

        /// <summary>
        /// Called once the wheel stops. A win shows the amount and the take-bet button and leaves
        /// the chips in place; a loss outside manual mode deletes the chips and reopens betting.
        /// The result's balance is applied either way, and old bets are marked so the next
        /// placement clears them.
        /// </summary>
        public void OnWheelAnimationEnded()
        {
            if (InGameManager.instance.GetResultData().winningAmount > 0)
            {
                _balanceUI.ShowWinAmount(InGameManager.instance.GetResultData().winningAmount);
                _buttonsUI.ShowTakeBetButton();
            }
            else
            {
                if (!GameManager.instance.GetCurrentRoomData().isManualMode)       //Delete chips if it is not manual mode
                {
                    if (GameManager.instance.GetCurrentRoomData().IsTakeBetMode())     //incase of takebet has been opened
                    {
                        // In take-bet mode the staked total is zeroed here, because the later
                        // zeroing of totalBet is skipped in that mode.
                        _balanceUI.UpdateTotalBet(0);
                    }
                    DeleteChips();
                    ToggleBetting(true);
                }
            }

            _balanceUI.availableBalance = InGameManager.instance.GetResultData().userBalance;      //If user loss then always update the balance
            _balanceUI.UpdateAllText();

            // Manual and take-bet rooms keep totalBet so the staked amount stays visible while a
            // win waits to be collected.
            if (!GameManager.instance.GetCurrentRoomData().isManualMode && !GameManager.instance.GetCurrentRoomData().IsTakeBetMode())       //If wining screen is opened then do not set totalbet = 0
            {
                _balanceUI.totalBet = 0;
            }
            _isNeedToDeleteOldBets = true;

            StartCoroutine(ShowGoldenJackpotWinningPanel());

        }
        /// <summary>
        /// Shows the result panel for three seconds, only in the GoldenJackpot scene and only when
        /// a panel is assigned. Its texts come from an EvenOddNumbers built from the result number
        /// and bonus, and each field is found by child name, so renaming those children breaks the
        /// panel.
        /// </summary>
        private IEnumerator ShowGoldenJackpotWinningPanel()
        {
            if (winningScreenPanel != null && _currentScene == Scenes.GoldenJackpot)
            {
                winningScreenPanel.SetActive(true);
                EvenOddNumbers evenOddNumbers = new EvenOddNumbers(new HistoryData(InGameManager.instance.GetResultData().number, InGameManager.instance.GetResultData().bonus.ToString()), _currentScene);
                Transform tr = winningScreenPanel.transform;
                tr.Find("NumberText").GetComponent<Text>().text = evenOddNumbers.number;
                tr.Find("OddEventText").GetComponent<Text>().text = evenOddNumbers.evenOdd;
                tr.Find("Result").GetComponent<Text>().text = evenOddNumbers.placement1;
                tr.Find("Result (1)").GetComponent<Text>().text = evenOddNumbers.placement2;
                tr.Find("Col").GetComponent<Text>().text = evenOddNumbers.colNumber;
                tr.Find("ColorImg").GetComponent<Image>().color = evenOddNumbers.colorCode;

                HistoryUiManager.instance?.SetHistoryScrollRectNormalizedPosition();
                yield return new WaitForSeconds(3f);
                winningScreenPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Recomputes the button set from the round flags. A claimable win from a game other than
        /// the current one shows take-bet. Otherwise, while betting time is open and nothing is
        /// submitted, it shows previous-bet when usable, the submit buttons when chips are staked,
        /// or nothing. Placement buttons are enabled only in that open-betting case.
        /// </summary>
        public void UpdateButtons()
        {
            var flags = InGameManager.instance.GetFlags();
            var resultData = InGameManager.instance.GetResultData();
            _buttonsUI.ToggleBetPlaceButtons(false);
            if (flags.IsRewardAvailableToClaim && resultData.winningAmount > 0)
            {
                if (InGameManager.instance.GetResultData().lastGameId != InGameManager.instance.GetTableRoomDetails().gameId)
                {
                    _balanceUI.ShowWinAmount(resultData.winningAmount);
                    _buttonsUI.ShowTakeBetButton();
                }
            }
            else 
            {
                if (flags.IsTimeAvailableToBet && (!flags.IsBetSubmited))
                {
                    // Previous-bet takes priority over submit, but only until the player bets in
                    // this round, since PlaceBet records the current game id.
                    if (InGameManager.instance.GetTableRoomDetails().gameId != _lastBetGameId && InGameManager.instance.GetPreviousBet().CanUsePrevBet(GetBalanceUI().availableBalance))
                    {
                        _buttonsUI.ShowPrevBetButton();
                    }
                    else if (_balanceUI.totalBet > 0)
                    {
                        _buttonsUI.ShowBetSubmitButtons();
                    }
                    else
                    {
                        _buttonsUI.HideAll();
                    }
                    _buttonsUI.ToggleBetPlaceButtons(true);
                }
                else
                {
                    _buttonsUI.HideAll();
                }
            }
        }
        #endregion //public methods end

        #region betting related methods start
        /// <summary>
        /// Entry point for one click on a place. Checks run in this order: the CanBet gate, the
        /// chip against the balance, the outer minimum, then ResetOldBet, which uses up the click
        /// when it cleared last round's chips. Type "50" and "51" entries spread the chip over
        /// their component numbers; any other entry takes the chip directly after a cap check.
        /// </summary>
        public void OnClickOnPlaceBet(string m_betNumber)
        {
            if (!CanBet())
            {
                return;
            }

            ToggleWinNumberHightLightEffect(false);

            // Only one chip's worth is checked here; split and street bets check the multiplied
            // amount again below.
            if (_amountChipsData.selectedAmount > _balanceUI.availableBalance)
            {
                Debug.LogError("You don't have enough chips to bet");
                InGameUiManager.instance.ShowStripMessage("You don't have enough chips to bet");
                return;
            }
            // For example, a chip of 5 on "3_6" is refused with a strip message because it is
            // below 10.
            if(m_betNumber.Contains("_") && _amountChipsData.selectedAmount < MIN_BET_ON_OUTER)
            {
                InGameUiManager.instance.ShowStripMessage("Outer min bet limit is "+ MIN_BET_ON_OUTER);
                Debug.LogError("Outer min bet limit is "+ MIN_BET_ON_OUTER);
                return;
            }
            BetData betData = _betData.Where(x => x.betNumber == m_betNumber).FirstOrDefault();

            if (ResetOldBet())
            {
                return;
            }
            // Split entries hold numbers joined by underscores. "3_6" with a chip of 100 needs 200
            // available and places 100 on each of "3" and "6". The cap is checked against the
            // split entry's own total, not the component numbers.
            if (betData != null && betData.betTypeIndex == "50")        //Split betting
            {
                if ((betData.totalBetAmt + _amountChipsData.selectedAmount) > MAX_BET_ON_SINGLE_NUMBER)
                {
                    InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    return;
                }
                string[] m_numbers = betData.betNumber.Split('_');
                if (GetBalanceUI().availableBalance >= (_amountChipsData.selectedAmount * m_numbers.Length))
                {
                    for (int i = 0; i < m_numbers.Length; i++)
                    {
                        var number = m_numbers[i];
                        BetData singleBetData = _betData.Where(x => x.betNumber == number).FirstOrDefault();

                        PlaceBet(singleBetData, _amountChipsData.selectedAmount);
                        _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                    }
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    UpdateButtons();
                    if (_currentScene == Scenes.AmericanRoulette)
                    {
                        UpdateTableText(TableTextType.MinBet);
                    }
                }
                else
                {
                    Debug.LogError("AvailableBalance balance is less : " + GetBalanceUI().availableBalance);
                }

            }
            else if (betData != null && betData.betTypeIndex == "51")    //Street Betting
            {
                if ((betData.totalBetAmt + _amountChipsData.selectedAmount) > MAX_BET_ON_SINGLE_NUMBER)
                {
                    InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    return;
                }
                // Street entries join their numbers with the letter s, so an entry "1s2s3" costs
                // three chips and places one on each of 1, 2 and 3.
                string[] m_numbers = betData.betNumber.Split('s');
                if (GetBalanceUI().availableBalance >= (_amountChipsData.selectedAmount * m_numbers.Length))
                {
                    for (int i = 0; i < m_numbers.Length; i++)
                    {
                        var number = m_numbers[i];
                        BetData singleBetData = _betData.Where(x => x.betNumber == number).FirstOrDefault();

                        PlaceBet(singleBetData, _amountChipsData.selectedAmount);
                        _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                    }
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    UpdateButtons();
                    if (_currentScene == Scenes.AmericanRoulette)
                    {
                        UpdateTableText(TableTextType.MinBet);
                    }
                }
                else
                {
                    Debug.LogError("Available Balance is:" + GetBalanceUI().availableBalance + " Need more than:" + (_amountChipsData.selectedAmount * m_numbers.Length));
                }
            }
            else if (betData != null)
            {
                // These type codes count as single numbers and use the single cap; every other
                // code falls to the outer cap.
                if (betData.betTypeIndex == "0" || betData.betTypeIndex == "4" || betData.betTypeIndex == "10" || betData.betTypeIndex == "11" || betData.betTypeIndex == "12" || betData.betTypeIndex == "31" || betData.betTypeIndex == "32" || betData.betTypeIndex == "33")     //if single number
                {
                    // In Spin2WinProTimer, a single-type entry whose number is longer than two
                    // characters uses the outer cap instead. With 9000 already on it, a 2000 chip
                    // is refused because 11000 exceeds 10000.
                    if(_currentScene == Scenes.Spin2WinProTimer && betData.betNumber.Length > 2)       //Outer number of spin2winprotimer
                    {
                        if ((betData.totalBetAmt + _amountChipsData.selectedAmount) > MAX_BET_ON_OUTER_NUMBER)
                        {
                            InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                            Debug.LogError("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                            return;
                        }
                    }else if ((betData.totalBetAmt + _amountChipsData.selectedAmount) > MAX_BET_ON_SINGLE_NUMBER)
                    {
                        InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                        Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                        return;
                    }

                }else   //if outer number
                {
                    if ((betData.totalBetAmt + _amountChipsData.selectedAmount) > MAX_BET_ON_OUTER_NUMBER)
                    {
                        InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                        Debug.LogError("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                        return;
                    }
                }

                PlaceBet(betData, _amountChipsData.selectedAmount);
                _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                SoundManager.instance.PlaySound(SoundTypes.Chips);
                UpdateButtons();
                if (_currentScene == Scenes.AmericanRoulette)
                {
                    UpdateTableText(TableTextType.MinBet);
                }
            }
        }

        /// <summary>
        /// Books one amount on one place. The chip object is created only on the place's first bet,
        /// an undo pair is pushed, the place's OnClickOnPlaceBet receives the amount, and the round
        /// id is recorded. A null place is ignored. The balance is not touched here; callers charge
        /// the balance UI themselves.
        /// </summary>
        private void PlaceBet(BetData betData, double amt, bool isAssigningPrevBet = false)
        {
            if (betData != null)
            {
                if (betData.chips == null)
                {
                    Transform spawnParent = _bettingPlaceData.chipsSpawnParent;
                    if(_currentScene == Scenes.Spin2WinProTimer)
                    {
                        // Spin2WinProTimer parents the chip to the number object itself rather
                        // than to the shared spawn parent.
                        spawnParent = betData.numberObj.transform;
                    }
                    betData.chips = Instantiate(_bettingPlaceData.chipsPrefab, spawnParent);
                    
                    betData.chips.transform.position = betData.GetChipsSpawnPos();
                    betData.chipsText = betData.chips.transform.Find("Text").GetComponent<Text>();
                }
                _undoData.Add(new UndoData(betData, amt));
                betData.OnClickOnPlaceBet(amt);
                _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
                if (!isAssigningPrevBet)
                {
                    _lastBetNumber = betData.betNumber;
                }
                // Any placement cancels the pending clear of last round's chips, so later clicks
                // add to the table.
                _isNeedToDeleteOldBets = false;
                OnBetPlaceOnNumber(betData);
            }
        }

        /// <summary>
        /// In Spin2WinProTimer, picks the chip sprite by scanning the tiers from the end and taking
        /// the first one whose amount the place's total reaches. With tiers 10, 100 and 500, a
        /// total of 250 fails 500 and takes the 100 sprite. A total below every tier gets the first
        /// sprite.
        /// </summary>
        public void OnBetPlaceOnNumber(BetData betData)
        {
            if (_currentScene == Scenes.Spin2WinProTimer&& _chipsSpriteData.Count>0)       //Single number color change only for this game when user place the bet on the number
            {
                for (int i = _chipsSpriteData.Count-1;i>=0;i--)
                {
                    if (betData.totalBetAmt >= _chipsSpriteData[i].amt)
                    {
                        betData.UpdateChipsImage(_chipsSpriteData[i].spirte);
                        return;
                    }
                }
                //if not match then take the first image
                betData.UpdateChipsImage(_chipsSpriteData[0].spirte);
            }
        }

        /// <summary>
        /// A long press or right click removes the whole stack on a place, not one chip.
        /// </summary>
        public void OnLongPressOrRightClick(string m_betNumber)
        {
            RemoveBet(m_betNumber);
        }

        /// <summary>
        /// The balance UI's OnRemoveBet gets the place before the place's own RemoveBet runs. All
        /// undo pairs for that place are then dropped, so Undo never points at a cleared place.
        /// </summary>
        public void RemoveBet(string m_betNumber)
        {
            if (!CanBet())
            {
                return;
            }
            BetData betData = _betData.Where(x => x.betNumber == m_betNumber).FirstOrDefault();
            if (betData != null)
            {
                _balanceUI.OnRemoveBet(betData);
                betData.RemoveBet();
                _undoData.RemoveAll(x => x.betData == betData);
                UpdateButtons();
            }
        }

        /// <summary>
        /// Shared gate for every betting action. It refuses multi-touch input, blocked accounts
        /// (whose message callback calls CloseApplicationInLoop), bet-locked players, closed
        /// betting, an overlapping screen, an already submitted bet and an expired timer. The
        /// account and bet-lock messages appear on each refused attempt.
        /// </summary>
        private bool CanBet()
        {
            if (Input.touchCount > 1)
            {
                return false;
            }
            if (PlayerDataManager.GetPlayerData().isAccountBlock)
            {
                InGameUiManager.instance.ShowMessage(GameManager.ACCOUNT_BLOCK_TEXT, () =>
                {
                    GameManager.instance.CloseApplicationInLoop();
                });
                return false;
            }
            else if (PlayerDataManager.GetPlayerData().isBetLock)
            {
                InGameUiManager.instance.ShowMessage(GameManager.BETTING_BLOCK_TEXT);
                return false;
            }

            var flags = InGameManager.instance.GetFlags();
            if ((!_isBettingAvailable) || InGameUiManager.instance.IsScreenOverlapping() || flags.IsBetSubmited || !flags.IsTimeAvailableToBet)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// String events from the buttons UI; any name other than odd, even or undo is only logged.
        /// </summary>
        public void HandleClickByString(string eventName)
        {
            if (eventName == "odd")
            {
                PlaceBetOnOddEvenNumber(true);
            }
            else if (eventName == "even")
            {
                PlaceBetOnOddEvenNumber(false);
            }
            else if(eventName == "undo")
            {
                Undo();
            }
            else
            {
                Debug.LogError("Unhandled event name found - "+eventName);
            }
        }

        /// <summary>
        /// Reverses the newest undo pair: that amount goes back to the place's Undo, and undoing a
        /// 50 chip lowers totalBet by 50 and raises the available balance by 50. An empty stack, or
        /// a failed CanBet, does nothing.
        /// </summary>
        public void Undo()  //Call from unity button.
        {
            if (CanBet())
            {
                if(_undoData.Count > 0)
                {
                    var lastUndo = _undoData[_undoData.Count - 1];
                    if(lastUndo.betData != null)
                    {
                        lastUndo.betData.Undo(lastUndo.amt);
                    }
                    GetBalanceUI().totalBet -= lastUndo.amt;
                    GetBalanceUI().availableBalance += lastUndo.amt;
                    GetBalanceUI().UpdateAllText();
                    _undoData.RemoveAt(_undoData.Count - 1);
                }
            }
        }

        /// <summary>
        /// Enum events from the buttons UI. Sounds play before the action, whether or not the
        /// action is then allowed.
        /// </summary>
        public void HandleClickByEnum(ButtonEvent buttonEvent) //Call from unity button
        {
            switch (buttonEvent)
            {
                case ButtonEvent.SubmitBet:
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    SubmitBet(false, true);
                    break;
                case ButtonEvent.DoubleUp:
                    DoubleUp();
                    break;
                case ButtonEvent.PrevBet:
                    PrevBet();
                    break;
                case ButtonEvent.TakeBet:
                    SoundManager.instance.PlaySound(SoundTypes.TakeBet);

                    TakeBet();
                    break;
                case ButtonEvent.Clear:
                    SoundManager.instance.PlaySound(SoundTypes.ClearChips);

                    ClearChips();
                    break;
                // The remembered number is blanked after use, so a second press does nothing until
                // another placement sets it again.
                case ButtonEvent.ClearLastBet:
                    if (!string.IsNullOrEmpty(_lastBetNumber))
                    {
                        SoundManager.instance.PlaySound(SoundTypes.ClearChips);
                        RemoveBet(_lastBetNumber);
                    }
                    _lastBetNumber = "";
                    break;
            }
        }
        /// <summary>
        /// Submits without the button flag, so manual mode does not spin from here.
        /// </summary>
        public void SubmitBetInBackground()
        {
            SubmitBet(false, false);
        }
        /// <summary>
        /// Unless forced, it exits when a bet is already submitted or the balance UI shows nothing
        /// staked. In every case the summed BetData totals must be above zero. The submitted flag
        /// is set even when the payload equals _lastBet and nothing is sent, and the manual-mode
        /// spin runs only for button or Enter submissions.
        /// </summary>
        public void SubmitBet(bool isForceSubmit = false, bool isClickByButton = false)
        {
            if (!isForceSubmit)
            {
                if (InGameManager.instance.GetFlags().IsBetSubmited || GetBalanceUI().totalBet <= 0)
                {
                    return;
                }
            }
            
            double totalBetAmt = 0;
            for(int i = 0; i < _betData.Count; i++)
            {
                totalBetAmt += _betData[i].totalBetAmt;
            }
            if (totalBetAmt <= 0)
            {
                return;
            }

            
            string data = BetUtility.ParseBetIntoServerReadableForm(_betData, _currentScene);       //This will help to parse the data in server redable form
            
            if(data != _lastBet)
            {
                string eventName = "";
                // Manual rooms use their own socket event name with the same payload.
                if (GameManager.instance.GetCurrentRoomData().isManualMode)
                {
                    eventName = "submitManualBet";
                }
                else
                {
                    eventName = "submitBet";
                }
                SocketController.instance.SendToSocketServer(eventName, data);
            }
            InGameManager.instance.GetFlags().IsBetSubmited = true;
            UpdateButtons();

            if (isClickByButton && GameManager.instance.GetCurrentRoomData().isManualMode)      //If Click on bet submit button then only spin called.
            {
                InGameUiManager.instance.GetManualModeUI().Spin();
            }
        }

        /// <summary>
        /// Asks the server to collect the win for the current room; the table and balance change
        /// only when OnTakeBetSuccess is called.
        /// </summary>
        private void TakeBet()
        {
            ToggleWinNumberHightLightEffect(false);
            
            TakeBetData<int> takeBetData = new TakeBetData<int>(GameManager.instance.GetCurrentRoomData().roulleteRoomId);
            SocketController.instance.SendToSocketServer("takeBet", JsonUtility.ParseIntoString(takeBetData));
        }

        /// <summary>
        /// Calls DoubleUp on every place, refreshes the Spin2WinProTimer chip sprites and lets the
        /// balance UI double its own figures. When CanDoubleUp fails, nothing changes and only a
        /// log entry is written.
        /// </summary>
        private void DoubleUp()
        {
            if (GameManager.instance.GetCurrentRoomData().gameType == GameTypes.FunTargetTimer)
            {
                SoundManager.instance.PlaySound(SoundTypes.Buttons);
            }
            if (CanDoubleUp())
            {
                for (int i = 0; i < _betData.Count; i++)
                {
                    _betData[i].DoubleUp();
                    OnBetPlaceOnNumber(_betData[i]);
                }
                _balanceUI.DoubleUp();
            }
            else
            {
                Debug.LogError("Cannot use double Up here");
            }
        }
        /// <summary>
        /// Doubling adds the staked total again, so the staked total must not exceed the available
        /// balance: 300 staked with 250 available is refused. Every place, outer ones included, is
        /// checked against the single-number cap after doubling.
        /// </summary>
        private bool CanDoubleUp()
        {
            if (!CanBet())
            {
                return false;
            }
            if (GetBalanceUI().totalBet > GetBalanceUI().availableBalance)
            {
                return false;
            }
            for (int i = 0; i < _betData.Count; i++)
            {
                if ((_betData[i].totalBetAmt * 2) > MAX_BET_ON_SINGLE_NUMBER)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Bets one chip on each number of a colour group: 0 picks red, 1 green, and any other
        /// value black. Four red numbers with a 50 chip need 200 available. Each place is booked
        /// through PlaceBet, and the balance UI is charged once for the whole group afterward.
        /// </summary>
        public void PlaceBetColorWise(int colorCode) //Call from unity
        {
            string[] m_redNumbers = new string[] { "1", "3", "7", "9"};
            string[] m_greenNumbers = new string[] { "10", "5" };
            string[] m_blackNumbers = new string[] { "2", "4", "6", "8"};
            
            string[] data = null;
            if(colorCode == 0)
            {
                data = m_redNumbers;
            }else if(colorCode == 1)
            {
                data = m_greenNumbers;
            }
            else
            {
                data = m_blackNumbers;
            }

            Debug.Log("cu = " + colorCode + "  data = " + JsonUtility.ParseIntoString(data));

            if (!CanBet())
            {
                return;
            }

            if (ResetOldBet())
            {
                return;
            }
            
            double availableBalanceRequired = ((data.Length) * _amountChipsData.selectedAmount);


            if (_balanceUI.availableBalance < availableBalanceRequired)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }
            for (int i = 0; i < _betData.Count; i++)
            {
                if (data.Contains(_betData[i].betNumber))
                {
                    PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                }
            }
            GetBalanceUI().OnPlaceBet(availableBalanceRequired);
            UpdateButtons();
        }

     
        /// <summary>
        /// Bets one chip on every odd or every even place. The required balance is half the place
        /// count, rounded down, times the chip, so 10 places with a 25 chip need 125. int.Parse
        /// throws if any bet number is not an integer, so this suits only numeric tables.
        /// </summary>
        private void PlaceBetOnOddEvenNumber(bool isOddNumber)  //Call from unity
        {

            if (!CanBet())
            {
                return;
            }

            if (ResetOldBet())
            {
                return;
            }
            
            double availableBalanceRequired = ((_betData.Count / 2) * _amountChipsData.selectedAmount);


            if (_balanceUI.availableBalance < availableBalanceRequired)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }
            for (int i = 0; i < _betData.Count; i++)
            {
                if ((int.Parse(_betData[i].betNumber) % 2) == 0)
                {
                    if (!isOddNumber)
                    {
                        PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                    }
                }
                else
                {
                    if (isOddNumber)
                    {
                        PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                    }
                }
            }
            GetBalanceUI().OnPlaceBet(availableBalanceRequired);
            UpdateButtons();
        }
        /// <summary>
        /// Replays last round's bets. After the gate, history and balance checks and ResetOldBet,
        /// the table is cleared, each recorded position is booked with its recorded amount, and the
        /// balance UI is charged the recorded total once. PlaceBet skips positions not found on
        /// this table.
        /// </summary>
        private void PrevBet()
        {
            if (!CanBet())
            {
                return;
            }
            List<BetHistory> allBetsFromlastRound = InGameManager.instance.GetPreviousBet().previousBets;
            if (allBetsFromlastRound == null || allBetsFromlastRound.Count <= 0)
            {
                Debug.LogError("Bet History is null or cotains 0 elements is Null = " + (allBetsFromlastRound == null));
                return;
            }
            if (InGameManager.instance.GetPreviousBet().totalBet > _balanceUI.availableBalance)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            if (ResetOldBet())
            {
                return;
            }

            // Chips placed earlier this round are deleted too, so the replay replaces them rather
            // than adding to them.
            DeleteChips();
            for (int i = 0; i < allBetsFromlastRound.Count; i++)
            {
                BetHistory bet = allBetsFromlastRound[i];
                BetData betData = _betData.Where(x => x.betNumber == bet.betPosition).FirstOrDefault();
                PlaceBet(betData, bet.betAmount);
            }
            _balanceUI.OnPlaceBet(InGameManager.instance.GetPreviousBet().totalBet);
            _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
            if (_currentScene == Scenes.AmericanRoulette)
            {
                UpdateTableText(TableTextType.MinBet);
            }
            ToggleWinNumberHightLightEffect(false);
            UpdateButtons();
        }

        /// <summary>
        /// Clears last round's chips once, on the first betting action after a result outside
        /// take-bet mode, and restores the full wallet as the available balance. It returns true
        /// only when a place reported a deleted bet, which tells callers to stop so that click only
        /// clears. The pending flag is reset in every case.
        /// </summary>
        public bool ResetOldBet()
        {
            bool deleteChips = false;
            if (_isNeedToDeleteOldBets && (!GameManager.instance.GetCurrentRoomData().IsTakeBetMode()))     //for next time bet(May be used for take bet -start)
            {
                deleteChips = DeleteChips();
                GetBalanceUI().totalBet = 0;
                GetBalanceUI().availableBalance = PlayerDataManager.GetPlayerData().totalWallet;
                GetBalanceUI().UpdateAllText();
                GetBalanceUI().ShowWinAmount(0);
            }
            _isNeedToDeleteOldBets = false;

            return deleteChips;
        }

        /// <summary>
        /// Unlike ResetOldBet, this restores the stake through the balance UI's OnCancelBet rather
        /// than from the wallet.
        /// </summary>
        private void ClearChips()
        {
            _balanceUI.OnCancelBet();
            DeleteChips();
            UpdateButtons();
        }
        /// <summary>
        /// Calls DeleteBet on every place, empties the undo stack and blanks the hand id text.
        /// Returns true if at least one place reported a deletion.
        /// </summary>
        public bool DeleteChips()
        {
            bool delete = false;
            InGameManager.instance.SetHandIdText("");
            for (int i = 0; i < _betData.Count; i++)
            {
                if (_betData[i].DeleteBet())
                {
                    delete = true;
                }

            }

            _undoData.Clear();
            return delete;
        }

        /// <summary>
        /// Applies a successful take-bet reply. The chips are deleted, the given balance becomes
        /// both the wallet and the available balance, and ToggleWinAmtAnim starts with the given
        /// amounts. Buttons stay hidden until the delayed refresh.
        /// </summary>
        public void OnTakeBetSuccess(double m_availableBalance,double m_winAmt)
        {
            
            DeleteChips();
            GetBalanceUI().totalBet = 0;
            PlayerDataManager.GetPlayerData().totalWallet = m_availableBalance;
            GetBalanceUI().availableBalance = m_availableBalance;
            GetBalanceUI().UpdateAllText();
            GetBalanceUI().ShowWinAmount(0);
            GetBalanceUI().ToggleWinAmtAnim(true, m_winAmt, m_availableBalance);
            _buttonsUI.HideAll();
            // The button refresh is delayed 1.2 s until after the win animation starts.
            Invoke(nameof(UpdateButtons), 1.2f);
        }

        /// <summary>
        /// Lights the place whose number equals winNum, turns every other place off, and moves the
        /// token onto the lit number when showing. A call with the current state returns early
        /// unless forced; an empty winNum with false turns every highlight off.
        /// </summary>
        public void ToggleWinNumberHightLightEffect(bool isShow, string winNum="", bool isForceFullyChange = false)
        {
            if (!isForceFullyChange && _winningNumberHighLightStatus == isShow)
            {
                return;
            }
            // The token is hidden first so it never stays on a previous number.
            CommonUtility.SetActiveStatus(token, false);
            for (int i = 0; i < _betData.Count; i++)
            {
                if (winNum == _betData[i].betNumber)
                {
                    _betData[i].ToggleNumberHightLightEffect(isShow);
                    if(isShow && token != null)
                    {
                        token.transform.position = _betData[i].numberObj.transform.position;
                        token.SetActive(true);
                    }
                    
                }
                else
                {
                    _betData[i].ToggleNumberHightLightEffect(false);
                }
            }
            _winningNumberHighLightStatus = isShow;
        }
        #endregion //betting related methods
        /// <summary>
        /// Passes each history entry to its place's ShowLastBet and skips positions not on this
        /// table. A negative user balance, including the default -1, leaves the available balance
        /// unchanged. totalBet takes the match total only in take-bet mode, which keeps the staked
        /// amount in place while the win waits to be collected.
        /// </summary>
        public void ShowLastBet(List<BetHistory> m_betHistory, double m_lastMatchTotalBet, double m_userBalance = -1)
        {
            Debug.Log("Enter in show last bet userbalance = "+ m_userBalance + " last match bet = "+m_lastMatchTotalBet);
            for (int i = 0; i < m_betHistory.Count; i++)
            {
                BetData betData = _betData.Where(x => x.betNumber == m_betHistory[i].betPosition).FirstOrDefault();
                if (betData != null)
                {
                    betData.ShowLastBet(m_betHistory[i],_bettingPlaceData);
                }
            }

            if (GameManager.instance.GetCurrentRoomData().IsTakeBetMode())
            {
                _balanceUI.totalBet = m_lastMatchTotalBet;
            }
            _balanceUI.ShowLastMatchTotalBet(m_lastMatchTotalBet);

            if (m_userBalance >= 0)
            {
                _balanceUI.availableBalance = m_userBalance;
                _balanceUI.UpdateAllText();
            }
            UpdateButtons();
        }

        public void UpdateTableText(string str)
        {
            if(tableText != null)
            {
                tableText.text = str;
            }
        }

        /// <summary>
        /// The text depends on both the message type and the scene. TakeBet changes the text only
        /// in AmericanRoulette and leaves other scenes' text as it was, and any unlisted type
        /// clears it.
        /// </summary>
        public void UpdateTableText(TableTextType textType)
        {
            if (tableText != null)
            {
                switch (textType)
                {
                    case TableTextType.MinBet:
                        // In AmericanRoulette the MinBet text changes once chips are staked, which
                        // is why placement paths refresh it after each bet in that scene.
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            if(GetBalanceUI().totalBet > 0)
                            {
                                tableText.text = "You Can Either Make Bet Or Press BETOK Button";
                            }
                            else
                            {
                                tableText.text = "Please Bet to Start Game . Minimum Bet = 1";
                            }
                            
                        }else if (_currentScene == Scenes.FunTarget)
                        {
                            tableText.text = "Your Minimum Bet Is 1";
                        }
                        else
                        {
                            tableText.text = "Minimum Bet is 1";
                        }
                        break;
                    case TableTextType.ForAmusement:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "For Amusement Only . No Cash Value";
                        }
                        else
                        {
                            tableText.text = "For Amusement Only";
                        }
                        break;
                    case TableTextType.BetSubmited:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "Your Bet has been Accepted";
                        }
                        else
                        {
                            tableText.text = "Bet Submited";
                        }
                        break;
                    case TableTextType.Won:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "Congratulations!!! you win.";
                        }
                        else
                        {
                            tableText.text = "Congratulations!!! you won.";
                        }
                        break;
                    // FunTarget shows no text when betting time ends.
                    case TableTextType.BetTimeOver:
                        if (_currentScene == Scenes.FunTarget)
                        {
                            tableText.text = "";
                        }
                        else
                        {
                            tableText.text = "No More Bet";
                        }
                        break;
                    case TableTextType.TakeBet:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "You Can Either Make Bet Or Press BETOK Button";
                        }
                        break;
                    default:
                        tableText.text = "";
                        break;

                }
            }
        }
    }
}
