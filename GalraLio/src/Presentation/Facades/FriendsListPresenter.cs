#if DORLEVO_DISABLE_SOCIAL
#else
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Network.Friends;
using Core.Logic.Extensions;

using Logic;
using Logic.Facades;

using View.UI.VisualEffects;
using Presentation.Base;
using View.UI.Base;
using Core.SocialAPI;

using Data;
using BridgeBinder;
using Core.Analytics;


namespace Presentation.Facades
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/Presentation/Facades/Friends List")]
	[BindBridgeInterface(typeof(FriendsListLogic))]
	public class FriendsListPresenter: BasePresentationFacade<FriendsListLogic>
	{
		View.FriendsListView view { get { return gui.friendsList; } }

		public Friend.Desc premadeCharacter;
		[InspectorHelpers.ReorderableList(LabelsEnumType = typeof(Friend.Gender))]
		public Sprite[]  defaultAvatars;


		#region Privates
		List<Friend> cachedFriends;
		Friend dummyFriend;

		bool pendingLogin = false;
		bool pendingFriendsListUpdate = false;

		#endregion


		#region Init

		[BindBridgeSubscribe]
		void Subscribe(FriendsListLogic logic)
		{
			this.logic = logic;
			view.AddInviteButtonCallback( ()=> {
				logic.Invite(NetworkType.Facebook);
				PersistentCore.instance.analytics.GameEvent("Invite Friends", new GameEventParam("Level", logic.playerProfile.level.ToString()), new GameEventParam("From", "Friend List"));
			});
			view.AddConnectButtonCallback(() => {
				if(logic.IsSocialNetworkLoggedIn(NetworkType.Facebook))
					UpdateView();
				else
					ConnectToSocialNetwork();
			});
			
		}

		protected void Awake()
		{
			view.OnShowHandler.AddListener(UpdateView);
			view.OnItemSelected_Callback += OnFriendItemSelected;
		}

		protected void Start()
		{
			dummyFriend = new Friend(premadeCharacter);

			int reward = DataTables.instance.balanceData.Social.facebookConnectReward;
			view.rewardCounTxt = reward.ToString();
		}

		

		void UpdateView()
		{
			view.UpdateItemsCount((cachedFriends == null ? 0 : cachedFriends.Count) + 2);

			View.FriendsListItem item = view.items[0];
			item.idx = 0;
			item.FriendAvatar = dummyFriend.avatar;
			item.FriendLevel = dummyFriend.level;
			item.FriendName = dummyFriend.name;

			item = view.items[view.items.Count - 1];
			item.idx = 0;
			item.SetupAddFriends();

			view.connectBtnInteractable = !pendingLogin;

			if(!pendingFriendsListUpdate)
			{
				logic.TryToGiveFacebookConnectBonus();

				if(logic.GotFacebookConnectBonus())
					view.UseConnectText();
				else
					view.UseConnectWithBonusText();

				view.SetInviteButtonActive(false);
				view.SetConnectButtonActive(false);

				pendingFriendsListUpdate = true;
	
				logic.GetFriendsList((friends)=> {
					if(this != null && pendingFriendsListUpdate)
					{
						pendingFriendsListUpdate = false;
						cachedFriends = friends;
						bool isLogged = logic.IsSocialNetworkLoggedIn(NetworkType.Facebook);
						view.SetInviteButtonActive(isLogged);
						view.SetConnectButtonActive(!isLogged);

						UpdateFriendsList();
					}
				});

			}else
			{
				bool isLogged = logic.IsSocialNetworkLoggedIn(NetworkType.Facebook);
				view.SetInviteButtonActive(isLogged);
				view.SetConnectButtonActive(!isLogged);
			}
		}

		void UpdateFriendsList()
		{
			if(cachedFriends != null)
			{
				view.UpdateItemsCount((cachedFriends == null ? 0 : cachedFriends.Count) + 2);

				for(int i = 0; i < cachedFriends.Count; i++)
				{
					View.FriendsListItem item = view.items[i + 1];
					item.SetupFriendView();

					Friend friend = cachedFriends[i];
					friend.onAvatarUpdated = CreateAvatarSetter(item);

					item.idx = i + 1;
					
					if(friend.avatar == null)
					{
						item.FriendAvatar = defaultAvatars[(int)friend.gender];
					}else
					{
						item.FriendAvatar = friend.avatar;
					}
					item.FriendLevel = friend.level;
					item.FriendName = friend.name;
				}

				View.FriendsListItem addFriendsItem = view.items[view.items.Count - 1];
				addFriendsItem.idx = 0;
				addFriendsItem.SetupAddFriends();
			}
		}

		void SwitchToFriendsGym(Friend friend)
		{
			logic.DelayedInvoke(()=> logic.ShowFriend(friend, null));
		}

		void ConnectToSocialNetwork()
		{
			pendingLogin = true;
			view.connectBtnInteractable = false;

			logic.Connect(NetworkType.Facebook, (networkType, result) => {
				if(this != null && pendingLogin)
				{
					pendingLogin = false;
					UpdateView();
				}
			});
		}


		#endregion


		#region Privates

		static System.Action<Sprite> CreateAvatarSetter(View.FriendsListItem item)
		{
			return (s) => {
				if(item != null)
					item.FriendAvatar = s;
			};
		}

		void OnFriendItemSelected(View.FriendsListItem item)
		{
			if(item.IsAddFriend())
			{
				if(logic.IsSocialNetworkLoggedIn(NetworkType.Facebook))
				{
					logic.Invite(NetworkType.Facebook);
					PersistentCore.instance.analytics.GameEvent("Invite Friends", new GameEventParam("Level", logic.playerProfile.level.ToString()), new GameEventParam("From", "Friend List"));
				}
				else
					ConnectToSocialNetwork();

			}else
			{
				Friend friend = item.idx != 0 ? cachedFriends[item.idx - 1] : dummyFriend;
				SwitchToFriendsGym(friend);
			}
		}


		#endregion

	}
}
#endif
