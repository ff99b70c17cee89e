/*
 * Contract for queued modal confirmation messages. isShown and isQueueEmpty let callers check the
 * display state and whether any messages are still waiting.
 */
namespace GalraLio.MyGym.View.UI {
    using System.Threading.Tasks;

    public interface IModalConfirmWindow {
        /// <summary>
        /// Callback form: onConfirm is required, while onCancel defaults to null, the button labels
        /// to "OK" and "Cancel", and the icon to Default.
        /// </summary>
        void QueueModalConfirmMessage (string header, string text, System.Action onConfirm, string okButtonText = "OK",
            System.Action onCancel = null, string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);

        /// <summary>
        /// Awaitable form: it takes a showCancel flag in place of callbacks and yields its result
        /// as a Task&lt;bool&gt;.
        /// </summary>
        Task<bool> QueueModalConfirmMessageAsync(string header, string text, bool showCancel, string okButtonText = "OK",
            string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);

        bool isShown { get; }
        bool isQueueEmpty { get; }
    }
}
