/*
 * Runs a per-view chain's handlers in list order until one returns false; a subclass must fill
 * Handlers before the first Process call.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.CoreInteraction
{
    public abstract class InteractionChainFor<TView> : IInteractionChain
    {
        protected List<IInteractionHandler> Handlers;

        public void Process<T>(IInteractionEvent<T> interactionEvent)
        {
            foreach (var handler in Handlers)
            {
                bool toContinue = false;
                if (handler is IInteractionHandler<T> handlerForT)
                    toContinue = handlerForT.Process(interactionEvent);
                else
                    toContinue = handler.Process();

                if (!toContinue) break;
            }
        }

        public void AddToTop(IInteractionHandler handler)
        {
            // Inserted at index 0, so it runs before every handler already in the list.
            Handlers.Insert(0, handler);
        }
    }
}
