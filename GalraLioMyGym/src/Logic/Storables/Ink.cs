/*
 * Storable kind whose constant Id serves as its factory map key.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Ink : StorableType {
        public override string Id {
            get { return "Storage_03"; }
        }
    }
}
