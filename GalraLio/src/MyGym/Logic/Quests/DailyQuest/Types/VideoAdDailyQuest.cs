/*
 * Counts rewarded video ads toward a daily quest, and can point the player at an advertising TV as
 * a hint. Subscribe hooks the ad singleton's rewarded-video event, so each watched video calls
 * CompleteStep once. Unsubscribe removes that same handler and should follow every Subscribe, or
 * the quest keeps counting. PerformHint depends on the injected EquipmentManager being set.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Icons;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class VideoAdDailyQuest : global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest
    {
        public VideoAdDailyQuest(global::GalraLio.MyGym.Data.Quests.DailyQuest.DailyQuestData data, IQuestRewardModifier<global::GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest >[] modifiers = null) : base(data, modifiers)
        {
        }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }
        
        public override DailyQuestType DailyQuestType => DailyQuestType.VideoAd;

        public override string Title => Loc.Get("dailyQuestTypeVideoAdQuestSubTitle");

        public override Sprite Icon => General.AdIcon;

        public override void Subscribe()
        {
            Advertisements.instance.onRewardedVideoWatched += OnRewardedVideoWatched;
        }

        private void OnRewardedVideoWatched()
        {
            CompleteStep();
        }

        public override void Unsubscribe()
        {
            Advertisements.instance.onRewardedVideoWatched -= OnRewardedVideoWatched;
        }

        public override QuestHintResult PerformHint()
        {
            // Looks up an AdvertisingTV, passing -1 as the first argument. When one is found it is
            // selected and the hint reports Ok; otherwise nothing is selected and Error is
            // returned.
            Equipment adTV = EquipmentManager.FindEquipment(-1, global::GalraLio.MyGym.Data.Estate.EstateType.Subtype.AdvertisingTV);
            if (adTV != null)
            {
                EquipmentManager.SelectEquipmentRequest(adTV.id);
                return QuestHintResult.Ok;
            }
            return QuestHintResult.Error;
        }
    }
}
