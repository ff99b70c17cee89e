/*
 * Storable kind identified by a fixed Id for factory registration and lookup.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class ProductionHelmet : StorableType {
        public override string Id {
            get { return "Storage_02"; }
        }
    }
}
