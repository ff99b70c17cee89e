/*
 * Storable kind with a constant Id, used as its factory lookup key.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Brick : StorableType {
        public override string Id {
            get { return "Expand_01"; }
        }
    }
}
