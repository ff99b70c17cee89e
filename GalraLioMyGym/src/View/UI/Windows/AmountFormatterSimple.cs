/*
 * Turns an amount-bearing value into the bare text of its Amount, with no prefix or other
 * decoration.
 */
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class AmountFormatterSimple : IAmountFormatter<IHasAmount>
    {
        public string Format(IHasAmount thing)
        {
            return thing.Amount.ToString();
        }
    }
}
