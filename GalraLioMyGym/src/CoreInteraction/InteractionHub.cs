/*
 * Receives interaction events and hands each one first to the chain registered for its view type,
 * then to the prioritized handlers. Additions and removals are queued in addedHandlers and
 * removedHandlers and applied only at the start of the next event. Handlers can therefore add or
 * remove handlers during processing without changing the list being iterated.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.CoreInteraction
{
    public class InteractionHub : IInteractionHubReceiver
    {
        private List<IInteractionChain> interactionChains = new List<IInteractionChain>();
        private List<IHandler> handlers = new List<IHandler>();

        private List<IHandler> addedHandlers = new List<IHandler>();
        private List<IHandler> removedHandlers = new List<IHandler>();

        public ISelector Selector { get; set; }

        public void ReceiveEvent<TView>(IInteractionEvent<TView> e)
        {
            ProcessWithChains(e);
            ProcessWithHandlers(e);
        }

        public void ReceiveEvent(IInteractionEvent e)
        {
            ProcessWithHandlers(e);
        }

        private void ProcessWithHandlers(IInteractionEvent e)
        {
            // A handler created while an event is being processed first runs on the following
            // event.
            handlers = handlers.Except(removedHandlers).Concat(addedHandlers).ToList();
            addedHandlers = new List<IHandler>();
            removedHandlers = new List<IHandler>();

            // Higher Priority runs first, and OrderByDescending keeps list order for equal
            // priorities; the first handler that returns false stops the rest. Example: priorities
            // 20 and 10 run in the order 20, then 10.
            foreach (var handler in handlers.OrderByDescending(handler => handler.Priority))
            {
                bool processed = handler.Process(e);
                if (!processed)
                {
                    break;
                }
            }
        }

        private void ProcessWithChains<TView>(IInteractionEvent<TView> e)
        {
            var chain = interactionChains.OfType<InteractionChainFor<TView>>().FirstOrDefault();
            chain?.Process(e);
        }

        public void AddInteractionChain(IInteractionChain chain)
        {
            interactionChains.Add(chain);
        }

        public Handler<TEvent> Handle<TEvent>()
        {
            var h = new Handler<TEvent>(this);
            h.Selector = Selector;
            addedHandlers.Add(h);
            return h;
        }

        public void RemoveHandler(IHandler handler)
        {
            // A handler still pending is simply dropped from the queue instead of being queued for
            // removal.
            if (addedHandlers.Contains(handler))
            {
                addedHandlers.Remove(handler);
            }
            else
            {
                removedHandlers.Add(handler);
            }
        }

        public void AddHandler(IHandler handler)
        {
            addedHandlers.Add(handler);
        }
    }
}
