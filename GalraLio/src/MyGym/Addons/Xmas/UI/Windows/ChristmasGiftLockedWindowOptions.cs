/*
 * Lock settings for the locked-gift window, where a null field means that lock is absent.
 */
#region

using System;
using GalraLio.MyGym.View.UI.Windows.General;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftLockedWindowOptions : IWindowOptions
    {
        public int? LevelLock { get; set; }
        public DateTime? TimeLock { get; set; }
    }
}
