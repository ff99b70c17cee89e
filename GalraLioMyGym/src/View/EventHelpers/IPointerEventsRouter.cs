using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.EventHelpers
{
    /// <summary>
    /// Passes the pointer events an object receives on to listeners elsewhere.
    /// </summary>
    public interface IPointerEventsRouter
    {
        event Action<PointerEventData> onPointerClick;
        event Action<PointerEventData> onPointerDown;
        event Action<PointerEventData> onPointerUp;
        GameObject gameObject { get; }
    }
}
