/*
 * Read-only record of one profiled command step: name, timings and label.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Profiler.api
{
    public interface ICommandLog
    {
        string name { get; }
        float time { get; }
        float pause { get; }
        string react { get; }
    }
}
