/*
 * Manages hiring trainers, assigning visitors to them and choosing equipment for them. Trainers
 * are read live from the person manager, filtered to trainers and ordered by spawn time, so index
 * positions follow spawn order. The hire price and the trainer limit come from the trainerUnlocks
 * table, with one entry per trainer. Hiring disables saving for the trainer sequence and spends
 * money or buys the coin shortfall with bucks; it then plays the new-trainer cutscene and
 * re-enables saving. Assignment takes two steps: RememberSelectedVisitor stores the selected
 * visitor, and AssignVisitorToTrainer hands it to a trainer by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Trainers.Facade
{
	public class LogicTrainers : LogicComponent<PresentationTrainers, LogicTrainers>
	{
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IPersonManager PersonManager { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IWallet Wallet { private get; set; }
		[Inject] public ChangeSaveBehaviour ChangeSaveBehaviour { get; set; }
		[Inject] public CutScenesDirector CutScenesDirector { get; set; }

		#region Properties

		public PersonVisitor VisitorToAssign { get; private set; }

		/// <summary>
		/// Lazy query that is re-evaluated on every access, so callers that index or count
		/// repeatedly take a ToArray snapshot first.
		/// </summary>
		public IEnumerable<PersonTrainer> Trainers => PersonManager.persons.Values
			.Where(person => person is PersonTrainer)
			.OrderBy(person => person.spawnTime)
			.Select(person => person as PersonTrainer);

		public bool GoingToAssign => VisitorToAssign != null;
		public bool CanAssignSomeone => Trainers.Any(trainer => trainer.hasFreeSlot);

		public int MaxTrainersCount => DataTables.instance.trainerUnlocks.Length;

		public int NextLevelHire
		{
			// Scans the table in order and returns the first unlock level above the player's
			// level, or -1 if none is higher.
			get
			{
				var unlocks = DataTables.instance.trainerUnlocks;
				foreach (var unlock in unlocks)
					if (unlock.level > PlayerProfile.level)
						return unlock.level;
				return -1;
			}
		}
		public Cost HireCost
		{
			get 
			{
				// Picks the unlock entry indexed by the current trainer count: with two trainers,
				// trainerUnlocks[2] prices the third hire. Once every entry is used, it logs an
				// error and falls back to 100 coins at level 0.
				var unlock = CurrentTrainersUnlock();

				if (unlock != null) {
					return new Cost(unlock.price_type, unlock.hirePrice, unlock.level);
				} else {
					Debug.LogError("LogicTrainers::HirePrice unlock == NULL");
					return new Cost(Cost.CostType.CoinsOnly, 100, 0);
				}
			}
		}

		public int UnlockLevel => DataTables.instance.trainerUnlocks[0].level;

		public bool IsLocked => PlayerProfile.level < UnlockLevel;

		public ICollection<Equipment> Equipments => EquipmentManager.Equipments.Values;

		/// <summary>
		/// Uses the same threshold as IsLocked: below the first unlock's level the feature reports
		/// LockedNeededLevel.
		/// </summary>
		public CanUseFeatureResult CanUseMyFeature => PlayerProfile.level < DataTables.instance.trainerUnlocks[0].level ? new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel) : new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);

		#endregion

		protected override void PreStart()
		{
			// The event is static, so the handler is removed again in CleanUp to keep it from
			// outliving this component.
			StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>.Event += OnCharacterExperienceUpdated;
		}

		protected override void CleanUp()
		{
			StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>.Event -= OnCharacterExperienceUpdated;
		}

		public bool CanBuyEstateType(EstateType estateType)
		{
			return IsEquipmentAvailableToBuy(estateType);
		}

		public EquipShopItem GetEquipShopItem(EstateType estateType)
		{
			return ShoppingProvider.DefaultShop.GetItems<EquipShopItem>().FirstOrDefault(item => item.Estate.id == estateType.id);
		}

		public bool IsEquipmentAvailableToBuy(EstateType equip) {
			var shopItem = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>().FirstOrDefault(item => item.Estate.id == equip.id);
			if (shopItem != null) {
				return !shopItem.GetLock().IsLocked;
			} else {
				return false;
			}
		}

		public void HireTrainer(Action success, Action fail) {
			// Does nothing at all, not even calling fail, while trainers are disabled by the debug
			// flag or a tutorial is running or blocked.
			if (!DebugHacks.disableTrainers && !LogicTutorial.IsAnyTutorialRunning && !LogicTutorial.ForceBlockTutorialsStart) {
				// Saving stays disabled until BuyTrainer re-enables it for the same context.
				ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveDisabled, SaveBlockingContext.TrainerSequence);

				var currentTrainers = Trainers.ToArray();
				// One-based id of the trainer being hired: with two existing trainers it is 3, and
				// it is used in the spending info and analytics.
				var trainerId = currentTrainers.Length + 1;
				var info = new SpendingInfo("HireTrainer", "idx " + trainerId);
			
				if (PlayerProfile.SpendMoney(HireCost.ToItemPrice(), info)) {
					BuyTrainer(trainerId);
					success?.Invoke();
				} else {
					var price = HireCost.ToItemPrice();
					// Only a coins-only price takes the shortfall path; other price types take no
					// further action here.
					if (price.IsCoinsOnly()) {
						var coins = price.Currencies.OfType<Coins>().First();
						if (coins != null) {
							// Buys only the shortfall: a 500-coin price with 320 coins in the
							// wallet requests 180 coins for bucks, then retries the spend in the
							// callback. The fail callback is handed to the purchase.
							var difference = new Coins(coins.Amount - Wallet.GetAmountOf (CurrencyType.Coins));
							PlayerProfile.BuyCurrenciesForBucks(new List<ICurrency> { difference.Amount.Of<Coins>() },
								info, ()=>
								{
									if(PlayerProfile.SpendMoney(HireCost.ToItemPrice(), info))
									{
										BuyTrainer(trainerId);
									}
									success?.Invoke ();
								}, fail);
						}
					}
				}
			}
		}

		void BuyTrainer(int trainerId)
		{
			Analytics.GameEvent("Hire Trainer", new GameEventParam("Player Level", PlayerProfile.level), 
				new GameEventParam("Trainer id", trainerId));
			CutScenesDirector.Run("NewTrainer");
			ChangeSaveBehaviour.Dispatch(SaveBehaviour.SaveEnabled, SaveBlockingContext.TrainerSequence);
		}

		public void RememberSelectedVisitor() {
			if (!DebugHacks.disableTrainers) {
				// A negative selected id clears the remembered visitor; the cast also leaves it
				// null when the selected person is not a visitor.
				if (PersonManager.selectedCharacterId >= 0)
					VisitorToAssign = PersonManager.persons[PersonManager.selectedCharacterId] as PersonVisitor;
				else
					VisitorToAssign = null;
			}
		}

		public PersonTrainerClient AssignVisitorToTrainer(int trainerIdx) {
			if (!DebugHacks.disableTrainers) {
				if (VisitorToAssign == null) {
					Debug.LogError("AssignVisitorToTrainer : visitorToAssign == null");
					return null;
				}

				// The index refers to spawn order as produced by Trainers.
				var currentTrainers = Trainers.ToArray();
				if (trainerIdx < currentTrainers.Length) {
					var trainer = currentTrainers[trainerIdx];
					var assignedClient = trainer.AssignClient(VisitorToAssign);
					if (assignedClient != null) {
						// Cleared only when the trainer accepts, so a failed assignment keeps the
						// visitor for another attempt.
						VisitorToAssign = null;
						return assignedClient;
					} else {
						Debug.LogWarning("AssignVisitorToTrainer : can't assign visitor ");
					}
				} else {
					Debug.LogError("AssignVisitorToTrainer wrong idx " + trainerIdx);
				}
			}

			return null;
		}

		public EstateType GetBestEquipmentForTrainerLevel(int level) {
			var items = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>();
			// Scans from the last item back and returns the last shop item in list order whose
			// TrainerLevel is at most level: with item levels 1, 3, 5 and level 4 it returns the
			// level-3 item. If none qualifies it falls back to the first item, and First throws
			// when the shop has no equipment items.
			for (var i = items.Count - 1; i >= 0; i--) {
				var item = items[i];
				if (item.TrainerLevel <= level) {
					return item.Estate;
				}
			}
			return items.First().Estate;
		}

		public PersonTrainer SelectedTrainer() {
			// Returns null when the selected id is absent or belongs to a person who is not a
			// trainer.
			if (PersonManager.persons.ContainsKey(PersonManager.selectedCharacterId)) {
				var person = PersonManager.persons[PersonManager.selectedCharacterId];
				if (person is PersonTrainer)
					return person as PersonTrainer;
			}
			return null;
		}

		public bool IsTrainerClient(int id) {
			return Trainers.Any(trainer => trainer.IsTrainingClient(id));
		}

		public PersonAppearance GetTrainerAppearance(int trainerIdx) {
			return PersonManager.GetTrainerAppearance(trainerIdx);
		}

		public bool IsAvailableWithSkill(int level) {
			// True when some trainer is at least this level and also has a free client slot.
			return Trainers.Any(trainer => trainer.level >= level && trainer.hasFreeSlot);
		}

		TrainerUnlock CurrentTrainersUnlock() {
			var currentTrainers = Trainers.Count();
			var trainersUnlocks = DataTables.instance.trainerUnlocks;

			// Returns null once the trainer count reaches the table length, which is
			// MaxTrainersCount.
			if (currentTrainers < trainersUnlocks.Length)
				return trainersUnlocks[currentTrainers];
			else
				return null;
		}

		void OnCharacterExperienceUpdated(Person person, int xp) {
			// Forwards only trainer experience changes to the presenter; other persons are
			// ignored.
			var trainer = person as PersonTrainer;
			if (trainer != null) {
				presenter.OnXpUpdate(trainer, xp);
			}
		}

	}
}
