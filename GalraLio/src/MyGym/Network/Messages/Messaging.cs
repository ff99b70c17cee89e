/*
 * Keeps the message queue current. Init creates and injects the queue and fetches once. After that
 * it refetches whenever the RefreshMessages signal fires, and it schedules that signal every 40
 * seconds. Main-game mode fetches the player's own messages, and other modes fetch the gym owner's
 * public messages, in both cases asking only for messages since the newest one held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
    public class Messaging
    {
        [Inject]
        public INetworkController NetworkController { get; set; }
        
        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        [Inject]
        public GymOwner GymOwner { get; set; }
        
        public MessageQueue Queue { get; private set; }

        [Inject("Game")]
        public SignalScheduler SignalScheduler { get; set; }
        
        [Inject]
        public RefreshMessages RefreshMessagesRequest { get; set; }

        public void Init()
        {
            // The queue must exist before the first refresh because the fetch reads its
            // LastMessageTime.
            Queue = new MessageQueue();
            Binder.injector.Inject(Queue);
            RefreshMessages();
            RefreshMessagesRequest.AddListener(RefreshMessages);
            SignalScheduler.SchedulePeriodicly<RefreshMessages>(TimeSpan.FromSeconds(40),
                true);
        }

        public void RefreshMessages()
        {
            if (PersistentCore.gameMode == GameMode.MainGame)
            {
                UpdatePrivateMessageQueue();
            }
            else
            {
                UpdatePublicMessageQueue();
            }
        }

        /// <summary>
        /// Async void, so RefreshMessages returns before the fetch ends. A response that is not OK
        /// is ignored until the next refresh.
        /// </summary>
        private async void UpdatePrivateMessageQueue()
        {
            ApiResponse<GenericResponseStatus, MessagesResponseData> response =
                await NetworkController.GetAllMessages(Queue.LastMessageTime);
            if (response.IsOk)
            {
                Queue.ProcessMessages(response.Result.messages);
                Debug.Log("Got private messages from server");
            }
        }

        private async void UpdatePublicMessageQueue()
        {
            // GymOwner.Owner throws in main-game mode, so this path relies on RefreshMessages
            // sending that mode to the private fetch.
            ApiResponse<GenericResponseStatus, MessagesResponseData> response =
                await NetworkController.GetPublicMessages(Queue.LastMessageTime, GymOwner.Owner.ProfileId);
            if (response.IsOk)
            {
                Queue.ProcessMessages(response.Result.messages);
                Debug.Log("Got all messages from server");
            }
        }
    }
}
