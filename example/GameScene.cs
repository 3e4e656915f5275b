// Part of the start: one prefab per game scene (the table with its spots, chips, bet buttons, balance, countdown,
// history, wheel, pop-ups and screens) out of the real classes in src/, buttons wired as the scene calls them.
using System.Collections.Generic;
using System.Linq;
using CasinoGames;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static class GameScene
    {
        private static readonly int[] EuropeanWheel = { 0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13, 36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14, 31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26 };
        private static readonly int[] AmericanWheel = { 0, 28, 9, 26, 30, 11, 7, 20, 32, 17, 5, 22, 34, 15, 3, 24, 36, 13, 1, 37, 27, 10, 25, 29, 12, 8, 19, 31, 18, 6, 21, 33, 16, 4, 23, 35, 14, 2 };
        public static readonly int[] RedNumbers = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
        private static readonly double[] ChipAmounts = { 1, 5, 10, 50, 100, 500 };

        public static bool IsRoulette(Scenes scene)
        {
            return scene == Scenes.AmericanRoulette || scene == Scenes.RouletteTimer || scene == Scenes.FunCasino || scene == Scenes.GoldenJackpot;
        }

        public static GameObject Build(Scenes scene, Transform prefabs)
        {
            bool roulette = IsRoulette(scene);
            GameObject sceneRoot = Obj(scene.ToString(), prefabs);
            Canvas canvas = sceneRoot.AddComponent<Canvas>();
            InGameManager inGameManager = sceneRoot.AddComponent<InGameManager>();
            InGameUiManager ui = sceneRoot.AddComponent<InGameUiManager>();
            BetHandller bets = sceneRoot.AddComponent<BetHandller>();
            Transform root = Obj("Root", sceneRoot.transform).transform;

            // Table, zoom target, chips parent and the win token
            GameObject table = Obj("Table", sceneRoot.transform);
            Transform zoomTarget = Obj("ZoomTarget", sceneRoot.transform).transform;
            zoomTarget.localScale = new Vector3(1.2f, 1.2f, 1);
            Transform chipsOnTable = Obj("ChipsOnTable", sceneRoot.transform).transform;

            BetClickDetector clickDetector = null;
            if (roulette)
            {
                BuildRouletteTable(table.transform, scene == Scenes.AmericanRoulette);
                clickDetector = table.AddComponent<BetClickDetector>();
                Transform highLights = Obj("HighLights", sceneRoot.transform).transform;
                for (int n = 0; n <= 37; n++)
                {
                    Obj(n.ToString(), highLights, false);
                }
                clickDetector.isShowHighLightEffect = true;
                Set(clickDetector, "_betHighLightEffectParent", highLights);
                Set(clickDetector, "_circularBetsParent", highLights);
                Set(clickDetector, "numberColliderData", table.transform);
            }
            else
            {
                BuildNumberTable(table.transform);
            }
            GameObject token = Img("Token", table.transform, false).gameObject;

            // Texts and table buttons
            Text userName = Label("UserName", root);
            Text dateTime = Label("DateTime", root);
            Text handId = Label("HandId", root);
            Text tableText = Label("TableText", root);
            var balance = new BalaneUi
            {
                balanceText = Label("Balance", root),
                totalBetText = Label("TotalBet", root),
                winAmtText = Label("Win", root),
                betPrefix = "",
                winPrefix = "",
                winColor = Color.yellow,
                normalColor = Color.white,
                isApplyWinColor = true
            };
            Btn("CloseButton", root, ui, "HandleClickEvent", "close");
            Btn("InfoButton", root, ui, "HandleClickEvent", "info");
            Btn("RulesButton", root, ui, "HandleClickEvent", "rules");
            Btn("PlayHistoryButton", root, ui, "HandleClickEvent", "playHistory");
            Btn("ZoomButton", root, ui, "HandleClickEvent", "toggleZoom");
            GameObject zoomOff = Obj("ZoomOff", root, false);

            GameObject strip = Obj("Strip", root, false);
            Text stripText = Label("Text", strip.transform);
            var warning = new WarningPopUP { popUP = Obj("Warning", root, false) };
            warning.warningText = Label("Text", warning.popUP.transform);
            var winning = new WinningPopUP { parentPopUp = Obj("WinPopUp", root, false) };
            winning.bonusText = Label("Bonus", winning.parentPopUp.transform);
            winning.winText = Label("Win", winning.parentPopUp.transform);

            // Chips to choose
            Transform chipsParent = Obj("Chips", root).transform;
            var chips = new AmountChipsData { chipsList = new List<AmountChipsData.ChipsAmt>() };
            foreach (double amount in ChipAmounts)
            {
                Button chip = Btn("Chip" + amount, chipsParent);
                chips.chipsList.Add(new AmountChipsData.ChipsAmt { amt = amount, button = chip, activeEffect = Obj("Selected", chip.transform, false) });
            }

            // Bet buttons
            Transform buttonsParent = Obj("Buttons", root).transform;
            var buttons = new ButtonsUI
            {
                submitBet = new ButtonsUI.ButtonData { button = Btn("Submit", buttonsParent) },
                prevBet = new ButtonsUI.ButtonData { button = Btn("PrevBet", buttonsParent) },
                takeBet = new ButtonsUI.ButtonData { button = Btn("TakeBet", buttonsParent) },
                cancelBet = new ButtonsUI.ButtonData { button = Btn("Clear", buttonsParent) },
                cancelSpecificBet = new ButtonsUI.ButtonData { button = Btn("ClearLast", buttonsParent) },
                doubleUp = new ButtonsUI.ButtonData { button = Btn("DoubleUp", buttonsParent) }
            };
            var betButtons = new List<ButtonsUI.AdditionalButtons>();
            string[] betButtonEvents = roulette ? new[] { "undo" } : new[] { "odd", "even", "undo" };
            foreach (string eventName in betButtonEvents)
            {
                string name = char.ToUpper(eventName[0]) + eventName.Substring(1);
                betButtons.Add(new ButtonsUI.AdditionalButtons { eventName = eventName, button = Btn(name, buttonsParent) });
            }
            buttons.betButtons = betButtons.ToArray();
            if (scene == Scenes.Spin2WinProTimer)
            {
                Btn("Red", buttonsParent, bets, "PlaceBetColorWise", 0);
                Btn("Green", buttonsParent, bets, "PlaceBetColorWise", 1);
                Btn("Black", buttonsParent, bets, "PlaceBetColorWise", 2);
            }

            CountDownUiManager countDown = BuildCountDown(root);
            HistoryUiManager history = BuildHistory(root, scene, prefabs);
            BuildWheel(root, scene);

            var manualMode = new ManualModeUI();
            if (scene == Scenes.RouletteTimer)
            {
                manualMode.panel = Obj("ManualMode", root, false);
                manualMode.spinButton = Btn("SpinButton", manualMode.panel.transform);
                manualMode.autoSpinButton = Btn("AutoSpinButton", manualMode.panel.transform);
                manualMode.autoSpinActiveEffect = Obj("AutoSpinOn", manualMode.panel.transform, false);
            }

            GameObject winningPanel = null;
            if (scene == Scenes.GoldenJackpot)
            {
                winningPanel = Obj("WinningPanel", root);
                ResultCard(winningPanel.transform);
            }

            // Screens
            GameObject loading = Obj("Loading", root, false);
            Label("Text", loading.transform, "Loading...");
            GameObject info = Obj("Info", root, false);
            Label("Text", info.transform, "Place your chips before the timer ends; a win pays on the drawn number.");
            Close("CloseButton", info.transform, info);
            GameObject rules = Obj("Rules", root, false);
            Label("Text", rules.transform, "Single number pays 10 to 1 on ten-number tables and 36 to 1 on roulette.");
            Close("CloseButton", rules.transform, rules);
            GameObject playHistory = Obj("PlayHistory", root, false);
            PlayHistoryUiManager playHistoryUi = playHistory.AddComponent<PlayHistoryUiManager>();
            Set(playHistoryUi, "rowContainer", Obj("Rows", playHistory.transform).transform);
            Set(playHistoryUi, "rowPrefab", HistoryRow(prefabs));
            Close("CloseButton", playHistory.transform, playHistory);
            GameObject message = MainMenuScene.BuildMessage(root);
            var screens = new List<Screens>
            {
                new Screens { screenName = InGameScreens.Loading, screenObject = loading },
                new Screens { screenName = InGameScreens.InfoScreen, screenObject = info },
                new Screens { screenName = InGameScreens.Rules, screenObject = rules },
                new Screens { screenName = InGameScreens.History, screenObject = playHistory },
                new Screens { screenName = InGameScreens.Message, screenObject = message }
            };

            Set(inGameManager, "_countDownUiManagerScript", countDown);
            Set(inGameManager, "betLockTime", 5);
            Set(inGameManager, "_flags", new Flags { IsJustEnterOrResume = true });
            Set(inGameManager, "_handIdText", handId);

            Set(ui, "_canvas", canvas);
            Set(ui, "_rootObject", root.gameObject);
            Set(ui, "screens", screens);
            Set(ui, "userName", userName);
            Set(ui, "dateTimeText", dateTime);
            Set(ui, "_winningPopUP", winning);
            Set(ui, "_warningPopUP", warning);
            Set(ui, "userNamePrefix", "User : ");
            Set(ui, "_manualMode", manualMode);
            ui.zoomDeactivateEffect = zoomOff;
            Set(ui, "messageStripObj", strip);
            Set(ui, "stripText", stripText);

            Set(bets, "_balanceUI", balance);
            Set(bets, "_buttonsUI", buttons);
            Set(bets, "_bettingPlaceData", new BetHandller.BettingPlaceData
            {
                betParentTransform = table.transform,
                betClickDetector = clickDetector,
                chipsSpawnParent = chipsOnTable,
                chipsPrefab = ChipPrefab(prefabs)
            });
            Set(bets, "_amountChipsData", chips);
            Set(bets, "_chipsSpriteData", new List<ChipsSpriteData>
            {
                new ChipsSpriteData { spirte = BlankSprite, amt = 1 },
                new ChipsSpriteData { spirte = BlankSprite, amt = 100 },
                new ChipsSpriteData { spirte = BlankSprite, amt = 500 }
            });
            Set(bets, "tableText", tableText);
            Set(bets, "_positionChangeData", new PositionChangeData
            {
                positionData = new List<PositionChangeData.PositionData>
                {
                    new PositionChangeData.PositionData { objectTransform = table.transform, targetTransform = zoomTarget }
                }
            });
            Set(bets, "token", token);
            Set(bets, "winningScreenPanel", winningPanel);
            return sceneRoot;
        }

        /// <summary>Roulette: groups named by bet type holding "Number"-tagged collider spots.</summary>
        private static void BuildRouletteTable(Transform table, bool isAmerican)
        {
            Transform singles = Obj("0", table).transform;
            Spot(singles, "0", 0, 2, 1);
            if (isAmerican)
                Spot(singles, "37", 0, 0, 1);
            for (int n = 1; n <= 36; n++)
            {
                GameObject spot = Spot(singles, n.ToString(), X(n), Y(n), 1);
                Obj("ChipsPos", spot.transform);
                Obj("HighLightEffect", spot.transform, false);
            }

            Transform splits = Obj("50", table).transform;
            for (int n = 1; n <= 36; n++)
            {
                if (n % 3 != 0)
                    Spot(splits, n + "_" + (n + 1), X(n), Y(n) + 0.5f, 0.3f);
                if (n <= 33)
                    Spot(splits, n + "_" + (n + 3), X(n) + 0.5f, Y(n), 0.3f);
            }

            Transform streets = Obj("51", table).transform;
            for (int n = 1; n <= 34; n += 3)
            {
                Spot(streets, n + "s" + (n + 1) + "s" + (n + 2), X(n), -0.6f, 0.3f);
            }

            // Outside spots are named by all the numbers they cover, ascending, joined by "_".
            Transform dozens = Obj("1", table).transform;
            Spot(dozens, Covering(n => n <= 12), 2.5f, -1.5f, 0.8f);
            Spot(dozens, Covering(n => n > 12 && n <= 24), 6.5f, -1.5f, 0.8f);
            Spot(dozens, Covering(n => n > 24), 10.5f, -1.5f, 0.8f);
            Transform columns = Obj("2", table).transform;
            Spot(columns, Covering(n => n % 3 == 1), 13, 0, 0.8f);
            Spot(columns, Covering(n => n % 3 == 2), 13, 1, 0.8f);
            Spot(columns, Covering(n => n % 3 == 0), 13, 2, 0.8f);
            Transform halves = Obj("3", table).transform;
            Spot(halves, Covering(n => n <= 18), 1.5f, -2.5f, 0.8f);
            Spot(halves, Covering(n => n > 18), 11.5f, -2.5f, 0.8f);
            Transform evenOdd = Obj("5", table).transform;
            Spot(evenOdd, Covering(n => n % 2 == 0), 3.5f, -2.5f, 0.8f);
            Spot(evenOdd, Covering(n => n % 2 == 1), 9.5f, -2.5f, 0.8f);
            Transform colours = Obj("6", table).transform;
            Spot(colours, Covering(RedNumbers.Contains), 5.5f, -2.5f, 0.8f);
            Spot(colours, Covering(n => !RedNumbers.Contains(n)), 7.5f, -2.5f, 0.8f);
        }

        /// <summary>The numbers 1–36 an outside spot covers, ascending, joined by "_".</summary>
        public static string Covering(System.Func<int, bool> covers)
        {
            return string.Join("_", Enumerable.Range(1, 36).Where(covers));
        }

        private static float X(int n)
        {
            return (n - 1) / 3 + 1;
        }

        private static float Y(int n)
        {
            return (n - 1) % 3;
        }

        private static GameObject Spot(Transform group, string name, float x, float y, float size)
        {
            GameObject spot = Obj(name, group, x, y);
            spot.tag = "Number";
            spot.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
            return spot;
        }

        /// <summary>Ten-number tables: spots are UI buttons named by their numbers.</summary>
        private static void BuildNumberTable(Transform table)
        {
            Transform singles = Obj("0", table).transform;
            for (int n = 1; n <= 10; n++)
            {
                Button spot = Btn(n.ToString(), singles, n, 0);
                Label("Text", spot.transform, n.ToString());
                Obj("ChipsPos", spot.transform);
            }
        }

        private static CountDownUiManager BuildCountDown(Transform root)
        {
            GameObject countDownObject = Obj("CountDown", root);
            CountDownUiManager countDown = countDownObject.AddComponent<CountDownUiManager>();
            Set(countDown, "_countDownText", Label("Text", countDownObject.transform));
            Set(countDown, "_blinkEffect", Obj("Blink", countDownObject.transform, false));
            Set(countDown, "_imageBar", Img("Bar", countDownObject.transform));
            Set(countDown, "_countDownPrefix", "");
            Set(countDown, "blinkStartCountDown", 10);
            Set(countDown, "blinkStopCountDown", 5);
            Set(countDown, "barMaxFillAmount", 1f);
            Set(countDown, "_colorData", new CountDownUiManager.ColorData
            {
                isApplyColorToBars = true,
                colors = new List<CountDownUiManager.ColorData.Colors>
                {
                    new CountDownUiManager.ColorData.Colors { color = Color.red, maxTimeToShowThisColor = 5 },
                    new CountDownUiManager.ColorData.Colors { color = Color.yellow, maxTimeToShowThisColor = 10 },
                    new CountDownUiManager.ColorData.Colors { color = Color.green, maxTimeToShowThisColor = 999 }
                }
            });
            return countDown;
        }

        private static HistoryUiManager BuildHistory(Transform root, Scenes scene, Transform prefabs)
        {
            GameObject historyObject = Obj("History", root);
            HistoryUiManager history = historyObject.AddComponent<HistoryUiManager>();
            var slots = new List<HistoryUiManager.HistoryElement>();
            if (scene != Scenes.GoldenJackpot)
            {
                for (int i = 0; i < 10; i++)
                {
                    Image slot = Img("Slot" + i, historyObject.transform);
                    slots.Add(new HistoryUiManager.HistoryElement
                    {
                        bgImage = slot,
                        historyText = Label("Number", slot.transform),
                        bonusText = Label("Bonus", slot.transform)
                    });
                }
            }
            Set(history, "historyTexts", slots.ToArray());
            history.redSprite = BlankSprite;
            history.blackSprite = BlankSprite;
            Set(history, "_historySpriteData", new HistoryUiManager.HitoryBgSpriteData { greenColor = BlankSprite, redColor = BlankSprite, purpleColor = BlankSprite });
            if (scene == Scenes.GoldenJackpot)
            {
                GameObject list = Obj("List", historyObject.transform);
                Set(history, "historyScrollRect", list.AddComponent<ScrollRect>());
                Set(history, "container", Obj("Content", list.transform).transform);
                GameObject card = Obj("HistoryCard", prefabs);
                ResultCard(card.transform);
                Set(history, "historyPrefab", card);

                Transform stats = Obj("Stats", historyObject.transform).transform;
                var statsUI = new NumberStatsUI
                {
                    redNumberColor = Color.red,
                    blackNumberColor = Color.black,
                    zeroNumberColor = Color.green,
                    hotNumbers = StatSlots("Hot", stats),
                    coldNumbers = StatSlots("Cold", stats),
                    redPercent = Label("Red", stats),
                    blackPercent = Label("Black", stats),
                    evenPercent = Label("Even", stats),
                    oddPercent = Label("Odd", stats)
                };
                Set(history, "_numberStatsUI", statsUI);
            }
            return history;
        }

        private static NumberStatsUI.NumberData[] StatSlots(string prefix, Transform parent)
        {
            return Enumerable.Range(0, 5).Select(i =>
            {
                Image image = Img(prefix + i, parent);
                return new NumberStatsUI.NumberData { img = image, txt = Label("Text", image.transform) };
            }).ToArray();
        }

        /// <summary>The Golden Jackpot result card: number, even/odd, half, dozen, column and colour.</summary>
        private static void ResultCard(Transform card)
        {
            Label("NumberText", card);
            Label("OddEventText", card);
            Label("Result", card);
            Label("Result (1)", card);
            Label("Col", card);
            Img("ColorImg", card);
        }

        private static void BuildWheel(Transform root, Scenes scene)
        {
            GameObject wheelObject = Obj("Wheel", root);
            FunTargetTimerWheelController wheel = wheelObject.AddComponent<FunTargetTimerWheelController>();
            wheel.wheel = Obj("Disc", wheelObject.transform).transform;
            wheel.lastWinText = Label("LastWin", wheelObject.transform);
            wheel.wheelOverlay = Obj("Overlay", wheelObject.transform, false);
            int[] numbers = !IsRoulette(scene) ? Enumerable.Range(1, 10).ToArray()
                : scene == Scenes.AmericanRoulette ? AmericanWheel : EuropeanWheel;
            wheel.wheelNumbers = numbers.Select(n => n.ToString()).ToList();
        }

        private static GameObject ChipPrefab(Transform prefabs)
        {
            Image chip = Img("Chip", prefabs);
            Label("Text", chip.transform);
            return chip.gameObject;
        }

        private static GameObject HistoryRow(Transform prefabs)
        {
            GameObject row = Obj("HistoryRow", prefabs);
            foreach (string column in new[] { "SrNo", "GameID", "Play", "Win", "BallPos" })
            {
                Label(column, row.transform);
            }
            return row;
        }
    }
}
