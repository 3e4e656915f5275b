namespace CasinoGames
{
    public static class GameConstants
    {
        /// <summary>
        /// PlayerPrefs keys; the member's name is the key.
        /// </summary>
        public enum PrefsKey
        {
            PlayerPersonalDetails
        }
    }
}
