/*
 * Supplies overhead UI with a world position that follows an actor plus an optional fixed shift.
 * The position is either the actor's own position or, when chaining, the result of the actor's
 * default position provider. Each GetWorldPosition call recomputes and caches it, so turning
 * updates off freezes the last value returned.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.OverheadUI
{
    public class ActorPositionWorldPositionProvider<IDType> : IWorldPositionProvider
    {
        private Vector3 cachedPosition;
        private Vector3 shift;

        private bool updateDisabled;
        private bool alwaysEnabled;
        private bool chainActorsProvider;

        private readonly IActor<IDType> trackedActor;

        bool IWorldPositionProvider.allowUpdate
        {
            get => !updateDisabled;
            set => updateDisabled = !value;
        }

        bool IWorldPositionProvider.enabled
        {
            // Visible only when alwaysEnabled is set or when the tracked actor exists and is in
            // Full display mode; assignments are ignored.
            get => alwaysEnabled || 
                   trackedActor != null && 
                   trackedActor.displayMode == DisplayMode.Full;
            set { }
        }

        public ActorPositionWorldPositionProvider(IActor<IDType> actor, 
            bool chainActorsProvider = false, 
            bool alwaysEnabled = false)
        {
            updateDisabled = false;
            trackedActor = actor;

            this.chainActorsProvider = chainActorsProvider;
            this.alwaysEnabled = alwaysEnabled;

            // Computed up front so a provider whose updates are turned off before its first call
            // still has a position.
            cachedPosition = CalculatePosition();
        }

        public ActorPositionWorldPositionProvider(IActor<IDType> actor, 
            Vector3 shift, 
            bool chainActorsProvider = false, 
            bool alwaysEnabled = false)
        {
            updateDisabled = false;

            this.shift = shift;
            trackedActor = actor;

            this.chainActorsProvider = chainActorsProvider;
            this.alwaysEnabled = alwaysEnabled;

            cachedPosition = CalculatePosition();
        }

        Vector3 IWorldPositionProvider.GetWorldPosition()
        {
            if (!updateDisabled)
            {
                cachedPosition = CalculatePosition();
            }

            return cachedPosition;
        }

        private Vector3 CalculatePosition()
        {
            // Chaining falls back to the raw actor position when the actor has no default
            // provider.
            if (chainActorsProvider)
            {
                var actorValueOverheadProvider = trackedActor.defaultWorldPositionProvider;
                if (actorValueOverheadProvider != null)
                {
                    return actorValueOverheadProvider.GetWorldPosition() + shift;
                }
            }

            return trackedActor.position + shift;
        }
    }
}
