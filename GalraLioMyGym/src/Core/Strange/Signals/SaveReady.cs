/*
 * Signal carrying a SaveData together with a Transaction to listeners.
 */
using strange.extensions.signal.impl;

using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Core.Strange.Signals {
	public class SaveReady : Signal<SaveData, Transaction> {}
}
