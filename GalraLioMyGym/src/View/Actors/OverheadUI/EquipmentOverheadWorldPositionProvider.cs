/*
 * Places overhead UI above a piece of equipment at its transform position plus a serialized
 * offset. Unless useBottomPoint is set, that position is raised by a renderer height measured once
 * in Start. Disabling updates freezes a snapshot taken at that moment.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.OverheadUI
{
    [AddComponentMenu("Kingdom/View/Actors/Overhead UI/Equipment Overhead World Position Provider")]
    [DisallowMultipleComponent]
    public class EquipmentOverheadWorldPositionProvider : MonoBehaviour, IWorldPositionProvider
    {
        [SerializeField] protected bool useBottomPoint;
        [SerializeField] protected Vector3 positionOffset = Vector3.zero;
        private Vector3 cachedPosition;
        private bool updateDisabled;
        private float cachedHeight;

        bool IWorldPositionProvider.allowUpdate
        {
            get => !updateDisabled;
            set
            {
                // Only a change from enabled to disabled recomputes and caches the position;
                // re-enabling just clears the flag.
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

        private void Start()
        {
            if (useBottomPoint == false)
            {
                // The height comes from this object's MeshRenderer, else its SkinnedMeshRenderer,
                // else the first direct child that has either; deeper descendants are not
                // searched.
                if (!GetBoundsFromMeshRenderers(gameObject, out var bounds))
                {
                    for (var i = 0; i < transform.childCount; i++)
                    {
                        if (GetBoundsFromMeshRenderers(transform.GetChild(i).gameObject, out bounds))
                        {
                            break;
                        }
                    }
                }

                // If no renderer is found, bounds stays default, so the height is zero; before
                // Start runs, cachedHeight is zero as well.
                cachedHeight = bounds.size.y;
            }
        }

        Vector3 IWorldPositionProvider.GetWorldPosition() => updateDisabled ? cachedPosition : CalculatePosition();

        private Vector3 CalculatePosition()
        {
            var position = transform.position + positionOffset;
            // Example: transform at y 2, offset y 0.5 and a renderer height of 1.2 give y 3.7,
            // because the full bounds height is added to the pivot rather than to the bottom of
            // the bounds.
            if (!useBottomPoint) position.y += cachedHeight;

            return position;
        }

        private bool GetBoundsFromMeshRenderers(GameObject owner, out Bounds bounds)
        {
            var meshRenderer = owner.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                bounds = meshRenderer.bounds;
                return true;
            }

            var skinnedMeshRenderer = owner.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                bounds = skinnedMeshRenderer.bounds;
                return true;
            }

            bounds = default;
            return false;
        }
    }
}
