/*
 * View that, once started, listens for the gift-removed signal and destroys the first transform
 * among itself and its children whose position equals the removed box's position.
 */
using System.Linq;
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Modules.Xmas.Gifts
{
    public class GiftRemover : strange.extensions.mediation.impl.View
    {
        [Inject]
        public GiftRemoved GiftRemoved { get; set; }

        protected override void Start()
        {
            base.Start();
            GiftRemoved.AddListener(OnGiftRemoved);
        }

        private void OnGiftRemoved(GiftBox box)
        {
            // Vector3 equality in Unity is approximate, within a tiny tolerance.
            var neededGiftBox = GetComponentsInChildren<Transform>().FirstOrDefault(child => child.position == box.Position);
            var neededGiftGameObject = neededGiftBox?.gameObject;
            // If no transform matches, nothing is destroyed.
            if (neededGiftGameObject != null) {
                Destroy(neededGiftGameObject);
            }
        }
    }
}
