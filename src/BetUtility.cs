using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Builds a table's BetData list from the table object and converts bets to and from the
    /// server's form. A table object's children are groups named by their betTypeIndex, and each
    /// group's children are the spots, named by their bet numbers.
    /// </summary>
    public static class BetUtility
    {
        private const float LONG_PRESS_DURATION_FOR_UNDO = 0.5f;

        /// <summary>
        /// Roulette spots are "Number"-tagged colliders; BetClickDetector handles their clicks.
        /// </summary>
        public static List<BetData> InitialiszeRouletteTable(Transform table)
        {
            List<BetData> betData = new List<BetData>();
            for (int i = 0; i < table.childCount; i++)
            {
                Transform group = table.GetChild(i);
                for (int j = 0; j < group.childCount; j++)
                {
                    betData.Add(BetData.CreateRouletteInstance(group.GetChild(j).gameObject, group.name));
                }
            }
            return betData;
        }

        public static List<BetData> InitializeFunTargetTable(Transform table, Action<string> onPlace, Action<string> onRemove)
        {
            return InitializeButtonTable(table, onPlace, onRemove, BetData.CreateFunTargetInstance);
        }

        public static List<BetData> InitializeFunTargetTimerTable(Transform table, Action<string> onPlace, Action<string> onRemove)
        {
            return InitializeButtonTable(table, onPlace, onRemove, BetData.CreateFunTargetTimerInstance);
        }

        public static List<BetData> InitializeSpin2WinProTimer(Transform table, Action<string> onPlace, Action<string> onRemove)
        {
            return InitializeButtonTable(table, onPlace, onRemove, BetData.CreateSpin2WinProTimerInstance);
        }

        /// <summary>
        /// Each spot carries a UI Button: a tap places a bet, a hold of 0.5 s or a right click
        /// removes the spot's bet.
        /// </summary>
        private static List<BetData> InitializeButtonTable(Transform table, Action<string> onPlace, Action<string> onRemove,
            Func<GameObject, string, string, BetData> create)
        {
            List<BetData> betData = new List<BetData>();
            for (int i = 0; i < table.childCount; i++)
            {
                Transform group = table.GetChild(i);
                for (int j = 0; j < group.childCount; j++)
                {
                    GameObject spot = group.GetChild(j).gameObject;
                    betData.Add(create(spot, spot.name, group.name));
                    AddSpotInput(spot, onPlace, onRemove);
                }
            }
            return betData;
        }

        private static void AddSpotInput(GameObject spot, Action<string> onPlace, Action<string> onRemove)
        {
            string number = spot.name;
            SpotPointerHandler pointerHandler = spot.AddComponent<SpotPointerHandler>();
            pointerHandler.Init(number, onRemove);
            Button button = spot.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    // A press that turned into a long press already removed; its release places
                    // nothing.
                    if (!pointerHandler.ConsumeLongPress())
                    {
                        onPlace?.Invoke(number);
                    }
                });
            }
        }

        /// <summary>
        /// The submit text of the stakes on the table:
        /// {"roulleteRoomId":101,"gameId":"7","totalBet":30,"betData":[{"betPosition":"17","betAmount":10,"betType":"0"},...]}.
        /// Whole amounts are written as whole numbers.
        /// </summary>
        public static string ParseBetIntoServerReadableForm(List<BetData> betData, Scenes scene)
        {
            double totalBet = 0;
            List<object> bets = new List<object>();
            for (int i = 0; i < betData.Count; i++)
            {
                if (betData[i].totalBetAmt > 0)
                {
                    totalBet += betData[i].totalBetAmt;
                    bets.Add(new
                    {
                        betPosition = betData[i].betNumber,
                        betAmount = ToJsonNumber(betData[i].totalBetAmt),
                        betType = betData[i].betTypeIndex
                    });
                }
            }
            var submitData = new
            {
                roulleteRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId,
                gameId = InGameManager.instance.GetTableRoomDetails().gameId,
                totalBet = ToJsonNumber(totalBet),
                betData = bets
            };
            return JsonUtility.ParseIntoString(submitData);
        }

        /// <summary>
        /// The server's betData array ([{"betPosition", "betAmount", ...}]) as bet history; null
        /// gives an empty list.
        /// </summary>
        public static List<BetHistory> ParseServerGivenBetData(JsonData betData)
        {
            List<BetHistory> history = new List<BetHistory>();
            if (betData == null || !betData.IsArray)
            {
                return history;
            }
            for (int i = 0; i < betData.Count; i++)
            {
                history.Add(new BetHistory(betData[i]["betPosition"].ToString(), ToDouble(betData[i]["betAmount"])));
            }
            return history;
        }

        private static object ToJsonNumber(double amount)
        {
            if (amount == Math.Floor(amount) && Math.Abs(amount) < long.MaxValue)
            {
                return (long)amount;
            }
            return amount;
        }

        private static double ToDouble(JsonData value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value.IsDouble)
            {
                return (double)value;
            }
            if (value.IsInt)
            {
                return (int)value;
            }
            if (value.IsLong)
            {
                return (long)value;
            }
            return double.Parse(value.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sits on a button spot: a left press held for 0.5 s, or a right press, removes the
        /// spot's bet, as BetClickDetector does for roulette.
        /// </summary>
        public class SpotPointerHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
        {
            private string _number;
            private Action<string> _onRemove;
            private bool _isLongPressed;

            public void Init(string number, Action<string> onRemove)
            {
                _number = number;
                _onRemove = onRemove;
            }

            public void OnPointerDown(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Right)
                {
                    _onRemove?.Invoke(_number);
                    return;
                }
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _isLongPressed = false;
                    CancelInvoke(nameof(OnLongPressed));
                    Invoke(nameof(OnLongPressed), LONG_PRESS_DURATION_FOR_UNDO);
                }
            }

            public void OnPointerUp(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    CancelInvoke(nameof(OnLongPressed));
                }
            }

            /// <summary>
            /// True once after a long press, so the click that follows its release is skipped.
            /// </summary>
            public bool ConsumeLongPress()
            {
                bool wasLongPressed = _isLongPressed;
                _isLongPressed = false;
                return wasLongPressed;
            }

            private void OnLongPressed()
            {
                _isLongPressed = true;
                _onRemove?.Invoke(_number);
            }
        }
    }
}
