/*
 * Stores the player profile, optional storage data and advertisement data under the PlayerProfile
 * key. WalletExtractor reads the coins from that key.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("PlayerProfile")]
    public class ProfileSaveModel : IComponentSave
    {
        public PlayerProfileData data;

        [CanBeNull]
        public StorageData storageData;

        /// <summary>
        /// The field name is also the JSON key, so renaming it changes the saved format.
        /// </summary>
        public AdvertisementsData adverticementsData;
    }
}
