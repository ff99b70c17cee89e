/*
 * Storable kind whose constant Id keys it in the storables factory.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Ruler : StorableType {
        public override string Id {
            get { return "Expand_03"; }
        }
    }
}
