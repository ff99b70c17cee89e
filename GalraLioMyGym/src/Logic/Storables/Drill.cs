/*
 * Storable kind identified by a constant Id string for factory lookup.
 */
namespace GalraLio.MyGym.Logic.Storables {
    public class Drill : StorableType {
        public override string Id {
            get { return "Expand_04"; }
        }
    }
}
