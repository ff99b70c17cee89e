/*
 * Holds the player who owns the gym currently shown, tied to the injected Game's mode: outside
 * main mode it returns whatever owner was last assigned, while reading Owner in main mode throws.
 */
using System;
using GalraLio;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Logic.Rooms
{
    using Player = GalraLio.MyGym.Core.Network.Friends.Player;

    public class GymOwner
    {
        [Inject] public Game Game {get; set;}

        public bool HasOwner => !Game.IsInMainMode;

        public Player Owner
        {
            get
            {
                if (Game.IsInMainMode)
                {
                    throw new Exception("Getting Gym's Owner in main mode not supported yet");
                }

                return currentOwner;
            }

            set => currentOwner = value;
        }

        Player currentOwner;
    }
}
