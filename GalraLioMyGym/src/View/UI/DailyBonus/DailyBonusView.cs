using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.HUD;

namespace GalraLio.MyGym.View.UI.DailyBonus
{
    /// <summary>
    /// Daily bonus calendar window: one entry per day, the time left until the next day, and a
    /// close button that is shown only once the player accepted the bonus.
    /// </summary>
    public class DailyBonusView : UIBaseViewList<DailyBonusViewItem>
    {
        public override WindowType Type => new WindowTypes.DailyBonus();

        /// <summary>
        /// Time left until the next day; its text comes from the presenter.
        /// </summary>
        public ActiveText timer => genericView.GetComponent<ActiveText>("timer");

        public bool btnCloseOn { set { genericView.SetActive("btnClose", value); } }

        protected override void Awake()
        {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
        }
    }
}
