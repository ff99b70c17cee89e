/*
 * Handles a failed store purchase as a Strange command. It finds the in-app shop item whose
 * InAppId matches the product's definition id and logs the failure. For a found item and a reason
 * other than UserCancelled, it sends an analytics event and queues a localized modal. The modal's
 * header and message keys are built from a reason suffix, and some reasons also offer a support
 * button. In every case InAppTransactionFailed is dispatched last, carrying the item or null.
 */
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using UnityEngine.Purchasing;
using strange.extensions.command.impl;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class PurchaseFailedCommand : Command
    {
        [Inject]
        public Product Product { get; set; }

        [Inject]
        public PurchaseFailureReason FailureReason { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfileManager { get; set; }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public IModalConfirmWindow ModalConfirmWindow { get; set; }

        [Inject]
        public InAppTransactionFailed InAppTransactionFailed { get; set; }

        [Inject]
        public ContactSupportRequest ContactSupportRequest { get; set; }

        public override void Execute()
        {
            // Null when no in-app item matches the product id. The log then shows -1 and a
            // question mark in place of the item id and name.
            InAppItem itemParam = FindBankShopItemByIapProductId(Product.definition.id);
            Debug.Log($"LogicShop: Purchase failed. IAP Product ID: {Product.definition.id}, Item: {itemParam?.Id ?? -1} ({(itemParam != null ? itemParam.Name : "?")}), " +
                      $"Failure reason: {FailureReason}.");

            // A user cancellation, or a product with no matching item, skips both the analytics
            // event and the modal.
            if (itemParam != null && FailureReason != PurchaseFailureReason.UserCancelled)
            {
                Analytics.GameEvent("In-App purchase Failed", new GameEventParam("Reason",
                                                                                 FailureReason.ToString()),
                                    new GameEventParam("Level", PlayerProfileManager.level),
                                    new GameEventParam("Product definition id", Product.definition.id),
                                    new GameEventParam("Shop item id", itemParam.Id));

                string reasonStr = "";
                bool needReport = false;
                // The suffix picks the localization keys InAppPurchaseFailureReason plus suffix
                // plus Header or Message. Signature, duplicate and unknown failures share Error
                // and enable the support button. A reason not listed leaves the suffix empty, with
                // no support button.
                switch (FailureReason)
                {
                    //Purchasing unavailable
                    case PurchaseFailureReason.PurchasingUnavailable:
                    //Product  unavailable
                    case PurchaseFailureReason.ProductUnavailable:
                        reasonStr = "Unavailable";
                        break;
                    //Payment declined
                    case PurchaseFailureReason.PaymentDeclined:
                        reasonStr = "PaymentDeclined";
                        break;
                    //Existing purchase pending
                    case PurchaseFailureReason.ExistingPurchasePending:
                        reasonStr = "ExistingPurchasePending";
                        break;
                    //Signature invalid
                    case PurchaseFailureReason.SignatureInvalid:
                    //Duplicate transaction
                    case PurchaseFailureReason.DuplicateTransaction:
                    //Unknown
                    case PurchaseFailureReason.Unknown:
                        reasonStr = "Error";
                        needReport = true;
                        break;
                }

                // With needReport set, the modal gets a support button that dispatches a support
                // request and a close button that does nothing. Otherwise it gets only the close
                // button.
                if (needReport)
                {
                    ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get($"InAppPurchaseFailureReason{reasonStr}Header"),
                                                                Loc.Get("InAppPurchaseMessageFormat", itemParam.Name,
                                                                        Loc.Get($"InAppPurchaseFailureReason{reasonStr}Message")),
                                                                () => WriteToSupport(FailureReason),
                                                                Loc.Get("idSupport"),
                                                                () => {}, Loc.Get("idClose"));
                } else
                {
                    ModalConfirmWindow.QueueModalConfirmMessage(Loc.Get($"InAppPurchaseFailureReason{reasonStr}Header"),
                                                                Loc.Get("InAppPurchaseMessageFormat", itemParam.Name,
                                                                        Loc.Get($"InAppPurchaseFailureReason{reasonStr}Message")), () => { }, Loc.Get("idClose"));
                }
            }

            // Dispatched even for cancellations or unmatched products, so listeners must accept a
            // null item.
            InAppTransactionFailed.Dispatch(itemParam);
        }

        public InAppItem FindBankShopItemByIapProductId(string iapProductId)
        {
            // Returns the first item whose InAppId matches, or null when none does.
            return ShoppingProvider.InAppShop.GetItems<InAppItem>().FirstOrDefault(shopItem => shopItem.InAppId == iapProductId);
        }

        private void WriteToSupport(PurchaseFailureReason reason)
        {
            // Sends a support request with a fixed topic and message.
            ContactSupportRequest.Dispatch(new SupportRequest()
            {
                Topic = $"In App purchase error",
                Message = $"Please, help me with purchase error"
            });
        }
    }
}
