/*
 * Contract for a splash screen whose progress value, text, progress bar and tip can be updated or
 * toggled.
 */
namespace GalraLio.MyGym.View.UI {
    using System;

    public interface ISplash {
        /// <summary>
        /// Show and Hide both take an optional onComplete callback that defaults to null.
        /// </summary>
        void Show(Action onComplete = null);
        void Hide(Action onComplete = null);
        void UpdateProgress(float value);
        void UpdateProgressText(string text);
        void ShowProgress(bool value);
        void ShowTip(bool value);
    }
}
