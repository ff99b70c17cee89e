/*
 * Signal carrying a SaveData instance as its only argument.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class SaveLoaded : Signal<SaveData> {}
}
