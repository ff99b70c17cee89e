/*
 * Shows one string across a list of Text labels, splitting it evenly when it exceeds 8000
 * characters.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.View.UI.Utils {
    public class LongTextView : MonoBehaviour {
        [SerializeField, EditorAssigned] List<Text> texts;
        public string Text {
            set {
                // A null value leaves the labels as they were.
                if (value == null) return;
                const int max = 8000;
                // Short text goes to the first label only, and the other labels are cleared.
                if (value.Length <= max) {
                    texts[0].text = value;
                    for (int i = 1; i < texts.Count; ++i) texts[i].text = string.Empty;
                } else {
                    // The last label takes the remainder. For 9001 characters over 3 labels, delta
                    // is 3000, so the labels hold 3000, 3000 and 3001 characters.
                    int delta = value.Length / texts.Count;
                    for (int i = 0; i < texts.Count; ++i) {
                        texts[i].text = i == texts.Count - 1
                            ? value.Substring(i * delta)
                            : value.Substring(i * delta, delta);
                    }
                }
            }
        }
    }
}
