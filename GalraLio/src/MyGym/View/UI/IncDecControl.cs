/*
 * Connects a stepper widget's child buttons BtnDec and BtnInc to optional callbacks and lets
 * callers set its Txt label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI {
    public class IncDecControl : MonoBehaviour {
        public Action OnIncAction;
        public Action OnDecAction;

        private Text _txt;

        public string text {
            set {
                _txt.text = value;
            }
        }

        /// <summary>
        /// The prefab must contain children named Txt, BtnDec and BtnInc, or this throws. Setting
        /// text before Awake fails because _txt is still null.
        /// </summary>
        private void Awake() {
            _txt = transform.Find("Txt").GetComponent<Text>();
            Button dec = transform.Find("BtnDec").GetComponent<Button>();
            Button inc = transform.Find("BtnInc").GetComponent<Button>();
            dec.onClick.AddListener(OnDec);
            inc.onClick.AddListener(OnInc);
        }

        private void OnInc() {
            if (OnIncAction != null) {
                OnIncAction();
            }
        }

        private void OnDec() {
            if (OnDecAction != null) {
                OnDecAction();
            }
        }
    }
}
