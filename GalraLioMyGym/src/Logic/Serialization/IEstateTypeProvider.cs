using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization
{
    /// <summary>
    /// Looks an estate type up by id (save-game JSON stores estate types by id); null for an
    /// unknown id.
    /// </summary>
    public interface IEstateTypeProvider
    {
        EstateType GetEstateType(int id);
    }
}
