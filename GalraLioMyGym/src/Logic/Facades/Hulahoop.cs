/*
 * Declares a storable type whose Id returns a single constant identifier string.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Facades
{
	public class Hulahoop : StorableType
    {
        public override string Id
        {
            get { return "Sport_11"; }
        }
    }
}
