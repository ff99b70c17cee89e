/*
 * A StrangeIoC signal whose listeners receive a trainer's info and a string.
 */
using GalraLio.MyGym.Data.Person.Info;

namespace GalraLio.MyGym.Logic.Trainers.Facade
{
    public sealed class TrainerChangedNameSignal :
        strange.extensions.signal.impl.Signal<IPersonTrainerInfo, string>
    {
        public TrainerChangedNameSignal() { }
    }
}
