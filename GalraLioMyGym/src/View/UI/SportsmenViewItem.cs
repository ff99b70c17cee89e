/*
 * One sportsman row in a list, showing a name, a type icon, a selection highlight and a training
 * clock.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmenViewItem : UIBaseViewListItem
    {
        SportsmanType _sportType;
        
        public override bool selected { set { genericView.SetActive("selected", value); } }
        public bool isTraining { get; private set; }

        /// <summary>
        /// Setting the type updates the icon first, using the enum value as an index into the
        /// sportsmenIcons collection.
        /// </summary>
        public SportsmanType sportType
        {
            get { return _sportType; }
            set
            {
                SetIcon(value);
                _sportType = value;
            }
        }

        public string text
        {
            set { genericView.SetText("txtName", value); }
        }

        /// <summary>
        /// Write-only flag that toggles the clock icon and copies its state into isTraining, which
        /// changes only here.
        /// </summary>
        public bool showTimeIcon
        {
            set
            {
                genericView.SetActive("timeIcon", value);
                isTraining = value;
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
            
            // Awake assigns Sportsman_0, which also loads that type's icon.
            sportType = SportsmanType.Sportsman_0;
        }

        void SetIcon(SportsmanType value)
        {
            // Without a GUICollections instance the icon stays as it is, but the setter still
            // stores the type.
            if(SingletonResource<GUICollections>.instance != null)
            {
                var iconSprite = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
                genericView.SetSprite("icon", iconSprite);
            }
        }
    }
}
