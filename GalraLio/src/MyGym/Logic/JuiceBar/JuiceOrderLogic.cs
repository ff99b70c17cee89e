/*
 * Wraps one juice order's data and its countdown, so orders can be sorted by time remaining and
 * skipped or claimed through the juice bar. Skipping goes through the injected skip strategy. A
 * full skip, or an order with no timer, is handed to LogicJuiceBar.ClaimOrder, while a partial
 * skip fast-forwards the timer and requests a save this frame. The comparison interfaces and
 * operators all funnel into Compare on SortValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;
using UnityEngine;

namespace GalraLio.MyGym.Logic.JuiceBar
{
	public class JuiceOrderLogic : IComparer<JuiceOrderLogic>, ISkippable, IComparable<JuiceOrderLogic>, IComparable, ITimedProcess
	{
		private readonly JuiceOrder data;
		private ISkipSettings customSkipSettings;
		
		public JuiceOrderLogic(JuiceOrder data)
		{
			this.data = data;
		}

		[Inject] public LogicJuiceBar LogicJuiceBar { get; set; }
		[Inject] public ISkipStrategy SkipStrategy { get; set; }
		[Inject] public SaveRequested SaveRequested { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }

		public ResourceType Type => data.id;
		public TimerFloat Time => data.time;
		/// <summary>
		/// Whole seconds left, truncated; finished orders get int.MaxValue so they sort after
		/// running ones.
		/// </summary>
		public int SortValue => Time.SecondsToFinish > 0 ? (int) Time.SecondsToFinish : int.MaxValue;

		public int Compare(JuiceOrderLogic o1, JuiceOrderLogic o2)
		{
			// Null orders sort before any non-null order, and two nulls are equal.
			if (o1 == null && o2 == null)
			{
				return default;
			}
			
			if (o2 == null || o1 != null && o1.SortValue > o2.SortValue)
			{
				return 1; // b is less time that a
			}
			
			if (o1 == null || o1.SortValue < o2.SortValue)
			{
				return -1; // a is less time that b
			}
			
			return 0; // a equals b
		}

		/// <summary>
		/// Removes this order's own data object from the given collection.
		/// </summary>
		public void Cleanup(ICollection<JuiceOrder> dataCollection)
		{
			dataCollection.Remove(data);
		}

		#region ISkippable Members
		
		public string SkipContextTag => "JuiceOrder";
		public SkipMode SkipMode => LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>() ? SkipMode.Info : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

		public ISkipSettings SkipSettings
		{
			get => customSkipSettings ?? LogicJuiceBar.JuicerOrderSkipSettings;
			set => customSkipSettings = value;
		}

		public DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(Time.SecondsToFinish);
		public float TotalTime => Time.SecondsTotal;
		public float TimeLeft => Time.SecondsToFinish;
		public Cost SkipCost => LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>() ? null : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

		public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
		{
			// An order without a timer is claimed straight away, with no strategy or storage
			// check.
			if(Time == null)
			{
				return ClaimOrder();
			}

			// Outside tutorials, full storage blocks the skip and sends StorageIsFull.
			if (PlayerProfile.storage.isFull && !LogicTutorial.IsAnyTutorialRunning)
			{
				StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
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
					// Returns the claim result directly, so no save is dispatched here.
					return ClaimOrder();

				case SkipResult.TimeReduced:
					// A partial skip only advances the timer by SkipRatio of the time left; the
					// order stays open.
					Time.FastForward(settings.SkipRatio * time);
					break;
			}

			SaveRequested.Dispatch(SaveType.OnThisFrame);
			return skipResult;
		}

		#endregion

		private SkipResult ClaimOrder()
		{
			return LogicJuiceBar.ClaimOrder(this) ? SkipResult.Skipped : SkipResult.Failed;
		}

		public int CompareTo(JuiceOrderLogic other)
		{
			return Compare(this, other);
		}
		
		public int CompareTo(object obj)
		{
			// Null sorts before this order; a non-order object throws.
			if (ReferenceEquals(null, obj))
			{
				return 1;
			}

			if (ReferenceEquals(this, obj))
			{
				return 0;
			}

			if (!(obj is JuiceOrderLogic))
			{
				throw new ArgumentException($"Object must be of type {nameof(JuiceOrderLogic)}");
			}
			
			return CompareTo((JuiceOrderLogic) obj);
		}

		public static bool operator <(JuiceOrderLogic left, JuiceOrderLogic right)
		{
			// Comparer<T>.Default calls CompareTo and orders null before any value, so null
			// operands are allowed.
			return Comparer<JuiceOrderLogic>.Default.Compare(left, right) < 0;
		}

		public static bool operator >(JuiceOrderLogic left, JuiceOrderLogic right)
		{
			return Comparer<JuiceOrderLogic>.Default.Compare(left, right) > 0;
		}

		public static bool operator <=(JuiceOrderLogic left, JuiceOrderLogic right)
		{
			return Comparer<JuiceOrderLogic>.Default.Compare(left, right) <= 0;
		}

		public static bool operator >=(JuiceOrderLogic left, JuiceOrderLogic right)
		{
			return Comparer<JuiceOrderLogic>.Default.Compare(left, right) >= 0;
		}
	}
}
