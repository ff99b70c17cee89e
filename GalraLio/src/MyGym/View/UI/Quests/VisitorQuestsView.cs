/*
 * List view for the visitor quests window. It exposes a setter for the visitor-count text, two
 * colours for use by its items, and a per-frame hook.
 */
namespace GalraLio.MyGym.View.UI.Quests {
    using Base;
    using UnityEngine;
    using UnityEngine.UI;

    public class VisitorQuestsView : UIBaseViewList<VisitorQuestsViewItem> {
        public string txtVisitorCount {
            set {
                genericView.SetText("TxtVisitorCount", value);
            }
        }
        public Color enabledColor;
        public Color emptyColor;
        [HideInInspector]public OnLiveUpdate_Delegate OnLiveUpdate_Callback;

        protected void Awake() {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
        }

        public override WindowType Type {
            get {
                return new WindowTypes.VisitorQuests();
            }
        }

        /// <summary>
        /// Runs the live-update callback once per frame after all Update calls, but only when a
        /// callback has been assigned.
        /// </summary>
        private void LateUpdate() {
            if(OnLiveUpdate_Callback != null) {
                OnLiveUpdate_Callback();
            }
        }
    }
}
