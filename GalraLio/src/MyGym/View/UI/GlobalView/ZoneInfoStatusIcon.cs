/*
 * Bindable wrapper around one sprite, the item type of UnlockedZone's status icon list.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView {

    [Binding]
    public class ZoneInfoStatusIcon {
        public ZoneInfoStatusIcon(Sprite sprite) {
            Sprite = sprite;
        }

        [Binding]
        public Sprite Sprite { get; set; }
    }
}
