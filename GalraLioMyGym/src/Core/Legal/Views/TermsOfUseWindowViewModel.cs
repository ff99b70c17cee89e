/*
 * Supplies the view model for the terms window. Its buttons raise LegalTextRequested with a title
 * key and the provider's text, the same shape as the legal text pop-up's ShowText. Accepting
 * closes the window and then invokes the acceptance action after a delay.
 */
using System;
using DG.Tweening;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    public class TermsOfUseWindowViewModel : WindowViewModel
    {
        [Inject]
        public LegalDataProvider LegalDataProvider
        {
            get => _legalDataProvider;
            set
            {
                if (Equals(_legalDataProvider, value)) return;
                _legalDataProvider = value;
                OnPropertyChanged(nameof(LegalDataProvider));
            }
        }

        /// <summary>
        /// Bound listeners receive (title key, text). The key is localized by the receiver, and the
        /// text is passed as stored in LegalDataProvider.
        /// </summary>
        [Binding]
        public event Action<string, string> LegalTextRequested;

        public Action OnTermsAccepted
        {
            get => _onTermsAccepted;
            set
            {
                if (Equals(_onTermsAccepted, value)) return;
                _onTermsAccepted = value;
                OnPropertyChanged(nameof(OnTermsAccepted));
            }
        }

        private Action _onTermsAccepted;

        private LegalDataProvider _legalDataProvider;

        [Binding]
        public void ShowTermsOfUse()
        {
            LegalTextRequested?.Invoke("TermsOfUse", LegalDataProvider.TermsOfUse);
        }

        [Binding]
        public void ShowPrivacyPolicy()
        {
            // The privacy policy text passed here has its version line already stripped by
            // LegalDataProvider.
            LegalTextRequested?.Invoke("PrivacyPolicy", LegalDataProvider.PrivacyPolicy);
        }

        [Binding]
        public void ShowUserAgreement()
        {
        }

        [Binding]
        public void OnAccepted()
        {
            // Closing is requested first, and the acceptance action, which may open the consent
            // window, runs 0.2 seconds later through DOTween's DelayedCall.
            ReadyToClose();
            DOVirtual.DelayedCall(0.2f, () =>
            {
                OnTermsAccepted?.Invoke();
            });
        }
    }
}
