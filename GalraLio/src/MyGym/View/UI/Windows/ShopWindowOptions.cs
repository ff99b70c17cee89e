/*
 * Settings passed as IWindowOptions when opening the shop window: item category, scroll lock, and
 * the resource and estate type to show.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Player;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopWindowOptions : IWindowOptions
    {
        public ShopItemType Category { get; set; }
        public bool ScrollLocked { get; set; }
        public PlayerProfile.ResourceType ShowResource { get; set; }
        public EstateType ShowEstateType { get; set; }
    }
}
