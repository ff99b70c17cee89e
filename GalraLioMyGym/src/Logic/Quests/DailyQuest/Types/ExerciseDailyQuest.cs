/*
 * A daily quest that advances one step each time any character finishes a specific exercise,
 * identified by RelatedId. Progress arrives through the exercise-ended handler inherited from the
 * exercise-based base class. The hint selects a placed piece of the equipment the exercise needs
 * and hides the current window; if no such piece is found, it opens the shop on that equipment
 * type.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using static GalraLio.MyGym.Data.Estate.EstateType;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types {
    public class ExerciseDailyQuest : ExerciseBasedDailyQuest
    {
        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest         { get; set; }
        [Inject] public WindowHideRequest WindowHideRequest         { get; set; }
        
        
        public ExerciseDailyQuest(global::GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(data, modifiers)
        {
        }
        
        public override DailyQuestType DailyQuestType => DailyQuestType.Exercise;
        public override string Title => Loc.Get("dailyQuestTypeExerciseQuestSubTitle",Loc.Get(data.exercise.locNameId));
        /// <summary>
        /// Both sprites come from the shared GUI collection: the icon is indexed by the exercise's
        /// icon field and the secondary icon by its tier.
        /// </summary>
        public override Sprite Icon => SingletonResource<GUICollections>.instance.exerciseSpritesList.array[this.Exercise.icon];
        public override Sprite SecondaryIcon => SingletonResource<GUICollections>.instance.exerciseLevelSpritesList.array[this.Exercise.tier];

        protected override void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            // A null exercise gives a null id, which never equals the integer RelatedId, so such
            // events are ignored.
            if (RelatedId == exercise?.id)
            {
                CompleteStep();
            }
        }

        public override QuestHintResult PerformHint()
        {
            // Looks up placed equipment by the id of the equipment type the exercise uses.
            var equipment = EquipmentManager.FindEquipment(this.data.exercise.equipment.id);

            if (equipment != null)
            {
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                WindowHideRequest.Dispatch();
                return QuestHintResult.Ok;
            }
            else
            {
                // Opening the shop also counts as a performed hint, so this method never returns
                // Error.
                WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
                {
                    Category = ShopItemType.Equipment,
                    ShowEstateType =  this.data.exercise.equipment
                });   
                return QuestHintResult.Ok;
            }
        }
    }
}
