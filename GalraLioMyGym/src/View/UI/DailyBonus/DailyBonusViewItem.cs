using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    /// <summary>
    /// One day of the daily bonus calendar: its reward, its number and whether it is claimed,
    /// today, a super bonus day or still to come (grey).
    /// </summary>
    public class DailyBonusViewItem : UIBaseViewListItem
    {
        public Sprite sprite { set { genericView.SetSprite("icon", value); } }
        public int count { set { genericView.SetText("count", value.ToString()); } }
        public bool claimed { set { genericView.SetActive("claimed", value); } }
        public bool current { set { genericView.SetActive("current", value); } }
        public bool superBonus { set { genericView.SetActive("superBonus", value); } }
        public int dayNumber { set { genericView.SetText("dayNumber", value.ToString()); } }
        public bool gray { set { genericView.SetActive("gray", value); } }
    }
}
