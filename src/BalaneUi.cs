/*
 * Tracks and displays the player's balance, the total bet and the last win, moving money between
 * balance and bet as bets are placed, doubled, removed or cancelled. The class is not a
 * MonoBehaviour, so its win count-up coroutine runs on BetHandller.instance. A single coroutine
 * handle keeps at most one count-up running at a time. Every bet change first stops any running
 * count-up, so the animation cannot overwrite the new figures afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace CasinoGames
{
    [System.Serializable]
    public class BalaneUi
    {
        public Text balanceText;
        public Text totalBetText;
        public Text winAmtText;
        public Text balanceText2;
        public double availableBalance;
        public double totalBet;
        public string betPrefix;
        public string winPrefix;
        public Color winColor;
        public Color normalColor;
        public bool isApplyWinColor;
        /// <summary>
        /// Handle of the running count-up coroutine, or null when none runs. Calls to
        /// ToggleWinAmtAnim use it to avoid starting a second one.
        /// </summary>
        IEnumerator _updateBalanceRoutine;

        public void Init()
        {
            // The starting balance is read from the stored wallet, and the bet is reset to 0.
            availableBalance = PlayerDataManager.GetPlayerData().totalWallet;
            totalBet = 0;
            winAmtText.text = winPrefix + "0";
            if (isApplyWinColor)
                winAmtText.color = normalColor;
            UpdateAllText();
            ToggleWinAmtAnim(false);
        }

        public void OnPlaceBet(double betAmt)
        {
            // Each placed bet moves its amount from the balance into the total bet. For example, a
            // 200 balance and a 50 bet become 150 and 50.
            ToggleWinAmtAnim(false);
            totalBet += betAmt;
            availableBalance -= betAmt;
            UpdateAllText();
        }

        public void DoubleUp()
        {
            ToggleWinAmtAnim(false);
            // The balance is reduced before the bet doubles, so the old total is what gets
            // charged. With a 200 balance and a 50 bet, the result is a 150 balance and a 100 bet.
            availableBalance -= totalBet;
            totalBet *= 2;
            UpdateAllText();
        }

        public void OnRemoveBet(BetData betData)
        {
            ToggleWinAmtAnim(false);
            // Returns one slot's whole stake to the balance.
            totalBet -= betData.totalBetAmt;
            availableBalance += betData.totalBetAmt;
            UpdateAllText();
        }

        public void OnCancelBet()
        {
            ToggleWinAmtAnim(false);
            availableBalance += totalBet;
            totalBet = 0;
            UpdateAllText();
        }

        public void ShowWinAmount(double amt)
        {
            ToggleWinAmtAnim(false);
            winAmtText.text = winPrefix + UIUtility.MakeString(amt);
            if (isApplyWinColor)
                winAmtText.color = amt > 0 ? winColor : normalColor;
        }

        public void UpdateAvailableBalance(double amt)
        {
            ToggleWinAmtAnim(false);
            // Only the balance texts change here. The total bet text is left as it is.
            availableBalance = amt;
            balanceText.text = UIUtility.MakeString(availableBalance);
            if (balanceText2 != null)
                balanceText2.text = UIUtility.MakeString(availableBalance);
        }

        public void ShowLastMatchTotalBet(double amt)
        {
            // Changes only the displayed text. The totalBet field is not touched.
            totalBetText.text = betPrefix + UIUtility.MakeString(amt);
        }

        public void UpdateAllText()
        {
            balanceText.text = UIUtility.MakeString(availableBalance);
            totalBetText.text = betPrefix + UIUtility.MakeString(totalBet);
            if (balanceText2 != null)
                balanceText2.text = UIUtility.MakeString(availableBalance);
        }

        public void UpdateTotalBet(double amt)
        {
            // Sets the bet without touching the balance, unlike the place, double and cancel
            // methods.
            totalBet = amt;
            totalBetText.text = betPrefix + UIUtility.MakeString(totalBet);
        }

        public void ToggleWinAmtAnim(bool isShow, double m_winAmt = 0, double m_balance = 0)
        {
            if (BetHandller.instance != null)
            {
                if (isShow)
                {
                    // A count-up already in progress is left running, and no second one starts.
                    if (_updateBalanceRoutine == null)
                    {
                        _updateBalanceRoutine = WaitAndShowCoinAnim(m_winAmt, m_balance);
                        BetHandller.instance.StartCoroutine(_updateBalanceRoutine);
                    }
                }
                else
                {
                    if (_updateBalanceRoutine != null)
                        BetHandller.instance.StopCoroutine(_updateBalanceRoutine);

                    // The handle is cleared even when nothing was running, so a later show request
                    // can start fresh.
                    _updateBalanceRoutine = null;
                }
            }
            else
            {
                Debug.LogError("cannot start coroutine as it requires MonoBehaviour");
            }
        }

        IEnumerator WaitAndShowCoinAnim(double m_winAmt, double m_balance)
        {
            // The count-up starts from the balance before the win and moves the win into it in
            // steps of 0.05, one step every 0.05 seconds. That gives about twenty steps, or one
            // second in all.
            double baseBalance = m_balance - m_winAmt;
            float perStepsIncrement = 0.05f;
            const float incrementStopVal = 1;
            for (float i = perStepsIncrement; i <= incrementStopVal; i += perStepsIncrement)
            {
                // With a win of 100 at i = 0.25, the balance shows base + 25 and the win text
                // shows 75.
                double val = m_winAmt * i;
                balanceText.text = UIUtility.MakeString(baseBalance + val);
                winAmtText.text = UIUtility.MakeString(m_winAmt - val);
                yield return new WaitForSeconds(perStepsIncrement);
            }
            // The exact end values are set after the loop, whatever value the last float step
            // reached.
            winAmtText.text = "0";
            balanceText.text = UIUtility.MakeString(m_balance);
            if (isApplyWinColor)
                winAmtText.color = normalColor;
            // Clearing the handle lets the next show request start a new count-up.
            _updateBalanceRoutine = null;
            yield return new WaitForEndOfFrame();
        }
    }
}
