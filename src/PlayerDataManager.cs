/*
 * Holds the signed-in player's record in a static cache. The cache is filled lazily from
 * PlayerPrefs, replaced by server fetches and written back only by Save. FetchUserBalance pulls
 * fresh user details, keeps the locally held token and remember-me flag, stores the result, and
 * then notifies the menu and the caller. Logout clears all stored preferences, saves an empty
 * record and disconnects the socket.
 */
using System;
using UnityEngine;
using VoxelBusters.EssentialKit;
namespace CasinoGames
{
    public static class PlayerDataManager
    {
        public static bool IS_LOGED_IN = false;
        private static PlayerPersonalData _playerData;
        
        /// <summary>
        /// Never returns null: the cache is loaded from the saved JSON on first use, and a missing
        /// key or a null parse result gives a fresh default record.
        /// </summary>
        public static PlayerPersonalData GetPlayerData()
        {
            if(_playerData == null)
            {
                if (PlayerPrefs.HasKey(GameConstants.PrefsKey.PlayerPersonalDetails.ToString()))
                {
                    _playerData = PlayerPrefs.GetString(GameConstants.PrefsKey.PlayerPersonalDetails.ToString()).ParseIntoObject<PlayerPersonalData>();
                }

                if (_playerData == null)
                {
                    _playerData = new PlayerPersonalData();
                }
            }

            return _playerData;
        }

        /// <summary>
        /// On success the callback gets the new totalWallet and true; on a failed or missing
        /// response it gets 0 and false. New data is cached but not saved to PlayerPrefs.
        /// </summary>
        public static void FetchUserBalance(System.Action<double, bool> callBack = null)
        {
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetUserDetails, "{}", responseData =>
            {
                if (responseData.IsResponseFound(out string response))
                {
                    LitJson.JsonData tempJsonData = LitJson.JsonMapper.ToObject(responseData.response);
                    if (tempJsonData.IsSuccess())
                    {
                        PlayerPersonalData tempData = tempJsonData.ExtractData().ToJson().ParseIntoObject<PlayerPersonalData>();
                        
                        // The token and remember-me flag are copied from the cached record, so any
                        // values the response holds for them are discarded.
                        tempData.token = GetPlayerData().token;
                        tempData.isRememberMe = GetPlayerData().isRememberMe;

                        SetPlayerData(tempData);

                        if (MainMenuController.instance != null)
                            MainMenuController.instance.UpdateRooms();

                        callBack?.Invoke(GetPlayerData().totalWallet, true);
                    }

                    else
                    {
                        callBack?.Invoke(0, false);
                    }
                }
                else
                {
                    Debug.LogError("User balance not found "+ response);
                    callBack?.Invoke(0,false);
                }
                

            }));

        }

        public static void OnLoginSuccess()
        {
            IS_LOGED_IN = true;
        } 

        public static void SetPlayerData(PlayerPersonalData playerData)
        {
            _playerData = playerData;
        }

        public static void Save()
        {
            PlayerPrefs.SetString(GameConstants.PrefsKey.PlayerPersonalDetails.ToString(), _playerData.ParseIntoString());
            PlayerPrefs.Save();
        }

        public static void Logout()
        {
            // Removes every PlayerPrefs key, not only the player record; the empty record saved
            // next restores the player key.
            PlayerPrefs.DeleteAll();
            _playerData = new PlayerPersonalData();
            Save();

            SocketController.instance.DisconnectSocket();
        }
    }

    #region PLAYER_DATA
    [Serializable]
    public class PlayerPersonalData
    {
        public string userId;
        public string playerId;
        public string userName; // UserName
        public string password; // Password
        public bool isRememberMe;
        public int isBetBlock;
        public int status;
        public double totalWallet;
        public string email;
        public string token;
        public string referralCode;
        public float referralCoins;
        public int isPasswordChanged;
        /// <summary>
        /// A value of -1 here is read by GameManager.SetRoomData as access to every game type.
        /// </summary>
        public System.Collections.Generic.List<int> availableRoomIds = new System.Collections.Generic.List<int>();

        /// <summary>
        /// Write-only setter that parses a comma-separated id list into availableRoomIds, e.g.
        /// "1,4,7" gives [1, 4, 7] and "3" gives [3]. Null or empty gives an empty list, and a
        /// piece that is not an integer makes int.Parse throw.
        /// </summary>
        public string assignGames
        {
            set
            {
                availableRoomIds = new System.Collections.Generic.List<int>();
                if (!string.IsNullOrEmpty(value))
                {

                    if (value.Contains(","))
                    {
                        string[] tempArray = value.Split(',');
                        for (int i = 0; i < tempArray.Length; i++)
                        {
                            availableRoomIds.Add(int.Parse(tempArray[i]));
                        }
                    }

                    else
                    {
                        availableRoomIds.Add(int.Parse(value));
                    }
                }
            }
        }

        public bool IsPasswordChanged()
        {
            // True only for values above 1, so a value of 1 counts as not changed.
            return isPasswordChanged > 1;
        }

        /// <summary>
        /// Bets are locked for any isBetBlock of 2 or more, while the account counts as blocked
        /// only when status is exactly 2.
        /// </summary>
        public bool isBetLock
        {
            get
            {
                return isBetBlock >= 2;
            }
        }

        public bool isAccountBlock
        {
            get
            {
                return status == 2;
            }

        }

        /// <summary>
        /// Flips the flag and returns the new value; nothing here saves it.
        /// </summary>
        public bool ToggleRememberMe()
        {
            isRememberMe = !isRememberMe;
            return isRememberMe;
        }
    }
    #endregion
}
