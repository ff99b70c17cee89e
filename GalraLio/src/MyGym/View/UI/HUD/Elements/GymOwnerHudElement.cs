/*
 * Fills the gym-owner view model with the injected owner each time the element is shown, and does
 * nothing when it is hidden.
 */
using GalraLio.MyGym.Logic.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
    {
        public class GymOwnerHudElement : HudElement
        {
            [Inject]
            public GymOwner GymOwner { get; set; }

            protected override void OnElementShown(bool value)
            {
                if (value)
                    GetComponent<GymOwnerViewModel>().Setup(GymOwner.Owner);
            }
        }

}
