/*
 * Offers skipping every visitor for one cost, asks through the confirm window and calls SkipAll on
 * confirmation. The cost is cached and recomputed in LateUpdate once a level has loaded and
 * something has marked the cache stale: enabling, level up, level load or a character state
 * change. While the cache is valid, enable checks read the cached cost instead of querying the
 * person manager.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.Data;
	using GalraLio.MyGym.Logic.Persons.Facade;
	using GalraLio.MyGym.View.UI.Windows;
	using UnityEngine;
	using UnityEngine.UI;

	public class SkipAllHudButton : HudButton
	{
		[SerializeField, EditorAssigned]
		protected Text value;

		private Cost cachedCost;

		private bool costValid;

		private bool levelLoaded;

		#region Injections

		[Inject]
		public ILogicPersonManager LogicPersonManager { get; set; }

		[Inject]
		public LevelUpSignal LevelUpSignal { get; set; }

		[Inject]
		public LevelLoaded LevelLoaded { get; set; }

		#endregion Injections

		#region Overrides

		protected override bool CanBeEnabled
		{
			// A stale cache falls back to a live cost query, so checks before the first LateUpdate
			// still get an answer.
			get { return costValid ? cachedCost != null : this.LogicPersonManager.SkipCostForAllVisitors != null; }
		}

		protected override void OnClick()
		{
			if (!CanBeEnabled)
			{
				return;
			}

			var title = Loc.Get("skipAll");
			var msg = Loc.Get("skipAllConfirmQuestion");

			Gui.confirmWnd.OnCustom(LogicPersonManager.SkipCostForAllVisitors.ToItemPrice(), title, msg);
			Gui.confirmWnd.OnConfirm = () => { LogicPersonManager.SkipAll(); };
		}

		protected override void Start()
		{
			base.Start();
			LevelUpSignal.AddListener(this.OnLevelUpEvent);
			LevelLoaded.AddListener(OnLevelLoadedEvent);
			LogicPersonManager.CharacterStateChangedEvent += this.OnCharacterStateChangedEvent;
		}

		protected override void OnEnable()
		{
			// Forces a recompute on the first LateUpdate after each enable.
			costValid = false;
		}

		[UsedImplicitly]
		private void LateUpdate()
		{
			if (!costValid && levelLoaded)
			{
				this.cachedCost = this.LogicPersonManager.SkipCostForAllVisitors;
				this.costValid = true;
				// A null cost leaves the label and visibility untouched, and the enable check then
				// reports false.
				if (this.cachedCost != null)
				{
					this.value.text = this.cachedCost.ToString();
					this.TryShow(true);
				}
			}
		}

		private void OnLevelUpEvent(int level)
		{
			costValid = false;
		}

		private void OnLevelLoadedEvent(int level)
		{
			costValid = false;
			levelLoaded = true;
		}

		private void OnCharacterStateChangedEvent(
			int id,
			GalraLio.MyGym.Data.Person.PersonState oldState,
			GalraLio.MyGym.Data.Person.PersonState newState)
		{
			costValid = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			LevelUpSignal?.RemoveListener(this.OnLevelUpEvent);
		}
		#endregion Overrides
	}
}
