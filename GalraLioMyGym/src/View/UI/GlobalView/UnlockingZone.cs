using GalraLio.MyGym.Logic.Common.SkipLogic;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    /// <summary>
    /// Sign of a zone whose unlock is running: how far the unlock is and the time left.
    /// </summary>
    [Binding]
    public class UnlockingZone : ZoneSignTemplate
    {
        private readonly ITimedProcess timedProcess;

        public UnlockingZone(ITimedProcess timedProcess)
        {
            this.timedProcess = timedProcess;
        }

        /// <summary>
        /// Share of the unlock time already gone, from 0 to 1.
        /// </summary>
        [Binding]
        public float TimeProcess => timedProcess.TotalTime > 0f
            ? UnityEngine.Mathf.Clamp01(1f - timedProcess.TimeLeft / timedProcess.TotalTime)
            : 1f;

        [Binding]
        public string Text => PrintHelper.GetTimeString(timedProcess.TimeLeft);
    }
}
