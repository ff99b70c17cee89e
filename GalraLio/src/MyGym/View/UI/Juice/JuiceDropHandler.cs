using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.Juice
{
    /// <summary>
    /// Drop target for dragged juice: a drop calls OnDropCallback while isOn is set.
    /// objectToDrag is the drag copy that the matching drag handler moves.
    /// </summary>
    public class JuiceDropHandler : MonoBehaviour, IDropHandler
    {
        public Action OnDropCallback;
        [HideInInspector] public bool isOn = true;
        [HideInInspector] public GameObject objectToDrag;

        public void OnDrop(PointerEventData eventData)
        {
            if (isOn && OnDropCallback != null)
            {
                OnDropCallback();
            }
        }
    }
}
