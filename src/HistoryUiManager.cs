/*
 * Shows the most recent wheel results, either in a fixed row of text slots or, in the Golden
 * Jackpot scene, as up to six instantiated prefabs with even/odd, range, dozen and column details.
 * Results come from a server table history passed to SetServerGivenHistoryList, or in manual rooms
 * from each round's result fed through AddLocalHistoryData. ParseServerGivenHistoryList trims and
 * orders them, and ShowHistoryOnUI or ShowHistoryPrefabsOnUI draws them and passes the last entry
 * to the wheel controller when one exists. Start must run before results arrive, because it reads
 * the scene and room settings that decide colours, alignment, sprites and manual mode. In Golden
 * Jackpot the server history also drives hot/cold number and red/black/even/odd percentage panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace CasinoGames
{
    public class HistoryUiManager : MonoBehaviour
    {
        /// <summary>
        /// Caps the Golden Jackpot history both when the server list is trimmed and when prefabs
        /// are instantiated, so at most this many rows exist under the container.
        /// </summary>
        private const int MAX_HISTORY_IN_GOLDEN_JACKPOT = 6;

        /// <summary>
        /// Singleton set in Awake; the last instance to wake overwrites it.
        /// </summary>
        public static HistoryUiManager instance;

        /// <summary>
        /// Fixed display slots; the length sets how many results the non-Golden Jackpot row can
        /// show and how long the manual-mode list may grow.
        /// </summary>
        [SerializeField] private HistoryElement[] historyTexts;
        public Sprite redSprite;
        public Sprite blackSprite;
        [SerializeField] private ColorData _colorData;
        /// <summary>
        /// Only bets with a positive play amount are kept here; GetLocalBetList hands out this same
        /// list, not a copy.
        /// </summary>
        [SerializeField] private List<LocalBetHistoryData> _localBetHistoryData = new List<LocalBetHistoryData>();
        private bool isApplyNumberColors;
        private bool isApplyAlignment;
        private bool isApplySprite;
        private List<string> localHistoryList = new List<string>();
        private bool isManualMode;
        [SerializeField] private Transform container;
        [SerializeField] private GameObject historyPrefab;

        [SerializeField] private NumberStatsUI _numberStatsUI;

        private Scenes _currentScene;

        [SerializeField] private HitoryBgSpriteData _historySpriteData;

        [SerializeField] private ScrollRect historyScrollRect;

        [Serializable]
        public class HistoryElement
        {
            /// <summary>
            /// The whole ShowHistory body sits under a null check on this text, so a slot without
            /// it never shows bonus or background either.
            /// </summary>
            public Text historyText;
            public Text bonusText;
            public Image bgImage;

            /// <summary>
            /// Toggles the background on first, so a slot cleared by Reset becomes visible again
            /// before its sprite is set or disabled.
            /// </summary>
            public void ShowHistory(HistoryParameters m_parameters)
            {
                CommonUtility.Toggle(bgImage, true);
                if (historyText != null)
                {
                    historyText.text = m_parameters.res.number;
                    if (m_parameters.isApplyTextColor)
                    {
                        historyText.color = m_parameters.textProperties.color;
                    }
                    if (m_parameters.isApplyAlignments)
                    {
                        historyText.alignment = m_parameters.textProperties.textAnchor;
                    }
                    if (bonusText != null)
                    {
                        // Fun Target Timer always shows the multiplier with a lowercase x, even
                        // "1x"; other scenes hide a "1" or "1x" bonus (any letter case) and show,
                        // for example, "2X" otherwise.
                        if (GameManager.instance.GetCurrentScene() == Scenes.FunTargetTimer)
                        {
                            bonusText.text = m_parameters.res.bonus + "x";
                        }
                        else if (m_parameters.res.bonus.ToLower() != "1" && m_parameters.res.bonus.ToLower() != "1x")
                        {
                            bonusText.text = m_parameters.res.bonus + "X";
                        }
                        else
                        {
                            bonusText.text = "";
                        }
                    }
                    if (bgImage != null && m_parameters.isApplySprite)
                    {
                        // A sprite request with no matching sprite hides the background instead of
                        // leaving the previous round's sprite in place.
                        if (m_parameters.bgSprite != null)
                        {
                            bgImage.sprite = m_parameters.bgSprite;
                        }
                        else
                        {
                            bgImage.enabled = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Clears both texts and hides the background, leaving the slot blank until the next
            /// ShowHistory call.
            /// </summary>
            public void Reset()
            {
                if (historyText != null)
                {
                    historyText.text = "";
                }
                if (bonusText != null)
                    bonusText.text = "";
                CommonUtility.Toggle(bgImage, false);
            }
        }


        [Serializable]
        public class HitoryBgSpriteData
        {
            public Sprite greenColor;
            public Sprite redColor;
            public Sprite purpleColor;

            /// <summary>
            /// Matches exact strings, so "0", "5" and "10" give the purple sprite, "1", "3", "7"
            /// and "9" give red, and every other value, including unlisted strings, falls back to
            /// green.
            /// </summary>
            public Sprite GetSprite(string num)
            {
                if (num == "0" || num == "5" || num == "10")
                {
                    return purpleColor;
                }
                else if (num == "1" || num == "3" || num == "7" || num == "9")
                {
                    return redColor;
                }
                return greenColor;
            }
        }

        [Serializable]
        public class ColorData
        {
            [SerializeField] private Color leftAlignmentColor;
            [SerializeField] private Color rightAlignmenetColor;
            [SerializeField] private Color centerAlignmentColor;
            public bool isApplyColor;

            [Serializable]
            public class NumberColorData
            {
                public Color color;
                public TextAlignment alignment;
                public NumberColorData(Color m_color, TextAlignment m_textAlignment)
                {
                    color = m_color;
                    alignment = m_textAlignment;
                }
            }

            /// <summary>
            /// Maps "0" and "37" to the centre colour with centre alignment, the listed numbers to
            /// the right colour and alignment, and every other string to the left pair; each call
            /// returns a new object.
            /// </summary>
            public NumberColorData GetNumberColor(string num)
            {
                switch (num)
                {
                    case "0":
                    case "37":
                        return new NumberColorData(centerAlignmentColor, TextAlignment.Center);
                    case "3":
                    case "13":

                    case "7":
                    case "18":
                    case "9":

                    case "14":
                    case "1":
                    case "16":
                    case "5":

                    case "23":
                    case "30":
                    case "36":
                    case "27":
                    case "34":
                    case "25":
                    case "21":
                    case "19":
                    case "32":
                        return new NumberColorData(rightAlignmenetColor, TextAlignment.Right);
                    default:
                        return new NumberColorData(leftAlignmentColor, TextAlignment.Left);
                }
            }







        }

        /// <summary>
        /// Set by FetchHistory and read only when the server list is parsed; when true, the first
        /// entry of the reversed server list is skipped.
        /// </summary>
        private bool isAvoidLastNumber;
        /// <summary>
        /// Holds the same list object passed to SetServerGivenHistoryList, after it has been
        /// reversed in place there.
        /// </summary>
        public List<TableHistoryData> serverGivenTableHistoryList = new List<TableHistoryData>();
        /// <summary>
        /// Rolling window of manual-mode results, oldest first, trimmed to the number of display
        /// slots.
        /// </summary>
        private List<HistoryData> manualModeHistoryList = new List<HistoryData>();

        private void Awake()
        {
            // Assigned in Awake so other components can reach the manager in their Start.
            instance = this;
        }

        /// <summary>
        /// Clears the slots, then caches the scene-based display flags; ShowHistoryOnUI reads these
        /// flags, so results drawn before Start would use their default false values.
        /// </summary>
        void Start()
        {
            ResetHistory();
            _currentScene = GameManager.instance.GetCurrentScene();
            isApplyNumberColors = _currentScene == Scenes.AmericanRoulette
                || _currentScene == Scenes.RouletteTimer || _currentScene == Scenes.FunCasino;
            isApplyAlignment = _currentScene == Scenes.RouletteTimer;
            isApplySprite = _currentScene == Scenes.FunCasino || _currentScene == Scenes.Spin2WinProTimer;
            isManualMode = GameManager.instance.GetCurrentRoomData().isManualMode;

        }

        void ResetHistory()
        {
            for (int i = 0; i < historyTexts.Length; i++)
            {
                historyTexts[i].Reset();
            }
        }

        /// <summary>
        /// Setting the vertical normalized position to 0 scrolls the history view to its bottom.
        /// </summary>
        public void SetHistoryScrollRectNormalizedPosition()
        {
            if (historyScrollRect != null)
            {
                historyScrollRect.verticalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// Method to show history UI for Golden Jackpot
        /// </summary>
        public void ShowHistoryPrefabsOnUI(List<HistoryData> historyList)
        {
            CommonUtility.DeleteAllChild(container);
            // Reverses a copy, so the caller's list keeps its order. Each new prefab is moved to
            // first sibling, so input a..h keeps h,g,f,e,d,c, ordered c..h under the container: the
            // same order as the input, at most 6.
            historyList = Enumerable.Reverse(historyList).ToList();

            // This check comes after the copy, so Enumerable.Reverse has already read the list by
            // this point.
            if (historyList != null)
            {
                for (int i = 0; i < MAX_HISTORY_IN_GOLDEN_JACKPOT && i < historyList.Count; i++)
                {
                    GameObject historyObject = Instantiate(historyPrefab, container);

                    HistoryData data = historyList[i];

                    FillHistoryData(historyObject.transform, data);
                    historyObject.transform.SetAsFirstSibling();
                }
            }

            // After the reversal, index 0 is the caller's last entry, the same entry
            // ShowHistoryOnUI sends to the wheel.
            if (historyList != null && historyList.Count > 0 && historyList[historyList.Count - 1] != null)
            {
                if (FunTargetTimerWheelController.instance != null)
                {
                    FunTargetTimerWheelController.instance.ShowLastWin(historyList[0].number);
                    if (!FunTargetTimerWheelController.instance.IsWheelAnimationRunning())
                    {
                        FunTargetTimerWheelController.instance.RotateWheelAt(historyList[0].serverGivenNumber, historyList[0].bonus);
                    }
                }
            }
        }

        /// <summary>
        /// Needs the prefab to have children with these exact names and components; Find or
        /// GetComponent returning null would stop the fill with an exception.
        /// </summary>
        void FillHistoryData(Transform t, HistoryData history)
        {
            EvenOddNumbers evenOddNumbers = new EvenOddNumbers(history, _currentScene);

            t.Find("NumberText").GetComponent<Text>().text = evenOddNumbers.number;
            t.Find("OddEventText").GetComponent<Text>().text = evenOddNumbers.evenOdd;
            t.Find("Result").GetComponent<Text>().text = evenOddNumbers.placement1;
            t.Find("Result (1)").GetComponent<Text>().text = evenOddNumbers.placement2;
            t.Find("Col").GetComponent<Text>().text = evenOddNumbers.colNumber;
            t.Find("ColorImg").GetComponent<Image>().color = evenOddNumbers.colorCode;
        }


        /// <summary>
        /// Records a finished round; in manual mode it also appends the round's result with bonus
        /// "1" and redraws the row, because no server history arrives then.
        /// </summary>
        public void AddLocalHistoryData(LocalBetHistoryData m_history)
        {
            if (m_history.playPoint > 0)
            {
                _localBetHistoryData.Add(m_history);
            }

            if (isManualMode)
            {
                manualModeHistoryList.Add(new HistoryData(InGameManager.instance.GetResultData().number, "1"));
                // For example, with 8 slots and 9 stored results this is 1, so the oldest result
                // is dropped and the list stays at 8.
                var items = manualModeHistoryList.Count - historyTexts.Length;
                for (int i = 0; i < items; i++)
                {
                    if (manualModeHistoryList.Count <= 0)
                    {
                        break;
                    }
                    manualModeHistoryList.RemoveAt(0);
                }
                ShowHistoryOnUI(manualModeHistoryList);
            }
        }

        /// <summary>
        /// Returns the live list, so changes by the caller show up here too.
        /// </summary>
        public List<LocalBetHistoryData> GetLocalBetList()
        {
            return _localBetHistoryData;
        }

        /// <summary>
        /// Counts how often each number occurs in the server history, then fills five cold and five
        /// hot slots and four percentage texts; the cold and hot arrays need at least five entries.
        /// </summary>
        private void CalculateNumberStats(List<TableHistoryData> historyList)
        {
            List<NumberStatsData> numberStatsData = new List<NumberStatsData>();
            Scenes scene = GameManager.instance.GetCurrentScene();
            for (int i = 0; i < historyList.Count; i++)
            {
                bool isAlreadyExist = false;

                // Linear search for an existing entry with the same number; the first occurrence
                // creates the entry and later ones only raise its count.
                for (int j = 0; j < numberStatsData.Count; j++)
                {
                    if (numberStatsData[j].num == historyList[i].number)
                    {
                        isAlreadyExist = true;
                        numberStatsData[j].occurence++;
                        break;
                    }
                }

                if (!isAlreadyExist)
                {
                    NumberStatsData numberStats = new NumberStatsData();
                    numberStats.num = historyList[i].number;
                    // Both 0 and 37 count as zero, so they are left out of every colour and parity
                    // count below.
                    numberStats.isZero = numberStats.num == 37 || numberStats.num == 0;
                    numberStats.isEven = numberStats.num % 2 == 0;
                    numberStats.occurence = 1;

                    var textProperties = CommonUtility.GetTextProperties(numberStats.num + "");
                    numberStats.isRed = textProperties.colorType == TextProperties.ColorType.Red;

                    numberStatsData.Add(numberStats);
                }
            }


            // OrderBy is stable, so numbers with equal counts keep the order in which they first
            // appeared in the history.
            numberStatsData = numberStatsData.OrderBy(x => x.occurence).ToList();

            //cold number
            for (int i = 0; i < 5; i++)
            {
                if (i < numberStatsData.Count)
                {
                    // Cold numbers are the first five after the ascending sort, i.e. the least
                    // frequent; empty slots beyond the available numbers are blanked in white.
                    _numberStatsUI.coldNumbers[i].txt.text = CommonUtility.ConvertWheelNumberIntoLocalValue(numberStatsData[i].num + "", scene);
                    if (numberStatsData[i].isZero)
                    {
                        _numberStatsUI.coldNumbers[i].img.color = _numberStatsUI.zeroNumberColor;
                    }
                    else if (numberStatsData[i].isRed)
                    {
                        _numberStatsUI.coldNumbers[i].img.color = _numberStatsUI.redNumberColor;
                    }
                    else
                    {
                        _numberStatsUI.coldNumbers[i].img.color = _numberStatsUI.blackNumberColor;
                    }
                }
                else
                {
                    _numberStatsUI.coldNumbers[i].img.color = Color.white;
                    _numberStatsUI.coldNumbers[i].txt.text = "";
                }
            }

            int indexFilled = 0;
            //Hot Number Stats
            for (int i = numberStatsData.Count - 1; i >= 0 && indexFilled < 5; indexFilled++, i--)
            {
                if (i < numberStatsData.Count)
                {
                    _numberStatsUI.hotNumbers[indexFilled].txt.text = CommonUtility.ConvertWheelNumberIntoLocalValue(numberStatsData[i].num + "", scene);
                    if (numberStatsData[i].isZero)
                    {
                        _numberStatsUI.hotNumbers[indexFilled].img.color = _numberStatsUI.zeroNumberColor;
                    }
                    else if (numberStatsData[i].isRed)
                    {
                        _numberStatsUI.hotNumbers[indexFilled].img.color = _numberStatsUI.redNumberColor;
                    }
                    else
                    {
                        _numberStatsUI.hotNumbers[indexFilled].img.color = _numberStatsUI.blackNumberColor;
                    }
                }
            }
            for (int i = indexFilled; i < 5; i++)
            {
                _numberStatsUI.hotNumbers[i].txt.text = "";
                _numberStatsUI.hotNumbers[i].img.color = Color.white;
            }

            // The percentages divide by the number of distinct numbers, not by draws: for history
            // 17, 17, 4, 0 there are three entries, so even is 1/3 (4) and odd is 1/3 (17), while
            // 0 adds to the divisor but to neither count.
            var numOfBlacks = numberStatsData.Where(x => x.isRed == false && x.isZero == false).ToList().Count;
            var numOfReds = numberStatsData.Where(x => x.isRed == true && x.isZero == false).ToList().Count;
            var numOfEvens = numberStatsData.Where(x => x.isEven == true && x.isZero == false).ToList().Count;
            var numOfOdds = numberStatsData.Where(x => x.isEven == false && x.isZero == false).ToList().Count;
            _numberStatsUI.redPercent.text = UIUtility.MakeString( ((float)numOfReds / numberStatsData.Count) * 100.0f) + "%";
            _numberStatsUI.blackPercent.text = UIUtility.MakeString( ((float)numOfBlacks / numberStatsData.Count) * 100.0f) + "%";
            _numberStatsUI.evenPercent.text = UIUtility.MakeString( ((float)numOfEvens / numberStatsData.Count) * 100.0f )+ "%";
            _numberStatsUI.oddPercent.text = UIUtility.MakeString( ((float)numOfOdds / numberStatsData.Count) * 100.0f) + "%";
        }

        /// <summary>
        /// Ignored in manual mode, where AddLocalHistoryData supplies the results instead.
        /// </summary>
        public void SetServerGivenHistoryList(List<TableHistoryData> m_tableHistoryData)
        {
            if (isManualMode)
            {
                //no need to set server given history list for manual mode;
                return;
            }

            serverGivenTableHistoryList = m_tableHistoryData;

            if (_currentScene == Scenes.GoldenJackpot)
            {
                // Stats are computed before the reversal; the counts do not depend on order.
                CalculateNumberStats(m_tableHistoryData);
            }
            if (serverGivenTableHistoryList != null && serverGivenTableHistoryList.Count > 0)
            {
                // Reverses the list in place, which also reverses the caller's list because the
                // field and the argument are the same object.
                serverGivenTableHistoryList.Reverse();
            }
            // Draws right away only when an earlier FetchHistory found no data and left the
            // request pending.
            if (_isFetchingHistoryData)
            {
                ParseServerGivenHistoryList();
            }
        }

        /// <summary>
        /// Marks a FetchHistory request that has not been drawn yet; it stays true while the server
        /// list is null or empty.
        /// </summary>
        bool _isFetchingHistoryData = false;

        /// <summary>
        /// Stores the skip option and draws immediately if server data exists; otherwise the draw
        /// waits for the next SetServerGivenHistoryList.
        /// </summary>
        public void FetchHistory(bool m_isAvoidLastNumber)
        {
            isAvoidLastNumber = m_isAvoidLastNumber;
            _isFetchingHistoryData = true;
            ParseServerGivenHistoryList();
        }

        void ParseServerGivenHistoryList()
        {

            if (serverGivenTableHistoryList == null || serverGivenTableHistoryList.Count <= 0)
            {
                return;
            }
            // Clearing the flag here means later server updates are stored but not drawn until
            // FetchHistory is called again.
            _isFetchingHistoryData = false;
            int size = historyTexts.Length;
            int startIndex = 0;
            if (GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot)
            {
                size = MAX_HISTORY_IN_GOLDEN_JACKPOT;
            }
            if (size > serverGivenTableHistoryList.Count)
            {
                size = serverGivenTableHistoryList.Count;
            }
            // Skipping shifts the window by one: with 10 slots and 20 results, indexes 1 to 10 are
            // shown instead of 0 to 9.
            if (isAvoidLastNumber)//to fix win text delay or client seeing the last number only at the end
            {
                size += 1;
                startIndex += 1;
            }
            List<HistoryData> historyList = new List<HistoryData>();
            // When there is no extra entry to skip, for example 10 slots and exactly 10 results
            // (size 11, start 1), the window falls back to all 10 from index 0.
            if (serverGivenTableHistoryList.Count < size)
            {
                startIndex = 0;
                size = serverGivenTableHistoryList.Count;
            }
            for (int i = startIndex; i < size; i++)
            {
                historyList.Add(new HistoryData(serverGivenTableHistoryList[i]));
            }
            // Reverses back to the server's original order, so the last item, the one sent to the
            // wheel, is the entry nearest the front of the reversed server list.
            historyList.Reverse();
            ShowHistoryOnUI(historyList);
        }

        /// <summary>
        /// Golden Jackpot goes to the prefab view; every other scene fills slot i with entry i and
        /// resets slots beyond the list.
        /// </summary>
        public void ShowHistoryOnUI(List<HistoryData> historyList)
        {
            if (GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot)
            {
                ShowHistoryPrefabsOnUI(historyList);
                return;
            }
            for (int i = 0; i < historyTexts.Length; i++)
            {
                if (i < historyList.Count)
                {
                    HistoryParameters p = new HistoryParameters();
                    p.res = historyList[i];
                    p.isApplyTextColor = isApplyNumberColors;
                    p.isApplyAlignments = isApplyAlignment;
                    p.isApplySprite = isApplySprite;
                    p.textProperties = CommonUtility.GetTextProperties(historyList[i].number);

                    if (isApplySprite)
                    {
                        // Spin2WinProTimer chooses the background by number string; other sprite
                        // scenes choose by red or black colour type, and any other colour type
                        // leaves the sprite null so the slot hides its background.
                        if (_currentScene == Scenes.Spin2WinProTimer)
                        {
                            p.bgSprite = _historySpriteData.GetSprite(p.res.number);
                        }
                        else
                        {
                            if (p.textProperties.colorType == TextProperties.ColorType.Red)
                            {
                                p.bgSprite = redSprite;
                            }
                            else if (p.textProperties.colorType == TextProperties.ColorType.Black)
                            {
                                p.bgSprite = blackSprite;
                            }
                        }
                    }

                    historyTexts[i].ShowHistory(p);
                }
                else
                {
                    historyTexts[i].Reset();
                }
            }

            // The wheel controller only exists in some scenes; when the wheel is idle it is also
            // turned to the last result's raw server number and bonus.
            if (historyList != null && historyList.Count > 0 && historyList[historyList.Count - 1] != null)
            {
                if (FunTargetTimerWheelController.instance != null)
                {
                    FunTargetTimerWheelController.instance.ShowLastWin(historyList[historyList.Count - 1].number);
                    if (!FunTargetTimerWheelController.instance.IsWheelAnimationRunning())
                    {
                        FunTargetTimerWheelController.instance.RotateWheelAt(historyList[historyList.Count - 1].serverGivenNumber,
                             historyList[historyList.Count - 1].bonus);
                    }
                }
            }
        }


    }

    [Serializable]
    public class HistoryParameters
    {
        /// <summary>
        /// The result to show; the flags and text properties are copied from the manager's scene
        /// settings for each slot.
        /// </summary>
        public HistoryData res;
        public bool isApplyTextColor;
        public bool isApplyAlignments;
        public bool isApplySprite;
        public TextProperties textProperties;
        /// <summary>
        /// Null makes HistoryElement.ShowHistory disable the background when sprites are applied.
        /// </summary>
        public Sprite bgSprite;
    }

    [Serializable]
    public class HistoryData
    {
        public string number;
        /// <summary>
        /// Raw number as the server sent it; number holds the scene-converted value used for
        /// display, and the wheel is driven with this raw one.
        /// </summary>
        public string serverGivenNumber;
        public string bonus;

        /// <summary>
        /// Builds both forms of the number from a server record and turns the bonus multiplier into
        /// a string.
        /// </summary>
        public HistoryData(TableHistoryData m_tableHistoryData)
        {
            serverGivenNumber = m_tableHistoryData.number.ToString();
            number = CommonUtility.ConvertWheelNumberIntoLocalValue(serverGivenNumber, GameManager.instance.GetCurrentScene());
            bonus = m_tableHistoryData.bonusX + "";
        }

        /// <summary>
        /// Used for manual-mode results, where the raw number is already a string.
        /// </summary>
        public HistoryData(string m_num, string m_bonus)
        {
            serverGivenNumber = m_num;
            number = CommonUtility.ConvertWheelNumberIntoLocalValue(m_num, GameManager.instance.GetCurrentScene());
            bonus = m_bonus;
        }

        public HistoryData()
        {
        }
    }

    [Serializable]
    public class NumberBg
    {
        public string number;
        public Sprite sprite;

        public NumberBg(string m_number, Sprite m_sprite)
        {
            number = m_number;
            sprite = m_sprite;
        }

        public NumberBg()
        {
        }
    }

    [Serializable]
    public class LocalBetHistoryData
    {
        public string handID;
        public double playPoint;
        public double winPoint;
        public string resultNumber;

        /// <summary>
        /// Writes to child objects found by exact name; the amounts are cast to long, which
        /// truncates toward zero, so 12.9 shows as 12.
        /// </summary>
        public void UpdateUI(GameObject gm, int index, bool isAddBallPos = false)
        {
            gm.transform.Find("SrNo").GetComponent<Text>().text = (index) + "";
            gm.transform.Find("GameID").GetComponent<Text>().text = handID;
            long p = (long)(playPoint);
            long w = (long)(winPoint);
            gm.transform.Find("Play").GetComponent<Text>().text = p + "";
            gm.transform.Find("Win").GetComponent<Text>().text = w + "";

            // The BallPos child is looked up only when requested, so prefabs without it can still
            // be used.
            if (isAddBallPos)
            {
                gm.transform.Find("BallPos").GetComponent<Text>().text = resultNumber + "";
            }
        }

        public LocalBetHistoryData(string m_handId, double m_playPoint, double m_winPoint, string res)
        {
            handID = m_handId;
            playPoint = m_playPoint;
            winPoint = m_winPoint;
            // Stores the result already converted for the current scene, so BallPos shows the
            // local value.
            resultNumber = CommonUtility.ConvertWheelNumberIntoLocalValue(res, GameManager.instance.GetCurrentScene());
        }

        public LocalBetHistoryData()
        {
        }
    }

    [Serializable]
    public class EvenOddNumbers
    {
        public string number;
        public string evenOdd;
        public string placement1;
        public string placement2;
        public string colNumber;
        public Color colorCode;

        /// <summary>
        /// Derives labels from the displayed number, e.g. 20 gives EVEN, 19TO36, 2ND12 and 2NDCOL;
        /// int.Parse throws if the number is not an integer string.
        /// </summary>
        public EvenOddNumbers(HistoryData historyData, Scenes currentScene)
        {
            number = historyData.number;

            int num = int.Parse(number);

            var textProperties = CommonUtility.GetTextProperties(historyData.number);
            colorCode = textProperties.color;
            // A displayed 0 sets every label to "-" and returns, but colorCode is already set from
            // the text properties.
            if (num == 0)
            {
                evenOdd = placement1 = placement2 = colNumber = "-";
                return;
            }

            evenOdd = (num % 2 == 0) ? "EVEN" : "ODD";

            placement1 = (num <= 18) ? "1TO18" : "19TO36";

            placement2 = ((num <= 12) ? "1ST12" : ((num <= 24) ? "2ND12" : "3RD12"));

            // A raw server value of 37 keeps the even/odd and range labels computed from the
            // displayed number, but its column label becomes "0".
            if (historyData.serverGivenNumber == "37")
            {
                colNumber = "0";
                return;
            }

            if ((num % 3 == 0))
            {
                colNumber = "3RDCOL";
            }
            else
            {
                bool isCol1 = false;
                // Checks 1, 4, 7 … 34, the numbers that leave remainder 1 when divided by 3;
                // anything not found here and not divisible by 3 is in the second column.
                for (int i = 1; i <= 34; i += 3)
                {
                    if (num == i)
                    {
                        colNumber = "1STCOL";
                        isCol1 = true;
                        break;
                    }
                }
                if (!isCol1)
                {
                    colNumber = "2NDCOL";
                }
            }
        }

        public EvenOddNumbers()
        {
        }
    }

    [Serializable]
    public class NumberStatsData
    {
        /// <summary>
        /// Number from the server history; occurence counts how many history entries have it.
        /// </summary>
        public int num;
        public int occurence;
        public bool isEven;
        public bool isZero;
        /// <summary>
        /// Set from the colour type that CommonUtility.GetTextProperties gives for the number;
        /// isZero takes priority over it when colouring.
        /// </summary>
        public bool isRed;
    }

    [Serializable]
    public class NumberStatsUI
    {
        public Color redNumberColor;
        public Color blackNumberColor;
        public Color zeroNumberColor;

        /// <summary>
        /// CalculateNumberStats writes indexes 0 to 4 of both arrays, so each needs at least five
        /// elements.
        /// </summary>
        public NumberData[] hotNumbers;
        public NumberData[] coldNumbers;

        public Text redPercent;
        public Text blackPercent;
        public Text evenPercent;
        public Text oddPercent;



        [Serializable]
        public class NumberData
        {
            public Image img;
            public Text txt;
        }
    }
}
