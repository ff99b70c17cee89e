using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Facades
{
	public class PingPongRocket : StorableType
    {
        public override string Id
        {
            get { return "Sport_07"; }
        }
    }
}
