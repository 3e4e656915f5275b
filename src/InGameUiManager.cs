/*
 * Manages the in-game UI: named screens shown or hidden by name, message and warning popups, the
 * win popup animation, a short message strip and a clock. Start hides every screen, picks an
 * orthographic or perspective camera by scene, and scales the root object to the device aspect. It
 * also wires the manual-mode spin button to BetHandller.SubmitBet. HandleClickEvent routes UI
 * clicks and checks InGameManager's flags before opening screens. Each timed popup keeps its
 * coroutine so a new call stops the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames {
    public class InGameUiManager : MonoBehaviour {
        /// <summary>
        /// Singleton set in Awake; InGameManager calls the UI through it.
        /// </summary>
        public static InGameUiManager instance;

        [SerializeField]

        private Canvas _canvas;
        [SerializeField]
        private GameObject _rootObject;
        /// <summary>
        /// Screens looked up by their enum name; the first entry with a matching name is used.
        /// </summary>
        [SerializeField]
        private List<Screens> screens;
        [SerializeField]
        private Text userName, dateTimeText;
        [SerializeField]
        private WinningPopUP _winningPopUP;
        [SerializeField]
        private WarningPopUP _warningPopUP;
        [SerializeField]
        private string userNamePrefix;
        [SerializeField]
        private ManualModeUI _manualMode;
        public GameObject zoomDeactivateEffect;
        [SerializeField]
        private GameObject messageStripObj;
        [SerializeField]
        private Text stripText;
        Coroutine stripMessageRoutine;
        private void Awake() {
            instance = this;
        }

        private void Start() {
            for (int i = 0; i < screens.Count; i++) {
                if (screens[i].screenObject != null)
                    screens[i].screenObject.SetActive(false);
            }

            // These three scenes use an orthographic camera with the ortho scaling; all others use
            // a perspective camera and the canvas-based scaling.
            if (GameManager.instance.GetCurrentScene() == Scenes.RouletteTimer || GameManager.instance.GetCurrentScene() == Scenes.FunCasino || GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot) {
                Camera.main.orthographic = true;
                AdjustCanvasForOrthoCanvas();
            }
            else {
                Camera.main.orthographic = false;
                AdjustCanvasForPerspectiveCamera();
            }

            if (userName != null) {
                userName.text = userNamePrefix + PlayerDataManager.GetPlayerData().userName;
            }

            _winningPopUP.ToggleScreen(false);
            _warningPopUP.ToggleScreen(false);

            // Manual mode wires the spin button to OnClickOnSpin.
            if (GameManager.instance.GetCurrentRoomData().isManualMode) {
                _manualMode.Init(OnClickOnSpin);
            }

            if (dateTimeText != null) {
                StartCoroutine(WaitAndShowDateTime());
            }

            if (messageStripObj != null) {
                messageStripObj.SetActive(false);
            }
        }

        /// <summary>
        /// Updates the clock once a second for as long as this object runs, as day/month/year with
        /// a 12-hour time.
        /// </summary>
        IEnumerator WaitAndShowDateTime() {
            while (true) {
                dateTimeText.text = System.DateTime.Now.ToString("dd/MM/yy hh:mm:ss tt");
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Restarting the coroutine lets a new message replace one still showing, with a fresh
        /// one-second span; without a strip object nothing is shown.
        /// </summary>
        public void ShowStripMessage(string message) {
            if (stripMessageRoutine != null) {
                StopCoroutine(stripMessageRoutine);
            }
            stripMessageRoutine = StartCoroutine(WaitAndShowStripMessage(message));
        }

        IEnumerator WaitAndShowStripMessage(string message) {
            if (messageStripObj != null) {
                messageStripObj.SetActive(true);
                stripText.text = message;
                yield return new WaitForSeconds(1);
                messageStripObj.SetActive(false);

            }
        }

        public ManualModeUI GetManualModeUI() {
            return _manualMode;
        }

        private void OnClickOnSpin() {
            BetHandller.instance.SubmitBet(false, false);
        }

        /// <summary>
        /// Widens or narrows the root along x by the gap between device and target aspect times
        /// 0.5695; y and z stay 1. For a 2.0 aspect: (2.0 - 1.7786) × 0.5695 ≈ 0.126, so x becomes
        /// about 1.126.
        /// </summary>
        void AdjustCanvasForOrthoCanvas() {
            const float targetAspectRatio = 1.7786459f; // 16:9
            float scaleFactor = (float)Screen.width / Screen.height - targetAspectRatio;
            Vector3 scale = Vector3.one;
            scale.x += scaleFactor * 0.5695f;
            _rootObject.transform.localScale = scale;
        }

        /// <summary>
        /// Binds the canvas to the main camera and scales the root's x in proportion to the device
        /// aspect, starting from the canvas scale; y and z are copied unchanged. For a canvas x of
        /// 0.01 and a 2.0 aspect: 0.01 / 1.7786 × 2.0 ≈ 0.01124.
        /// </summary>
        void AdjustCanvasForPerspectiveCamera() {
            _canvas.worldCamera = Camera.main;
            Vector3 scale = _canvas.transform.localScale;
            const float targetAspectRatio = 1.7786459f; // 16:9
            float deviceAspectRatio = (float)Screen.width / Screen.height;
            float scalePerAspect = scale.x / targetAspectRatio;
            scale.x = scalePerAspect * deviceAspectRatio;
            _rootObject.transform.localScale = scale;
        }

        /// <summary>
        /// Info, rules and zoom act only while betting is open. History also needs the wheel to be
        /// still, but RouletteTimerManualMode rooms may open it outside the betting window. Unknown
        /// names do nothing.
        /// </summary>
        public void HandleClickEvent(string eventName) {
            if (eventName == "close") {
                InGameManager.instance.LoadMainMenu();
            } else if (eventName == "info") {
                if (InGameManager.instance.GetFlags().IsTimeAvailableToBet) { ToggleScreen(InGameScreens.InfoScreen, true); }
            } else if (eventName == "rules") {
                if (InGameManager.instance.GetFlags().IsTimeAvailableToBet) { ToggleScreen(InGameScreens.Rules, true); }
            } else if (eventName == "playHistory") {
                if (FunTargetTimerWheelController.instance.IsWheelAnimationRunning() == false
                && (InGameManager.instance.GetFlags().IsTimeAvailableToBet || GameManager.instance.GetCurrentRoomData().subType == GameTypes.RouletteTimerManualMode)) {
                    ToggleScreen(InGameScreens.History, true);
                }

            } else if (eventName == "toggleZoom") {
                Debug.Log("1 Enter in case " + InGameManager.instance.GetFlags().IsTimeAvailableToBet);
                if (InGameManager.instance.GetFlags().IsTimeAvailableToBet) {
                    Debug.Log("2 Enter in case " + InGameManager.instance.GetFlags().IsTimeAvailableToBet);
                    zoomDeactivateEffect.SetActive(!zoomDeactivateEffect.activeInHierarchy);
                }
            }
        }

        /// <summary>
        /// Only the first entry with the given name is changed; null entries are skipped and a name
        /// with no entry is ignored.
        /// </summary>
        public void ToggleScreen(InGameScreens screenName, bool isShow) {
            for (int i = 0; i < screens.Count; i++) {
                if (screens[i] != null && screens[i].screenName == screenName) {
                    if (screens[i].screenObject != null) {
                        screens[i].screenObject.SetActive(isShow);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Both overloads use the first Message screen and its MessageScript; if no such screen
        /// exists, the message is not shown and the callbacks never run.
        /// </summary>
        public void ShowMessage(string message, System.Action callBack = null, string okButtonText = "Ok") {
            Screens screen = screens.Where(x => x.screenName == InGameScreens.Message).FirstOrDefault();
            if (screen != null && screen.screenObject != null) {
                screen.screenObject.SetActive(true);
                screen.screenObject.GetComponent<MessageScript>().ShowSingleButtonPopUp(message, callBack, okButtonText);
            }
        }

        public void ShowMessage(string message, System.Action yesButton, System.Action noButton, string yesButtonText = "Yes", string noButtonText = "No") {
            Screens screen = screens.Where(x => x.screenName == InGameScreens.Message).FirstOrDefault();
            if (screen != null && screen.screenObject != null) {
                screen.screenObject.SetActive(true);
                screen.screenObject.GetComponent<MessageScript>().ShowDualButtonPopUp(message, yesButton, noButton, yesButtonText, noButtonText);
            }
        }

        /// <summary>
        /// True when any listed screen object is active in the hierarchy.
        /// </summary>
        public bool IsScreenOverlapping() {
            for (int i = 0; i < screens.Count; i++) {
                if (screens[i].screenObject != null && screens[i].screenObject.activeInHierarchy == true) {
                    return true;
                }
            }
            return false;
        }

        IEnumerator winAnimationRoutine;
        /// <summary>
        /// Restarts the win animation, stopping a running one; nothing happens when the popup has
        /// no parent object.
        /// </summary>
        public void ShowWinningPopUpAnimation(int bonus, double winAmount) {
            if (_winningPopUP.parentPopUp != null) {
                if (winAnimationRoutine != null) { StopCoroutine(winAnimationRoutine); }
                winAnimationRoutine = WaitAndShowWinPopUpAnim(bonus, winAmount);
                StartCoroutine(winAnimationRoutine);
            }
        }

        /// <summary>
        /// DOKill(true) completes the popup's running tweens before it is hidden; the popup is
        /// hidden even when no animation was started.
        /// </summary>
        public void StopWinningAnimationRoutine() {
            if (winAnimationRoutine != null) {
                StopCoroutine(winAnimationRoutine);
                _winningPopUP.parentPopUp.transform.DOKill(true);
            }

            _winningPopUP.ToggleScreen(false);
        }

        /// <summary>
        /// Pops the panel from scale 0 to 1 over 0.3 seconds, counts the amount up in 21 steps 0.05
        /// seconds apart, holds three seconds, then hides it. For winAmount 50, the text runs 0.00,
        /// 2.50, 5.00 up to 50.00.
        /// </summary>
        IEnumerator WaitAndShowWinPopUpAnim(int bonus, double winAmount) {
            _winningPopUP.ToggleScreen(true);
            Text winText = _winningPopUP.UpdatePopUp(bonus, winAmount);
            _winningPopUP.parentPopUp.transform.DOKill(true);

            _winningPopUP.parentPopUp.transform.localScale = Vector3.zero;
            _winningPopUP.parentPopUp.transform.DOScale(1, 0.3f);
            yield return new WaitForSeconds(0.3f);
            int stepCount = 20;
            for (int i = 0; i <= stepCount; i++) {
                winText.text = (winAmount * ((float)i / stepCount)).ToString("0.00");
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(3f);
            StopWinningAnimationRoutine();
        }

        IEnumerator warningPopUPRoutine;
        /// <summary>
        /// Each call stops the previous 2-second coroutine, so an earlier one cannot hide a popup a
        /// later call showed.
        /// </summary>
        public void ShowWarningPopUP(TableTextType textType) {
            if (_warningPopUP.popUP != null) {
                if (warningPopUPRoutine != null) { StopCoroutine(warningPopUPRoutine); }
                warningPopUPRoutine = WaitAndShowWarningPopUP("", textType);
                StartCoroutine(warningPopUPRoutine);
            }
        }

        /// <summary>
        /// ShowWarningPopUP always passes an empty message, so the text-type overload of ShowPopUP
        /// is used; the popup hides after two seconds.
        /// </summary>
        IEnumerator WaitAndShowWarningPopUP(string msg, TableTextType textType) {
            _warningPopUP.ToggleScreen(true);
            if (!string.IsNullOrEmpty(msg)) {
                _warningPopUP.ShowPopUP(msg);
            } else {
                _warningPopUP.ShowPopUP(textType);
            }
            yield return new WaitForSeconds(2f);
            _warningPopUP.ToggleScreen(false);
        }
    }

    /// <summary>
    /// Pairs a screen name with the object shown or hidden for it.
    /// </summary>
    [System.Serializable]
    public class Screens {
        public InGameScreens screenName;
        public GameObject screenObject;
    }
}
