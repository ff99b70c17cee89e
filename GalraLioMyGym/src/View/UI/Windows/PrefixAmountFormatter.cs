/*
 * Formats an amount with a fixed prefix placed directly before it, so prefix "x" and amount 5 give
 * "x5".
 */
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class PrefixAmountFormatter : IAmountFormatter<IHasAmount>
    {
        string prefix;

        public PrefixAmountFormatter(string prefix)
        {
            this.prefix = prefix;
        }
        public string Format(IHasAmount thingToFormat)
        {
            return string.Format("{0}{1}", prefix, thingToFormat.Amount);
        }
    }
}
