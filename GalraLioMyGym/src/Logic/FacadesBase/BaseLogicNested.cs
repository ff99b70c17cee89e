/*
 * Declares an empty public class with no members and no behavior.
 */
using JetBrains.Annotations;

namespace GalraLio.MyGym.Logic.FacadesBase
{
    public class BaseLogicNested
    {
    }
}
