/*
 * Opens the HQ window, passing Options, from either a click on the object or a click on its
 * overhead icon. Awake creates the icon and pins it above the "OverheadPos" child. Start removes
 * the icon outside main mode. PrepareClickHandler routes the icon click to the same action as the
 * direct click, and OnDestroy cleans the icon up.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using static GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.EventSystems;
using GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences;

namespace GalraLio.MyGym.Presentation.Openers {
    public class HqOpener : FeatureOpener {
        [SerializeField] private Holder _iconHolder;

        private HqWindowOptions _options;

        [Inject] public LogicTutorial LogicTutorial { get; set; }

        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public HqWindowOptions Options {
            get => _options;
            set => _options = value;
        }

        protected override void Awake() {
            base.Awake();
            _iconHolder.Instantiate(this);
            // Requires a child named "OverheadPos"; its position is captured once, so moving that
            // child later does not move the icon.
            _iconHolder.icon.worldPositionProvider = new FixedWorldPositionProvider(transform.Find("OverheadPos").position);
            _iconHolder.icon.gameObject.SetActive(true);
        }

        protected override void Start() {
            base.Start();

            // Outside main mode the icon is cleaned up early; OnDestroy still calls Cleanup again.
            if (!Game.IsInMainMode) {
                _iconHolder.Cleanup();
            }
        }

        protected override void PrepareClickHandler() {
            base.PrepareClickHandler();
            // Relies on the icon instance created in Awake, and replaces any earlier click handler
            // rather than adding one.
            _iconHolder.instance.onClick = OpenHQAction;
        }
        private void OpenHQAction() {
            // Opening is allowed when no tutorial runs, or when the trainers tutorial is the one
            // running; Options is passed as is, even if it was never set.
            if (!LogicTutorial.IsAnyTutorialRunning || LogicTutorial.IsTutorialRunning<TrainersTutorialSequence>()) {
                WindowWithOptionsRequest.Dispatch(new HQ(), Options);
            }
        }
        protected override void OnClick(BaseEventData arg) {
            OpenHQAction();
        }

        protected override void OnDestroy() {
            _iconHolder.Cleanup();
            base.OnDestroy();
        }
    }
}
