using System;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// One entry of a list view. The list gives it its index and a click callback; a click on the
    /// entry (on the button named by buyButtonAlias when one is set, otherwise on the entry's own
    /// Button) reports the entry to the list.
    /// </summary>
    public class UIBaseViewListItem : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Index the owner gave this entry (its place in the list, or an id such as a visitor id).
        /// </summary>
        public int idx;

        public Action<UIBaseViewListItem> OnClickCallback;

        /// <summary>
        /// Generic view alias of the button that selects this entry; set it before Awake runs.
        /// </summary>
        protected string buyButtonAlias;

        private bool _selected;

        /// <summary>
        /// Subclasses show the selection; the base only remembers it.
        /// </summary>
        public virtual bool selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        protected virtual void Awake()
        {
            Button button = null;
            if (!string.IsNullOrEmpty(buyButtonAlias) && genericView != null)
            {
                button = genericView.GetComponent<Button>(buyButtonAlias);
            }

            if (button == null)
            {
                button = GetComponent<Button>();
            }

            if (button != null)
            {
                button.onClick.AddListener(OnClick);
            }
        }

        private void OnClick()
        {
            OnClickCallback?.Invoke(this);
        }
    }
}
