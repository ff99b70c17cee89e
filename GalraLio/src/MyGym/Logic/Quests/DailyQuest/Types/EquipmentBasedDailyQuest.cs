/*
 * Base for quests tied to one equipment type. It supplies the 3D preview by finding that type in
 * the default shop and loading its mesh prefab from Resources under the UI/EquipmentUI3dPrefabs/
 * folder.
 */
using System.Linq;
using GalraLio.Common.StrangeIoC;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine;
using UnityEngine.Assertions;
using Resources = UnityEngine.Resources;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public abstract class EquipmentBasedDailyQuest : Logic.Quests.DailyQuest.DailyQuest
    {
        protected EquipmentBasedDailyQuest(DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers) { }

        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        public override Sprite Icon => null;

        public override GameObject Preview
        {
            get
            {
                // The target must be listed in the default shop; otherwise FirstOrDefault yields
                // null and reading MeshPrefab throws.
                var estateShopItem = ShoppingProvider.DefaultShop.GetItems<Shop.Items.EstateShopItem>()
                    .FirstOrDefault(item => item.Estate.id == data.equipment.id);
                return Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + estateShopItem.MeshPrefab);
            }
        }
    }
}
