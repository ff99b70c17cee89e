/*
 * List entry for one sportsman, showing a selection highlight, a name, a training time icon and an
 * icon chosen by sportsman type. Awake sets the type to Sportsman_0 so an icon is drawn before any
 * data arrives.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenViewItem : UIBaseViewListItem
    {
        [HideInInspector]
        public override bool selected
        {
            // Selection only drives the "selected" highlight; this class gives no getter.
            set { genericView.SetActive("selected", value); }
        }
        public bool isTraining { get; private set; }
        private SportsmanType _sportType;
        public SportsmanType sportType
        {
            get { return _sportType; }
            set
            {
                SetIcon(value);
                _sportType = value;
            }
        }
        public string text { set { genericView.SetText("txtName", value); } }
        public bool showTimeIcon
        {
            set
            {
                genericView.SetActive("timeIcon", value);
                // isTraining simply mirrors the last value given to the time icon.
                isTraining = value;
            }
        }


        protected new void Awake()
        {
            base.Awake();
            sportType = SportsmanType.Sportsman_0;
        }

        private void SetIcon(SportsmanType value)
        {
            // Without a GUICollections instance, the icon is left as it was, but the sportsType
            // setter still stores the new type.
            if (SingletonResource<GUICollections>.instance != null)
            {
                var icon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
                genericView.SetSprite("icon", icon);
            }
        }
    }
}
