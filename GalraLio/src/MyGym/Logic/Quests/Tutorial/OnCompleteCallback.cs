/*
 * A UnityEvent subclass whose listeners each receive a single bool argument.
 */
using UnityEngine.Events;


namespace GalraLio.MyGym.Logic.Quests.Tutorial
{
    public class OnCompleteCallback : UnityEvent<bool> { }
}
