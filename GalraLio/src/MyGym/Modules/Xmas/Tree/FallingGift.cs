/*
 * On start, takes the next gift from the scene's TreeView and shows a message icon for it that is
 * positioned from this object's transform. The icon uses the daily or the friend prefab depending
 * on the gift, and Hide is then called with 4f.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Modules.Xmas.UI.PopUps;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class FallingGift : MonoBehaviour
    {
        [UsedImplicitly]
        public void Start()
        {
            
            // This needs a TreeView in the scene. If FetchGift returns null, nothing is shown.
            var tree = FindObjectOfType<TreeView>();
            var gift = tree.FetchGift();
            if (gift == null) return;
            var prefabToUse = gift.IsDailyGift ? dailyGiftPrefab : friendGiftPrefab;
            var holder = new OverheadIconInstanceHolder<GiftMessageView>(prefabToUse, null)
            {
                icon =
                {
                    worldPositionProvider =
                        new DynamicWorldPositionProvider(transform)
                }
            };
            // Init receives the gift before the icon is activated.
            holder.instance.Init(gift);
            holder.instance.gameObject.SetActive(true);
            holder.instance.Hide(4f);
        }

        [SerializeField] [EditorAssigned]
        protected GiftMessageView dailyGiftPrefab;

        [SerializeField] [EditorAssigned]
        protected GiftMessageView friendGiftPrefab;
    }
}
