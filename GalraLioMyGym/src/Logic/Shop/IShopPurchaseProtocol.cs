/*
 * Preview, confirm, cancel and restore steps for buying one kind of shop item; ItemToBuy holds the
 * item involved.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Shop
{
    public interface IShopPurchaseProtocol<T> where T : ShopItem
    {
        T ItemToBuy { get; }

        /// <summary>
        /// onFinishedPreview is optional and receives a bool.
        /// </summary>
        bool InitPreview(T item, Action<bool> onFinishedPreview = null);

        bool ConfirmPurchase();

        void CancelPurchase();

        void RestoreOwnedItem(T item);
    }
}
