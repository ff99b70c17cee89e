/*
 * Signal carrying a LogicComponent, tagged Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.FacadesBase;

namespace GalraLio.MyGym.Core.Strange.Signals {
    [Implements(typeof(StrangeSignalBinder))]
    public class LogicComponentStartedSignal : Signal<LogicComponent> {}
}
