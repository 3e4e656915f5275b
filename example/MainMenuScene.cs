// Part of the start: the main menu prefab (login, sign-up, lobby of rooms, wallet screens, messages, app
// download) with every button wired to the method the scene calls.
using System;
using System.Collections.Generic;
using CasinoGames;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static class MainMenuScene
    {
        public static readonly GameTypes[] LobbyRooms =
        {
            GameTypes.FunTargetTimer, GameTypes.FunTarget, GameTypes.Spin2WinProTimer, GameTypes.AmericanRoulette,
            GameTypes.AB_Spin, GameTypes.RouletteTimer, GameTypes.GreenTable, GameTypes.RouletteTimerManualMode,
            GameTypes.FunCasino, GameTypes.GoldenJackpot
        };

        public static GameObject Build(Transform prefabs)
        {
            GameObject menu = Obj("MainMenu", prefabs);
            Canvas canvas = menu.AddComponent<Canvas>();
            MainMenuController controller = menu.AddComponent<MainMenuController>();
            Transform root = Obj("Root", menu.transform).transform;

            Text header = Label("Header", root);
            Text footer = Label("Footer", root);
            GameObject loading = Obj("Loading", root);
            Label("Text", loading.transform, "Loading...");

            // Lobby
            GameObject lobby = Obj("Lobby", root, false);
            var userData = new MainMenuController.UserData
            {
                userName = Label("UserName", lobby.transform),
                balanceText = Label("Balance", lobby.transform)
            };
            Btn("CloseButton", lobby.transform, controller, "OnClickOnCloseButton");
            Btn("WalletButton", lobby.transform, controller, "OnClickOnButton", "wallet");
            GameObject walletMenu = Obj("WalletMenu", lobby.transform, false);
            GameObject exeUI = Btn("Recharge", walletMenu.transform, controller, "OnClickOnButton", "recharge").gameObject;
            Btn("Withdraw", walletMenu.transform, controller, "OnClickOnButton", "withdraw");
            Btn("Referral", walletMenu.transform, controller, "OnClickOnButton", "referral");
            Btn("Share", walletMenu.transform, controller, "OnClickOnButton", "share");
            Btn("Logout", walletMenu.transform, controller, "OnClickOnButton", "logout");
            Btn("MenuButton", lobby.transform, controller, "ToggleMenuScreen", true);
            GameObject menuScreen = Obj("Menu", lobby.transform, false);
            Btn("ChangePassword", menuScreen.transform, controller, "OpenChangePasswordScreen");
            Btn("Close", menuScreen.transform, controller, "ToggleMenuScreen", false);

            Transform roomsParent = Obj("Rooms", lobby.transform).transform;
            var rooms = new List<RoomUiData>();
            foreach (GameTypes type in LobbyRooms)
            {
                Button roomButton = Btn(type.ToString(), roomsParent);
                rooms.Add(new RoomUiData { gameType = type, roomButton = roomButton, parentObject = roomButton.gameObject });
            }

            // Wallet screens
            GameObject addCash = Obj("AddCash", root, false);
            PaymentUiManager payment = addCash.AddComponent<PaymentUiManager>();
            GameObject addCashPanel = Obj("AddCashPanel", addCash.transform);
            InputField addAmount = Field("Amount", addCashPanel.transform);
            var predefined = new List<Button>();
            foreach (string amount in new[] { "100", "500", "1000" })
            {
                Button button = Btn("Amount" + amount, addCashPanel.transform);
                Label("Text", button.transform, amount);
                predefined.Add(button);
            }
            Btn("AddButton", addCashPanel.transform, payment, "OnClickOnButton", "add");
            Btn("CancelButton", addCashPanel.transform, payment, "OnClickOnButton", "cancel");
            GameObject paymentPanel = Obj("PaymentPanel", addCash.transform, false);
            Text addCashText = Label("AddCashText", paymentPanel.transform);
            Text upiText = Label("Upi", paymentPanel.transform);
            Btn("CopyButton", paymentPanel.transform, payment, "OnClickOnButton", "copy");
            InputField refNo = Field("RefNo", paymentPanel.transform);
            Btn("UploadButton", paymentPanel.transform, payment, "LoadImageFromGallary");
            GameObject removeIndication = Obj("Screenshot", paymentPanel.transform, false);
            Btn("RemoveButton", removeIndication.transform, payment, "RemoveUploadedImage");
            Btn("ConfirmButton", paymentPanel.transform, payment, "OnClickOnButton", "confirm");
            Btn("CloseButton", paymentPanel.transform, payment, "OnClickOnButton", "closePayment");
            Set(payment, "addCashScreenObj", addCashPanel);
            Set(payment, "paymentScreenObj", paymentPanel);
            Set(payment, "addAmountInputField", addAmount);
            Set(payment, "predefineAddCashBtns", predefined.ToArray());
            Set(payment, "addCashText", addCashText);
            Set(payment, "referralInputField", refNo);
            Set(payment, "upiText", upiText);
            Set(payment, "RemoveIndication", removeIndication);

            GameObject withdraw = Obj("Withdraw", root, false);
            InputField amountField = Field("Amount", withdraw.transform);
            Btn("WithdrawButton", withdraw.transform, controller, "OnSubmitWithdraw");
            GameObject androidUI = Obj("Android", withdraw.transform, false);
            Btn("AddCashButton", androidUI.transform, controller, "AddCashOnAndroid");
            Close("CloseButton", withdraw.transform, withdraw);

            GameObject referral = Obj("Referral", root, false);
            Btn("ShareButton", referral.transform, controller, "OnClickOnButton", "share");
            Close("CloseButton", referral.transform, referral);

            GameObject changePassword = Obj("ChangePassword", root, false);
            Label("Title", changePassword.transform, "Change Password");
            Close("CloseButton", changePassword.transform, changePassword);

            GameObject appDownload = Obj("AppDownload", root, false);
            AppUpdateManager appUpdate = appDownload.AddComponent<AppUpdateManager>();
            Set(appUpdate, "_versionText", Label("Version", appDownload.transform));
            Set(appUpdate, "_progressText", Label("Progress", appDownload.transform));
            Set(appUpdate, "_progressBar", Img("ProgressBar", appDownload.transform));

            // Login comes after the lobby so that it is drawn over it.
            GameObject login = BuildLogin(root, controller);
            GameObject message = BuildMessage(root);

            var screens = new List<MainMenuController.Screens>
            {
                Screen(MainMenuScreens.Login, login),
                Screen(MainMenuScreens.Lobby, lobby),
                Screen(MainMenuScreens.AddCash, addCash),
                Screen(MainMenuScreens.Withdraw, withdraw),
                Screen(MainMenuScreens.Referral, referral),
                Screen(MainMenuScreens.ChangePassword, changePassword),
                Screen(MainMenuScreens.Message, message),
                Screen(MainMenuScreens.AppDownload, appDownload)
            };

            Set(controller, "_canvas", canvas);
            Set(controller, "_rootObject", root.gameObject);
            Set(controller, "screens", screens);
            Set(controller, "_userData", userData);
            Set(controller, "allRooms", rooms);
            Set(controller, "loadingScreen", loading);
            Set(controller, "menuScreen", menuScreen);
            Set(controller, "walleteDropDownObj", walletMenu);
            Set(controller, "_headerText", header);
            Set(controller, "_footerText", footer);
            Set(controller, "_amtField", amountField);
            Set(controller, "_androidUI", androidUI);
            Set(controller, "_exeUI", exeUI);
            return menu;
        }

        private static MainMenuController.Screens Screen(MainMenuScreens name, GameObject screen)
        {
            return new MainMenuController.Screens { screenName = name, screenObject = screen };
        }

        private static GameObject BuildLogin(Transform root, MainMenuController controller)
        {
            GameObject login = Obj("Login", root, false);
            LoginUiManager manager = login.AddComponent<LoginUiManager>();

            GameObject loginPanel = Obj("LoginPanel", login.transform);
            Set(manager, "_userName", Field("UserName", loginPanel.transform));
            Set(manager, "_password", Field("Password", loginPanel.transform));
            Btn("RememberMe", loginPanel.transform, manager, "OnClickOnRemember");
            Set(manager, "_rememberMeIcon", Obj("RememberTick", loginPanel.transform, false));
            Btn("LoginButton", loginPanel.transform, manager, "OnClickOnLogin");
            Btn("SignUpButton", loginPanel.transform, manager, "OnClickOnButton", "signUpScreen");
            Btn("CloseButton", loginPanel.transform, controller, "OnClickOnCloseButton");
            Set(manager, "errorText", Label("Error", loginPanel.transform));

            GameObject signUpPanel = Obj("SignUpPanel", login.transform, false);
            Set(manager, "usernameInputField_signup", Field("Mobile", signUpPanel.transform));
            Set(manager, "passwordInputField_signup", Field("Password", signUpPanel.transform));
            Set(manager, "confirmPassInputField_signup", Field("ConfirmPassword", signUpPanel.transform));
            Btn("SignUpButton", signUpPanel.transform, manager, "OnClickOnSignUp");
            Btn("BackButton", signUpPanel.transform, manager, "OnClickOnButton", "loginScreen");
            Set(manager, "errorText_signup", Label("Error", signUpPanel.transform));

            Set(manager, "LoginScreen", loginPanel);
            Set(manager, "SignUpScreen", signUpPanel);
            return login;
        }

        /// <summary>The message pop-up; the in-game scenes build the same one.</summary>
        public static GameObject BuildMessage(Transform root)
        {
            GameObject message = Obj("Message", root, false);
            MessageScript script = message.AddComponent<MessageScript>();
            script.descText = Label("Text", message.transform);
            script.singleButtonPopUp = Obj("Single", message.transform, false);
            script.okButtonText = Label("Text", Btn("OkButton", script.singleButtonPopUp.transform, script, "OnClickOnOk").transform, "Ok");
            script.dualbuttonPopUp = Obj("Dual", message.transform, false);
            script.yesButtonText = Label("Text", Btn("YesButton", script.dualbuttonPopUp.transform, script, "OnClickOnYes").transform, "Yes");
            script.noButtonText = Label("Text", Btn("NoButton", script.dualbuttonPopUp.transform, script, "OnClickOnNo").transform, "No");
            Btn("CloseButton", message.transform, script, "ExecuteDefaultMethod");
            return message;
        }
    }
}
