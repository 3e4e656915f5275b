/*
 * Each GameRun is one test session against a fresh ServerHost and its own temporary data folder.
 * Boot hands both to Game.Boot, so a run built with boot false must call Boot before driving the
 * UI. The UI helpers address objects by slash-separated scene paths and act through StandInHost's
 * text commands, and the waiting helpers advance StandInHost until a condition holds. AtTable
 * chains Login, SetRooms and EnterTable. Dispose resets StandInHost, stops the server and deletes
 * the folder, then fails the test if the game recorded any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using CasinoGames;
using Example;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CasinoGames.Tests
{
    /// <summary>
    /// One run of the game as the start makes it: a fresh server stand-in on a free local port, the scenes built by
    /// the start, and the stand-in host's typed commands.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        /// <summary>
        /// These path prefixes end in a slash, so a child name is appended directly, as in
        /// LoginPanel + "LoginButton".
        /// </summary>
        public const string LoginPanel = "MainMenu/Root/Login/LoginPanel/";
        public const string SignUpPanel = "MainMenu/Root/Login/SignUpPanel/";
        public const string Lobby = "MainMenu/Root/Lobby/";
        public const string MenuMessage = "MainMenu/Root/Message/";
        /// <summary>The roulette spot red, named by the numbers it covers.</summary>
        public static readonly string Red = GameScene.Covering(GameScene.RedNumbers.Contains);
        /// <summary>
        /// One client is shared by every run, and admin posts block on .Result.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        public ServerHost Server { get; }
        /// <summary>
        /// The temporary folder given to Game.Boot as the game's data path; Dispose deletes it, and
        /// tests also write their own files into it.
        /// </summary>
        public string DataPath { get; }

        public GameRun(bool boot = true)
        {
            Server = ServerHost.Start();
            DataPath = Directory.CreateTempSubdirectory("casino-test").FullName;
            if (boot)
                Boot();
        }

        /// <summary>
        /// Boot can be called again on the same run to restart the game against the same server and
        /// DataPath without disposing anything.
        /// </summary>
        public void Boot()
        {
            Game.Boot(Server.BaseUrl, DataPath);
        }

        public string Do(string command)
        {
            // Returns StandInHost's reply text; Click treats an empty reply as success.
            return StandInHost.Execute(command);
        }

        public void Wait(float seconds)
        {
            StandInHost.Run(seconds);
        }

        /// <summary>
        /// Returns false on timeout instead of failing, so a caller can assert that something does
        /// not happen within the time.
        /// </summary>
        public bool Until(Func<bool> condition, float timeoutSeconds = 10)
        {
            return StandInHost.RunUntil(condition, timeoutSeconds);
        }

        public void WaitFor(Func<bool> condition, string what, float timeoutSeconds = 10)
        {
            // On timeout the failure message also carries StandInHost.ScreenText(), so the report
            // shows what was on screen.
            Assert.True(Until(condition, timeoutSeconds), "timed out waiting for " + what + "\n" + StandInHost.ScreenText());
        }

        public GameObject Find(string path)
        {
            return StandInHost.Find(path);
        }

        public string Text(string path)
        {
            GameObject target = Find(path);
            Assert.True(target != null, "no object at " + path);
            // Reads a Text component when the object has one and otherwise an InputField's text,
            // so labels and typed fields read the same way.
            return target.GetComponent<Text>() != null ? target.GetComponent<Text>().text : target.GetComponent<InputField>().text;
        }

        public bool Active(string path)
        {
            GameObject target = Find(path);
            // A path with no object counts as inactive, and activeInHierarchy also treats a child
            // of a hidden parent as inactive.
            return target != null && target.activeInHierarchy;
        }

        public bool Interactable(string path)
        {
            GameObject target = Find(path);
            // Reads interactable from the object's Button, and only for an object that exists and
            // is active.
            return target != null && target.activeInHierarchy && target.GetComponent<Button>().interactable;
        }

        public void Type(string path, string text)
        {
            Do("type " + path + " " + text);
        }

        public void Click(string path)
        {
            string result = Do("click " + path);
            // A non-empty reply from StandInHost fails the test and becomes the assertion message.
            Assert.True(result == "", result);
        }

        public void Login(string user = "player1", string password = "pass123")
        {
            WaitFor(() => Active(LoginPanel + "LoginButton"), "the login screen");
            Type(LoginPanel + "UserName", user);
            Type(LoginPanel + "Password", password);
            Click(LoginPanel + "LoginButton");
            // The lobby must show the typed user name as well as be active.
            WaitFor(() => Active(Lobby + "UserName") && Text(Lobby + "UserName") == user, "the lobby");
            // Either room button being active counts as the room list having arrived.
            WaitFor(() => Active(Lobby + "Rooms/FunTargetTimer") || Active(Lobby + "Rooms/FunTarget"), "the rooms");
            // Admin updates reach only a connected socket; give the server a moment to list it.
            WaitFor(() => SocketController.instance.IsConnected(), "the socket");
            Wait(0.5f);
        }

        /// <summary>Posts an admin call to the server stand-in, as its operator would.</summary>
        public void Admin(string call, object body)
        {
            // System.Text.Json's defaults keep the anonymous-object property names as written,
            // such as roulleteRoomId.
            var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            HttpResponseMessage response = Http.PostAsync(Server.BaseUrl + "/admin/" + call, content).Result;
            // Any non-success status fails the test with the call name and the status code.
            Assert.True(response.IsSuccessStatusCode, call + ": " + response.StatusCode);
        }

        /// <summary>The path of the table scene entered last, with a trailing slash.</summary>
        public string Scene { get; private set; }

        /// <summary>
        /// The room button is named after the GameTypes value and the scene root after the Scenes
        /// value. The two are passed separately because GreenTable and manual mode open the
        /// RouletteTimer scene.
        /// </summary>
        public void EnterTable(GameTypes room, Scenes scene)
        {
            Click(Lobby + "Rooms/" + room);
            WaitFor(() => Active(scene + "/Root/CloseButton"), scene.ToString());
            // Scene is set only once the table's close button shows; its trailing slash lets
            // callers write Scene + "Root/...".
            Scene = scene + "/";
        }

        /// <summary>
        /// A logged-in player at a table with short rounds, once betting is open (manual mode: once its panel shows).
        /// </summary>
        public static GameRun AtTable(GameTypes room, Scenes scene, string user = "player1", string password = "pass123", int resultSeconds = 5)
        {
            // Betting windows are set to 16 seconds before entering, so WaitForBetting(12) can
            // find a window with at least 12 seconds left.
            var run = new GameRun();
            run.Login(user, password);
            run.SetRooms(16, resultSeconds);
            run.EnterTable(room, scene);
            // A manual-mode table is awaited by its spin button, not by a betting countdown.
            if (room == GameTypes.RouletteTimerManualMode)
                run.WaitFor(() => run.Active(run.Scene + "Root/ManualMode/SpinButton"), "the manual-mode panel");
            else
                run.WaitForBetting(12);
            return run;
        }

        /// <summary>Waits for a betting window with at least that many seconds left on the countdown.</summary>
        public void WaitForBetting(int secondsLeft = 9)
        {
            // All three conditions are read again on every step. A countdown text that is not an
            // integer counts as not ready. With secondsLeft 9, a countdown showing 8 keeps the
            // wait going until the next round's window.
            WaitFor(() => InGameManager.instance != null && InGameManager.instance.GetCurrentState() == "betting"
                && InGameManager.instance.GetFlags().IsTimeAvailableToBet
                && int.TryParse(Text(Scene + "Root/CountDown/Text"), out int left) && left >= secondsLeft, "a betting window", 40);
        }

        public void WaitForNextRound(int secondsLeft = 12)
        {
            // The game id is taken before the wait, and a different id marks the next round. That
            // round's betting window is then awaited as well.
            string gameId = InGameManager.instance.GetTableRoomDetails().gameId;
            WaitFor(() => InGameManager.instance.GetTableRoomDetails().gameId != gameId, "the next round", 40);
            WaitForBetting(secondsLeft);
        }

        public double Stake(string betNumber)
        {
            // Reads the private _betData list of BetHandller.instance through Builder.Get. First
            // throws if no entry exists for that bet number.
            return Builder.Get<List<BetData>>(BetHandller.instance, "_betData").First(b => b.betNumber == betNumber).totalBetAmt;
        }

        /// <summary>
        /// Ten rooms with ids 101 to 110, one per lobby game type; only the FunTarget room, 102,
        /// has isTakeBet set.
        /// </summary>
        private static readonly (int id, int gameType, int isTakeBet)[] SeedRooms =
        {
            (101, (int)GameTypes.FunTargetTimer, 0), (102, (int)GameTypes.FunTarget, 1), (103, (int)GameTypes.Spin2WinProTimer, 0),
            (104, (int)GameTypes.AmericanRoulette, 0), (105, (int)GameTypes.AB_Spin, 0), (106, (int)GameTypes.RouletteTimer, 0),
            (107, (int)GameTypes.GreenTable, 0), (108, (int)GameTypes.RouletteTimerManualMode, 0), (109, (int)GameTypes.FunCasino, 0),
            (110, (int)GameTypes.GoldenJackpot, 0)
        };

        /// <summary>Replaces the rooms by the seeded ones with other round lengths, leaving out some ids.</summary>
        public void SetRooms(int bettingSeconds, int resultSeconds, params int[] leaveOut)
        {
            // The posted list replaces the server's rooms; leaveOut drops rooms by id. For
            // example, SetRooms(20, 8, 110) sends nine rooms without GoldenJackpot, each with
            // status "1" and a 5000 bet limit.
            Admin("rooms", SeedRooms.Where(r => !leaveOut.Contains(r.id)).Select(r => new
            {
                roulleteRoomId = r.id, roomTitle = "Room " + r.id, bettingSeconds, resultSeconds,
                isTakeBet = r.isTakeBet, status = "1", gameType = r.gameType, betLimit = 5000
            }).ToArray());
        }

        public void Dispose()
        {
            // The exceptions are copied first and asserted last, so the reset, the server stop and
            // the folder deletion run even when the assertion fails.
            string[] exceptions = StandInHost.Exceptions.ToArray();
            StandInHost.Reset(DataPath);
            Server.Stop();
            try
            {
                // An IOException from the deletion is swallowed, leaving the folder behind instead
                // of failing the test.
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
            Assert.True(exceptions.Length == 0, "the game threw:\n" + string.Join("\n", exceptions));
        }
    }
}
