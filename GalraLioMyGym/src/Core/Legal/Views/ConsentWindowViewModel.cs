/*
 * Supplies the view model for the consent window. The bound under-16 toggle hides the accept
 * option and swaps the refuse label. Either button reports the pair (IsUnder16, consent) through
 * the callback and then asks the window to close.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    public class ConsentWindowViewModel : WindowViewModel
    {
        [Binding]
        public bool IsUnder16
        {
            get => _isUnder16;
            set
            {
                if (_isUnder16 == value) return;
                _isUnder16 = value;
                // AcceptOptionAvailable and NoText are computed from IsUnder16, so their change
                // notifications must be raised here or the bindings keep stale values.
                OnPropertyChanged(nameof(AcceptOptionAvailable));
                OnPropertyChanged(nameof(NoText));
                OnPropertyChanged(nameof(IsUnder16));
            }
        }

        [Binding]
        public bool AcceptOptionAvailable => !IsUnder16;

        /// <summary>
        /// The refuse label's localization key depends on age: under-16 users see "WeCanNotCollect"
        /// and others see "RefuseToProvide".
        /// </summary>
        [Binding]
        public string NoText => IsUnder16 ? Loc.Get("WeCanNotCollect") : Loc.Get("RefuseToProvide");

        public Action<bool, bool> Callback
        {
            get => _callback;
            set
            {
                if (Equals(_callback, value)) return;
                _callback = value;
                OnPropertyChanged(nameof(Callback));
            }
        }

        private bool _isUnder16;
        private Action<bool, bool> _callback;

        [Binding]
        public void OnAcceptChosen()
        {
            // The callback runs before the close request, and a missing callback is skipped while
            // the window still closes.
            Callback?.Invoke(IsUnder16, true);
            ReadyToClose();
        }

        [Binding]
        public void OnRefuseChosen()
        {
            // A refusal still reports the current age flag, so UserLegal records IsUnder16 for
            // both answers.
            Callback?.Invoke(IsUnder16, false);
            ReadyToClose();
        }
    }
}
