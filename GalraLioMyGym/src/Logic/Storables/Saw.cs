/*
 * Storable kind with a fixed Id used for factory lookup and localization.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Saw : StorableType {
        public override string Id {
            get { return "Storage_01"; }
        }
    }
}
