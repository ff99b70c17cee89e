/*
 * A world-position provider that also runs in edit mode. It reports its transform position plus
 * pointOffset, and its interface enabled flag maps onto the component's own enabled.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

[ExecuteInEditMode]
public class TutorialPointer : MonoBehaviour, IWorldPositionProvider {
    public bool drawGuidelines = true;
    public Vector3 pointOffset;

    public Vector3 GetPoint()
    {
        return transform.position + pointOffset;
    }

    public bool allowUpdate { get; set; }

    public Vector3 GetWorldPosition()
    {
        return GetPoint();
    }

    bool IWorldPositionProvider.enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
