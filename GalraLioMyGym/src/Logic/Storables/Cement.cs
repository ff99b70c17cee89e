/*
 * Storable kind whose fixed Id keys it in the factory map.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Cement : StorableType {
        public override string Id {
            get { return "Expand_02"; }
        }
    }
}
