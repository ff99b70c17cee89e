/*
 * Signal that passes a Person as its payload to listeners of skip requests.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using Logic.Persons;
    using strange.extensions.signal.impl;

    [Implements]
    public class ExerciseSkipRequested : Signal<Person>
    {
    }
}
