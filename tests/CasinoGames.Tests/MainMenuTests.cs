/*
 * These xUnit tests cover the main menu, and each holds its own GameRun in a using declaration so
 * Dispose tears it down and reports any game exception. They drive the login, sign-up, lobby,
 * wallet, add-cash and withdraw screens by typing and clicking at scene paths, then read texts and
 * active states back. Server-side state is changed through GameRun.Admin to check that settings,
 * user and room updates reach the running game. Some tests call Boot again on the same run to
 * restart the game with the same server and data folder.
 */
using System.IO;
using System.Linq;
using CasinoGames;
using Example;
using UnityEngine;
using Xunit;
using static CasinoGames.Tests.GameRun;

namespace CasinoGames.Tests
{
    /// <summary>
    /// The assembly disables test parallelization, so these tests run one at a time while sharing
    /// static StandInHost state and the game's static instance fields.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>
        /// The client refuses an empty user name first and then an empty password. A wrong password
        /// is refused by the server, and the right one reaches the lobby.
        /// </summary>
        [Fact]
        public void LogIn_RefusesEmptyFieldsAndWrongPassword_ThenShowsTheLobby()
        {
            using var run = new GameRun();
            run.WaitFor(() => run.Active(LoginPanel + "LoginButton"), "the login screen");
            run.Click(LoginPanel + "LoginButton");
            // The error is read right after the click with no wait, so these two refusals happen
            // without a server reply.
            Assert.Equal("Please enter username or mobile no", run.Text(LoginPanel + "Error"));
            run.Type(LoginPanel + "UserName", "player1");
            run.Click(LoginPanel + "LoginButton");
            Assert.Equal("Password should not be empty", run.Text(LoginPanel + "Error"));

            run.Type(LoginPanel + "Password", "wrong");
            run.Click(LoginPanel + "LoginButton");
            // The wrong password goes to the server, so the test waits for a non-empty error.
            run.WaitFor(() => run.Text(LoginPanel + "Error") != "", "the server's refusal");
            Assert.Contains("password", run.Text(LoginPanel + "Error").ToLower());
            // After the server's refusal both fields are expected to be cleared.
            Assert.Equal("", run.Text(LoginPanel + "UserName"));
            Assert.Equal("", run.Text(LoginPanel + "Password"));

            run.Login("player1", "pass123");
            // Other tests build on this 10000 starting balance, for example 9900 after a 100
            // stake.
            Assert.Equal("10000", run.Text(Lobby + "Balance"));
            // For this account every room in MainMenuScene.LobbyRooms must be active; the room
            // name is the failure message.
            Assert.All(MainMenuScene.LobbyRooms, room => Assert.True(run.Active(Lobby + "Rooms/" + room), room.ToString()));
            Assert.False(run.Active("MainMenu/Root/Login"));
            Assert.True(SocketController.instance.IsConnected());
        }

        /// <summary>
        /// Ticking RememberMe before logging in makes the next Boot prefill both fields and keep
        /// the tick shown.
        /// </summary>
        [Fact]
        public void RememberMe_FillsTheFieldsAtTheNextStart()
        {
            using var run = new GameRun();
            run.WaitFor(() => run.Active(LoginPanel + "LoginButton"), "the login screen");
            run.Click(LoginPanel + "RememberMe");
            Assert.True(run.Active(LoginPanel + "RememberTick"));
            run.Login("player1", "pass123");

            // The restart keeps the same server and DataPath because no new GameRun is made.
            run.Boot();
            run.WaitFor(() => run.Active(LoginPanel + "LoginButton"), "the login screen after the restart");
            // A short wait after the login screen appears gives it time to fill the fields.
            run.Wait(0.2f);
            Assert.Equal("player1", run.Text(LoginPanel + "UserName"));
            Assert.Equal("pass123", run.Text(LoginPanel + "Password"));
            Assert.True(run.Active(LoginPanel + "RememberTick"));
        }

        [Fact]
        public void SignUp_RefusesBadInput_ThenRegistersOnce()
        {
            using var run = new GameRun();
            run.WaitFor(() => run.Active(LoginPanel + "SignUpButton"), "the login screen");
            run.Click(LoginPanel + "SignUpButton");
            Assert.True(run.Active(SignUpPanel + "SignUpButton"));

            // Fills all three fields, submits, and reads the error immediately, so only
            // client-side refusals show in the returned text.
            string SignUp(string mobile, string password, string confirm)
            {
                run.Type(SignUpPanel + "Mobile", mobile);
                run.Type(SignUpPanel + "Password", password);
                run.Type(SignUpPanel + "ConfirmPassword", confirm);
                run.Click(SignUpPanel + "SignUpButton");
                return run.Text(SignUpPanel + "Error");
            }

            // The refusals are checked in order: an empty mobile, a five-digit mobile, mismatched
            // passwords, and then a ten-digit mobile that is still refused as invalid.
            Assert.Equal("All fields are require", SignUp("", "a1", "a1"));
            Assert.Equal("Please enter valid Mobile Number", SignUp("12345", "a1", "a1"));
            Assert.Equal("Password and Confirm password does not match", SignUp("9000011111", "a1", "b2"));
            Assert.Equal("Please enter valid Mobile Number", SignUp("0000000000", "a1", "a1"));

            // A valid sign-up returns to the login panel and shows a confirmation message that
            // must be dismissed.
            SignUp("9000011111", "secret1", "secret1");
            run.WaitFor(() => run.Active(MenuMessage + "Text"), "the sign-up message");
            Assert.Equal("Sign up successfull. Please login", run.Text(MenuMessage + "Text"));
            Assert.True(run.Active(LoginPanel + "LoginButton"));
            run.Click(MenuMessage + "Single/OkButton");

            run.Click(LoginPanel + "SignUpButton");
            // Signing up again with the same mobile is refused by the server, so the test waits
            // for the error; the mobile field is then cleared.
            SignUp("9000011111", "secret1", "secret1");
            run.WaitFor(() => run.Text(SignUpPanel + "Error") != "", "the refusal of a used mobile");
            Assert.Equal("", run.Text(SignUpPanel + "Mobile"));

            run.Click(SignUpPanel + "BackButton");
            // The account just registered can log in with its password.
            run.Login("9000011111", "secret1");
        }

        /// <summary>
        /// player2 sees only its assigned rooms. Then, in a second run, each room opens its
        /// expected scene with the right room flags and closes back to the lobby.
        /// </summary>
        [Fact]
        public void Lobby_ShowsTheAssignedRooms_AndEveryRoomOpensItsScene()
        {
            using var run = new GameRun();
            run.Login("player2", "pass456");
            Assert.True(run.Active(Lobby + "Rooms/FunTargetTimer"));
            Assert.True(run.Active(Lobby + "Rooms/FunTarget"));
            Assert.False(run.Active(Lobby + "Rooms/AmericanRoulette"));
            Assert.False(run.Active(Lobby + "Rooms/GoldenJackpot"));
            // The first game is quit before a second run boots; both runs are disposed when the
            // method ends.
            run.Do("quit");

            using var all = new GameRun();
            all.Login();
            // GreenTable and manual mode both open the RouletteTimer scene and are told apart by
            // isGreenTable and isManualMode in the room data.
            var expected = new (GameTypes room, Scenes scene)[]
            {
                (GameTypes.FunTargetTimer, Scenes.FunTargetTimer), (GameTypes.FunTarget, Scenes.FunTarget),
                (GameTypes.Spin2WinProTimer, Scenes.Spin2WinProTimer), (GameTypes.AmericanRoulette, Scenes.AmericanRoulette),
                (GameTypes.AB_Spin, Scenes.AB_Spin), (GameTypes.RouletteTimer, Scenes.RouletteTimer),
                (GameTypes.GreenTable, Scenes.RouletteTimer), (GameTypes.RouletteTimerManualMode, Scenes.RouletteTimer),
                (GameTypes.FunCasino, Scenes.FunCasino), (GameTypes.GoldenJackpot, Scenes.GoldenJackpot)
            };
            foreach (var (room, scene) in expected)
            {
                all.Click(Lobby + "Rooms/" + room);
                all.WaitFor(() => all.Active(scene + "/Root/CloseButton"), scene + " for " + room);
                Assert.Equal(scene, GameManager.instance.GetCurrentScene());
                Assert.Equal(room == GameTypes.RouletteTimerManualMode, GameManager.instance.GetCurrentRoomData().isManualMode);
                Assert.Equal(room == GameTypes.GreenTable, GameManager.instance.GetCurrentRoomData().isGreenTable);
                // Closing the table returns to the lobby, so the next room's button can be
                // clicked.
                all.Click(scene + "/Root/CloseButton");
                all.WaitFor(() => all.Active(Lobby + "Rooms/" + room), "the lobby after " + scene);
            }
        }

        [Fact]
        public void Settings_FillTheTexts_AnOlderAppDownloadsTheUpdate_AndMaintenanceQuits()
        {
            using var run = new GameRun();
            run.Login();
            // The footer and header texts come from the server's settings.
            run.WaitFor(() => run.Text("MainMenu/Root/Footer").Contains("9000000000"), "the footer");
            Assert.Equal("Deposits and withdrawals within 24 hours", run.Text("MainMenu/Root/Header"));

            // Raising roulleteApkVersion to 2.0 shows the download screen and opens the downloaded
            // file, which StandInHost records in OpenedUrls.
            run.Admin("settings", new { roulleteApkVersion = "2.0" });
            run.WaitFor(() => run.Active("MainMenu/Root/AppDownload"), "the app download screen");
            run.WaitFor(() => StandInHost.OpenedUrls.Count > 0, "the downloaded app opened");
            Assert.True(File.Exists(StandInHost.OpenedUrls.Last().Replace("file://", "")));
            Assert.Contains("2.0", run.Text("MainMenu/Root/AppDownload/Version"));

            // With the version set back to 1.0 and maintenance on, the maintenance message shows,
            // and OK quits the app.
            run.Admin("settings", new { roulleteApkVersion = "1.0", maintainance = 1, maintainanceMsg = "Back soon" });
            run.WaitFor(() => run.Active(MenuMessage + "Text") && run.Text(MenuMessage + "Text") == "Back soon", "the maintenance message");
            run.Click(MenuMessage + "Single/OkButton");
            run.WaitFor(() => StandInHost.IsQuit, "the app to quit");
        }

        [Fact]
        public void AdminUpdates_ReachTheLobbyAndTheTable()
        {
            using var run = new GameRun();
            run.Login();
            // Each admin user update here is expected to reach the lobby over the socket that
            // Login waited for.
            run.Admin("user", new { userName = "player1", totalWallet = 7777 });
            run.WaitFor(() => run.Text(Lobby + "Balance") == "7777", "the new balance");

            run.Admin("settings", new { depositWithdrawMsg = "New hours" });
            run.WaitFor(() => run.Text("MainMenu/Root/Header") == "New hours", "the new header");

            // assignGames "1" hides the FunTarget room while FunTargetTimer stays.
            run.Admin("user", new { userName = "player1", assignGames = "1" });
            run.WaitFor(() => !run.Active(Lobby + "Rooms/FunTarget"), "the room hidden");
            Assert.True(run.Active(Lobby + "Rooms/FunTargetTimer"));

            run.Click(Lobby + "Rooms/FunTargetTimer");
            run.WaitFor(() => run.Active("FunTargetTimer/Root/CloseButton"), "the table");
            // While the player is at the FunTargetTimer table, its room (id 101) is dropped from
            // the list, and the table reports that the room does not exist.
            run.SetRooms(20, 8, 101);
            run.WaitFor(() => run.Active("FunTargetTimer/Root/Message/Text"), "the missing room message");
            Assert.Equal("This room does not exist", run.Text("FunTargetTimer/Root/Message/Text"));
            run.Click("FunTargetTimer/Root/Message/Single/OkButton");
            run.WaitFor(() => run.Active(Lobby + "UserName"), "the main menu");

            // A user status of 2 shows the blocked message.
            run.Admin("user", new { userName = "player1", status = 2 });
            run.WaitFor(() => run.Active(MenuMessage + "Text"), "the blocked message");
            Assert.Contains("blocked", run.Text(MenuMessage + "Text"));
        }

        [Fact]
        public void WalletMenu_OpensItsScreens_SharesTheLink_AndLogsOut()
        {
            using var run = new GameRun();
            run.Login();
            run.Click(Lobby + "WalletButton");
            // Each wallet item closes the wallet menu and opens its own screen, so the wallet
            // button is clicked again before the next item.
            Assert.True(run.Active(Lobby + "WalletMenu"));
            run.Click(Lobby + "WalletMenu/Recharge");
            Assert.True(run.Active("MainMenu/Root/AddCash"));
            Assert.False(run.Active(Lobby + "WalletMenu"));
            run.Click(Lobby + "WalletButton");
            run.Click(Lobby + "WalletMenu/Withdraw");
            Assert.True(run.Active("MainMenu/Root/Withdraw"));
            run.Click(Lobby + "WalletButton");
            run.Click(Lobby + "WalletMenu/Referral");
            Assert.True(run.Active("MainMenu/Root/Referral"));

            run.Click("MainMenu/Root/Referral/ShareButton");
            // Sharing records exactly one text: the server's signup link with the referral code
            // PLAYER1.
            Assert.Equal(new[] { run.Server.BaseUrl + "/signup?referralCode=PLAYER1" }, StandInHost.SharedTexts);

            run.Click(Lobby + "WalletButton");
            run.Click(Lobby + "WalletMenu/Logout");
            Assert.True(run.Active(LoginPanel + "LoginButton"));
            Assert.False(run.Active("MainMenu/Root/Lobby"));
            // Logout closes the socket and clears the stored token, and logging in again must
            // still work afterwards.
            run.WaitFor(() => !SocketController.instance.IsConnected(), "the socket closed");
            Assert.Null(PlayerDataManager.GetPlayerData().token);
            run.Login();
        }
    
        [Fact]
        public void AddCash_ChecksAmountRefNoAndScreenshot_ThenUploadsTheForm()
        {
            using var run = new GameRun();
            run.Login();
            const string add = "MainMenu/Root/AddCash/AddCashPanel/";
            const string pay = "MainMenu/Root/AddCash/PaymentPanel/";
            run.Click(Lobby + "WalletButton");
            run.Click(Lobby + "WalletMenu/Recharge");
            run.Click(add + "AddButton");
            // Validation runs in order: amount, then reference number, then screenshot. Each
            // refusal shows in the menu message and is dismissed with OK.
            Assert.Equal("Please enter amount to add.", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");

            // The Amount500 button fills the amount field with 500, and the payment panel then
            // shows it as "500 Rs.".
            run.Click(add + "Amount500");
            Assert.Equal("500", run.Text(add + "Amount"));
            run.Click(add + "AddButton");
            Assert.True(run.Active(pay + "ConfirmButton"));
            Assert.Equal("casino@upi", run.Text(pay + "Upi"));
            Assert.Equal("500 Rs.", run.Text(pay + "AddCashText"));
            run.Click(pay + "CopyButton");
            // The copy button puts the panel's Upi text into GUIUtility.systemCopyBuffer.
            Assert.Equal("casino@upi", GUIUtility.systemCopyBuffer);

            run.Click(pay + "ConfirmButton");
            Assert.Equal("Please enter Ref No.", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");
            run.Type(pay + "RefNo", "TX123");
            run.Click(pay + "ConfirmButton");
            Assert.Equal("Screenshot should not be empty.", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");

            string picture = Path.Combine(run.DataPath, "receipt.png");
            // A 3 by 2 red texture (six pixels) is saved as a PNG in the data folder for the
            // picker to return.
            var texture = new Texture2D(3, 2);
            texture.SetPixels(Enumerable.Repeat(Color.red, 6).ToArray());
            File.WriteAllBytes(picture, texture.EncodeToPNG());
            // gallery queues the file for the next picker request. After it is used once, a second
            // upload click picks nothing, as the check below shows.
            run.Do("gallery " + picture);
            run.Click(pay + "UploadButton");
            run.WaitFor(() => run.Active(pay + "Screenshot"), "the picked screenshot");
            // The remove button hides the screenshot preview again.
            run.Click(pay + "Screenshot/RemoveButton");
            Assert.False(run.Active(pay + "Screenshot"));
            run.Click(pay + "UploadButton");
            run.Wait(0.3f);
            Assert.False(run.Active(pay + "Screenshot"));
            run.Do("gallery " + picture);
            run.Click(pay + "UploadButton");
            run.WaitFor(() => run.Active(pay + "Screenshot"), "the picked screenshot again");

            // With amount, reference and screenshot all set, confirming uploads the form, closes
            // the add cash screen and shows a message about the request.
            run.Click(pay + "ConfirmButton");
            run.WaitFor(() => !run.Active("MainMenu/Root/AddCash"), "the add cash screen closed");
            Assert.Contains("request", run.Text(MenuMessage + "Text").ToLower());
        }

        [Fact]
        public void AddCashOnAndroid_ChecksTheAmount_ThenSendsTheRequest()
        {
            // Platform is static on StandInHost, so the finally block puts WindowsPlayer back for
            // the tests that follow.
            StandInHost.Platform = RuntimePlatform.Android;
            try
            {
                using var run = new GameRun();
                run.Login();
                run.Click(Lobby + "WalletButton");
                run.Click(Lobby + "WalletMenu/Withdraw");
                // On Android the add-cash button sits on the withdraw screen, and the wallet menu
                // shows no Recharge item.
                Assert.True(run.Active("MainMenu/Root/Withdraw/Android/AddCashButton"));
                Assert.False(run.Active(Lobby + "WalletMenu/Recharge"));
                run.Click("MainMenu/Root/Withdraw/Android/AddCashButton");
                Assert.Equal("Please enter amount", run.Text(MenuMessage + "Text"));
                run.Click(MenuMessage + "Single/OkButton");
                run.Type("MainMenu/Root/Withdraw/Amount", "300");
                run.Click("MainMenu/Root/Withdraw/Android/AddCashButton");
                run.WaitFor(() => run.Active(MenuMessage + "Text"), "the server's answer");
                Assert.Contains("request", run.Text(MenuMessage + "Text").ToLower());
                // The amount field is cleared once the request is sent.
                Assert.Equal("", run.Text("MainMenu/Root/Withdraw/Amount"));
            }
            finally
            {
                StandInHost.Platform = RuntimePlatform.WindowsPlayer;
            }
        }

        [Fact]
        public void Withdraw_RefusesEmptyTooLargeAndNonNumericAmounts_ThenRefreshesTheBalance()
        {
            using var run = new GameRun();
            run.Login();
            run.Click(Lobby + "WalletButton");
            run.Click(Lobby + "WalletMenu/Withdraw");
            run.Click("MainMenu/Root/Withdraw/WithdrawButton");
            Assert.Equal("Please enter amount", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");
            // 20000 is above the 10000 balance and is refused by the client.
            run.Type("MainMenu/Root/Withdraw/Amount", "20000");
            run.Click("MainMenu/Root/Withdraw/WithdrawButton");
            Assert.Equal("Entered amount is greater than available balance", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");
            // Non-numeric text gets the same message as an empty amount.
            run.Type("MainMenu/Root/Withdraw/Amount", "abc");
            run.Click("MainMenu/Root/Withdraw/WithdrawButton");
            Assert.Equal("Please enter amount", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");

            run.Type("MainMenu/Root/Withdraw/Amount", "2500");
            run.Click("MainMenu/Root/Withdraw/WithdrawButton");
            // Withdrawing 2500 from 10000 leaves 7500, which shows once the balance is fetched
            // again.
            run.WaitFor(() => run.Text(Lobby + "Balance") == "7500", "the refreshed balance");
            Assert.True(run.Active(MenuMessage + "Text"));
            run.Click("MainMenu/Root/Withdraw/CloseButton");
            Assert.False(run.Active("MainMenu/Root/Withdraw"));
        }

        [Fact]
        public void MenuScreens_BlockedAccount_Resume_KeyA_CloseAndMessages()
        {
            using var run = new GameRun();
            run.WaitFor(() => run.Active(LoginPanel + "LoginButton"), "the login screen");
            // blocked1 is refused at login with the blocked message and never reaches the lobby,
            // and OK quits the app.
            run.Type(LoginPanel + "UserName", "blocked1");
            run.Type(LoginPanel + "Password", "pass789");
            run.Click(LoginPanel + "LoginButton");
            run.WaitFor(() => run.Active(MenuMessage + "Text"), "the blocked message");
            Assert.False(run.Active(Lobby + "UserName"));
            Assert.Equal("Your account is blocked by admin, please contact with admin to unlock your account", run.Text(MenuMessage + "Text"));
            run.Click(MenuMessage + "Single/OkButton");
            run.WaitFor(() => StandInHost.IsQuit, "the app to quit");

            // After the quit, Boot restarts the game on the same run.
            run.Boot();
            run.Login();
            // Opening a menu item closes the lobby menu.
            run.Click(Lobby + "MenuButton");
            run.Click(Lobby + "Menu/ChangePassword");
            Assert.True(run.Active("MainMenu/Root/ChangePassword"));
            Assert.False(run.Active(Lobby + "Menu"));
            run.Click("MainMenu/Root/ChangePassword/CloseButton");

            // Admin updates reach only a connected socket, so with the socket cut these changes
            // show up only once the game fetches again.
            SocketController.instance.DisconnectSocket();
            run.Admin("user", new { userName = "player1", totalWallet = 4321 });
            // Drops room 110, the GoldenJackpot room, from the list.
            run.SetRooms(20, 8, 110);
            run.Wait(0.5f);
            // Half a second later the room still shows, because nothing has pushed the change.
            Assert.True(run.Active(Lobby + "Rooms/GoldenJackpot"));
            // Pausing and resuming makes the game fetch the rooms and the balance again.
            run.Do("pause");
            run.Do("resume");
            run.WaitFor(() => !run.Active(Lobby + "Rooms/GoldenJackpot"), "the rooms fetched again");
            run.WaitFor(() => PlayerDataManager.GetPlayerData().totalWallet == 4321, "the balance fetched again");
            run.Admin("user", new { userName = "player1", totalWallet = 1234 });
            // The A key fetches the balance again as well.
            run.Do("key A");
            run.WaitFor(() => PlayerDataManager.GetPlayerData().totalWallet == 1234, "the balance fetched on key A");

            bool yes = false, no = false;
            // Passing two callbacks shows the dual layout. The yes label is given as Go, and the
            // second label, left empty, reads No.
            MainMenuController.instance.ShowMessage("Sure?", () => yes = true, () => no = true, "Go", "");
            Assert.Equal("Go", run.Text(MenuMessage + "Dual/YesButton/Text"));
            Assert.Equal("No", run.Text(MenuMessage + "Dual/NoButton/Text"));
            run.Click(MenuMessage + "Dual/YesButton");
            Assert.True(yes && !no && !run.Active(MenuMessage + "Text"));
            // The close button runs the no callback and not the yes one, so yes stays true.
            MainMenuController.instance.ShowMessage("Sure?", () => yes = false, () => no = true);
            run.Click(MenuMessage + "CloseButton");
            Assert.True(yes && no);

            // The lobby's close button quits the app.
            run.Click(Lobby + "CloseButton");
            Assert.True(StandInHost.IsQuit);
        }
    }
}
