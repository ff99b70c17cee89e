/*
 * Base view for a locked feature: its descriptionText can be set directly, or ManualShow fills it
 * with the localized idComingSoon text.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using JetBrains.Annotations;

namespace GalraLio.MyGym.View.UI
{
    public abstract class FeatureLockedView: UIBaseView
    {
        public string description
        {
            set { genericView.SetText("descriptionText",value); }
        }
        [UsedImplicitly]
        public void ManualShow()
        {
            Show();
            genericView.SetText( "descriptionText",Loc.Get("idComingSoon"));
        }
    }
}
