using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// The play-history screen: when shown, one row per round this table played
    /// (HistoryUiManager's local bet list), numbered from 1.
    /// </summary>
    public class PlayHistoryUiManager : MonoBehaviour
    {
        [SerializeField] private Transform rowContainer;
        [SerializeField] private GameObject rowPrefab;

        private void OnEnable()
        {
            CommonUtility.DeleteAllChild(rowContainer);
            if (HistoryUiManager.instance == null)
            {
                return;
            }
            var betList = HistoryUiManager.instance.GetLocalBetList();
            for (int i = 0; i < betList.Count; i++)
            {
                GameObject row = Instantiate(rowPrefab, rowContainer);
                betList[i].UpdateUI(row, i + 1, true);
            }
        }
    }
}
