/*
 * Signal carrying a SaveBehaviour value together with a SaveBlockingContext to listeners.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class ChangeSaveBehaviour : Signal<SaveBehaviour, SaveBlockingContext> {}
}
