/*
 * Supplies a world point, the transform's position plus a fixed offset, to callers of
 * IWorldPositionProvider, recomputed on each call and also running in edit mode.
 */
using UnityEngine;
using GalraLio.MyGym.View.UI.OverheadUI;

[ExecuteInEditMode]
public class TutorialPointer : MonoBehaviour, IWorldPositionProvider {
    public Vector3 pointOffset;
    public bool drawGuidelines = true;

    public Vector3 GetPoint() {
        return transform.position + pointOffset;
    }


    /// <summary>
    /// Explicit implementation routes the interface's flag to the component's own enabled property.
    /// </summary>
    bool IWorldPositionProvider.enabled {
        get {
            return enabled;
        }

        set {
            enabled = value;
        }
    }

    public bool allowUpdate { get; set; }

    public Vector3 GetWorldPosition() {
        return GetPoint();
    }
}
