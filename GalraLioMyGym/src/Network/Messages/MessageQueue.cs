/*
 * Holds the messages received so far. ProcessMessages skips ids it already holds, injects each new
 * message and runs its arrival hook. It then removes the message from the server when it is
 * outdated in main mode, and otherwise keeps it. An exception from one message is logged and the
 * rest still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Core;
using GalraLio.Utils;

namespace GalraLio.MyGym.Network.Messages
{
    public class MessageQueue
    {
        [Inject] public IInjectionBinder Binder { get; set; }
        [Inject] public Game Game { get; set; }
        
        public List<Message> Messages { get; } = new List<Message>();

        public bool IsMine => Game.IsInMainMode;

        /// <summary>
        /// Min gives the earliest Date, not the latest; an empty list gives DateTime.MinValue.
        /// </summary>
        public DateTime LastMessageTime => Messages.Any() ? Messages.Min(message => message.Date) : DateTime.MinValue;

        public void ProcessMessages(IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                try
                {
                    if (Messages.Any(msg => msg.Id == message.Id))
                        continue;

                    // Injection must come before OnMessageArrived, since the hooks and IsOutdated
                    // use injected managers.
                    Binder.injector.Inject(message);
                    message.OnMessageArrived();

                    // Outside main mode, outdated messages are kept instead of deleted.
                    if (message.IsOutdated && IsMine)
                    {
                        message.Remove();
                    }
                    else
                    {
                        Messages.Add(message);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }   
            }
        }
    }
}
