/*
 * Buys an estate item of decor, equipment or sport equipment type, and throws for any other type.
 * The estate shop's preview is started with a callback. When the preview reports acceptance, the
 * purchase is confirmed, and a failed confirmation falls back to the base class's bucks-for-coins
 * path. A declined preview cancels the pending purchase instead.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyItemCommand : PurchaseCommand
    {
        [Inject]
        public EstateShopItem Data { get; set; }

        public override void Execute() {
            if (Data.Type != ShopItemType.Decor
                && Data.Type != ShopItemType.Equip
                && Data.Type != ShopItemType.SportEquip)
                throw new Exception(string.Format("Can not buy item of type {0} in this command", Data.Type));

            TryToBuyEquipDecor(Data);
        }

        void TryToBuyEquipDecor(EstateShopItem item) {
            // The rest of the flow runs in the callback, whenever the preview finishes, not within
            // Execute.
            EstateShop.InitPreview(item, OnEquipmentDecorPreviewFinished);
        }

        void OnEquipmentDecorPreviewFinished(bool accepted) {
            if (accepted) {
                var res = EstateShop.ConfirmPurchase();
                if (!res) {
                    BuyWithBucksInsteadOfCoins(EstateShop);
                }
            }
            else {
                EstateShop.CancelPurchase();
            }
        }
    }
}
