/*
 * Buys a decor, equipment or sport equipment estate item by starting a preview on the inherited
 * EstateShop and finishing in the preview callback. Accepting confirms the purchase and falls back
 * to paying with bucks when confirmation fails, while declining cancels it.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyItemCommand : PurchaseCommand
    {
        [Inject] public EstateShopItem Data { get; set; }

        public override void Execute()
        {
            // Any other item type throws here, before a preview is started.
            if (Data.Type != ShopItemType.Decor
                && Data.Type != ShopItemType.Equipment
                && Data.Type != ShopItemType.SportEquipment)
            {
                throw new Exception($"Can not buy item of type {Data.Type} in this command");
            }

            TryToBuyEquipDecor(Data);
        }

        private void TryToBuyEquipDecor(EstateShopItem item)
        {
            EstateShop.InitPreview(item, OnEquipmentDecorPreviewFinished);
        }

        /// <summary>
        /// This is the callback passed to InitPreview, and accepted carries the outcome of the
        /// preview.
        /// </summary>
        private void OnEquipmentDecorPreviewFinished(bool accepted)
        {
            if (accepted)
            {
                // A false result from ConfirmPurchase sends the purchase to the bucks fallback
                // instead of ending it.
                if (!EstateShop.ConfirmPurchase())
                {
                    BuyWithBucksInsteadOfCurrencies(EstateShop);
                }
            }
            else
            {
                EstateShop.CancelPurchase();
            }
        }
    }
}
