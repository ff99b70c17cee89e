/*
 * Base window telling the player a feature is locked. Its description defaults to the localized
 * coming-soon text unless the options turn that flag off and supply their own description. It
 * needs no view model.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public abstract class FeatureLockedWindow :
        Window<EmptyWinowViewModel, FeatureLockedWindowOptions>
    {
        /// <summary>
        /// Sets the text after Show, for callers that open the window without options.
        /// </summary>
        [UsedImplicitly]
        public void ManualShow()
        {
            Show();
            Description = Loc.Get("idComingSoon");
        }

        [SerializeField, EditorAssigned]
        protected Text description;

        public string Description
        {
            set { description.text = value; }
        }

        protected override bool ViewModelRequired => false;

        protected override FeatureLockedWindowOptions DefaultOptions => new FeatureLockedWindowOptions
        {
            IsComingSoon = true
        };

        protected override void ParseOptions(FeatureLockedWindowOptions opts)
        {
            if (opts.IsComingSoon)
            {
                Description = Loc.Get("idComingSoon");
            }
            else Description = opts.Description;
        }
    }
}
