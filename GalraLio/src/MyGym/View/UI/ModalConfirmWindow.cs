/*
 * Shows a modal dialog with a header, text, an icon and one or two buttons, either directly
 * through Show or through a first-in, first-out queue. A queued message stays at index 0 of
 * modalConfirmQueue while it is visible. Its buttons are wired to OnModalMessageConfirm or
 * OnModalMessageCancel, which remove the head, show the next item, and then run the item's own
 * callback. The async variant completes a TaskCompletionSource from those callbacks, so callers
 * can await the chosen button. A direct Show replaces whatever is displayed and leaves the queue
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class ModalConfirmWindow : UIGenericMonoBehaviour, IModalConfirmWindow
    {
        public enum IconType
        {
            Default,
            NetworkConnection
        }

        /// <summary>
        /// The displayed queued item still counts, so this is false while a queued message is on
        /// screen.
        /// </summary>
        public bool isQueueEmpty
        {
            get
            {
                return modalConfirmQueue.Count == 0;
            }
        }

        /// <summary>
        /// Reads activeSelf, so it reflects this object only, not its parents.
        /// </summary>
        public bool isShown
        {
            get
            {
                return base.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// These write-only properties forward to genericView elements by name, so the names must
        /// match the view's configured children.
        /// </summary>
        private bool btnOkOn
        {
            set
            {
                genericView.SetActive("btnConfirm", value);
            }
        }

        private bool btnCancelOn
        {
            set
            {
                genericView.SetActive("btnCancel", value);
            }
        }

        private string btnConfirmText
        {
            set
            {
                genericView.SetText("btnConfirmText", value);
            }
        }

        private string btnCancelText
        {
            set
            {
                genericView.SetText("btnCancelText", value);
            }
        }

        private string header
        {
            set
            {
                genericView.SetText("header", value);
            }
        }

        private string description
        {
            set
            {
                genericView.SetText("description", value);
            }
        }

        private Sprite spriteIcon
        {
            set
            {
                genericView.SetSprite("icon", value);
            }
        }

        /// <summary>
        /// Buttons are wired once. Clicks read the onConfirm and onCancel fields as they are at
        /// click time.
        /// </summary>
        private void Awake()
        {
            genericView.SetButtonCallback("btnCancel", new Action(OnCancelClick));
            genericView.SetButtonCallback("btnConfirm", new Action(OnConfirmClick));
        }

        /// <summary>
        /// Only the call that makes the count 1 shows a message; later items wait until the head is
        /// dismissed.
        /// </summary>
        public void QueueModalConfirmMessage(string header, string text, Action onConfirm, string okButtonText = "OK", Action onCancel = null, string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            modalConfirmQueue.Add(new ModalConfirmWindow.ModalConfirmQueueItem(header, text, onConfirm, okButtonText, onCancel, cancelButtonText, iconType));
            if (modalConfirmQueue.Count == 1)
            {
                QueueFirstModalConfirmMessage();
            }
        }

        /// <summary>
        /// With showCancel false the cancel callback is null, so no cancel button is shown and the
        /// task can only finish with true. With showCancel true, pressing Cancel completes it with
        /// false.
        /// </summary>
        public Task<bool> QueueModalConfirmMessageAsync(string header, string text, bool showCancel, string okButtonText = "OK", string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            modalConfirmQueue.Add(new ModalConfirmWindow.ModalConfirmQueueItem(header, text, delegate
            {
                tcs.SetResult(true);
            }, okButtonText, showCancel ? new Action(delegate ()
            {
                tcs.SetResult(false);
            }) : null, cancelButtonText, iconType));
            if (modalConfirmQueue.Count == 1)
            {
                QueueFirstModalConfirmMessage();
            }
            return tcs.Task;
        }

        /// <summary>
        /// Clears both callbacks so a later click invokes nothing. It does not remove queue items
        /// or deactivate the parent.
        /// </summary>
        public void Hide()
        {
            base.gameObject.SetActive(false);
            onCancel = null;
            onConfirm = null;
        }

        /// <summary>
        /// The callback is captured and both fields are cleared before Hide. Because the callback
        /// runs last, a Show it triggers stays visible instead of being hidden or wiped.
        /// </summary>
        public void OnCancelClick()
        {
            Action callback = onCancel;
            onCancel = null;
            onConfirm = null;
            Hide();
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Same ordering as OnCancelClick, so a confirm callback can open the next message.
        /// </summary>
        public void OnConfirmClick()
        {
            Action callback = onConfirm;
            onCancel = null;
            onConfirm = null;
            Hide();
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Single-button form that always hides Cancel. A null okButtonText falls back to "OK".
        /// </summary>
        public void Show(string header, string text, Action onConfirm, string okButtonText = "OK", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            DisableAll();
            this.header = header;
            description = text;
            this.onConfirm = onConfirm;
            btnOkOn = true;
            btnConfirmText = (okButtonText ?? "OK");
            btnCancelOn = false;
            SetIcon(iconType);
            Show();
        }

        public void Show(string header, string text, Action onConfirm, string okButtonText = "OK", Action onCancel = null, string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            DisableAll();
            this.header = header;
            description = text;
            this.onConfirm = onConfirm;
            btnOkOn = true;
            btnConfirmText = (okButtonText ?? "OK");
            // Cancel is shown only when both the callback and its label are non-null; otherwise
            // the button is hidden and onCancel stays cleared.
            if (onCancel != null && cancelButtonText != null)
            {
                this.onCancel = onCancel;
                btnCancelOn = true;
                btnCancelText = cancelButtonText;
            }
            else
            {
                btnCancelOn = false;
            }
            SetIcon(iconType);
            Show();
        }

        /// <summary>
        /// Resets texts and callbacks so nothing from the previous message carries over, and
        /// reactivates the header and description. The icon is not reset.
        /// </summary>
        private void DisableAll()
        {
            btnConfirmText = string.Empty;
            btnCancelOn = false;
            header = string.Empty;
            description = string.Empty;
            genericView.SetActive("header", true);
            genericView.SetActive("description", true);
            onConfirm = null;
            onCancel = null;
        }

        private void Show()
        {
            base.gameObject.SetActive(true);
            // The parent is activated too, so the window appears even if its container was turned
            // off.
            base.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// The enum value is the array index; for example, NetworkConnection (1) needs at least two
        /// icons. A missing or null entry leaves the previous sprite in place.
        /// </summary>
        private void SetIcon(ModalConfirmWindow.IconType iconType)
        {
            int iconIdx = (int)iconType;
            if (icons != null && iconIdx < icons.Length && icons[iconIdx] != null)
            {
                spriteIcon = icons[iconIdx];
            }
        }

        /// <summary>
        /// Passes the window's routing handlers instead of the item's callbacks so the queue
        /// advances on every click. The cancel handler is wired only when the item has one.
        /// </summary>
        private void QueueFirstModalConfirmMessage()
        {
            if (modalConfirmQueue.Count > 0)
            {
                ModalConfirmWindow.ModalConfirmQueueItem modalConfirmQueueItem = modalConfirmQueue[0];
                Action onCancel;
                if (modalConfirmQueueItem.onCancel != null)
                {
                    onCancel = new Action(this.OnModalMessageCancel);
                }
                else
                {
                    onCancel = null;
                }
                Show(modalConfirmQueueItem.header, modalConfirmQueueItem.text, new Action(this.OnModalMessageConfirm), modalConfirmQueueItem.okButtonText, onCancel, modalConfirmQueueItem.cancelButtonText, modalConfirmQueueItem.iconType);
            }
        }

        /// <summary>
        /// The head is removed and the next item shown before the caller's callback runs. If that
        /// callback queues another message into an empty queue, the count reaches 1 and it is shown
        /// at once.
        /// </summary>
        private void OnModalMessageConfirm()
        {
            Action onConfirm = modalConfirmQueue[0].onConfirm;
            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();
            if (onConfirm != null)
            {
                onConfirm();
            }
        }

        private void OnModalMessageCancel()
        {
            Action onCancel = modalConfirmQueue[0].onCancel;
            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();
            if (onCancel != null)
            {
                onCancel();
            }
        }

        /// <summary>
        /// Serialized sprites indexed by IconType values.
        /// </summary>
        [ReorderableList(LabelsEnumType = typeof(ModalConfirmWindow.IconType))]
        [SerializeField]
        protected Sprite[] icons;

        private Action onCancel;

        private Action onConfirm;

        /// <summary>
        /// Index 0 is the item on screen. The initial capacity is 8.
        /// </summary>
        private List<ModalConfirmWindow.ModalConfirmQueueItem> modalConfirmQueue = new List<ModalConfirmWindow.ModalConfirmQueueItem>(8);

        /// <summary>
        /// Stores the caller's original callbacks, not the window's routing handlers.
        /// </summary>
        private class ModalConfirmQueueItem
        {
            public ModalConfirmQueueItem(string header, string text, Action onConfirm, string okButtonText, Action onCancel, string cancelButtonText, ModalConfirmWindow.IconType iconType)
            {
                this.header = header;
                this.text = text;
                this.onConfirm = onConfirm;
                this.okButtonText = okButtonText;
                this.onCancel = onCancel;
                this.cancelButtonText = cancelButtonText;
                this.iconType = iconType;
            }

            public string header;

            public string text;

            public string okButtonText;

            public string cancelButtonText;

            public Action onConfirm;

            public Action onCancel;

            public ModalConfirmWindow.IconType iconType;
        }
    }
}
