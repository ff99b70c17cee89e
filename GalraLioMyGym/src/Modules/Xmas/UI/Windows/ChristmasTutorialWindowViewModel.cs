/*
 * Bindable text model for the Christmas tutorial window, with a close command for its button.
 */
namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    using MyGym.View.UI.Windows.General;
    using UnityWeld.Binding;

    [Binding]
    public sealed class ChristmasTutorialWindowViewModel : WindowViewModel
    {
        private string message;
        private string buttonText;

        [Binding]
        public string Message
        {
            get { return message; }
            set
            {
                // The ordinal comparison skips the notice when the text is unchanged, including
                // when both values are null.
                if (string.Equals(message, value, System.StringComparison.Ordinal))
                    return;
                message = value;
                OnPropertyChanged("Message");
            }
        }

        [Binding]
        public string ButtonText
        {
            get { return buttonText; }
            set
            {
                if (string.Equals(buttonText, value, System.StringComparison.Ordinal))
                    return;
                buttonText = value;
                OnPropertyChanged("ButtonText");
            }
        }

        [Binding]
        public void CloseWindow()
        {
            // ReadyToClose comes from the base window view model; this method exposes it to the
            // button binding.
            ReadyToClose();
        }
    }
}
