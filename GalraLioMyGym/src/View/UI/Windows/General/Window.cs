/*
 * Base for every window, with defaults that subclasses override: no tween, not a pop-up, not on
 * the global UI, and no updates. Here ShowWithOptions only logs an error, so windows that take
 * options rely on the generic subclasses. UpdateWithOptions throws NotSupportedException unless
 * SupportsUpdate is overridden to true.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    public abstract class Window : UIBaseView
    {
        public bool NeedPreloadOnStart => false;

        public virtual LeanTweenType? TweenType => null;

        public virtual bool IsPopUp => false;

        public virtual bool SupportsUpdate => false;

        public virtual bool ShowOnGlobalUi => false;

        public virtual void ShowWithOptions(IWindowOptions options)
        {
            Debug.LogError($"Window {this} can not parse any options, use Window<T> instead");
        }

        protected virtual void CheckLayout()
        {
        }
        
        /// <summary>
        /// A cancel press is handled the same way as a background click.
        /// </summary>
        public virtual void OnCancelPressed()
        {
            OnBackgroundClick();
        }

        public virtual void BeforeClose()
        {
            
        }

        public virtual void UpdateWithOptions(IWindowOptions options)
        {
            if (!SupportsUpdate)
            {
                throw new System.NotSupportedException("This window does not support updates.");
            }
        }
    }
}
