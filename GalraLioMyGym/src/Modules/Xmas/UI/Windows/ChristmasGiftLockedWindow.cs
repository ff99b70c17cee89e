/*
 * Window that tells the player a Christmas gift is locked, either until a start time or until a
 * level, depending on its options.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    public class ChristmasGiftLockedWindow : Window<ChristmasGiftLockedViewModel, ChristmasGiftLockedWindowOptions>
    {
        public override WindowType Type => new ChristmasGiftsLocked();
        protected override ChristmasGiftLockedWindowOptions DefaultOptions => new ChristmasGiftLockedWindowOptions();

        /// <summary>
        /// If both locks are given, the level block runs second and wins: the level is shown and
        /// the timer is hidden, with StartTime still set. If neither is given, the flags keep their
        /// previous values.
        /// </summary>
        protected override void ParseOptions(ChristmasGiftLockedWindowOptions opts)
        {
            if (opts.TimeLock.HasValue)
            {
                ViewModel.ShowTimer = true;
                ViewModel.ShowLockedByLevel = false;
                ViewModel.StartTime = opts.TimeLock.Value;
            }
            if (opts.LevelLock.HasValue)
            {
                ViewModel.UnlockLevel = opts.LevelLock.Value;
                ViewModel.ShowLockedByLevel = true;
                ViewModel.ShowTimer = false;
            }
        }
    }

    public class ChristmasGiftLockedWindowOptions : IWindowOptions
    {
        public int? LevelLock { get; set; }
        public System.DateTime? TimeLock { get; set; }
    }
}
