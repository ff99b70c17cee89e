/*
 * Contract for showing a conflict between cloud and device data, with one callback for each
 * choice.
 */
namespace GalraLio.MyGym.View.UI {
    using System;
    using Core.Network;

    public interface IConflictView {
        /// <summary>
        /// Same callbacks as Show, but a separate entry point used for the social variant of the
        /// conflict.
        /// </summary>
        void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice);
        void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice);
    }
}
