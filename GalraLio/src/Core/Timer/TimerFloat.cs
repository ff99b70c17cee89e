namespace Core.Timer
{
    /// <summary>
    /// The countdown timer under its older namespace; it is a GalraLio.MyGym.Core.Timer.TimerFloat.
    /// </summary>
    public class TimerFloat : GalraLio.MyGym.Core.Timer.TimerFloat
    {
        public TimerFloat()
        {
        }

        public TimerFloat(float seconds) : base(seconds)
        {
        }
    }
}
