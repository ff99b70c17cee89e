/*
 * Wraps one persisted juice order so it can be sorted by remaining time and skipped. Comparisons
 * rank orders by seconds left, with finished orders last. A skip goes through the injected skip
 * strategy unless the juice bar tutorial is running. In that case the mode is CostOrFree and there
 * is no cost. When a skip succeeds the order is claimed through LogicJuiceBar. A partial skip
 * instead fast-forwards the order's timer and requests a save on this frame. Injected services
 * must be set before any skip property or TrySkipAsync is read, because those members dereference
 * them directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.Sequences;

namespace GalraLio.MyGym.Logic.JuiceBar
{
    public class JuiceOrderLogic : IComparer<JuiceOrderLogic>, ISkippable, ITimedProcess, IComparable<JuiceOrderLogic>, IComparable
    {
        /// <summary>
        /// The persisted order record. Type and Time read straight from it, and Cleanup removes
        /// this same instance from the caller's collection.
        /// </summary>
        private readonly JuiceOrder data;
        /// <summary>
        /// Null unless assigned through SkipSettings. While it is null, the juice bar's shared
        /// JuicerOrderSkipSettings apply, so assigning null restores the default.
        /// </summary>
        private ISkipSettings customSkipSettings;

        [Inject]
        public LogicJuiceBar LogicJuiceBar { get; set; }
        
        [Inject]
        public ISkipStrategy SkipStrategy { get; set; }

        [Inject]
        public SaveRequested SaveRequested { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public StorableType Type => data.id;

        public MyGym.Core.Timer.TimerFloat Time => data.time;

        /// <summary>
        /// Seconds left, truncated to int, with finished orders pushed to the end. For example,
        /// 12.7 seconds left gives 12. Zero or negative seconds gives int.MaxValue, so a finished
        /// order sorts after every running one.
        /// </summary>
        public int SortValue => this.Time.SecondsToFinish <= 0 ? int.MaxValue : (int) this.Time.SecondsToFinish;

        public JuiceOrderLogic(JuiceOrder data)
        {
            this.data = data;
        }

        /// <summary>
        /// Orders ascend by SortValue, and a null argument sorts before any non-null one. For
        /// example, an order with SortValue 30 against one with 120 returns -1, and two nulls
        /// return 0.
        /// </summary>
        public int Compare(JuiceOrderLogic o1, JuiceOrderLogic o2)
        {
            if (o1 == null && o2 == null) return 0;
            if (o2 == null || (o1 != null && o1.SortValue > o2.SortValue)) return 1;
            if (o1 == null || (o1.SortValue < o2.SortValue)) return -1;
            return 0;
        }

        #region API

        public string SkipContextTag => "JuiceOrder";

        /// <summary>
        /// While the juice bar tutorial runs, the strategy is bypassed and CostOrFree is reported
        /// regardless of time left.
        /// </summary>
        public SkipMode SkipMode => LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>()
            ? SkipMode.CostOrFree
            : SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);

        public ISkipSettings SkipSettings
        {
            get { return customSkipSettings ?? LogicJuiceBar.JuicerOrderSkipSettings; }
            set { customSkipSettings = value; }
        }
        
        /// <summary>
        /// Recomputed on each read from the current UTC clock plus the seconds still left, so it is
        /// not a stored deadline.
        /// </summary>
        public DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(this.Time.SecondsToFinish);
        
        public float TotalTime => this.Time.SecondsTotal;

        public float TimeLeft => this.Time.SecondsToFinish;

        /// <summary>
        /// Null while the juice bar tutorial runs. Otherwise the strategy prices the skip from the
        /// current settings and the time left.
        /// </summary>
        public ItemPrice SkipCost => LogicTutorial.IsTutorialRunning<TutorSequenceJuiceBar>()
            ? null
            : SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);
        
        public void Cleanup(ICollection<JuiceOrder> dataCollection)
        {
            dataCollection.Remove(data);
        }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            // An order without a timer is claimed straight away, with no strategy call and no save
            // request.
            if (this.Time == null) 
                return ClaimOrder();

            // A full storage blocks the skip and raises StorageIsFull, except while any tutorial
            // is running.
            if (this.Storage.IsFull && !this.LogicTutorial.IsAnyTutorialRunning)
            {
                StaticEvent<StorageIsFull.Delegate, bool>.Send(true);
                return SkipResult.Failed;
            }
            
            // The argument overrides SkipSettings for this call only; the stored
            // customSkipSettings is left unchanged.
            ISkipSettings currentSkipSettings = customSettings ?? SkipSettings;
            // Captured before the await so the fast-forward uses the time left when the skip was
            // requested. For example, SkipRatio 0.5 with 100 seconds left advances the timer by 50
            // seconds.
            float currentSkipTimeLeft = TimeLeft;
            
            SkipResult tryResult = await SkipStrategy.TrySkipAsync(currentSkipSettings, currentSkipTimeLeft, SkipContextTag);
            switch (tryResult)
            {
                case SkipResult.Failed:
                {
                    Debug.LogWarning($"{SkipContextTag} skipping not allowed!");
                    return SkipResult.Failed;
                }
                case SkipResult.Skipped:
                {
                    return ClaimOrder();
                }
                case SkipResult.TimeReduced:
                    this.Time.FastForward(currentSkipSettings.SkipRatio * currentSkipTimeLeft);
                    break;
            }
            
            // Reached only for TimeReduced or any other result not handled above, because Failed
            // and Skipped return earlier.
            this.SaveRequested.Dispatch(SaveType.OnThisFrame);
            
            return tryResult;
        }

        private SkipResult ClaimOrder()
        {
            return LogicJuiceBar.ClaimOrder(this) ? SkipResult.Skipped : SkipResult.Failed;
        }
        #endregion
        
        #region IComparable Support

        public int CompareTo(JuiceOrderLogic other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Null sorts before this instance and the same reference is equal. Any object that is not
        /// a JuiceOrderLogic throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            if (!(obj is JuiceOrderLogic)) throw new ArgumentException($"Object must be of type {nameof(JuiceOrderLogic)}");
            return CompareTo((JuiceOrderLogic) obj);
        }

        public static bool operator <(JuiceOrderLogic left, JuiceOrderLogic right)
        {
            // Comparer.Default routes through CompareTo and then Compare, so these operators
            // follow the same SortValue ordering.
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

        #endregion
    }
}
