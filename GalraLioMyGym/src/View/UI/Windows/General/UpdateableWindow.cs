/*
 * Lets an options-driven window take new options while it is open. SupportsUpdate is true, and
 * UpdateWithOptions converts the incoming options to TOptions, using DefaultOptions when they are
 * null. It hands them to ParseUpdatedOptions, or drops them after logging if their type does not
 * match.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.General
{
    public abstract class UpdateableWindow<TViewModel, TOptions> : Window<TViewModel, TOptions>
        where TViewModel : WindowViewModel
        where TOptions : class, IWindowOptions
    {
        protected abstract void ParseUpdatedOptions(TOptions options);

        public override bool SupportsUpdate => true;

        public override void UpdateWithOptions(IWindowOptions options)
        {
            if (!TryGetTypedOptions(options, out var typedOptions))
            {
                return;
            }

            ParseUpdatedOptions(typedOptions);
        }
    }
}
