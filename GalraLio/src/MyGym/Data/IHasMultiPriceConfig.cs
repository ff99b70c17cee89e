using System.Collections.Generic;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Gives the prices of the first, second, ... copy of an item bought, when they differ.
    /// </summary>
    public interface IHasMultiPriceConfig
    {
        List<ItemPriceConfig> MultiPriceConfigs { get; }
    }
}
