/*
 * Describes the game's tuning values as one tree of nested classes that Newtonsoft.Json fills from
 * a balance document. Every class opts in to serialization, so only members marked JsonProperty
 * are read. Because those marks are explicit, the library also writes the readonly fields.
 * Building each object runs its field initializers first, so a key missing from the input keeps
 * the initializer value. Fields without an initializer stay at the type default: zero, false,
 * TimeSpan.Zero, or null for nested sections, lists and dictionaries. Callers cannot reassign any
 * field, and must null-check any section the input may omit.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using StorableType = GalraLio.MyGym.Logic.Storables.StorableType;
using GalraLio.MyGym.DataProcessing.JSON;
using GalraLio.MyGym.DataProcessing;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// Root of the tree: each public field below maps the top-level key of the same name to its
    /// section. A section absent from the input leaves its field null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BalanceData
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class GameCoreBalance
        {
            /// <summary>
            /// Read through StringTimeSpanConverter instead of the library's default TimeSpan
            /// handling. With no initializer, an absent key leaves TimeSpan.Zero.
            /// </summary>
            [JsonProperty, JsonConverter(typeof(StringTimeSpanConverter))] public readonly TimeSpan reloadGamePauseTime;
        }

        [JsonProperty] public readonly GameCoreBalance GameCore;
        [JsonProperty] public readonly CostsBalance Costs;
        [JsonProperty] public readonly OffersBalance Offers;
        [JsonProperty] public readonly CharactersBalance Characters;
        [JsonProperty] public readonly QuestsBalance Quests;
        [JsonProperty] public readonly AgencyBalance Agency;
        [JsonProperty] public readonly ConstantsBalance Constants;
        [JsonProperty] public readonly SocialBalance Social;
        [JsonProperty] public readonly EquipmentBalance Equipment;
        [JsonProperty] public readonly StorageBalance Storage;
        [JsonProperty] public readonly TutorialBalance Tutorial;
        [JsonProperty] public readonly JuiceBarBalance JuiceBar;
        [JsonProperty] public readonly NotificationsBalance Notifications;
        [JsonProperty] public readonly RoomsBalance Rooms;
        [JsonProperty] public readonly ShopBalance Shop;
        

        [JsonObject(MemberSerialization.OptIn)]
        public class CostsBalance
        {
            /// <summary>
            /// Both rates read as 0.0 when the input omits them, rather than failing to load.
            /// </summary>
            [JsonProperty] public readonly float coinsToBucksRate = 0.0f;
            [JsonProperty] public readonly float platinumToBucksRate = 0.0f;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class NotificationsBalance
        {
            [JsonProperty] public readonly float initNotificationsLevel = 3f;
            [JsonProperty] public readonly float initNotificationsLevelUpDelay = 5f;
            [JsonProperty] public readonly float initNotificationsStartupDelay = 2f;
            /// <summary>
            /// Starts as an empty list rather than null. Under the library's default object
            /// creation handling, parsed values are added into this existing instance.
            /// </summary>
            [JsonProperty] public readonly List<int> dailyActiveRemainderDays = new List<int>();
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class AdvertisementBalance
        {
            /// <summary>
            /// The two levels read as 0 and the two placement strings as null, not empty, when
            /// absent.
            /// </summary>
            [JsonProperty] public readonly int skipsStartLevel;
            [JsonProperty] public readonly int enableOnTVLevel;
            [JsonProperty] public readonly string placementCoinsRewardMultiplier;
            [JsonProperty] public readonly string placementTVBox;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class OffersBalance
        {
            /// <summary>
            /// The explicit key name keeps the JSON key "startLevel" fixed even if the field is
            /// renamed. An absent key gives 0.
            /// </summary>
            [JsonProperty("startLevel")] public readonly int startLevel;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class CharactersBalance
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class MovementBalance
            {
                /// <summary>
                /// No movement setting has an initializer, so any mode missing from the input is
                /// null rather than a default instance.
                /// </summary>
                [JsonProperty] public readonly Person.MovementSettings Move;
                [JsonProperty] public readonly Person.MovementSettings MoveToEquipment;
                [JsonProperty] public readonly Person.MovementSettings MoveToEquipmentToWork;
                [JsonProperty] public readonly Person.MovementSettings MoveInQueue;
                [JsonProperty] public readonly Person.MovementSettings IdleDefaultFollow;
                [JsonProperty] public readonly Person.MovementSettings IdleMove;
                [JsonProperty] public readonly Person.MovementSettings IdleInteractionMove;
                [JsonProperty] public readonly Person.MovementSettings EnteringRoom;
                [JsonProperty] public readonly Person.MovementSettings LeavingRoom;
                [JsonProperty] public readonly Person.MovementSettings PasserbyWalking;
                /// <summary>
                /// These three keep 1, 3 and 3 when absent.
                /// </summary>
                [JsonProperty] public readonly float temporarySpeedUpDuration = 1f;
                [JsonProperty] public readonly float followDistanceThreshold = 3f;
                [JsonProperty] public readonly float interactionCloseEnoughDistance = 3f;
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class TrainersBalance
            {
                /// <summary>
                /// Capacity 3 only preallocates storage. The list still starts with zero elements
                /// and holds however many values the input supplies.
                /// </summary>
                [JsonProperty] public readonly List<int> supportAnimationLoops = new List<int>(3);

                /// <summary>
                /// Default bounds are 2 and 10. Nothing here checks that the minimum stays at or
                /// below the maximum, and the same holds for every min/max pair in this tree.
                /// </summary>
                [JsonProperty] public readonly float prepareInteractionMinTime = 2.0f;
                [JsonProperty] public readonly float prepareInteractionMaxTime = 10.0f;

                [JsonProperty] public readonly float supportBeginCooldownTime = 1f;
                [JsonProperty] public readonly float supportCooldownMinTime = 1.0f;
                [JsonProperty] public readonly float supportCooldownMaxTime = 5.0f;

                [JsonProperty] public readonly float interactionCloseEnoughDistance = 3.5f;
                [JsonProperty] public readonly float awaitNearEquipmentTime = 4.0f;

                [JsonProperty] public readonly Person.MovementSettings TrainerMoveToClient;
                [JsonProperty] public readonly Person.MovementSettings TrainerMoveToEquipment;
                [JsonProperty] public readonly Person.MovementSettings ClientFollow;
                [JsonProperty] public readonly Person.MovementSettings ClientFollowOneTime;
                [JsonProperty] public readonly Person.MovementSettings ClientMoveToEquipmentToWork;

                /// <summary>
                /// The default range runs from 1.0 to 1.005, a width of 0.005.
                /// </summary>
                [JsonProperty] public readonly float offlineExerciseMultiplyTimeMin = 1f;
                [JsonProperty] public readonly float offlineExerciseMultiplyTimeMax = 1.005f;
                /// <summary>
                /// These TimeSpan defaults come from FromSeconds, so omitted keys give 10 s for
                /// activation and 5 s to 20 s for the add-time bounds.
                /// </summary>
                [JsonProperty, JsonConverter(typeof(StringTimeSpanConverter))] public readonly TimeSpan offlineTrainerActivationMinPassedTime = TimeSpan.FromSeconds(10d);
                [JsonProperty, JsonConverter(typeof(StringTimeSpanConverter))] public readonly TimeSpan offlineExerciseAddTimeMin = TimeSpan.FromSeconds(5d); 
                [JsonProperty, JsonConverter(typeof(StringTimeSpanConverter))] public readonly TimeSpan offlineExerciseAddTimeMax = TimeSpan.FromSeconds(20d);
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class IdleSettingsBalance
            {
                /// <summary>
                /// Selected and unselected idle timers keep separate values. Only the unselected
                /// set has a next-action timer.
                /// </summary>
                [JsonProperty] public readonly float timeIdleUnselectedInitial = 9.0f;
                [JsonProperty] public readonly float timeIdleUnselectedToDoSomething = 10.0f;
                [JsonProperty] public readonly float timeIdleUnselectedToDoNextAction = 5.0f;

                /// <summary>
                /// All three chances default to 0.1, and nothing here limits them to the 0 to 1
                /// range.
                /// </summary>
                [JsonProperty] public readonly float idleWalkChancePerSecond = 0.1f;
                [JsonProperty] public readonly float idleGreetingEmoteChancePerSecond = 0.1f;
                [JsonProperty] public readonly float idleInteractionChancePerSecond = 0.1f;

                [JsonProperty] public readonly float idleInteractionMinTime = 3.0f;
                [JsonProperty] public readonly float idleInteractionMaxTime = 10.0f;

                [JsonProperty] public readonly float timeIdleSelectedInitial = 9.0f;
                [JsonProperty] public readonly float timeIdleSelectedToDoSomething = 10.0f;

                [JsonProperty] public readonly float idleInteractionChanceInQueuePerSecond = 0.1f;
            }
            
            [JsonProperty] public readonly MovementBalance Movement;
            [JsonProperty] public readonly TrainersBalance Trainers;
            /// <summary>
            /// Keyed by plain strings with the default case-sensitive comparer, so lookups must
            /// match the input's keys exactly. The field is null if the key is absent.
            /// </summary>
            [JsonProperty] public readonly Dictionary<string, IdleSettingsBalance> IdleSettings;
            /// <summary>
            /// Default bounds 1 and 1.025 give a spread of 2.5 percent, for example 40 to 41 on a
            /// base of 40.
            /// </summary>
            [JsonProperty] public readonly float exerciseSpeedMultiplierMin = 1f;
            [JsonProperty] public readonly float exerciseSpeedMultiplierMax = 1.025f;
            /// <summary>
            /// None of the three skip settings has an initializer, so each is null when absent.
            /// </summary>
            [JsonProperty] public readonly SkipSettingsBalance exerciseSkipSettings;
            [JsonProperty] public readonly SkipSettingsBalance exerciseSkipSettingsNoFree;
            [JsonProperty] public readonly SkipSettingsBalance skipAllSkipSettings;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class QuestsBalance
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class DailyQuestsBalance
            {
                [JsonProperty("startLevel")] public readonly int startLevel;
                [JsonProperty("questSkipSettings")] public readonly SkipSettingsBalance questSkipSettings;
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class TimeQuestsBalance
            {
                [JsonProperty("startLevel")] public readonly int startLevel;
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class VisitorQuestBalance
            {
                [JsonObject(MemberSerialization.OptIn)]
                public class StatsObjectiveBalance
                {
                    /// <summary>
                    /// All three multipliers and the skip cost read as 0.0 when an entry omits
                    /// them.
                    /// </summary>
                    [JsonProperty("coinsRewardMultiplier")] public readonly float coinsRewardMultiplier = 0.0f;
                    [JsonProperty("experienceRewardMultiplier")] public readonly float experienceRewardMultiplier = 0.0f;
                    [JsonProperty("skipCost")] public readonly float skipCost = 0.0f;
                }

                [JsonObject(MemberSerialization.OptIn)]
                public class VideoAdsRewardMultiplierBalance
                {
                    [JsonProperty] public readonly int availableAtLevel;
                    [JsonProperty] public readonly int minCoinsRewardToEnable;
                    [JsonProperty] public readonly float coinsMultiplier;
                }

                [JsonProperty("sportsmanCreationChance")] public readonly float sportsmanCreationChance;
                [JsonProperty("sportsmanCreationStartLevel")] public readonly int sportsmanCreationStartLevel;
                [JsonProperty("statsObjectiveFromLevel")] public readonly int statsObjectiveFromLevel;
                /// <summary>
                /// Both thresholds read as 0 when absent. Nothing here checks their order against
                /// each other or against statsObjectiveFromLevel.
                /// </summary>
                [JsonProperty("max_1_objectiveToLevel")] public readonly int max_1_objectiveToLevel;
                [JsonProperty("max_2_objectivesToLevel")] public readonly int max_2_objectivesToLevel;

                [JsonProperty("exerciseProbability")] public readonly int exerciseProbability;

                [JsonProperty("objectiveCountPercentThreshold_1")] public readonly int objectiveCountPercentThreshold_1;
                [JsonProperty("objectiveCountPercentThreshold_2")] public readonly int objectiveCountPercentThreshold_2;
                [JsonProperty("simpleEquipmentLevelThreshold")] public readonly int simpleEquipmentLevelThreshold;
                /// <summary>
                /// JSON object keys are strings, so the library converts each key to an
                /// ExerciseType value. The dictionary itself is null when the key is absent.
                /// </summary>
                [JsonProperty("StatsObjectives")] public readonly Dictionary<ExerciseType, StatsObjectiveBalance> StatsObjectives;
                [JsonProperty("VideoAdsRewardMultiplier")] public readonly VideoAdsRewardMultiplierBalance VideoAdsRewardMultiplier;
                [JsonProperty("regenQuestSkipSettings")] public readonly SkipSettingsBalance regenQuestSkipSettings;
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class LaneQuestsBalance
            {
                [JsonProperty] public readonly SkipSettingsBalance cooldownQuestSkipSettings;
            }

            [JsonProperty("DailyQuests")] public readonly DailyQuestsBalance DailyQuests;
            [JsonProperty("TimeQuests")] public readonly TimeQuestsBalance TimeQuests;
            [JsonProperty("VisitorQuests")] public readonly VisitorQuestBalance VisitorQuests;
            [JsonProperty("LaneQuests")] public readonly LaneQuestsBalance LaneQuests;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class AgencyBalance
        {
            [JsonProperty("startLevel")] public readonly int startLevel;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class ConstantsBalance
        {
            [JsonProperty] public readonly int showRateUsLevel;
            [JsonProperty] public readonly int skipAllStartLevel;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class SocialBalance
        {
            [JsonProperty] public readonly int facebookConnectReward = 0;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class EquipmentBalance
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class UpgradesBalance
            {
                /// <summary>
                /// Capacity 3 reserves room only. Both lists start empty and hold as many
                /// multipliers as the input provides.
                /// </summary>
                [JsonProperty] public readonly List<float> experienceRewardMultipliers = new List<float>(3);
                [JsonProperty] public readonly List<float> coinsRewardMultipliers = new List<float>(3);
            }

            [JsonProperty] public readonly UpgradesBalance Upgrades;
            /// <summary>
            /// Neither sell multiplier has an initializer, so both read as 0 when absent.
            /// </summary>
            [JsonProperty] public readonly float sellMultiplier;
            [JsonProperty] public readonly float sellUpgradeMultiplier;

            [JsonProperty] public readonly SkipSettingsBalance assemblySkipSettings;
            [JsonProperty] public readonly SkipSettingsBalance repairSkipSettings;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class StorageBalance
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class ResourceBalance
            {
                /// <summary>
                /// Held as a plain string and defaults to empty when absent.
                /// </summary>
                [JsonProperty("category")] public readonly string category = string.Empty;
                /// <summary>
                /// All three flags read false for any resource entry that omits them.
                /// </summary>
                [JsonProperty("availableAsSportLaneQuestReward")] public readonly bool availableAsSportLaneQuestReward = false;
                [JsonProperty("availableAsSportTimeQuestReward")] public readonly bool availableAsSportTimeQuestReward = false;
                [JsonProperty("disabled")] public readonly bool disabled = false;
            }

            /// <summary>
            /// Each string key from the input is converted to a StorableType value. The map is null
            /// if Resources is absent.
            /// </summary>
            [JsonProperty] public readonly Dictionary<StorableType, ResourceBalance> Resources;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class TutorialBalance
        {
            [JsonProperty] public readonly int levelForDetailAnalytics;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class JuiceBarBalance
        {
            /// <summary>
            /// Reads as 0 when absent, while both skip settings below stay null.
            /// </summary>
            [JsonProperty("unlockOrderSlotStartPrice")] public readonly int unlockOrderSlotStartPrice = 0;
            [JsonProperty("juiceOrderSkipSettings")] public readonly SkipSettingsBalance juiceOrderSkipSettings;
            [JsonProperty("fruitTreeSkipSettings")] public readonly SkipSettingsBalance fruitTreeSkipSettings;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class RoomsBalance
        {
            /// <summary>
            /// No initializer, so this is null when the Rooms section omits it.
            /// </summary>
            [JsonProperty] public readonly SkipSettingsBalance unlockOrExpandSkipSettings;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class ShopBalance
        {
            /// <summary>
            /// No initializer, so this is null when the Shop section omits it.
            /// </summary>
            [JsonProperty] public readonly SkipSettingsBalance sportResourceItemSkipSettings;
        }
    }
}
