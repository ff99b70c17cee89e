namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Actors;
    using Logic.Currencies;
    using Logic.Shop.Items;
    using MyGym.Data;
    using MyGym.Data.Estate;

    /// <summary>
    /// IModalDialog over the modal confirm window: every question is queued there and answered
    /// true when the player confirms. Bind it as the IModalDialog of the context
    /// (Bind&lt;IModalDialog&gt;().To&lt;ModalDialogs&gt;().ToSingleton()).
    /// Texts come from the localization table under the keys below; a key with no text shows
    /// the key itself.
    /// </summary>
    public class ModalDialogs : IModalDialog
    {
        public const string BuyItemHeaderKey = "dialogBuyItemHeader";
        public const string BuyItemMessageKey = "dialogBuyItemMessage";                 // {0} item name, {1} price
        public const string BuyWithBucksMessageKey = "dialogBuyWithBucksMessage";       // {0} missing amounts, {1} bucks
        public const string BuyEquipForTrainerHeaderKey = "dialogBuyEquipForTrainerHeader";
        public const string BuyEquipForTrainerMessageKey = "dialogBuyEquipForTrainerMessage"; // {0} equipment name
        public const string ConsentRevokeHeaderKey = "dialogConsentRevokeHeader";
        public const string ConsentRevokeMessageKey = "dialogConsentRevokeMessage";
        public const string EnergyRestoreHeaderKey = "dialogEnergyRestoreHeader";
        public const string EnergyRestoreMessageKey = "dialogEnergyRestoreMessage";     // {0} energy, {1} price
        public const string OkKey = "idOk";
        public const string CancelKey = "idCancel";

        [Inject]
        public IModalConfirmWindow ConfirmWindow { get; set; }

        public Task<bool> AskUser(DialogRequest request)
        {
            return ConfirmWindow.QueueModalConfirmMessageAsync(request.Header, request.Message, request.ShowCancel,
                request.OkText, request.CancelText);
        }

        public Task<bool> ProposeToBuyItem(InteriorShopItem shopItem)
        {
            return Ask(Loc.Get(BuyItemHeaderKey), Loc.Get(BuyItemMessageKey, shopItem.Name, shopItem.Price), Loc.Get(OkKey));
        }

        /// <summary>Offers to pay the listed shortage with the given number of fit bucks.</summary>
        public Task<bool> ProposeToBuyWithBucks(List<ICurrency> shortage, int price)
        {
            var missing = string.Join(", ", shortage.Select(c => c.Amount + " " + c.Type));
            return Ask(Loc.Get("confirmNotEnoughBucks"), Loc.Get(BuyWithBucksMessageKey, missing, price), Loc.Get(OkKey));
        }

        public Task<bool> ProposeToBuyEquipForTrainer(EstateType equipment)
        {
            return Ask(Loc.Get(BuyEquipForTrainerHeaderKey), Loc.Get(BuyEquipForTrainerMessageKey, Loc.Get(equipment.locNameId)),
                Loc.Get(OkKey));
        }

        public Task<bool> WarningAboutPersonalDataConsentRevoke()
        {
            return Ask(Loc.Get(ConsentRevokeHeaderKey), Loc.Get(ConsentRevokeMessageKey), Loc.Get(OkKey));
        }

        /// <summary>A message spoken by a gym person; it has only an OK button and answers true.</summary>
        public Task<bool> AskAsGymPerson(string messageId, IPersonView person)
        {
            return ConfirmWindow.QueueModalConfirmMessageAsync(string.Empty, Loc.Get(messageId), false, Loc.Get(OkKey));
        }

        public Task<bool> AskForEnergyRestore(int energyAmount, ItemPrice price)
        {
            return Ask(Loc.Get(EnergyRestoreHeaderKey), Loc.Get(EnergyRestoreMessageKey, energyAmount, price), Loc.Get(OkKey));
        }

        private Task<bool> Ask(string header, string message, string okText)
        {
            return ConfirmWindow.QueueModalConfirmMessageAsync(header, message, true, okText, Loc.Get(CancelKey));
        }
    }
}
