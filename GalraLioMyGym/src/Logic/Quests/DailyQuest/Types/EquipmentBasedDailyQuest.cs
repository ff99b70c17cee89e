/*
 * Gives equipment-based daily quests one shared icon getter. It depends on property injection, so
 * the injected providers must be set before Icon is read; data and modifiers pass unchanged to the
 * DailyQuest base.
 */
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    /// <summary>
    /// Base for daily quests tied to one equipment type; the icon is looked up by the equipment's
    /// localisation name id.
    /// </summary>
    public abstract class EquipmentBasedDailyQuest : DailyQuest
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IResourcesProvider ResourcesProvider { get; set; }

        protected EquipmentBasedDailyQuest(global::GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }
        
        /// <summary>
        /// The icon is looked up again on every read rather than cached, so it follows the current
        /// data.equipment; a read before injection finds ResourcesProvider null.
        /// </summary>
        public override Sprite Icon => ResourcesProvider.GetEquipmentIcon(data.equipment.locNameId);
    }
}
