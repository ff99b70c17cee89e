/*
 * Exposes the list of persistent objects, each reporting its own load priority.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Serialization
{
    public interface IPersistentsProvider
    {
        List<IPersistent> Persistents { get; }
    }
}
