/*
 * Signal carrying an Equipment argument, marked Implements with StrangeSignalBinder for binding.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Core.Strange.Signals {
	[Implements(typeof(StrangeSignalBinder))]
	public class EquipDecorBought : Signal<Equipment> {}
}
