/*
 * Signal carrying a Transaction as its single argument to listeners.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    public class TransactionalSaveRequested : Signal<Transaction>
    {
    }
}
