/*
 * Decides whether a UI GameObject is active and whether its Button counts as enabled, using
 * optional enabled and visible callbacks that count as true when unset. Callers push state through
 * turnOn or forceOff, and both run TurnOn. Each click is sent to Click_Callback or
 * ClickInactive_Callback by the enabled check at the moment of the click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI {
    public class Enabler {
        /// <summary>
        /// When true, a disabled object stays active and is tinted with the button's disabled
        /// colour instead of being hidden.
        /// </summary>
        public bool visibleWhenDisabled;
        public Func<bool> IsEnabled_Callback;
        public Func<bool> IsVisible_Callback;

        public Action ClickInactive_Callback;
        public Action Click_Callback;

        private readonly GameObject go;
        private bool forceDisable;

        private readonly Button btn;
        /// <summary>
        /// Both colours stay white when there is no Button, but they are then never applied.
        /// </summary>
        private Color colorActive = Color.white;
        private Color colorInactive = Color.white;

        public Enabler(GameObject go) {
            this.go = go;
            btn = go.GetComponent<Button>();
            if (btn != null) {
                btn.onClick.AddListener(ClickHandler);
                colorActive = btn.colors.normalColor;
                colorInactive = btn.colors.disabledColor;
            }
        }

        public bool turnOn {
            set {
                TurnOn(value);
            }
        }

        public bool forceOff {
            get {
                return forceDisable;
            }
            set {
                forceDisable = value;
                // Setting false runs TurnOn(true), so clearing the flag re-evaluates the callbacks
                // instead of restoring the last turnOn value.
                TurnOn(!value);
            }
        }

        private bool isEnabled {
            get {
                return IsEnabled_Callback?.Invoke() ?? true;
            }
        }

        private bool isVisible {
            get {
                return IsVisible_Callback?.Invoke() ?? true;
            }
        }

        private void ClickHandler() {
            if (isEnabled) {
                Click_Callback?.Invoke();
            } else {
                ClickInactive_Callback?.Invoke();
            }
        }

        private void TurnOn(bool turnOn_) {
            if (forceOff) {
                go.SetActive(false);
                return;
            }
            if (visibleWhenDisabled) {
                go.SetActive(isVisible);
                SetActiveColor(turnOn_ && isEnabled);
            } else {
                go.SetActive(turnOn_ && isEnabled && isVisible);
            }
        }

        private void SetActiveColor(bool turnActive) {
            if (btn != null) {
                foreach (Image img in btn.transform.GetComponentsInChildren<Image>()) {
                    img.color = turnActive ? colorActive : colorInactive;
                }
            }
        }
    }
}
