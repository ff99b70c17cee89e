using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: asks the view to play an emote animation on a character.
    /// </summary>
    public class PlayEmoteAnimationEvent : StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>
    {
        public delegate void Delegate(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete);

        /// <summary>
        /// Sends the event without a completion callback.
        /// </summary>
        public static void Send(Person person, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera)
        {
            Send(person, animationId, loopCount, rotateTowardsCamera, null);
        }
    }
}
