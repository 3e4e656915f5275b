using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace CasinoGames
{
    public class BetClickDetector : MonoBehaviour
    {
        /// <summary>
        /// Holds one entry per bet key. Start adds entries to whatever the serialized list already
        /// holds.
        /// </summary>
        [SerializeField] private List<BetHighLightData> _highLightObjects = new List<BetHighLightData>();

        private bool _isBettingEnabled = false;
        private Vector2 _mouseDownPos;
        private Action<string> _onClickOnNumber;
        private Action<string> _onLongPressOrRightClickOnNumber;
        private bool _isLongPressed;
        /// <summary>
        /// The hold time in seconds before a press counts as a long press, also used as the wait
        /// inside PlaceBetRoutine.
        /// </summary>
        private const float LONG_PRESS_DURATION_FOR_UNDO = 0.5f;

        /// <summary>
        /// When set, Start builds the highlight entries and starts the hover polling; otherwise
        /// neither happens.
        /// </summary>
        public bool isShowHighLightEffect;
        [SerializeField] Transform _betHighLightEffectParent;                  //to be assigned in editor
        [SerializeField] Transform _circularBetsParent;                  //to be assigned in editor
        /// <summary>
        /// Each child is a group of bet colliders; a group whose name contains "circle" in any
        /// letter case uses the circular parent.
        /// </summary>
        [SerializeField] Transform numberColliderData;

        private void Start()
        {
            if (isShowHighLightEffect)
            {
                for (int i = 0; i < numberColliderData.childCount; i++)
                {
                    bool isCircularBets = numberColliderData.GetChild(i).name.ToLower().Contains("circle");
                    if (isCircularBets)
                    {
                        for (int j = 0; j < numberColliderData.GetChild(i).childCount; j++)
                        {
                            // Each grandchild's name becomes a bet key, matched later against
                            // hovered collider names.
                            _highLightObjects.Add(new BetHighLightData(numberColliderData.GetChild(i).GetChild(j).gameObject.name, _circularBetsParent, isCircularBets));

                        }
                    }
                    else
                    {
                        for (int j = 0; j < numberColliderData.GetChild(i).childCount; j++)
                        {
                            _highLightObjects.Add(new BetHighLightData(numberColliderData.GetChild(i).GetChild(j).gameObject.name, _betHighLightEffectParent, isCircularBets));

                        }
                    }
                }

                StartCoroutine(WaitAndShowHighLights());

            }
        }

        /// <summary>
        /// After a 3 second delay, it polls every 0.2 s: each poll hides all highlights, and when
        /// the cursor is over a collider tagged Number, it shows the entry whose key equals that
        /// collider's name.
        /// </summary>
        IEnumerator WaitAndShowHighLights()
        {
            yield return new WaitForSeconds(3f);
            while (true)
            {
                yield return new WaitForSeconds(0.2f);

                if (CastRay(out GameObject hitObject) && hitObject.tag == "Number")
                {
                    for (int i = 0; i < _highLightObjects.Count; i++)
                    {
                        _highLightObjects[i].ToggleObject(false);
                    }

                    // FirstOrDefault gives null for a Number collider with no entry, so that poll
                    // only clears the highlights.
                    BetHighLightData data = _highLightObjects.Where(x => x.number == hitObject.gameObject.name).FirstOrDefault();
                    if (data != null)
                    {
                        data.ToggleObject(true);
                    }
                }
                else
                {
                    for (int i = 0; i < _highLightObjects.Count; i++)
                    {
                        _highLightObjects[i].ToggleObject(false);
                    }
                }
            }
        }



        /// <summary>
        /// Both callbacks receive the hit collider's name; either may be null, since every call
        /// uses the null-conditional invoke.
        /// </summary>
        public void Init(Action<string> m_onClickOnNumber, Action<string> m_onLongPressOrRightClickOnNumber)
        {
            _onClickOnNumber = m_onClickOnNumber;
            _onLongPressOrRightClickOnNumber = m_onLongPressOrRightClickOnNumber;
        }

        public void ToggleBetting(bool m_isEnabled)
        {
            _isBettingEnabled = m_isEnabled;
        }

        private void Update()
        {
            CheckInput();
        }

        private void CheckInput()
        {
            // While betting is off, no clicks, long presses or right clicks are read.
            if (!_isBettingEnabled) return;

            // A new press starts the long-press timer, clears the long-press flag and stops any
            // place-bet routine still running from an earlier tap.
            if (Input.GetMouseButtonDown(0))
            {
                _mouseDownPos = Input.mousePosition;
                _isLongPressed = false;
                CancelInvoke(nameof(OnLongPressed));
                Invoke(nameof(OnLongPressed), LONG_PRESS_DURATION_FOR_UNDO);
                TogglePlaceBetRoutine(false, "", Vector2.one);
            }
            // The bet key is the hit collider's name under the cursor at release, while the stored
            // press position goes to the routine. For example, pressing at 0 s and releasing at
            // 0.3 s fires the click callback, but releasing at 0.6 s comes after OnLongPressed has
            // set the flag, so no click is sent.
            if (Input.GetMouseButtonUp(0))
            {
                if (!_isLongPressed && CastRay(out GameObject hitObject) && hitObject.tag == "Number")
                {
                    TogglePlaceBetRoutine(true, hitObject.name, _mouseDownPos);
                }
                CancelInvoke(nameof(OnLongPressed));
                _isLongPressed = false;
            }
            else if (Input.GetMouseButtonDown(1))
            {
                // Right clicks are only checked in frames where the left button is not released.
                if (CastRay(out GameObject hitObject) && hitObject.tag == "Number")
                {
                    string number = hitObject.name;
                    _onLongPressOrRightClickOnNumber?.Invoke(number);
                }
            }
        }

        /// <summary>
        /// The timer calls this. The ray uses the cursor's current position, and the flag is set
        /// even when nothing is hit, so the following release places no bet.
        /// </summary>
        private void OnLongPressed()
        {
            if (CastRay(out GameObject hitObject) && hitObject.tag == "Number")
            {
                string number = hitObject.name;
                _isLongPressed = true;
                _onLongPressOrRightClickOnNumber?.Invoke(number);
            }
            _isLongPressed = true;
        }

        /// <summary>
        /// Only one place-bet routine runs at a time. Showing restarts it, and hiding stops the
        /// last one.
        /// </summary>
        private void TogglePlaceBetRoutine(bool isShow, string num, Vector2 mousePos)
        {
            if (isShow)
            {
                if (_placeBetRoutine != null) StopCoroutine(_placeBetRoutine);
                _placeBetRoutine = PlaceBetRoutine(num, mousePos);
                StartCoroutine(_placeBetRoutine);
            }
            else
            {
                if (_placeBetRoutine != null) StopCoroutine(_placeBetRoutine);
            }
        }

        private IEnumerator _placeBetRoutine;
        /// <summary>
        /// The click callback runs inside StartCoroutine's first step, so the bet is sent at once;
        /// the routine then just waits the long-press time before ending.
        /// </summary>
        private IEnumerator PlaceBetRoutine(string num, Vector2 mousePos)
        {
            _onClickOnNumber?.Invoke(num);
            yield return new WaitForSeconds(LONG_PRESS_DURATION_FOR_UNDO);
        }

        /// <summary>
        /// Casts a ray from the main camera through the cursor into 2D physics. It returns false
        /// and a null object when no collider is hit.
        /// </summary>
        private bool CastRay(out GameObject hitObject)
        {
            hitObject = null;
            RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition));
            if (hit.collider != null)
            {
                hitObject = hit.collider.gameObject;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    [Serializable]
    public class BetHighLightData
    {
        public string number;
        /// <summary>
        /// The first object is the parent's child named exactly as the key.
        /// </summary>
        public List<GameObject> associatedObjects = new List<GameObject>();// these are the block of chips which are placcion n circular of number
        public BetHighLightData(string m_number, Transform parentObj, bool m_isCircularBets)
        {
            number = m_number;
            if (parentObj.Find(number) != null)
            {
                associatedObjects.Add(parentObj.Find(number).gameObject);//where number on table it is
            }
            if (m_isCircularBets)
            {
                // Circular keys without "s" are split on underscores, and every child of the
                // parent without "s" whose first underscore part matches one of them is added. For
                // example, key "3_6" matches children named "6" or "3_x".
                if (!number.Contains("s"))//splits on table
                {
                    string[] nums = number.Split('_');
                    for (int i = 0; i < parentObj.childCount; i++)
                    {
                        if (!parentObj.GetChild(i).name.Contains("s"))
                        {
                            string[] values = parentObj.GetChild(i).name.Split('_');
                            if (nums.Contains(values[0]))
                            {
                                associatedObjects.Add(parentObj.GetChild(i).gameObject);
                            }
                        }
                    }
                }
            }
            else
            {
                // For table keys like "1_2", the children "1" and "2" are each added. Each part
                // must exist as a child, because a missing one makes Find return null and the
                // .gameObject access throw.
                if (number.Contains("_"))
                {
                    string[] values = number.Split('_');
                    for (int i = 0; i < values.Length; i++)
                    {
                        associatedObjects.Add(parentObj.transform.Find(values[i]).gameObject);
                    }
                }
            }
            // Entries start hidden until hovered.
            ToggleObject(false);
        }

        /// <summary>
        /// Leaves the key null and the object list empty.
        /// </summary>
        public BetHighLightData()
        {
        }

        /// <summary>
        /// Sets every associated object active or inactive together.
        /// </summary>
        public void ToggleObject(bool isShow)
        {
            for (int i = 0; i < associatedObjects.Count; i++)
            {
                associatedObjects[i].SetActive(isShow);
            }
        }


    }

}
