/*
 * Describes the game's balance settings as a tree of nested classes that Json.NET fills from one
 * JSON document. BalanceData holds one section per area of the game, and each section holds
 * readonly fields: numbers, flags, strings, lists, dictionaries and TimeSpans. Every class uses
 * field-based serialization and marks each field with JsonProperty, so Json.NET writes the
 * readonly fields by reflection after the object is constructed. Field initializers and
 * constructors run first, and their values stay as defaults for any key the JSON leaves out.
 * Nothing here checks ranges or relations between values.
 */
using System.Collections.Generic;
using GalraLio.MyGym.DataProcessing.JSON;
using Converter = Newtonsoft.Json.JsonConverterAttribute;
using MemberSerialization = Newtonsoft.Json.MemberSerialization;
using Newtonsoft.Json;
using System;

namespace GalraLio.MyGym.Data {
	/// <summary>
	/// Root of the tree. None of the section fields has an initializer, so a section whose key is
	/// missing from the JSON stays null and must be checked before its members are read.
	/// </summary>
	[JsonObject(MemberSerialization.Fields)]
	public class BalanceData {
		[JsonProperty]
		public readonly GameCoreBalance GameCore;
		[JsonProperty]
		public readonly CostsBalance Costs;
		[JsonProperty]
		public readonly AdvertisementBalance Advertisement;
		[JsonProperty]
		public readonly OffersBalance Offers;
		[JsonProperty]
		public readonly CharactersBalance Characters;
		[JsonProperty]
		public readonly QuestsBalance Quests;
		[JsonProperty]
		public readonly AgencyBalance Agency;
		[JsonProperty]
		public readonly WheelOfFortuneBalance WheelOfFortune;
		[JsonProperty]
		public readonly ConstantsBalance Constants;
		[JsonProperty]
		public readonly SocialBalance Social;
		[JsonProperty]
		public readonly EquipmentBalance Equipment;
		[JsonProperty]
		public readonly StorageBalance Storage;
		[JsonProperty]
		public readonly TutorialBalance Tutorial;
		[JsonProperty]
		public readonly JuiceBarBalance JuiceBar;
		[JsonProperty]
		public readonly NotificationsBalance Notifications;

		/// <summary>
		/// Two tiers of view limits: the plain fields and a second set prefixed limit2 with its own
		/// period. Each tier has a separate count for the _WithInApps case. Every int here is 0
		/// when its key is absent.
		/// </summary>
		[JsonObject(MemberSerialization.Fields)]
		public class AdvertisementBalance {
			[JsonProperty]
			public readonly int startLevel;
			[JsonProperty]
			public readonly int enableOnTVLevel;
			[JsonProperty]
			public readonly int viewsForPeriod;
			[JsonProperty]
			public readonly int viewsForPeriod_WithInApps;
			[JsonProperty]
			public readonly int limit2Level;
			/// <summary>
			/// Read through StringTimeSpanConverter, so the JSON holds a string in whatever form
			/// that converter parses rather than Json.NET's own TimeSpan format. The same holds for
			/// every TimeSpan below that names this converter.
			/// </summary>
			[JsonProperty, Converter(typeof(StringTimeSpanConverter))]
			public readonly TimeSpan limit2Period;
			[JsonProperty]
			public readonly int limit2ViewsForPeriod;
			[JsonProperty]
			public readonly int limit2ViewsForPeriod_WithInApps;
			/// <summary>
			/// Typed as string, unlike the float multipliers elsewhere in this tree, so any numeric
			/// parsing happens wherever it is read.
			/// </summary>
			[JsonProperty]
			public readonly string placementCoinsRewardMultiplier;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class TutorialBalance {
			[JsonProperty]
			public readonly int levelForDetailAnalytics;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class SocialBalance {
			[JsonProperty]
			public readonly int facebookConnectReward;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class GameCoreBalance {
			/// <summary>
			/// Has no initializer, so an absent key leaves TimeSpan.Zero.
			/// </summary>
			[JsonProperty, Converter(typeof(StringTimeSpanConverter))]
			public readonly TimeSpan reloadGamePauseTime;
		}
		
		[JsonObject(MemberSerialization.Fields)]
		public class CostsBalance {
			/// <summary>
			/// Defaults to 0f when absent; multiplying by it then gives 0, and dividing by it gives
			/// infinity under float rules.
			/// </summary>
			[JsonProperty]
			public readonly float coinsToBucksRate;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class NotificationsBalance {
			/// <summary>
			/// These three keep their initializers of 3, 5 and 2 when the JSON omits them. The
			/// level is a float here, while other level settings in this tree are ints.
			/// </summary>
			[JsonProperty]
			public readonly float initNotificationsLevel = 3f;
			[JsonProperty]
			public readonly float initNotificationsLevelUpDelay = 5f;
			[JsonProperty]
			public readonly float initNotificationsStartupDelay = 2f;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class OffersBalance {
			[JsonProperty]
			public readonly int startLevel;
		}


		[JsonObject(MemberSerialization.Fields)]
		public class CharactersBalance {
			/// <summary>
			/// Defaults are 1.0 and 1.025. Nothing here keeps min at or below max if the JSON
			/// overrides only one of them.
			/// </summary>
			[JsonProperty]
			public readonly float exerciseSpeedMultiplierMin = 1.0f;
			[JsonProperty]
			public readonly float exerciseSpeedMultiplierMax = 1.025f;

			[JsonProperty]
			public readonly MovementBalance Movement;
			[JsonProperty]
			public readonly TrainersBalance Trainers;

			/// <summary>
			/// Keys are taken as-is from the JSON property names; the field stays null when its key
			/// is missing.
			/// </summary>
			[JsonProperty]
			public readonly Dictionary<string, IdleSettingsBalance> IdleSettings;

			[JsonObject(MemberSerialization.Fields)]
			public class TrainersBalance {
				/// <summary>
				/// The constructor assigns an empty list with capacity 3. With Json.NET's default
				/// object creation handling, an existing list is reused and JSON items are appended
				/// to it. When the key is absent, the list is empty rather than null.
				/// </summary>
				[JsonProperty]
				public readonly List<int> supportAnimationLoops;
				[JsonProperty]
				public readonly float prepareInteractionMinTime;
				[JsonProperty]
				public readonly float prepareInteractionMaxTime;
				[JsonProperty]
				public readonly float supportBeginCooldownTime;
				[JsonProperty]
				public readonly float supportCooldownMinTime;
				[JsonProperty]
				public readonly float supportCooldownMaxTime;
				[JsonProperty]
				public readonly float interactionCloseEnoughDistance;
				[JsonProperty]
				public readonly float awaitNearEquipmentTime;
				/// <summary>
				/// The constructor does not create these MovementSettings fields, so each stays
				/// null when its key is missing.
				/// </summary>
				[JsonProperty]
				public readonly Person.MovementSettings TrainerMoveToClient;
				[JsonProperty]
				public readonly Person.MovementSettings TrainerMoveToEquipment;
				[JsonProperty]
				public readonly Person.MovementSettings ClientFollow;
				[JsonProperty]
				public readonly Person.MovementSettings ClientFollowOneTime;
				[JsonProperty]
				public readonly Person.MovementSettings ClientMoveToEquipmentToWork;
				[JsonProperty]
				public readonly float offlineExerciseMultiplyTimeMin;
				[JsonProperty]
				public readonly float offlineExerciseMultiplyTimeMax;
				[JsonProperty, Converter(typeof(StringTimeSpanConverter))]
				public readonly TimeSpan offlineTrainerActivationMinPassedTime;
				[JsonProperty, Converter(typeof(StringTimeSpanConverter))]
				public readonly TimeSpan offlineExerciseAddTimeMin;
				[JsonProperty, Converter(typeof(StringTimeSpanConverter))]
				public readonly TimeSpan offlineExerciseAddTimeMax;

				/// <summary>
				/// Runs before Json.NET writes the fields, so each value set here survives only
				/// when its key is missing. For example, an empty JSON object gives offline add
				/// times of 5 and 20 seconds and multipliers of 1.0 and 1.005.
				/// </summary>
				public TrainersBalance() {
					supportAnimationLoops = new List<int>(3);
					prepareInteractionMinTime = 2.0f;
					prepareInteractionMaxTime = 10.0f;
					supportBeginCooldownTime = 1.0f;
					supportCooldownMinTime = 1.0f;
					supportCooldownMaxTime = 5.0f;
					interactionCloseEnoughDistance = 3.5f;
					awaitNearEquipmentTime = 4.0f;
					offlineExerciseMultiplyTimeMin = 1.0f;
					offlineExerciseMultiplyTimeMax = 1.005f;
					// TimeSpan.FromSeconds(10.0) is the default; a JSON string read through the
					// converter replaces it.
					offlineTrainerActivationMinPassedTime = TimeSpan.FromSeconds(10.0);
					offlineExerciseAddTimeMin = TimeSpan.FromSeconds(5.0);
					offlineExerciseAddTimeMax = TimeSpan.FromSeconds(20.0);
				}
			}

			/// <summary>
			/// The interactionCloseEnoughDistance default of 3.0 here is separate from the 3.5 in
			/// TrainersBalance: same name, different classes, different defaults.
			/// </summary>
			[JsonObject(MemberSerialization.Fields)]
			public class MovementBalance {
				[JsonProperty]
				public readonly float temporarySpeedUpDuration = 1.0f;
				[JsonProperty]
				public readonly float followDistanceThreshold = 3.0f;
				[JsonProperty]
				public readonly float interactionCloseEnoughDistance = 3.0f;

				[JsonProperty]
				public readonly Person.MovementSettings Move;
				[JsonProperty]
				public readonly Person.MovementSettings MoveToEquipment;
				[JsonProperty]
				public readonly Person.MovementSettings MoveToEquipmentToWork;
				[JsonProperty]
				public readonly Person.MovementSettings MoveInQueue;
				[JsonProperty]
				public readonly Person.MovementSettings IdleDefaultFollow;
				[JsonProperty]
				public readonly Person.MovementSettings IdleMove;
				[JsonProperty]
				public readonly Person.MovementSettings IdleInteractionMove;
				[JsonProperty]
				public readonly Person.MovementSettings EnteringRoom;
				[JsonProperty]
				public readonly Person.MovementSettings LeavingRoom;
				[JsonProperty]
				public readonly Person.MovementSettings PasserbyWalking;
			}

			/// <summary>
			/// Json.NET creates one instance per dictionary entry, and each starts from these
			/// initializers. An entry that lists only some fields keeps the rest, so an empty entry
			/// {} gives timers of 9, 10 and 5, and every chance value becomes 0.1.
			/// </summary>
			[JsonObject(MemberSerialization.Fields)]
			public class IdleSettingsBalance {
				[JsonProperty]
				public readonly float timeIdleUnselectedInitial = 9.0f;
				[JsonProperty]
				public readonly float timeIdleUnselectedToDoSomething = 10.0f;
				[JsonProperty]
				public readonly float timeIdleUnselectedToDoNextAction = 5.0f;

				[JsonProperty]
				public readonly float idleWalkChancePerSecond = 0.1f;
				[JsonProperty]
				public readonly float idleGreetingEmoteChancePerSecond = 0.1f;
				[JsonProperty]
				public readonly float idleInteractionChancePerSecond = 0.1f;
				[JsonProperty]
				public readonly float idleInteractionMinTime = 3.0f;
				[JsonProperty]
				public readonly float idleInteractionMaxTime = 10.0f;

				[JsonProperty]
				public readonly float timeIdleSelectedInitial = 9.0f;
				[JsonProperty]
				public readonly float timeIdleSelectedToDoSomething = 10.0f;

				[JsonProperty]
				public readonly float idleInteractionChanceInQueuePerSecond = 0.1f;
			}
		}


		[JsonObject(MemberSerialization.Fields)]
		public class QuestsBalance {
			[JsonProperty]
			public readonly DailyQuestsBalance DailyQuests;
			[JsonProperty]
			public readonly TimeQuestsBalance TimeQuests;
			[JsonProperty]
			public readonly VisitorQuestBalance VisitorQuests;

			[JsonObject(MemberSerialization.Fields)]
			public class DailyQuestsBalance {
				[JsonProperty]
				public readonly int startLevel;
			}

			[JsonObject(MemberSerialization.Fields)]
			public class TimeQuestsBalance {
				[JsonProperty]
				public readonly int startLevel;
			}

			/// <summary>
			/// Nested class definitions come before the fields that use them. JSON binds by field
			/// name, so declaration order has no effect.
			/// </summary>
			[JsonObject(MemberSerialization.Fields)]
			public class VisitorQuestBalance {
				[JsonObject(MemberSerialization.Fields)]
				public class StatsObjectiveBalance {
					[JsonProperty]
					public readonly float coinsRewardMultiplier;
					[JsonProperty]
					public readonly float experienceRewardMultiplier;
					[JsonProperty]
					public readonly float skipCost;
				}

				[JsonObject(MemberSerialization.Fields)]
				public class VideoAdsRewardMultiplierBalance {
					[JsonProperty]
					public readonly int availableAtLevel;
					[JsonProperty]
					public readonly int minCoinsRewardToEnable;
					[JsonProperty]
					public readonly float coinsMultiplier;
				}

				[JsonProperty]
				public readonly float sportsmanCreationChance;
				[JsonProperty]
				public readonly int sportsmanCreationStartLevel;
				[JsonProperty]
				public readonly int statsObjectiveFromLevel;
				[JsonProperty]
				public readonly int max_1_objectiveToLevel;
				[JsonProperty]
				public readonly int max_2_objectivesToLevel;
				/// <summary>
				/// This value and the two percent thresholds are ints, so any percentage must be a
				/// whole number.
				/// </summary>
				[JsonProperty]
				public readonly int exerciseProbability;
				[JsonProperty]
				public readonly int objectiveCountPercentThreshold_1;
				[JsonProperty]
				public readonly int objectiveCountPercentThreshold_2;
				[JsonProperty]
				public readonly int simpleEquipmentLevelThreshold;
				/// <summary>
				/// Json.NET converts each JSON property name to an ExerciseType key. A name that
				/// matches no enum member makes deserialization fail.
				/// </summary>
				[JsonProperty]
				public readonly Dictionary<ExerciseType, StatsObjectiveBalance> StatsObjectives;
				[JsonProperty]
				public readonly VideoAdsRewardMultiplierBalance VideoAdsRewardMultiplier;
			}
		}

		[JsonObject(MemberSerialization.Fields)]
		public class AgencyBalance {
			[JsonProperty]
			public readonly int startLevel;
		}
		
		[JsonObject(MemberSerialization.Fields)]
		public class WheelOfFortuneBalance {
			[JsonProperty]
			public readonly int startLevel;
			[JsonProperty]
			public readonly int maxSpins;
			/// <summary>
			/// A plain int, unlike the TimeSpan fields that go through the converter, so the JSON
			/// gives a bare number.
			/// </summary>
			[JsonProperty]
			public readonly int secondsToReset;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class ConstantsBalance {
			[JsonProperty]
			public readonly int showRateUsLevel;
			[JsonProperty]
			public readonly int skipAllStartLevel;
		}
		
		[JsonObject(MemberSerialization.Fields)]
		public class EquipmentBalance {
			[JsonObject(MemberSerialization.Fields)]
			public class UpgradesBalance {
				[JsonProperty]
				public readonly List<float> experienceRewardMultipliers;
				[JsonProperty]
				public readonly List<float> coinsRewardMultipliers;
				/// <summary>
				/// Like supportAnimationLoops, both lists start empty and JSON entries are added to
				/// them. Absent keys leave them empty rather than null.
				/// </summary>
				public UpgradesBalance() {
					experienceRewardMultipliers = new List<float>(3);
					coinsRewardMultipliers = new List<float>(3);
				}
			}

			[JsonProperty]
			public readonly UpgradesBalance Upgrades;
			[JsonProperty]
			public readonly float sellMultiplier;
			[JsonProperty]
			public readonly float sellUpgradeMultiplier;
			[JsonProperty]
			public readonly float exerciseFreeSkipTime;
		}

		[JsonObject(MemberSerialization.Fields)]
		public class StorageBalance {
			[JsonObject(MemberSerialization.Fields)]
			public class ResourceBalance
			{
				[JsonProperty]
				public readonly string category;
				[JsonProperty]
				public readonly int capacityCost;
				[JsonProperty]
				public readonly bool hidden;
				[JsonProperty]
				public readonly bool availableAsDailyQuestReward;
				[JsonProperty]
				public readonly bool availableAsSportLaneQuestReward;
				[JsonProperty]
				public readonly bool availableAsSportTimeQuestReward;
				[JsonProperty]
				public readonly bool disabled;

				/// <summary>
				/// Setting category to string.Empty means a resource entry without it reads as
				/// empty text, not null. The bools and capacityCost fall back to false and 0.
				/// </summary>
				public ResourceBalance() {
					category = string.Empty;
				}
			}

			/// <summary>
			/// Keys are converted from JSON property names to PlayerProfile.ResourceType, as with
			/// StatsObjectives. There is no initializer, so the field is null when the key is
			/// absent.
			/// </summary>
			[JsonProperty]
			public readonly Dictionary<PlayerProfile.ResourceType, ResourceBalance> Resources;
		}


		[JsonObject(MemberSerialization.Fields)]
		public class JuiceBarBalance {
			/// <summary>
			/// An int with no initializer, so it is 0 when the JSON omits it.
			/// </summary>
			[JsonProperty]
			public readonly int unlockOrderSlotStartPrice;
		}
	}
}
