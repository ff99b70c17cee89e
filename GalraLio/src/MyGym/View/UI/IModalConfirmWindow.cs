/*
 * Queues modal confirm messages and reports whether a message is shown and whether the queue is
 * empty.
 */
using System;
using System.Threading.Tasks;

namespace GalraLio.MyGym.View.UI
{
	public interface IModalConfirmWindow
	{
		bool isShown { get; }

		bool isQueueEmpty { get; }

		/// <summary>
		/// Button texts default to OK and Cancel, onCancel defaults to null, and the icon defaults
		/// to IconType.Default.
		/// </summary>
		void QueueModalConfirmMessage(string header, string text, Action onConfirm, string okButtonText = "OK", Action onCancel = null, string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);
		Task<bool> QueueModalConfirmMessageAsync(string header, string text, bool showCancel, string okButtonText = "OK", string cancelButtonText = "Cancel", ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);
	}
}
