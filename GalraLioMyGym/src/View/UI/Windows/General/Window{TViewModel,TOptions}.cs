/*
 * Adds typed options to windows. ShowWithOptions checks the options against TOptions, shows the
 * window and, if the object is active, starts a coroutine that applies them. TryGetTypedOptions
 * uses DefaultOptions in place of null, and logs and rejects options of the wrong type.
 */
using System.Collections;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    public abstract class Window<TViewModel, TOptions> : Window<TViewModel>
        where TViewModel : WindowViewModel
        where TOptions : class, IWindowOptions
    {
        protected abstract TOptions DefaultOptions { get; }

        protected abstract void ParseOptions(TOptions opts);

        protected virtual bool NeedInitDealy => false;

        public override void ShowWithOptions(IWindowOptions options)
        {
            if (!TryGetTypedOptions(options, out var typedOptions))
            {
                return;
            }

            Show();
            // If the object is not active in the hierarchy after Show, no coroutine starts and
            // ParseOptions is never called.
            if (gameObject.activeInHierarchy) StartCoroutine(InitWindow(typedOptions));
        }

        protected bool TryGetTypedOptions(IWindowOptions options, out TOptions typedOptions)
        {
            if(options == null)
            {
                options = DefaultOptions;
            }
            
            typedOptions = options as TOptions;
            if (typedOptions == null)
            {
                Debug.LogError($"Error while opening window {Type}: options must have type {typeof(TOptions)} but have {options.GetType()}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Optionally waits one frame, parses the options, then waits another frame before
        /// CheckLayout. It ends by asking the view model to check the network, so
        /// InternetUnavailable reflects the current cached status.
        /// </summary>
        private IEnumerator InitWindow(TOptions options)
        {
            if (NeedInitDealy)
            {
                yield return null;
            }

            ParseOptions(options);
            yield return null;
            CheckLayout();

            ViewModel?.CheckNetwork();
        }
    }
}
