/*
 * Holds the state of one betting spot: its board object, its chip object, the chip's label and the
 * amount staked on it. Factory methods build an instance for each game scene, finding the child
 * objects "ChipsPos" and "HighLightEffect" by name. Each change to the amount is followed by
 * UpdateBetAmt, which keeps the chip label in step with totalBetAmt.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace CasinoGames
{
    [System.Serializable]
    public class BetData
    {
        public GameObject winningNumberHighLightEffect;
        public GameObject numberObj;
        public string betNumber;
        public string betTypeIndex;
        public Transform chipsSpawnPos;
        public GameObject chips;
        public Image chipsImage;
        public Text chipsText;
        /// <summary>
        /// This prefix is static, so it is shared by every bet slot's chip label.
        /// </summary>
        public static string CHIPS_PREFIX;
        public double totalBetAmt;

        public void DoubleUp()
        {
            totalBetAmt *= 2;
            UpdateBetAmt();
        }

        public void OnClickOnPlaceBet(double amt)
        {
            totalBetAmt += amt;
            UpdateBetAmt();
        }


        public void Undo(double amt)
        {
            // If the undo amount is larger than the stake, nothing changes. If it equals the
            // stake, the whole bet and its chip are removed. If it is smaller, the stake is
            // reduced. For example, a stake of 30 with an undo of 10 leaves 20.
            if (totalBetAmt >= amt)
            {
                if (totalBetAmt <= amt)
                {
                    RemoveBet();
                }
                else
                {
                    totalBetAmt -= amt;
                }

                UpdateBetAmt();
            }
        }

        public void RemoveBet()
        {
            totalBetAmt = 0;
            if (chips != null)
                GameObject.Destroy(chips);
        }

        public void UpdateBetAmt()
        {
            if (chipsText != null)
            {
                // A zero stake blanks the label instead of showing the prefix with 0.
                if (totalBetAmt > 0)
                {
                    chipsText.text = CHIPS_PREFIX + UIUtility.MakeString(totalBetAmt);
                }
                else
                {
                    chipsText.text = "";
                }
            }
        }

        public void UpdateChipsImage(Sprite chipsSprite)
        {
            if (chips == null) return;
            // The Image component is fetched from the chip on first use and then cached.
            if (chipsImage == null)
                chipsImage = chips.GetComponent<Image>();
            chipsImage.sprite = chipsSprite;
        }

        /// <summary>
        /// Clears the stake like RemoveBet, but also reports whether a chip object existed to
        /// destroy.
        /// </summary>
        public bool DeleteBet()
        {
            totalBetAmt = 0;
            if (chips != null)
            {
                GameObject.Destroy(chips);
                return true;
            }

            return false;
        }

        public Vector3 GetChipsSpawnPos()
        {
            if (chipsSpawnPos != null)
            {
                return chipsSpawnPos.position;
            }

            // Falls back to the board object's own position when there is no "ChipsPos" child.
            return numberObj.transform.position;
        }

        public static BetData CreateRouletteInstance(GameObject m_numberObj, string m_betTypeIndex)
        {
            BetData data = new BetData();
            data.numberObj = m_numberObj;
            data.betTypeIndex = m_betTypeIndex;
            // The bet number comes from the board object's name.
            data.betNumber = m_numberObj.name;
            data.chipsSpawnPos = data.numberObj.transform.Find("ChipsPos");
            // The highlight effect is attached only when the name has no underscore and a
            // "HighLightEffect" child exists.
            if (!data.betNumber.Contains("_") && m_numberObj.transform.Find("HighLightEffect") != null)
            {
                data.winningNumberHighLightEffect =
                    m_numberObj.transform.Find("HighLightEffect").gameObject;

                data.ToggleNumberHightLightEffect(false);
            }

            return data;
        }


        public static BetData CreateFunTargetInstance(GameObject m_numberObj, string m_number, string m_betTypeIndex)
        {
            BetData data = new BetData
            {
                numberObj = m_numberObj,
                betTypeIndex = m_betTypeIndex,
                betNumber = m_number
            };
            data.ToggleNumberHightLightEffect(false);

            return data;
        }

        public static BetData CreateFunTargetTimerInstance(GameObject m_numberObj, string m_number,
            string m_betTypeIndex)
        {
            BetData data = new BetData
            {
                numberObj = m_numberObj,
                betTypeIndex = m_betTypeIndex,
                betNumber = m_number
            };
            // Unlike the FunTarget factory, this one looks up a "ChipsPos" child for chip
            // placement.
            data.chipsSpawnPos = data.numberObj.transform.Find("ChipsPos");

            return data;
        }

        public static BetData CreateSpin2WinProTimerInstance(GameObject m_numberObj, string m_number,
            string m_betTypeIndex)
        {
            BetData data = new BetData
            {
                numberObj = m_numberObj,
                betTypeIndex = m_betTypeIndex,
                betNumber = m_number
            };
            data.chipsSpawnPos = data.numberObj.transform.Find("ChipsPos");

            return data;
        }

        public void ToggleNumberHightLightEffect(bool isShow)
        {
            // Outside American Roulette, a request to show the highlight is turned into hide
            // unless the result has a positive winning amount and a reward can still be claimed.
            // Requests to hide are always applied.
            if (isShow && GameManager.instance.GetCurrentScene() != Scenes.AmericanRoulette)
            {
                if (InGameManager.instance.GetResultData().winningAmount <= 0 ||
                    !InGameManager.instance.GetFlags().IsRewardAvailableToClaim)
                {
                    isShow = false;
                }
            }

            CommonUtility.SetActiveStatus(winningNumberHighLightEffect, isShow);
        }

        public void ShowLastBet(BetHistory m_betHistory, BetHandller.BettingPlaceData m_bettingPlaceData)
        {
            if (chips == null)
            {
                Transform chipsParent = m_bettingPlaceData.chipsSpawnParent;
                // In Spin2WinProTimer the chip is parented under the board object itself rather
                // than the shared chip parent.
                if (GameManager.instance.GetCurrentScene() == Scenes.Spin2WinProTimer)
                    chipsParent = numberObj.transform;
                chips = GameObject.Instantiate(m_bettingPlaceData.chipsPrefab,
                    chipsParent);
                // The chip's world position is set after it is created, so its placement follows
                // the spawn point rather than the parent's origin.
                chips.transform.position = GetChipsSpawnPos();
            }

            if (chipsText == null)
            {
                chipsText = chips.transform.Find("Text").GetComponent<Text>();
            }

            // The label shows the amount from the history entry, and totalBetAmt is not changed
            // here.
            chipsText.text = CHIPS_PREFIX + UIUtility.MakeString(m_betHistory.betAmount);
        }
    }
}
