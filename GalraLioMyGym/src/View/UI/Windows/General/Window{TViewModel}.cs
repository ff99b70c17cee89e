/*
 * Ties a window to its view model component on the same GameObject. Awake finds that component,
 * logs an error when it is missing but required, and subscribes to Close, so ReadyToClose in the
 * view model invokes OnClosedByUserClick_Callback and hides the window. OnDestroy removes that
 * subscription. ShowWithOptions ignores the options and just shows the window.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    public abstract class Window<TViewModel> : Window where TViewModel : WindowViewModel
    {
        protected TViewModel ViewModel;

        protected virtual bool ViewModelRequired => true;
        
        protected override void Awake()
        {
            base.Awake();
            ViewModel = GetComponent<TViewModel>();

            if (ViewModel == null && ViewModelRequired)
            {
                Debug.LogError($"can not find ViewModel of type {(typeof(TViewModel))} for  window {this}");
            }

            if (ViewModel != null)
            {
                ViewModel.Close += OnCloseRequested;
            }
        }

        private void OnCloseRequested()
        {
            OnClosedByUserClick_Callback?.Invoke();
            Hide();
        }

        private void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.Close -= OnCloseRequested;
            }
        }
        
        public override void ShowWithOptions(IWindowOptions options)
        {
            Show();
        }
    }
}
