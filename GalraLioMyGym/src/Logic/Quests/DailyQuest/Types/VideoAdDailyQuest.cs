/*
 * A daily quest that advances one step every time a rewarded video ad is watched, counted through
 * an event on the shared Advertisements instance. Subscribe and Unsubscribe attach and detach the
 * handler on that event. The hint selects a placed advertising TV if one exists.
 */
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using static GalraLio.MyGym.Data.Estate.EstateType;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class VideoAdDailyQuest : DailyQuest
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        public VideoAdDailyQuest(Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest>[] modifiers = null) : base(
            data, modifiers) { }

        public override Data.Quests.DailyQuest.DailyQuestType DailyQuestType => Data.Quests.DailyQuest.DailyQuestType.VideoAd;
        public override string                                Title          => Loc.Get("dailyQuestTypeVideoAdQuestSubTitle");
        public override Sprite                                Icon           => View.UI.Icons.General.AdIcon;

        /// <summary>
        /// The event lives on a shared instance, so each Subscribe must be matched by Unsubscribe
        /// to stop counting.
        /// </summary>
        public override void Subscribe() { Advertisements.instance.onRewardedVideoWatched += OnRewardedVideoWatched; }

        private void OnRewardedVideoWatched() { CompleteStep(); }

        public override void Unsubscribe() { Advertisements.instance.onRewardedVideoWatched -= OnRewardedVideoWatched; }

        public override QuestHintResult PerformHint()
        {
            // Looks up placed equipment of the AdvertisingTV subtype through the equipment
            // manager.
            var equipment = EquipmentManager.FindEquipment(-1, Subtype.AdvertisingTV);

            if (equipment != null)
            {
                EquipmentManager.SelectEquipmentRequest(equipment.id);
                // This hint selects the equipment without dispatching a window hide request, and
                // with no TV placed it returns Error.
                return QuestHintResult.Ok;
            }
            
            return QuestHintResult.Error;
        }
    }
}
