/*
 * Updates the round countdown on each time tick: it plays scene-specific sounds, shows warnings at
 * set seconds, pads the timer text, fills and colours the progress bars, and toggles a blink
 * effect. The current scene is cached in Init and decides which branches apply. Several checks use
 * exact equality on the remaining seconds, so they fire once, on the tick that lands on that
 * value.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace CasinoGames
{
    public class CountDownUiManager : MonoBehaviour
    {
        [SerializeField] Text _countDownText;
        [SerializeField] GameObject _blinkEffect;
        [SerializeField] Image _imageBar;
        [SerializeField] Image _imageBar2;
        [SerializeField] string _countDownPrefix;
        /// <summary>
        /// The blink window runs from blinkStartCountDown down to blinkStopCountDown, both
        /// included. In Spin2WinProTimer these two values also set when the warnings appear.
        /// </summary>
        [SerializeField] int blinkStartCountDown;
        [SerializeField] int blinkStopCountDown;
        [SerializeField] ColorData _colorData;
        /// <summary>
        /// Only the primary bar is clamped to this value, and only when isLimitBar is set.
        /// </summary>
        [SerializeField] float barMaxFillAmount;
        [SerializeField] bool isLimitBar;
        [SerializeField] bool isRevereseMoveBar;
        Scenes currentScene;
        void Start()
        {
            Init();
        }

        public void Init()
        {
            currentScene = GameManager.instance.GetCurrentScene();
            CommonUtility.SetActiveStatus(_blinkEffect, false);
            if (_countDownText != null)
                _countDownText.text = "";
        }

        public ColorData GetColor()
        {
            return _colorData;
        }

        public void SetBar(Image barImage)
        {
            _imageBar = barImage;
        }

        public void UpdateCountDown(ProcessedTimeData timeData)
        {
            // Tick sounds depend on the scene: every tick in American Roulette, at 60 seconds or
            // less in FunTarget, and at 20 seconds or less in FunTargetTimer.
            if (currentScene == Scenes.AmericanRoulette)
            {
                SoundManager.instance.PlaySound(SoundTypes.CountDownSound);
            }
            else if (currentScene == Scenes.FunTarget)
            {
                if (timeData.remainingTime <= 60)
                {
                    SoundManager.instance.PlaySound(SoundTypes.CountDownSound);
                }
            }
            else if (timeData.remainingTime <= 20 && currentScene == Scenes.FunTargetTimer)
            {
                SoundManager.instance.PlaySound(SoundTypes.CountDownSound);
            }

            // Fires only on the tick exactly equal to the bet lock time.
            if (timeData.remainingTime == InGameManager.instance.GetBetLockTime())
            {
                InGameUiManager.instance.ShowStripMessage("No more bets");
                SoundManager.instance.PlaySound(SoundTypes.NoMoreBets);
            }

            if (currentScene == Scenes.Spin2WinProTimer)
            {
                if (timeData.remainingTime == blinkStartCountDown)
                {
                    InGameUiManager.instance.ShowWarningPopUP(TableTextType.LastChance);
                    BetHandller.instance.GetBalanceUI().UpdateAllText();
                    BetHandller.instance.GetBalanceUI().ShowWinAmount(0);
                    // When the last-chance warning appears, the table chips are removed if no bet
                    // is placed.
                    if (BetHandller.instance.GetBalanceUI().totalBet <= 0)
                    {
                        BetHandller.instance.DeleteChips();
                    }
                }

                if (timeData.remainingTime == blinkStopCountDown)
                {
                    InGameUiManager.instance.ShowWarningPopUP(TableTextType.NoMoreBets);
                }
            }

            if (_countDownText != null)
            {
                _countDownText.text = timeData.remainingTime + "";
                // Values under 10 are zero-padded, so 7 shows as prefix + "07".
                if (timeData.remainingTime < 10)
                {
                    _countDownText.text = _countDownPrefix + "0" + timeData.remainingTime;
                }
                else
                {
                    _countDownText.text = _countDownPrefix + timeData.remainingTime;
                }
            }

            if (_imageBar != null)
            {
                // The fill is the fraction of time remaining. With 6 of 30 seconds left the fill
                // is 0.2, or 0.8 when the bar is reversed.
                float fillAmount = (timeData.remainingTime * 1.0f) / timeData.totalTime;
                if (isRevereseMoveBar)
                {
                    fillAmount = 1 - fillAmount;
                }

                _imageBar.fillAmount = fillAmount;
                if (isLimitBar)
                {
                    if (fillAmount > barMaxFillAmount)
                    {
                        _imageBar.fillAmount = barMaxFillAmount;
                    }
                }

                // The second bar gets the fill before clamping, so it can go past barMaxFillAmount
                // when the first bar is limited.
                if (_imageBar2 != null)
                    _imageBar2.fillAmount = fillAmount;

                if (_colorData.isApplyColorToBars)
                {
                    _imageBar.color = _colorData.GetColor(timeData.remainingTime);
                    if (_imageBar2 != null)
                        _imageBar2.color = _colorData.GetColor(timeData.remainingTime);
                }
            }

            // With a start of 10 and a stop of 3, the effect is on from 10 through 3 and off
            // otherwise.
            if (timeData.remainingTime <= blinkStartCountDown && timeData.remainingTime >= blinkStopCountDown)
            {
                CommonUtility.SetActiveStatus(_blinkEffect, true);
            }
            else
            {
                CommonUtility.SetActiveStatus(_blinkEffect, false);
            }
        }

        [System.Serializable]
        public class ColorData
        {
            public bool isApplyColorToBars;
            public List<Colors> colors;

            public Color GetColor(int countDown)
            {
                // Returns the first entry whose threshold is at least the countdown, so entries
                // need ascending thresholds. With (5, red) and (15, yellow), a countdown of 10
                // gives yellow.
                for (int i = 0; i < colors.Count; i++)
                {
                    if (colors[i].maxTimeToShowThisColor >= countDown)
                    {
                        return colors[i].color;
                    }
                }

                // Past every threshold, the last entry is used. An empty list gives green.
                if (colors.Count > 0)
                {
                    return colors[colors.Count - 1].color;
                }

                return Color.green;
            }


            public void ChangeBaseColor(Color m_color)
            {
                // Requires at least one entry, because it overwrites the last one.
                colors[colors.Count - 1].color = m_color;
            }

            [Serializable]
            public class Colors
            {
                public Color color;
                public int maxTimeToShowThisColor;
            }
        }
    }
}
