namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Reads and writes the raw bytes of a save under a key (the local file, the server, a
    /// friend's save).
    /// </summary>
    public interface ISaveIoWorker : ISaveIoReader, ISaveIoWriter
    {
    }
}
