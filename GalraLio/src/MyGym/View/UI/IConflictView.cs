/*
 * Shows a save conflict, social or plain, with callbacks for choosing the cloud save or the device
 * save.
 */
using System;
using GalraLio.MyGym.Core.Network;

namespace GalraLio.MyGym.View.UI
{
	public interface IConflictView
	{
		void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice);
		void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice);
	}
}
