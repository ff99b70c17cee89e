/*
 * Declares a storable type whose Id always returns one fixed identifier string.
 */
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Facades
{
	public class GymnasticsBall : StorableType
    {
        public override string Id
        {
            get { return "Sport_10"; }
        }
    }
}
