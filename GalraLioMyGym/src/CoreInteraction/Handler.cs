/*
 * Builds hub handlers fluently: InteractionHub.Handle creates one, When adds guard predicates,
 * With sets the callback and WithPriority sets the order. Process reacts only to events of type
 * TEvent whose predicates all pass. Its return value tells the hub whether later handlers may run.
 * WhenSelected replaces the handler in the hub with a SelectableHandler. That handler also
 * requires a given object to be selected and passes that object to its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.CoreInteraction
{
    public class Handler<TEvent> : IHandler
    {
        private InteractionHub interactionHub;

        private Func<TEvent, bool> interactionHandler;

        public ISelector Selector { get; set; }
        
        public Handler(InteractionHub interactionHub)
        {
            this.interactionHub = interactionHub;
        }

        private List<Func<bool>> Predicates = new List<Func<bool>>();

        /// <summary>
        /// Handlers with a higher value run earlier in the hub; the default is 10.
        /// </summary>
        public int Priority { get; private set; } = 10;

        public Handler<TEvent> When(Func<bool> predicate)
        {
            Predicates.Add(predicate);
            return this;
        }

        public Handler<TEvent> With(Func<TEvent, bool> interactionHandler)
        {
            this.interactionHandler = interactionHandler;
            return this;
        }

        public Handler<TEvent> WithPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        /// <summary>
        /// Only the hub and Selector carry over into the new handler, so call this before When or
        /// WithPriority. Settings made earlier stay on the replaced handler.
        /// </summary>
        public SelectableHandler<TEvent, TSelected> WhenSelected<TSelected>(TSelected viewPerson) where TSelected : ISelectable
        {
            var h = new SelectableHandler<TEvent, TSelected>(interactionHub, this, viewPerson);
            interactionHub.RemoveHandler(this);
            interactionHub.AddHandler(h);
            return h;
        }
        
        public virtual bool Process(IInteractionEvent e)
        {
            if (e is TEvent targetEvent)
            {
                if (Predicates.All(func => func.Invoke()))
                {
                    return CallHandler(targetEvent);
                }
            }

            // An event this handler ignores, or whose predicates fail, returns true, so it never
            // stops the hub's loop.
            return true;
        }
        
        protected virtual bool CallHandler(TEvent rightEvent)
        {
            // With must have been called before a matching event arrives, otherwise this invokes a
            // null delegate.
            return interactionHandler(rightEvent);
        }
        
        public class SelectableHandler<T1, TSelected>: Handler<T1> where TSelected : ISelectable
        {
            private Func<T1, TSelected, bool> interactionHandler;
        
            public ISelector Selector { get; set; }

            private TSelected shouldBeSelected { get; set; }

            public SelectableHandler(InteractionHub hub, Handler<T1> handler, TSelected viewPerson) : base(hub)
            {
                this.interactionHub = handler.interactionHub;
                Selector = handler.Selector;
                shouldBeSelected = viewPerson;
                Predicates.Add(()=> Selector.IsSelected(shouldBeSelected));
            }
        
            public IHandler With(Func<T1, TSelected, bool> interactionHandler)
            {
                this.interactionHandler = interactionHandler;
                return this;
            }
        
            protected override bool CallHandler(T1 rightEvent)
            {
                return interactionHandler(rightEvent, shouldBeSelected);
            }
        }
    }
}
