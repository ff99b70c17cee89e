/*
 * Abstract HUD button that wires its required Button component in Start. A click first calls the
 * overridable OnClick hook and then raises the Clicked event, in that order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    [RequireComponent(typeof(Button))]
    public abstract class HudButton : HudElement
    {
        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check.
        /// </summary>
        public event Action Clicked = () => { };

        protected override void Start()
        {
            base.Start();
            gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
            gameObject.GetComponent<Button>().onClick.AddListener(() => { Clicked(); });
        }

        protected virtual void OnClick()
        {
        }
    }
}
