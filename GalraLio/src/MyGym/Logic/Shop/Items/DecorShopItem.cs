/*
 * Shop entry for decor estate items. It reports the Decor type and category and exposes the
 * estate's style. GetLock blocks purchase only by player level. Prepare hands the data row to the
 * base class helper PrepareEquipDecor.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Cameras;
using GalraLio.MyGym.Presentation.CharacterPopup;
using GalraLio.MyGym.Presentation.Characters;
using GalraLio.MyGym.Presentation.Estate;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.OpenWorld;
using GalraLio.MyGym.Presentation.OpenWorld.Character.Universal.Actions.Contexts;
using GalraLio.MyGym.View.Loading;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items {
    public class DecorShopItem : EstateShopItem {
        public override ShopItemType Type
        {
            get
            {
                return ShopItemType.Decor;
            }
        }

        public override string Category
        {
            get
            {
                return "Decor";
            }
        }

        public int Style { get { return Estate.style; } }

        public override Lock GetLock()
        {
            		// The comparison is strict, so an item whose level equals the player's level
            		// is open. For example, Cost.level 5 with player level 5 gives NoLock, and
            		// with player level 4 gives LevelLock(5).
            		if (Cost.level > PlayerProfile.level)
			{
				return new LevelLock(Cost.level);
			}
			return new NoLock();
        }

        public static DecorShopItem Prepare(DataRow row)
        {
                        return PrepareEquipDecor<DecorShopItem>(row);
        }
    }
}
