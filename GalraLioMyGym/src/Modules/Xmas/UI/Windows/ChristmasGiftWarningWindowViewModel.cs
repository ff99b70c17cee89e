/*
 * Bindable view model whose displayed Text is derived from a WarningReason, with each known reason
 * mapped to a localized message.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftWarningWindowViewModel : WindowViewModel
    {
        [Binding]
        public string Text
        {
            get => text;
            set
            {
                // Equal strings raise no notification, so bindings update only on a real change.
                if (string.Equals(text, value))
                    return;
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public WarningReason Reason
        {
            get => reason;
            set
            {
                reason = value;
                var newText = "";
                // Any reason not listed leaves newText empty, so Text turns blank. Setting the
                // same reason again recomputes the text, but the Text setter raises no
                // notification.
                switch (value)
                {
                    case WarningReason.AlreadyGivenToThisFriend:
                        newText = Loc.Get("XmasAlreadyGivenGiftToThisFriendToday");
                        break;
                    case WarningReason.EverythingIsUnpacked:
                        newText = Loc.Get("XmasAlreadyUnpackedEveryGift");
                        break;
                    case WarningReason.NotYetTimeToUnpack:
                        newText = Loc.Get("XmasNotYetTimeToUnpack");
                        break;
                }

                Text = newText;
            }
        }

        private WarningReason reason;
        private string text;
    }
}
