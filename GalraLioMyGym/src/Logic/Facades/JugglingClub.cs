/*
 * Declares a storable type whose Id property returns one fixed identifier.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Facades
{
	public class JugglingClub : StorableType
    {
        public override string Id
        {
            get { return "Sport_12"; }
        }
    }
}
