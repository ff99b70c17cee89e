/*
 * Looks up an estate type by id in the shared data table, giving null when the id is unknown.
 */
using Data;
using Data.Estate;

namespace Logic.Core
{
    public abstract partial class GameCoreBase
    {
        EstateType IEstateTypeProvider.GetEstateType(int id)
        {
            EstateType result;
            return !DataTables.instance.estateTypes.TryGetValue(id, out result) ? null : result;
        }
    }
}
