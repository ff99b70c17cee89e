/*
 * Base for windows telling the player a feature is locked. They show either a localized
 * coming-soon text or a caller-supplied description, chosen by the options.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public abstract class FeatureLockedWindow : Window<Windows.General.EmptyWinowViewModel, FeatureLockedWindowOptions>
    {
        [EditorAssigned, SerializeField] 
        protected Text description;

        public string Description
        {
            set => description.text = value;
        }

        protected override bool ViewModelRequired => false;

        [UsedImplicitly]
        public void ManualShow()
        {
            Show();
            // Set after Show, so the coming-soon text is what ends up in the label.
            Description = Loc.Get("idComingSoon");
        }

        /// <summary>
        /// Without explicit options the window shows the coming-soon text.
        /// </summary>
        protected override FeatureLockedWindowOptions DefaultOptions => new FeatureLockedWindowOptions
        {
            IsComingSoon = true
        };

        protected override void ParseOptions(FeatureLockedWindowOptions options)
        {
            // IsComingSoon takes priority; Description is used only when it is false.
            if (options.IsComingSoon)
            {
                Description = Loc.Get("idComingSoon");
                return;
            }

            Description = options.Description;
        }
    }

    public class FeatureLockedWindowOptions : IWindowOptions
    {
        public bool IsComingSoon { get; set; } 
        public string Description { get; set; }
    }
}
