/*
 * Contract for modal dialogs in which every method returns a Task<bool>, so callers await the
 * user's answer.
 */
namespace GalraLio.MyGym.View.UI.Windows.Dialogs {
    using MyGym.Data.Estate;
    using System.Threading.Tasks;
    using Actors;
    using Logic.Currencies;
    using Logic.Shop.Items;

    /// <summary>
    /// Covers general requests, purchase offers, the bucks shortfall for a price, equipment for a
    /// trainer, revoking consent to personal data, questions voiced by a gym person, and energy
    /// restore.
    /// </summary>
    public interface IModalDialog {
        Task<bool> AskUser(DialogRequest request);
        Task<bool> ProposeToBuyItem(InteriorShopItem shopItem);
        Task<bool> ProposeToBuyWithBucks(System.Collections.Generic.List<ICurrency> shortage, int price);
        Task<bool> ProposeToBuyEquipForTrainer(EstateType equipment);
        Task<bool> WarningAboutPersonalDataConsentRevoke();
        Task<bool> AskAsGymPerson(string messageId, IPersonView person);
        Task<bool> AskForEnergyRestore(int energyAmount, ItemPrice price);
    }
}
