/*
 * Splash screen control: show or hide with optional completion callbacks, update the progress
 * value and text, and toggle the progress and tip display.
 */
using System;

namespace GalraLio.MyGym.View.UI
{
	public interface ISplash
	{
		void Show(Action onComplete = null);
		void Hide(Action onComplete = null);

		void UpdateProgress(float value);
		void UpdateProgressText(string text);
		void ShowProgress(bool value);
		void ShowTip(bool value);
	}
}
