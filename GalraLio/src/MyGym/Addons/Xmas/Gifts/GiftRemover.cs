/*
 * Once started, listens on the injected GiftRemoved signal and destroys the first transform in
 * this object or its children whose position equals the removed box's position, using Unity's
 * Vector3 equality, which tolerates tiny differences. If nothing matches, nothing is destroyed.
 */
using System.Linq;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Addons.Xmas.Logic;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.Gifts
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
            var nearTransform = GetComponentsInChildren<Transform>().FirstOrDefault(child =>
                child.position == box.Position);
            var nearObject = nearTransform != null ? nearTransform.gameObject : null;
            if (nearObject != null)
            {
                Destroy(nearObject);
            }
        }
    }
}
