/*
 * Holds whose gym is being shown; an owner is reported only in demo level mode.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network.Friends;

namespace GalraLio.MyGym.Logic.Rooms
{
    public class GymOwner
    {
        private Player currentOwner;
        public bool HasOwner => PersistentCore.gameMode == Core.GameMode.DemoLevel;

        public Player Owner
        {
            get
            {
                // In main-game mode the getter throws; in other modes it returns whatever was set,
                // which is null until then.
                if (PersistentCore.gameMode == Core.GameMode.MainGame)
                {
                    throw new System.Exception("Getting Gym's Owner in main mode not supported yet");
                }
                
                return currentOwner;
            }
            set { currentOwner = value;  }
        }
    }
}
