/*
 * Tracks one fruit tree's unlock state and fruit stock, regrowing fruit over a single countdown
 * that runs until the tree is full again. The shared FruitTree data holds the fruit count and that
 * countdown. Collecting fruit lengthens or starts the countdown, skipping shortens it by one
 * fruit's regrow time or by a ratio, and DoUpdateTimerAndFruits turns elapsed time into whole
 * fruits. Changes raise OnFruitTreeUpdated, and unlocking and skipping also request a save this
 * frame. The injected properties must be set before any member that uses them is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using UnityEngine;
using Math = System.Math;

namespace GalraLio.MyGym.Logic.JuiceBar
{
	public class FruitTreeLogic : ISkippable, ITimedProcess
	{
		public event Action<FruitTreeLogic> OnFruitTreeUpdated;
		private readonly FruitTree data;
		private ISkipSettings customSkipSettings;

		public FruitTreeLogic(FruitTree data, FruitTreeDefinition definition)
		{
			this.data = data;
			Definition = definition;
		}

		[Inject] public LogicJuiceBar LogicJuiceBar { get; set; }
		[Inject] public ISkipStrategy SkipStrategy { get; set; }
		[Inject] public SaveRequested SaveRequested { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }
		[Inject] public IRewarder Rewarder { get; set; }
		[Inject] public IAnalytics Analytics { get; set; }

		public FruitTreeDefinition Definition { get; }

		/// <summary>
		/// Time until the next single fruit: the countdown covers every missing fruit, so the time
		/// for the fruits after the next one is subtracted. Example: maxFruits 5, numFruits 2,
		/// regenTime 60 s and 150 s left gives 150 - 2*60 = 30 s. Returns 0 when there is no timer,
		/// no regrow time or a full tree.
		/// </summary>
		public float RegenNextTimeLeft =>
			data.maxFruitsRegenTimer != null && Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits
				? Math.Max(0f, data.maxFruitsRegenTimer.SecondsToFinish
				               - Math.Max(0, Definition.maxFruits - data.numFruits - 1) * (float) Definition.regenTime.TotalSeconds)
				: 0f;

		public bool IsAtCap => data.numFruits >= Definition.maxFruits;

		public bool Unlocked => data.unlocked;
		public int NumFruits => data.numFruits;

		#region ISkippable Members

		public string SkipContextTag => "FruitTree";

		/// <summary>
		/// During the juice bar tutorial the skip is shown as info only, and SkipCost is null.
		/// </summary>
		public SkipMode SkipMode =>
			LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>() ? SkipMode.Info : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

		public ISkipSettings SkipSettings
		{
			// A value set through this property wins; otherwise the shared setting from
			// LogicJuiceBar is used.
			get => customSkipSettings ?? LogicJuiceBar.FruitTreeSkipSettings;
			set => customSkipSettings = value;
		}

		public DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(TimeLeft);
		/// <summary>
		/// The time for one fruit, regenTime, the same per-fruit step used in RegenNextTimeLeft.
		/// </summary>
		public float TotalTime => (float) Definition.regenTime.TotalSeconds;
		public float TimeLeft => RegenNextTimeLeft;
		public Cost SkipCost => LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>() ? null : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

		public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
		{
			var units = LogicJuiceBar.CanUseMyFeature;

			// Returns Failed before the skip strategy is called, so nothing is saved or raised.
			if (!units.CanUse)
			{
				return SkipResult.Failed;
			}

			var settings = customSettings ?? SkipSettings;
			var time = TimeLeft;

			var skipResult = await SkipStrategy.TrySkipAsync(settings, time, SkipContextTag);

			switch (skipResult)
			{
				case SkipResult.Failed:
					Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
					return SkipResult.Failed;

				case SkipResult.Skipped:
					// A full skip grants one fruit and removes one regrow step from the countdown,
					// clearing it when nothing remains or the tree is full.
					data.numFruits += 1;
					if (data.numFruits < Definition.maxFruits && Definition.regenTime > TimeSpan.Zero)
					{
						var newTime = data.maxFruitsRegenTimer.SecondsToFinish - (float) Definition.regenTime.TotalSeconds;
						data.maxFruitsRegenTimer = newTime > 0 ? new TimerFloat(newTime) : null;
					}
					else
					{
						data.maxFruitsRegenTimer = null;
					}
					break;

				case SkipResult.TimeReduced:
					// Fast-forwards by SkipRatio of the next-fruit time; if that finishes the
					// whole countdown, one fruit is added and the timer cleared.
					data.maxFruitsRegenTimer.FastForward(settings.SkipRatio * time);
					if (data.maxFruitsRegenTimer.SecondsToFinish <= 0)
					{
						++data.numFruits;
						data.maxFruitsRegenTimer = null;
					}
					break;
			}

			SaveRequested.Dispatch(SaveType.OnThisFrame);
			OnFruitTreeUpdated?.Invoke(this);
			return skipResult;
		}

		#endregion

		public bool TryToUnlock(bool spendBucksIfNecessary)
		{
			if (data.unlocked)
			{
				Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', it's already unlocked!", Definition.name);
				return false;
			}

			if (Definition.unlockLevel > PlayerProfile.level)
			{
				Debug.LogWarningFormat("Logic error: Cannot unlock Fruit tree '{0}', required level is: {1}, current: {2}!",
					Definition.name, Definition.unlockLevel, PlayerProfile.level);
				return false;
			}

			var cost = Definition.Cost;

			// Free trees unlock without spending; otherwise unlocking depends on SpendMoney
			// succeeding, with spendBucksIfNecessary passed through.
			if (cost.isFree ||
			    PlayerProfile.SpendMoney(cost.ToItemPrice(), new MoneyInfo("BuyFruitTree", Definition.name), spendBucksIfNecessary))
			{
				PerformTreeUnlock();
				return true;
			}

			return false;
		}


		/// <summary>
		/// Returns -1 when the tree is locked or empty, 0 when storage has no room, otherwise the
		/// number of fruits moved to storage.
		/// </summary>
		public int CollectFruits()
		{
			if (!data.unlocked || data.numFruits <= 0)
			{
				return -1;
			}

			var storage = PlayerProfile.storage;
			var countTotal = storage.countTotal;
			// Outside tutorials the take is limited to free storage space: capacity 100, 97 stored
			// and 5 fruits gives 3, leaving 2 on the tree.
			var collected = LogicTutorial.IsAnyTutorialRunning
				? data.numFruits
				: Math.Max(0, Math.Min(storage.capacity - countTotal, data.numFruits));
			if (collected > 0)
			{
				Rewarder.GiveReward(new ResourcesReward(Definition.type, collected, new MoneyInfo("FruitTree", Definition.name),
					LogicTutorial.IsAnyTutorialRunning));
				data.numFruits -= collected;

				// The tree is identified by its index in DataTables.instance.fruitTrees, which is
				// -1 if its definition is not in that array.
				StaticEvent<HarvestFruits.Delegate, int, int>.Send(Array.IndexOf(DataTables.instance.fruitTrees, Definition), collected);
				
				// Must run after numFruits is reduced, because a fresh timer's length comes from
				// the remaining count.
				UpdateTimerAfterCollection(collected);

				OnFruitTreeUpdated?.Invoke(this);

				Analytics.GameEvent("Collect Fruit"
					, new GameEventParam("Level", PlayerProfile.level)
					, new GameEventParam("Fruit Name", Definition.type.ToString())
					, new GameEventParam("Amount", collected)
				);
			}

			return collected;
		}

		public void AutoUnlockOrUpdate()
		{
			if (!data.unlocked && Definition.unlockLevel <= PlayerProfile.level && Definition.Cost.isFree)
			{
				PerformTreeUnlock();
				return;
			}

			OnFruitTreeUpdated?.Invoke(this);
		}

		private void PerformTreeUnlock()
		{
			data.unlocked = true;
			// An unlocked tree starts full, so no regrow timer is set.
			data.numFruits = Definition.maxFruits;

			OnFruitTreeUpdated?.Invoke(this);
			
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

		private void UpdateTimerAfterCollection(int collected)
		{
			if (Definition.regenTime > TimeSpan.Zero && data.numFruits < Definition.maxFruits)
			{
				if (data.maxFruitsRegenTimer != null)
				{
					// A running countdown is extended by one regrow step per fruit taken. A new
					// countdown covers all missing fruits: maxFruits 5 with 2 left and 60 s steps
					// gives 180 s.
					data.maxFruitsRegenTimer = new TimerFloat(data.maxFruitsRegenTimer.SecondsToFinish +
					                                          collected * (float) Definition.regenTime.TotalSeconds);
				}
				else
				{
					data.maxFruitsRegenTimer = new TimerFloat((Definition.maxFruits - data.numFruits) *
					                                          (float) Definition.regenTime.TotalSeconds);
				}
			}
			else
			{
				data.maxFruitsRegenTimer = null;
			}
		}

		/// <summary>
		/// Applies offline time to the saved countdown and converts it into fruit without raising
		/// OnFruitTreeUpdated; nothing happens when no timer was saved.
		/// </summary>
		public void UpdateTimerAfterLoad(TimeSpan timePassedSinceSave)
		{
			var fastForwardValue = (float) timePassedSinceSave.TotalSeconds;
			if (data.maxFruitsRegenTimer != null)
			{
				data.maxFruitsRegenTimer.FastForward(fastForwardValue);
				DoUpdateTimerAndFruits();
			}
		}

		/// <summary>
		/// Raises OnFruitTreeUpdated only when the fruit count or the timer changed.
		/// </summary>
		public bool UpdateTimerAndFruits()
		{
			if (DoUpdateTimerAndFruits())
			{
				OnFruitTreeUpdated?.Invoke(this);
				return true;
			}

			return false;
		}

		private bool DoUpdateTimerAndFruits()
		{
			if (!data.unlocked || data.maxFruitsRegenTimer == null)
			{
				return false;
			}

			// A finished countdown means every missing fruit has grown.
			if (data.maxFruitsRegenTimer.SecondsToFinish <= 0)
			{
				data.maxFruitsRegenTimer = null;
				data.numFruits = Definition.maxFruits;
				return true;
			}

			if (Definition.regenTime > TimeSpan.Zero)
			{
				// Counts the whole fruits earned from the timer's elapsed seconds, capped at the
				// number missing; the leftover fraction is carried into the new timer below.
				var newFruits = Math.Min((float) (Definition.maxFruits - data.numFruits),
					data.maxFruitsRegenTimer.SecondsPassed / (float) Definition.regenTime.TotalSeconds);
				var fruitsToGive = Math.Min(Definition.maxFruits - data.numFruits, Mathf.FloorToInt(newFruits));
				if (fruitsToGive > 0)
				{
					data.numFruits += fruitsToGive;
					if (data.numFruits == Definition.maxFruits)
					{
						data.maxFruitsRegenTimer = null;
						return true;
					}

					// The replacement timer covers the remaining missing fruits less the carried
					// fraction: max 5, 2 fruits, 60 s steps and 90 s passed gives 1 fruit, then
					// 2*60 - 0.5*60 = 90 s.
					var newTime = (Definition.maxFruits - data.numFruits) * (float) Definition.regenTime.TotalSeconds -
					              (newFruits - fruitsToGive) * (float) Definition.regenTime.TotalSeconds;
					data.maxFruitsRegenTimer = newTime > 0 ? new TimerFloat(newTime) : null;
					return true;
				}
			}
			else
			{
				// Without a positive regrow time the timer is dropped and the fruit count is left
				// unchanged.
				data.maxFruitsRegenTimer = null;
				return true;
			}

			return false;
		}
	}
}
