using strange.extensions.mediation.impl;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Implements window behavior of generic type: ViewModel / Controller for generic window.
    /// MVVM technic used. 
    /// Supports brief options.
    /// </summary>
    /// <typeparam name="TViewModel">Type of paired ViewModel.</typeparam>
    public abstract class Window<TViewModel> : Window where TViewModel : WindowViewModel
    {
        /// <summary>
        /// Data container for UI bindings.
        /// </summary>
        protected TViewModel ViewModel;

        protected override void Awake()
        {
            base.Awake();

            // The view model must be a component on the same GameObject. If it is missing, only an
            // error is logged and ViewModel stays null.
            ViewModel = GetComponent<TViewModel>();
            if (ViewModel == null)
            {
                Debug.LogError($"can not find ViewModel of type {typeof(TViewModel)} for  window {this}");
            }
        }

        /// <summary>
        /// Window shows, ignonring options.
        /// </summary>      
        /// <param name="options">Options to parse.</param>
        public override void ShowWithOptions(IWindowOptions options)
        {
            // This base version ignores options completely. Windows that take options use the
            // two-parameter subclass.
            Show();
        }
    }
}
