/*
 * Save component "PlayerProfile". Its data field is the node WalletExtractor reads coins and
 * fitBucks from.
 */
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("PlayerProfile")]
    public class ProfileSaveModel : IComponentSave
    {
        public PlayerProfileData data;
        public AdvertisementsData adverticementsData;
    }
}
