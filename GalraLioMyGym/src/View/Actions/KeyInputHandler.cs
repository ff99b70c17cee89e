/*
 * Turns presses of any key in a list into three inspector-wired events: key held, key pressed this
 * frame and key released this frame. Start switches the component off when the list has no real
 * key or no event is assigned, so Update stops being called. Update polls the keys each frame,
 * once per event. Each event fires at most once per frame even if several listed keys match,
 * because each loop stops at the first hit.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
    [AddComponentMenu("Kingdom/View/Actions/Key Input Handler")]
    public class KeyInputHandler : MonoBehaviour
    {
        public KeyCode[] keyCodes;
        public UnityEvent onKeyHeld;
        public UnityEvent onKeyDown;
        public UnityEvent onKeyUp;


        private void Start()
        {
            // Disabling here stops Unity from calling Update at all. An array holding only
            // KeyCode.None counts as empty, because IsKeyListValid needs at least one key other
            // than None.
            if (!IsKeyListValid() || (onKeyHeld == null && onKeyDown == null && onKeyUp == null))
            {
                enabled = false;
            }
        }

        private void Update()
        {
            if (keyCodes != null && keyCodes.Length > 0)
            {
                if (onKeyHeld != null)
                {
                    // The loop stops at the first held key, so holding two listed keys still gives
                    // one onKeyHeld call per frame.
                    foreach (var key in keyCodes)
                    {
                        if (Input.GetKey(key))
                        {
                            onKeyHeld.Invoke();
                            break;
                        }
                    }
                }

                if (onKeyDown != null)
                {
                    foreach (var key in keyCodes)
                    {
                        if (Input.GetKeyDown(key))
                        {
                            onKeyDown.Invoke();
                            break;
                        }
                    }
                }

                if (onKeyUp != null)
                {
                    foreach (var key in keyCodes)
                    {
                        if (Input.GetKeyUp(key))
                        {
                            onKeyUp.Invoke();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null array, an empty array, or an array such as [None, None] that
        /// holds no key other than KeyCode.None.
        /// </summary>
        private bool IsKeyListValid()
        {
            return keyCodes != null && keyCodes.Length > 0 && Array.Exists(keyCodes, i => i != KeyCode.None);
        }
    }
}
