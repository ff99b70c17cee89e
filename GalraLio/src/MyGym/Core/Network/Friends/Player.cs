/*
 * Holds a player's data for friend and leaderboard lists. It is built from a FriendInfo, a
 * LeaderboardRecord or a PlayerDescriptor for a premade dummy. Every property except Type is set
 * only by the constructors, so Type is the only one that can change afterwards.
 */
using GalraLio.MyGym.Core.Builders;
using GalraLio.MyGym.Core.SocialAPI;
using UnityEngine;
using Gender = GalraLio.MyGym.Core.Network.Friends.Gender;

namespace GalraLio.MyGym.Core.Network.Friends
{
    public class Player
    {
        public const string LinaProfileId = "598dd5e2db2900148a31e5a0";

        public NetworkType Network { get; }
        public string NetworkId { get; }
		public string ProfileId { get; }
        public bool IsDummy { get; }
        public string Name { get; }
        public Gender Gender { get; }
        public int Level { get; }
        public PlayerType Type { get; set; }
        public bool NeedHelp { get; }
		public Sprite Avatar { get; private set; }
		
		public Player(FriendInfo info)
        {
            Network = info.network;
            IsDummy = false;
            NetworkId = info.networkId;
            ProfileId = info.profileId;
            Level = info.level;
            Name = info.name;
            Gender = Gender.Undefined;
            NeedHelp = info.needHelp;

            // Followee is checked second, so a player who is both friend and followee ends up as
            // Followee. If neither flag is set, Type keeps the enum's default value.
            if(info.isFriend)
            {
                Type = PlayerType.Friend;
            }

            if(info.isFollowee)
            {
                Type = PlayerType.Followee;
            }
        }

        /// <summary>
        /// Level, Gender, NeedHelp and Avatar aren't set here, so they keep their default values.
        /// </summary>
        public Player(LeaderboardRecord record)
        {
            Network = record.network;
            IsDummy = false;
            NetworkId = record.networkId;
            ProfileId = record.profileId;
            Name = record.name;

            if (record.isFriend)
            {
                Type = PlayerType.Friend;
            }

            if (record.isFollowee)
            {
                Type = PlayerType.Followee;
            }
        }

        /// <summary>
        /// The dummy has a fixed network, the fixed LinaProfileId and a literal NetworkId, and
        /// always counts as a friend.
        /// </summary>
        public Player(PlayerDescriptor playerDescriptor)
        {
            Network = NetworkType.Facebook;
            IsDummy = true;
            NetworkId = "Premade Character";
            ProfileId = LinaProfileId;
            Avatar = playerDescriptor.avatar;
            Level = playerDescriptor.level;
            Name = playerDescriptor.name;
            Gender = playerDescriptor.gender;
            Type = PlayerType.Friend;
        }
    }
}
