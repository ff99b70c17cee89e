/*
 * A Strange signal that carries two int values for visitor quest updates.
 */
namespace GalraLio.MyGym.Core.Strange.Signals {
    [Implements]
    public class VisitorQuestsUpdated : strange.extensions.signal.impl.Signal<int, int> {
    }
}
