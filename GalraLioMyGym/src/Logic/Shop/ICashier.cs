/*
 * Asynchronously tries to buy any shop item; buying with fit bucks is allowed unless the caller
 * turns it off.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop
{
    public interface ICashier
    {
        Task<bool> TryToBuy<T>(T item, bool allowBuyForFitbucks = true)
            where T : ShopItem;
    }
}
