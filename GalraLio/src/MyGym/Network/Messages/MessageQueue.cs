using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
    public class MessageQueue
    {
        [Inject]
        public strange.extensions.injector.api.IInjectionBinder Binder { get; set; }

        private List<Message> messages = new List<Message>();

        public bool IsMine => Core.PersistentCore.gameMode == Core.GameMode.MainGame;
        /// <summary>
        /// Latest date among held messages, or DateTime.MinValue when empty so the first fetch
        /// asks for everything since the start.
        /// </summary>
        public DateTime LastMessageTime => !Messages.Any() ? DateTime.MinValue : Messages.Max(message => message.Date);

        public List<Message> Messages => messages;

        public void ProcessMessages(IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                // The server also returns messages dated at LastMessageTime, so a message whose id
                // is already held is skipped.
                if (Messages.Any(msg => msg.Id == message.Id))
                    continue;

                // Inject before OnMessageArrived so the message's injected members are set when it
                // reacts.
                Binder.injector.Inject(message, false);
                message.OnMessageArrived();
                // Outdated messages are dropped only in the main game; in other modes they are
                // kept so a visited gym still shows them.
                if (message.IsOutdated && IsMine)
                {
                    message.Remove();
                }
                else
                {
                    Messages.Add(message);
                }
            }
        }
    }
}
