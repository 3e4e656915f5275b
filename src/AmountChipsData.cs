/*
 * Shows a row of chip buttons and keeps exactly one of them selected, storing its value as the
 * current stake. Each chip's button click calls back into the shared list handler. The handler
 * clears every chip and then marks the clicked one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    [Serializable]
    public class AmountChipsData
    {
        public List<ChipsAmt> chipsList;
        public double selectedAmount;

        public void Init()
        {
            // Each chip's button is wired to the shared handler before any click is simulated.
            for (int i = 0; i < chipsList.Count; i++)
            {
                chipsList[i].Init(OnChipsAmountChange);
            }

            // Clicking the first chip makes it the default selection. This runs the full handler,
            // so it also plays the selection sound and sets selectedAmount.
            if (chipsList.Count > 0)
                chipsList[0].button.onClick.Invoke();
        }

        private void OnChipsAmountChange(ChipsAmt chips)
        {
            SoundManager.instance.PlaySound(SoundTypes.ChipsSelection);
            for (int i = 0; i < chipsList.Count; i++)
            {
                // Every chip is cleared first, so only the clicked chip ends up marked.
                chipsList[i].Toggle(false);
            }

            // The selected chip's button becomes non-interactable, so it cannot be clicked again
            // until another chip is chosen.
            chips.Toggle(true);
            selectedAmount = chips.amt;
        }

        [System.Serializable]
        public class ChipsAmt
        {
            public GameObject activeEffect;
            public Button button;
            public double amt;

            public void Init(Action<ChipsAmt> callBack)
            {
                // Old listeners are removed so that calling Init again does not stack duplicate
                // callbacks.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => { callBack?.Invoke(this); });
            }

            public void Toggle(bool isSelected)
            {
                CommonUtility.SetActiveStatus(activeEffect, isSelected);
                if (button != null)
                    button.interactable = !isSelected;
            }
        }
    }

    [Serializable]
    public class ChipsSpriteData
    {
        public Sprite spirte;
        public double amt;
    }
}
