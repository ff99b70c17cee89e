/*
 * Bindable view model for an unlocked zone sign. It exposes an observable list of status icons,
 * each of which wraps one sprite for the bound view.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [Binding]
    public class UnlockedZone : ZoneSignTemplate
    {
        [Binding]
        public ObservableList<ZoneInfoStatusIcon> InfoIcons { get; } = new ObservableList<ZoneInfoStatusIcon>();
    }

    [Binding]
    public class ZoneInfoStatusIcon
    {
        [Binding]
        public Sprite Sprite { get; set; }

        public ZoneInfoStatusIcon(Sprite sprite)
        {
            Sprite = sprite;
        }
    }
}
