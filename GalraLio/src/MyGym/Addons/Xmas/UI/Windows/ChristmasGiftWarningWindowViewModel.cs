/*
 * Turns a warning reason into the localized text that the warning window binds to. Assigning
 * Reason maps it to a localization key and writes Text, and Text raises a change notification only
 * when the string really changes.
 */
#region

using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    [Binding]
    public class ChristmasGiftWarningWindowViewModel : WindowViewModel
    {
        private string text;
        private WarningReason reason;

        [Binding]
        public string Text
        {
            get { return text; }
            set
            {
                // Ordinal comparison, so only an exact character-for-character match counts as
                // unchanged.
                if (string.Equals(text, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                text = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter has no equality check and raises no notification for Reason itself. It always
        /// recomputes Text, and any reason not in the switch gives empty text.
        /// </summary>
        public WarningReason Reason
        {
            get { return reason; }
            set
            {
                reason = value;
                var textToSet = string.Empty;
                
                switch (value)
                {
                    case WarningReason.NotYetTimeToUnpack:
                        textToSet = Loc.Get("XmasNotYetTimeToUnpack");
                        break;
                    case WarningReason.AlreadyGivenToThisFriend:
                        textToSet = Loc.Get("XmasAlreadyGivenGiftToThisFriendToday");
                        break;
                    case WarningReason.EverythingIsUnpacked:
                        textToSet = Loc.Get("XmasAlreadyUnpackedEveryGift");
                        break;
                }

                Text = textToSet;
            }
        }
    }
}
