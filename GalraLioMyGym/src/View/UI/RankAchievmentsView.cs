/*
 * A rank-achievements view that prepares its "items" sub-view on Awake by clearing its children
 * and caching the RankAchievmentsViewList found there. On Start it moves the first ScrollRect
 * found on itself or its children to normalizedPosition (1, 1), the top-right end. The
 * completedRatio and rankName setters write straight into the generic view's "completed" and
 * "rankName" text slots.
 */
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI
{
    public class RankAchievmentsView : UIBaseView
    {
        public GameObject hq;

        public UIGenericView itemsView { get; private set; }
        public RankAchievmentsViewList list { get; private set; }
		/// <summary>
		/// The text shown is the localized "AchievementsCompleted" string, a space, then the given
		/// value.
		/// </summary>
		public string completedRatio { set { this.genericView.SetText("completed", Loc.Get("AchievementsCompleted") + " " + value); } }
        public string rankName { set { this.genericView.SetText("rankName", value); } }
        
        protected void Awake()
        {
            base.Awake();
        itemsView = this.genericView.GetSubView("items");
            // Children are removed before the list component is looked up, so the list starts from
            // an empty container.
            this.itemsView.DestroyChildren();
            list = this.genericView.GetComponent<RankAchievmentsViewList>("items");
        }

        protected void Start()
        {
            base.Start();
        GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.one;
        }
        
        public override WindowType Type { get { return new RankAchievements(); } }

        public void UglyHackFixLayout()
        {
            // The as-cast needs itemsView to sit on a RectTransform; only the x of
            // anchoredPosition is reset to 0, and y is kept.
            var rectTransform = itemsView.transform as RectTransform;
            rectTransform.anchoredPosition = new Vector2(0, rectTransform.anchoredPosition.y);
        }
    }
}
