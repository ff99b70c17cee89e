/*
 * Interfaces for reading a current time point and measuring elapsed run and pause time from one.
 */
namespace GalraLio.MyGym.Core.Custom.api
{
    public interface ITimeObserver
    {
        ITimePoint CurrentTimePoint();
        ITimePoint ElapsedTimePoint(ITimePoint timePoint);
    }
    
    public interface ITimePoint
    {
        float TimePause { get; }
        float TimeSince { get; }
    }
}
