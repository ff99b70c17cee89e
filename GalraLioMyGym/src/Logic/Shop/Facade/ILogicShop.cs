/*
 * Holds a parameterless bool delegate for rewarded-video availability and a struct that names a
 * shop item by category and id.
 */
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public delegate bool RewardedVideoAvaialbleEvent();
    
    public struct NewItemType
    {
        public ShopItemType category;
        public int id;
    }
}
