using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Facades
{
	public class ProtectiveJacket : StorableType
    {
        public override string Id
        {
            get { return "Sport_03"; }
        }
    }
}
