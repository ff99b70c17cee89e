/*
 * Makes a clickable overhead icon. On Awake it caches the Button on the same object and copies the
 * sprite of the first Image found on itself or its children into the public sprite field. The
 * onClick property routes a single action to that button. The nested serializable Holder passes a
 * prefab, owner and persistence flag to OverheadIconInstanceHolder, and Clone duplicates its
 * display settings.
 */
using System;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;


namespace GalraLio.MyGym.View.UI.HUD
{
    public class GenericOverheadIcon : MonoBehaviour
    {
        public Sprite sprite;
        [Serializable]
        public class Holder : OverheadIconInstanceHolder<GenericOverheadIcon>
        {
            public Holder()
            {
            }
            public Holder(GenericOverheadIcon prefab, UnityEngine.MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent)
            {
            }

            /// <summary>
            /// The copy is built with the parameterless constructor, so only the fields assigned
            /// below are taken from this holder.
            /// </summary>
            public Holder Clone()
            {
                return new Holder()
                {
                    prefab = prefab,
                    overrideSortingLayer = overrideSortingLayer,
                    sortingLayer = sortingLayer,
                    overrideScaleDownInDistance = overrideScaleDownInDistance,
                    scaleDownInDistance = scaleDownInDistance,
                    overrideScaleDownInGlobalView = overrideScaleDownInGlobalView,
                    KeepToScreen = KeepToScreen,
                    AdditionalOffset = AdditionalOffset,
                    ArrowPivot = ArrowPivot,
                    DirectionArrow = DirectionArrow,
                    scaleDownInGlobalView = scaleDownInGlobalView
                };
            }
        }

        public Action onClick
        {
            set
            {
                // Each assignment drops the listeners added from script before adding the new one,
                // so only the latest action runs on click.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(value.Invoke);
            }
        }

        protected Button button;

        protected void Awake()
        {
            button = GetComponent<Button>();
            // Awake overwrites any sprite assigned in the inspector with the sprite of the first
            // Image found.
            sprite = GetComponentInChildren<Image>().sprite;
        }
    }
}
