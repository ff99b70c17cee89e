/*
 * Places overhead UI above a character, at the top of the bounds of its first collider found on
 * itself or its children. When fixedOffset is set, it instead uses a height above the pivot
 * measured once in Awake. Without a collider it uses the bare transform position.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.OverheadUI
{
    [AddComponentMenu("Kingdom/View/Actors/Overhead UI/Character Overhead World Position Provider")]
    [DisallowMultipleComponent]
    public class CharacterOverheadWorldPositionProvider : MonoBehaviour, IWorldPositionProvider
    {
        [SerializeField] protected bool fixedOffset;
        private bool updateDisabled;
        private Vector3 cachedPosition;
        private Collider cachedCollider;
        private float fixedOffsetValue;

        bool IWorldPositionProvider.allowUpdate
        {
            get => !updateDisabled;
            set
            {
                // Turning updates off snapshots the current position once; re-enabling only clears
                // the flag, and setting the same value again does nothing.
                if (updateDisabled != value)
                {
                    return;
                }

                updateDisabled = !value;

                if (value)
                {
                    return;
                }

                cachedPosition = CalculatePosition();
            }
        }

        bool IWorldPositionProvider.enabled
        {
            get => enabled;
            set => enabled = value;
        }

        Vector3 IWorldPositionProvider.GetWorldPosition() => updateDisabled ? cachedPosition : CalculatePosition();

        private void Awake()
        {
            cachedCollider = gameObject.GetComponentInChildren<Collider>();
            // Example: pivot at y 0 and collider top at 1.8 store 1.8, so at pivot y 5 the UI sits
            // at 6.8 regardless of later collider changes.
            if (fixedOffset && cachedCollider != null) fixedOffsetValue = cachedCollider.bounds.max.y - transform.position.y;
        }

        private Vector3 CalculatePosition()
        {
            var position = transform.position;
            if (cachedCollider != null)
            {
                position.y = fixedOffset ? position.y + fixedOffsetValue : cachedCollider.bounds.max.y;
            }

            return position;
        }
    }
}
