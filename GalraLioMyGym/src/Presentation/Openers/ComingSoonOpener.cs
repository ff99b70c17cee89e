/*
 * Opens a feature-locked window flagged as coming soon when the object is clicked. The window type
 * comes from a type name chosen in the inspector.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers {
    public class ComingSoonOpener : FeatureOpener {
        [SerializeField, TypeSelect(typeof(WindowType))]
        private string windowType;

        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        /// <summary>
        /// The type is rebuilt from the serialized name on every read, so each click uses the
        /// current inspector value.
        /// </summary>
        private WindowType type => TypeHelper.CreateInstanceOf<WindowType>(windowType, false);

        protected override void OnClick(BaseEventData arg) {
            WindowWithOptionsRequest.Dispatch(type, new FeatureLockedWindowOptions {IsComingSoon = true});
        }
    }
}
