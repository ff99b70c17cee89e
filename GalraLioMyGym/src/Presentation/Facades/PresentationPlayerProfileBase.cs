/*
 * Presents the player profile to the UI. It reads coin and fit-buck balances from the injected
 * wallet, forwards level, experience and spending checks to the profile logic, and passes the
 * static level-up event on to its own onLevelUp subscribers, then plays a sound. Start subscribes
 * to the static event and wires the debug panel actions, and OnDestroy removes the static
 * subscription. Subclasses supply the storage and the storage-full warning.
 */
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.Utils;

namespace GalraLio.MyGym.Presentation.Facades
{
	public abstract class PresentationPlayerProfileBase : BasePresenter<IPresentationPlayerProfile, ILogicPlayerProfile>, IPresentationPlayerProfile
	{

		[Inject]
		public Core.Strange.Signals.ResetAccount ResetAccount { get; set; }

		[Inject]
		public Logic.Player.Wallet.IWallet Wallet { get; set; }

		[Inject]
		public Core.Strange.Signals.WindowRequestSignal WindowRequestSignal { get; set; }

		/// <summary>
		/// Balances are read from the wallet on every access, and nothing is cached here.
		/// </summary>
		public int coins             { get => Wallet.GetAmountOf(Logic.Currencies.CurrencyType.Coins); }
		public int fitBucks          { get => Wallet.GetAmountOf(Logic.Currencies.CurrencyType.FitBucks); }
		int IPlayerProfileInteractionProvider.level           { get => logic.level; }
		Data.Cost IPlayerProfileInteractionProvider.levelUpReward { get => logic.levelUpReward; }
		int IPlayerProfileInteractionProvider.experience      { get => logic.experience; }

		/// <summary>
		/// Returns null unless a subclass overrides it, so callers of the base class must handle a
		/// missing storage.
		/// </summary>
		public virtual Logic.Storables.IStorage storage { get => null; }


		public event LevelUpEvent onLevelUp;



		internal void OnPlayerProfileUpdatedEvent()
		{
		}

		/// <summary>
		/// Passes the flag to the virtual WarnStorageIsFull, which does nothing in this class.
		/// </summary>
		public void OnStorageIsFullEvent(bool showWarningFirst)
		{
			WarnStorageIsFull(showWarningFirst);
		}

		protected override void Start()
		{
			base.Start();
			Core.EventSystem.StaticEvent<Logic.PlayerProfile.Events.LevelUpEvent.Delegate, int>.Event += OnLevelUp;
			gui.dbgView.onAddMoneyEvent += (coins, bucks) => { Wallet.Add(coins.Of<Logic.Currencies.Coins>()); Wallet.Add(bucks.Of<Logic.Currencies.FitBucks>()); };
			// Raises experience to the threshold for the current level. With ExpByLvl(level) at
			// 500 and experience at 320, it adds 180. The cast requires the logic to also
			// implement IPlayerProfileManager.
			gui.dbgView.btnAddExpToLevel.onClick.AddListener(() => ((Logic.PlayerProfile.IPlayerProfileManager)logic).AddExperience(logic.expLevels.ExpByLvl(logic.level) - logic.experience));
			gui.dbgView.onPerformSaveGameDelete += ResetAccount.Dispatch;
		}

		protected override void OnDestroy()
		{
			// The static event outlives this component, so the handler has to be removed here or
			// OnLevelUp would keep running on a destroyed presenter.
			Core.EventSystem.StaticEvent<Logic.PlayerProfile.Events.LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
			base.OnDestroy();
		}

		bool IPlayerProfileInteractionProvider.CanSpend(Logic.Shop.Items.ItemPrice cost)
		{
			return logic.CanSpend(cost);
		}

		Logic.Shop.Items.ItemPrice IPlayerProfileInteractionProvider.GetShortageCost(Logic.Shop.Items.ItemPrice cost)
		{
			return logic.GetPriceShortage(cost);
		}

		public virtual void WarnStorageIsFull(bool showWarningFirst){}


		private void OnLevelUp(int level)
		{
			// Listeners are notified before the level-up sound plays, and the null check skips the
			// call when nobody has subscribed.
			onLevelUp?.Invoke(level);

			View.Sound.instance.LevelUp();
		}
	}

}
