/*
 * Pop-up window showing a localized message in a full-size Lina view, marked as the Welcome window
 * type. The window passes its options to ParseOptions. ParseOptions resolves the localization id,
 * copies the flags into FullLinaViewModel, and can turn on HUD modal mode. The view model raises a
 * change notification only when a value actually changes.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Tutorial
{
    [Binding]
    public class FullLinaViewModel : WindowViewModel
    {
        private bool isWelcomeWindow;

        private bool closeButtonVisible;

        /// <summary>
        /// The view shows "..." until ParseOptions sets the localized text.
        /// </summary>
        private string message = "...";

        [Binding]
        public string Message
        {
            get { return message; }
            set
            {
                // The comparison is ordinal and case-sensitive, so a change in letter case alone
                // still counts as a change.
                if (string.Equals(message, value, StringComparison.Ordinal))
                {
                    return;
                }

                message = value;
                OnPropertyChanged("Message");
            }
        }

        [Binding]
        public bool IsWelcomeWindow
        {
            get { return isWelcomeWindow; }
            set
            {
                if (isWelcomeWindow == value)
                {
                    return;
                }

                isWelcomeWindow = value;
                OnPropertyChanged("IsWelcomeWindow");
            }
        }

        [Binding]
        public bool CloseButtonVisible
        {
            get { return closeButtonVisible; }
            set
            {
                if (closeButtonVisible == value)
                {
                    return;
                }

                closeButtonVisible = value;
                OnPropertyChanged("CloseButtonVisible");
            }
        }
    }

    public class FullLinaWindow : Window<FullLinaViewModel, FullLinaWindowOptions>
    {
        public override WindowType Type
        {
            // A new WindowTypes.Welcome instance is returned on each read.
            get { return new WindowTypes.Welcome(); }
        }

        public override bool IsPopUp
        {
            get { return true; }
        }

        protected override FullLinaWindowOptions DefaultOptions
        {
            // The defaults leave every flag false and TextLocId null.
            get { return new FullLinaWindowOptions(); }
        }

        protected override void ParseOptions(FullLinaWindowOptions options)
        {
            ViewModel.IsWelcomeWindow = options.IsWelcomeWindow;
            // TextLocId is resolved to display text here, so the view model never holds the raw
            // id.
            ViewModel.Message = Loc.Get(options.TextLocId);
            ViewModel.CloseButtonVisible = options.ShowCloseButton;
            // Modal mode is only switched on here and is never turned off, so a false
            // ShowBackground keeps whatever mode the HUD already had.
            if (options.ShowBackground)
            {
                guiRoot.hud.modalMode = true;
            }
        }
    }

    public class FullLinaWindowOptions : IWindowOptions
    {
        public string TextLocId { get; set; }
        public bool IsWelcomeWindow { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowBackground { get; set; }
    }
}
