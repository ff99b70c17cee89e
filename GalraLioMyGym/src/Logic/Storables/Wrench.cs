/*
 * Storable kind whose constant Id keys it in the factory map.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Wrench : StorableType {
        public override string Id {
            get { return "Equip_01"; }
        }
    }
}
