/*
 * Display model of another player, built from a friends-list entry, a leaderboard record, or a
 * premade character descriptor. Only Type can be changed after construction; Avatar is set only by
 * the premade constructor.
 */
using System;
using GalraLio.MyGym.Core.Social;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Friends
{
    public class Player
    {
        public const string LinaProfileId = "598dd5e2db2900148a31e5a0";
        
        public SocialNetworkType SocialNetwork { get; }
        public string NetworkId { get; }
        public string ProfileId { get; }
        public Sprite Avatar { get; private set; }
        public string Name { get; }
        public Gender Gender { get; }
        public int Level { get; }
        public PlayerType Type { get; set; }
        public bool NeedHelp { get; }
        /// <summary>
        /// True whenever ProfileId equals LinaProfileId, which includes every player built from a
        /// PlayerDescriptor.
        /// </summary>
        public bool IsLina => ProfileId == LinaProfileId;

        public Player(FriendInfo info)
        {
            // The server's network type lists GooglePlay, Facebook, GameCenter in the same order.
            SocialNetwork = (SocialNetworkType) info.network;
            NetworkId = info.networkId;
            ProfileId = info.profileId;
            Level = info.level;
            Name = info.name;
            Gender = Gender.Undefined;
            NeedHelp = info.needHelp;

            // If both flags are set the later assignment wins, giving Followee; with neither, Type
            // keeps its default value.
            if (info.isFriend) { Type = PlayerType.Friend; }
            if (info.isFollowee) { Type = PlayerType.Followee; }
        }

        /// <summary>
        /// Same mapping as the FriendInfo constructor, but Gender and NeedHelp keep their default
        /// values and Avatar stays null.
        /// </summary>
        public Player(LeaderboardRecord record)
        {
            SocialNetwork = (SocialNetworkType) record.network;
            NetworkId = record.networkId;
            Level = record.level;
            ProfileId = record.profileId;
            Name = record.name;

            if (record.isFriend) { Type = PlayerType.Friend; }
            if (record.isFollowee) { Type = PlayerType.Followee; }
        }

        /// <summary>
        /// The premade character gets a fixed network, network id and profile id, and is always a
        /// friend.
        /// </summary>
        public Player(PlayerDescriptor playerDescriptor)
        {
            SocialNetwork = SocialNetworkType.Facebook;
            NetworkId = "Premade Character";
            ProfileId = LinaProfileId;
            Avatar = playerDescriptor.avatar;
            Level = playerDescriptor.level;
            Name = playerDescriptor.name;
            Gender = playerDescriptor.gender;
            Type = PlayerType.Friend;
        }
    }

    /// <summary>
    /// Serializable lets Unity store and edit these public fields, for example in inspector lists.
    /// </summary>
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
