/*
 * Shows or hides the Santa object once, when the game-start signal fires. In main mode it also
 * builds an overhead icon whose tap requests the Santa window. The icon is pinned to iconAnchor's
 * position at the moment it is built. OnTap checks the condition and the mode again, because
 * either may change after the icon exists.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Addons.Xmas.Tree;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Addons.Xmas.Santa
{
    public class SantaView : strange.extensions.mediation.impl.View
    {
        [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject] public SantaAppearanceCondition SantaAppearanceCondition { get; set; }

        [Inject] public GameStarted GameStarted { get; set; }

        [Inject] public Game Game { get; set; }

        [SerializeField] [EditorAssigned] public Transform iconAnchor;

        public OverheadIconInstanceHolder iconHolder { get; private set; }

        [SerializeField] [EditorAssigned] protected OverheadUIIcon iconPrefab;

        protected override void Start()
        {
            base.Start();
            // AddOnce means ShowOrHideSanta runs for the first dispatch only, and later dispatches
            // do not re-evaluate it.
            GameStarted.AddOnce(ShowOrHideSanta);
        }

        private void ShowOrHideSanta(bool isInitialSave)
        {
            // Activation is set before the main-mode check, so outside main mode Santa can be
            // active but have no icon.
            gameObject.SetActive(SantaAppearanceCondition.IsTrue);
            if (!SantaAppearanceCondition.IsTrue) return;
            if (!Game.IsInMainMode) return;
            // FixedWorldPositionProvider takes a copy of the anchor position, so moving the anchor
            // later does not move the icon.
            var iconCachedInstance = new OverheadIconInstanceHolder<OverheadUIIcon>
                (iconPrefab, null)
            {
                icon =
                {
                    worldPositionProvider =
                        new FixedWorldPositionProvider(iconAnchor.position)
                }
            };
            iconCachedInstance.instance
                .gameObject.GetComponent<Button>()
                .onClick.AddListener(OnTap);
            iconCachedInstance.instance.gameObject.SetActive(true);
            // iconHolder stays null whenever one of the early returns above is taken.
            iconHolder = iconCachedInstance;
        }

        public void OnTap()
        {
            if (SantaAppearanceCondition.IsTrue && Game.IsInMainMode)
                WindowRequestSignal.Dispatch(WindowTypes.SantaWindow);
        }
    }
}
