/*
 * Exercise signals: a skip request carries a Person, and a speed-up carries an IPersonInfo
 * together with an Equipment.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Core.Strange.Signals
{
    [Implements]
    public class ExerciseSkipRequested : Signal<Person>
    {
    }

    [Implements]
    public class ExerciseSpeededUp : Signal<IPersonInfo, Equipment>
    {
    }
}
