/*
 * Keeps a message queue filled from the server. Init creates the queue, injects it, fetches once,
 * then refreshes on every RefreshMessages signal and schedules that signal every 40 seconds. Each
 * refresh passes the queue's LastMessageTime to the server and hands the returned messages to the
 * queue. In main mode it calls GetAllMessages; otherwise it requests the public messages of the
 * gym owner's profile.
 */
using System;
using Debug = GalraLio.Debug;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Rooms;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Network.Messages
{
    public class Messaging
    {
        [Inject]
        public IServerApi ServerApi { get; set; }
        
        [Inject]
        public IInjectionBinder Binder { get; set; }
        
        [Inject]
        public GymOwner GymOwner { get; set; }
        
        [Inject("Game")]
        public SignalScheduler SignalScheduler { get; set; }
        
        [Inject]
        public RefreshMessages RefreshMessagesRequest { get; set; }
        
        [Inject]
        public Logic.Core.Game Game { get; set; }
        
        public MessageQueue Queue { get; private set; }
        
        public void Init()
        {
            // The queue must exist before the first refresh, since both update paths read
            // Queue.LastMessageTime.
            Queue = new MessageQueue();
            Binder.injector.Inject(Queue);
            RefreshMessages();
            RefreshMessagesRequest.AddListener(RefreshMessages);
            SignalScheduler.SchedulePeriodicly<RefreshMessages>(TimeSpan.FromSeconds(40), true);
        }

        public void RefreshMessages()
        {
            if (Game.IsInMainMode)
            {
                UpdatePrivateMessageQueue();
            }
            else
            {
                UpdatePublicMessageQueue();
            }
        }

        private async void UpdatePrivateMessageQueue()
        {
            Debug.Log("Updating private messages");
            var result = await ServerApi.GetAllMessages(Queue.LastMessageTime);
            // A failed call or a missing result is dropped without error; the next refresh asks
            // again from the same LastMessageTime.
            if (result.IsOk && result.Result != null)
            {
                Queue.ProcessMessages(result.Result.messages);
                Debug.Log("Got private messages from server");
            }
        }
        
        private async void UpdatePublicMessageQueue()
        {
            Debug.Log("Updating all messages");
            var result = await ServerApi.GetPublicMessages(Queue.LastMessageTime, GymOwner.Owner.ProfileId);
            if (result.IsOk && result.Result != null)
            {
                Queue.ProcessMessages(result.Result.messages);
                Debug.Log("Got all messages from server");
            }
        }
    }
}
