/*
 * View that, once the game starts, shows or hides itself according to the Santa appearance
 * condition and, in main mode only, creates a tappable overhead icon at the anchor that requests
 * the Santa window.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Modules.Xmas.Santa
{
    public class SantaView : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned]
        public Transform iconAnchor;

        [EditorAssigned, SerializeField]
        protected OverheadUIIcon iconPrefab;

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject]
        public SantaAppearanceCondition SantaAppearanceCondition { get; set; }

        [Inject]
        public GameStarted GameStarted { get; set; }

        [Inject]
        public GalraLio.MyGym.Logic.Core.Game Game { get; set; }

        public OverheadIconInstanceHolder iconHolder { get; private set; }

        protected override void Start()
        {
            base.Start();
            // AddOnce means the decision is made a single time, on the first game-start dispatch
            // after this view starts.
            GameStarted.AddOnce(ShowOrHideSanta);
        }

        private void ShowOrHideSanta(bool isInitialSave)
        {
            gameObject.SetActive(SantaAppearanceCondition.IsTrue);
                
            if (SantaAppearanceCondition.IsTrue == false) {
                return;
            }

            // In demo mode Santa can be visible but gets no icon.
            if (Game.IsInMainMode == false) {
                return;
            }

            // The icon stays at the anchor's position as read now, so later anchor moves are not
            // followed.
            var holder = new OverheadIconInstanceHolder<OverheadUIIcon>(iconPrefab) {
                icon = { worldPositionProvider = new FixedWorldPositionProvider(iconAnchor.position) },
            };

            holder.instance.gameObject.GetComponent<Button>().onClick.AddListener(OnTap);
            holder.instance.gameObject.SetActive(true);
            iconHolder = holder;
        }

        public void OnTap()
        {
            // Rechecked on tap because the condition depends on the current time and may have
            // turned false since the icon was created.
            if (SantaAppearanceCondition.IsTrue && Game.IsInMainMode) {
                WindowRequestSignal.Dispatch(new GalraLio.MyGym.View.UI.WindowTypes.Santa());
            }
        }
    }
}
