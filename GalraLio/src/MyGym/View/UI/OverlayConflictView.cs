/*
 * Two adapters implement the network layer's conflict-view and modal-confirm interfaces by
 * forwarding each call to a component on the scene's OverlayUi. Each adapter finds OverlayUi with
 * FindObjectOfType in its PostConstruct Init, so an active OverlayUi must exist when the injector
 * builds them. Otherwise FindObjectOfType returns null and Init throws. Calls made before Init
 * would hit a null field. All methods pass their arguments through unchanged.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayConflictView : IConflictView
    {
        private SaveConflictView conflictView;
        
        [PostConstruct]
        public void Init()
        {
            conflictView = UnityEngine.Object.FindObjectOfType<OverlayUi>().saveConflict;
        }

        public void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.ShowSocialConflict(data, onUseCloud, onUseDevice);
        }

        public void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.Show(data, onUseCloud, onUseDevice);
        }
    }

    public class OverlayConfirmWindow : IModalConfirmWindow
    {
        private ModalConfirmWindow confirmView;

        /// <summary>
        /// Read live from the window on each access, not cached.
        /// </summary>
        public bool isShown => confirmView.isShown;

        public bool isQueueEmpty => confirmView.isQueueEmpty;

        [PostConstruct]
        public void Init()
        {
            confirmView = UnityEngine.Object.FindObjectOfType<OverlayUi>().modalConfirmWindow;
        }

        /// <summary>
        /// The "OK" and "Cancel" defaults are applied here and passed on explicitly, so the
        /// window's own defaults never take effect through this adapter.
        /// </summary>
        public void QueueModalConfirmMessage(string header, string text, Action onConfirm, string okButtonText = "OK",
            Action onCancel = null, string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            confirmView.QueueModalConfirmMessage(header, text, onConfirm, okButtonText, onCancel, cancelButtonText, iconType);
        }

        public Task<bool> QueueModalConfirmMessageAsync(string header, string text, bool showCancel,
            string okButtonText = "OK", string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            // Returns the window's task unchanged; its bool is whatever the window sets when the
            // message is answered.
            return confirmView.QueueModalConfirmMessageAsync(header, text, showCancel, okButtonText, cancelButtonText, iconType);
        }
    }
}
