using System;

namespace CasinoGames
{
    [Serializable]
    public enum Scenes
    {
        /// <summary>
        /// Values are implicit from 0, so inserting or reordering members renumbers every later
        /// one.
        /// </summary>
        MainMenu,
        FunTargetTimer,
        FunTarget,
        Spin2WinProTimer,
        AmericanRoulette,
        AB_Spin,
        RouletteTimer,
        FunCasino,
        GoldenJackpot
    }

    [Serializable]
    public enum GameTypes
    {
        Null,
        FunTargetTimer,
        Spin2WinPro,
        AmericanRoulette,
        AndarBahar,
        Spin2WinProTimer,
        FunTarget,
        /// <summary>
        /// From here on members have explicit values, leaving gaps at 7-10, 14 and 16. Only the
        /// members above get implicit values 0-6 from their position.
        /// </summary>
        AB_Spin = 11,
        RouletteTimer = 12,
        FunCasino = 13,
        RouletteTimerManualMode = 15,
        GreenTable = 17,
        GoldenJackpot = 18
    }

    [Serializable]
    public enum WebRequestKey
    {
        Login,
        GetRoomDetails,
        ChangePassword,
        GetSettings,
        GetUserDetails,
        GetNumberHistory,
        TakeBet,
        GetQuizHistory,
        Withdraw,
        UpdateReferralAmount,
        AddCash,
        ReferralLink,
        SignUp,
        LogOut
    }

    /// <summary>
    /// The server addresses. Both point at this machine by default; the start and the tests set
    /// them to the server they started.
    /// </summary>
    public static class WebConstants
    {
        public static string API_URL = "http://127.0.0.1:5080";
        public static string SOCKET_URL = "ws://127.0.0.1:5080/socket";

        /// <summary>
        /// The API address of a request key, e.g. API_URL + "/api/Login". ReferralLink gives the
        /// sign-up link to which the player's referral code is appended.
        /// </summary>
        public static string GetApiUrl(WebRequestKey key)
        {
            if (key == WebRequestKey.ReferralLink)
            {
                return API_URL + "/signup?referralCode=";
            }
            return API_URL + "/api/" + key;
        }
    }
}
