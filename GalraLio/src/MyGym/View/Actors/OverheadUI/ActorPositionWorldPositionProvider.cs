/*
 * Supplies a world position for overhead UI that follows one actor, plus a fixed offset. Each
 * GetWorldPosition call recomputes the position unless updates have been switched off through
 * allowUpdate, in which case the last computed value is returned. With chaining on, it asks the
 * actor's own default provider and falls back to the actor's raw position when that provider is
 * null. Whether it counts as enabled comes from the actor's display mode unless it is forced on.
 */
using UnityEngine;
using GalraLio.MyGym.View.UI.OverheadUI;

namespace GalraLio.MyGym.View.Actors.OverheadUI
{
    public class ActorPositionWorldPositionProvider<IDType> : IWorldPositionProvider
    {
        private Vector3 cachedPosition;
        private Vector3 shift;

        private bool updateDisabled;
        private bool alwaysEnabled;
        private bool chainActorsProvider;

        IActor<IDType> trackedActor;

        /// <summary>
        /// The shift stays Vector3.zero with this constructor. The position is computed once right
        /// here, and CalculatePosition reads trackedActor directly, so the actor must be non-null
        /// when the provider is built.
        /// </summary>
        public ActorPositionWorldPositionProvider(IActor<IDType> actor, bool chainActorsProvider = false, bool alwaysEnabled = false)
        {
            this.updateDisabled = false;
            this.trackedActor = actor;
            this.chainActorsProvider = chainActorsProvider;
            this.alwaysEnabled = alwaysEnabled;
            this.cachedPosition = this.CalculatePosition();
        }

        public ActorPositionWorldPositionProvider(IActor<IDType> actor, Vector3 shift, bool chainActorsProvider = false, bool alwaysEnabled = false)
        {
            this.updateDisabled = false;
            this.shift = shift;
            this.trackedActor = actor;
            this.chainActorsProvider = chainActorsProvider;
            this.alwaysEnabled = alwaysEnabled;
            this.cachedPosition = this.CalculatePosition();
        }

        #region IWorldPositionProvider Implementation

        /// <summary>
        /// The value is stored negated in updateDisabled. Setting it to false freezes
        /// GetWorldPosition on the last cached position.
        /// </summary>
        bool IWorldPositionProvider.allowUpdate
        {
            get
            {
                return !updateDisabled;
            }
            set
            {
                updateDisabled = !value;
            }
        }

        /// <summary>
        /// alwaysEnabled overrides everything else. Otherwise a null actor is disabled, and only
        /// DisplayMode.Full counts as enabled.
        /// </summary>
        bool IWorldPositionProvider.enabled
        {
            get
            {
                if (this.alwaysEnabled)
                {
                    return true;
                }

                if (this.trackedActor == null)
                {
                    return false;
                }

                return this.trackedActor.displayMode == DisplayMode.Full;
            }
            // Writes are ignored, because enabled is derived only from the flags and the actor.
            set
            {
                // nothing
            }
        }

        Vector3 IWorldPositionProvider.GetWorldPosition()
        {
            if (!updateDisabled)
            {
                this.cachedPosition = this.CalculatePosition();
            }

            return this.cachedPosition;
        }

        #endregion

        #region private methods

        /// <summary>
        /// When chaining, the shift is added to whatever the actor's provider returns. The raw
        /// actor position is used only if chaining is off or that provider is null.
        /// </summary>
        private Vector3 CalculatePosition()
        {
            if (this.chainActorsProvider)
            {
                var worldPositionProvider = this.trackedActor.defaultWorldPositionProvider;

                if (worldPositionProvider != null)
                {
                    return worldPositionProvider.GetWorldPosition() + this.shift;
                }
            }

            return this.trackedActor.position + this.shift;
        }

        #endregion
    }
}
