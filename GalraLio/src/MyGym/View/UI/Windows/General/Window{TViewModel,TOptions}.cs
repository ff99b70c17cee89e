using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    /// <summary>
    /// Implements window behavior of generic type: ViewModel / Controller for generic window.
    /// MVVM technic used. 
    /// Written so, supporting typed options.
    /// </summary>
    /// <typeparam name="TViewModel">Type of paired ViewModel.</typeparam>
    /// <typeparam name="TOptions">Options type of window.</typeparam>
    public abstract class Window<TViewModel, TOptions> : Window<TViewModel>
        where TViewModel : WindowViewModel
        where TOptions : class, IWindowOptions
    {
        /// <summary>
        /// Options, used when window is opened without any.
        /// </summary>        
        protected abstract TOptions DefaultOptions
        {
            get;
        }

        /// <summary>
        /// Parses options of specific window.
        /// Must be implemented in derived class.
        /// </summary>        
        /// <param name="options">Options to parse.</param>
        protected abstract void ParseOptions(TOptions options);

        protected virtual bool NeedInitDealy
        {
            get
            {
                return false;
            }
        }

        #region Public Methods
        /// <summary>
        /// Window shows, parsing some options.
        /// </summary>     
        /// <param name="options">Options to parse.</param>
        public override void ShowWithOptions(IWindowOptions options)
        {
            if (options == null)
            {
                // If DefaultOptions is also null, the cast below fails and options.GetType() will
                // throw.
                options = DefaultOptions;
            }

            // A wrong options type logs an error and returns before Show, so the window stays
            // hidden.
            var opts = options as TOptions;
            if (opts == null)
            {
                Debug.LogError($"Error while opening window {Type}: options must have type {typeof(TOptions)} but have {options.GetType()}");
                return;
            }

            Show();

            // StartCoroutine fails on an inactive GameObject, so initialisation is skipped if Show
            // left the window inactive in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(InitWindow(opts));
            }
        }
        #endregion

        /// <summary>
        /// Passes options to View Model.
        /// Checks if network is on.
        /// </summary>
        /// <param name="options">Options to parse.</param>
        private IEnumerator InitWindow(TOptions options)
        {
            // Options are parsed first, then one frame is skipped so the layout check and network
            // check run after the bound UI has updated.
            ParseOptions(options);
            yield return null;
            CheckLayout();
            // This pushes the current network state into the view model, because a status change
            // that happened before the listener was attached would otherwise be missed.
            ViewModel.CheckNetwork();
        }
    }
}
