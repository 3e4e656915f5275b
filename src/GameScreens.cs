using System;

namespace CasinoGames
{
    /// <summary>
    /// The screens of the main menu, toggled by MainMenuController.ToggleScreen.
    /// </summary>
    [Serializable]
    public enum MainMenuScreens
    {
        Login,
        Lobby,
        AddCash,
        Withdraw,
        Referral,
        ChangePassword,
        Message,
        AppDownload
    }

    /// <summary>
    /// The screens of a game table, toggled by InGameUiManager.ToggleScreen.
    /// </summary>
    [Serializable]
    public enum InGameScreens
    {
        Loading,
        InfoScreen,
        Rules,
        History,
        Message
    }
}
