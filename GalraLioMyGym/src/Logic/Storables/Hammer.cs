/*
 * Storable kind with a constant Id that the factory registers under.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Hammer : StorableType {
        public override string Id {
            get { return "Storage_04"; }
        }
    }
}
