/*
 * A serializable Unity value type bundling a player's level, name, gender and avatar sprite for
 * display. The constructor sets all four fields at once.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Friends
{
    [Serializable]
    public struct PlayerDescriptor
    {
        public int level;
        public string name;
        public Gender gender;
        public Sprite avatar;

        public PlayerDescriptor(int level, string name, Gender gender, Sprite avatar)
        {
            this.level = level;
            this.name = name;
            this.gender = gender;
            this.avatar = avatar;
        }
    }
}
