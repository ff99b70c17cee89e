/*
 * A purchase window view that writes its header, total price and button prefix into named elements
 * of its generic view, and can hide the price text and icon. IsolateHeader leaves one header
 * variant visible and returns its sub-view so the caller can fill it.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalraLio.MyGym.View;
namespace GalraLio.MyGym.View.UI
{
    public class BuyWithResourcesView : UIBaseView
    {
        public CostViewSubList costView;

        public Transform btnBuyTransform { get { return genericView.GetTransform("btnBuy", false); } }

        //Content
        public string header { set { genericView.SetText("header", value.ToString()); }}
        /// <summary>
        /// The price is written as the plain integer string.
        /// </summary>
        public int priceTotal { set { genericView.SetText("btnBuyPriceText", value.ToString()); } }
        /// <summary>
        /// False hides both the price text and its icon; true shows both.
        /// </summary>
        public bool extraPriceOn { set { SetExtraPrice(value); } }
        public string actionButtonPrefixText { set { genericView.SetText("actionButtonPrefix", value); } }
        protected void Awake()
        {
            base.Awake();
            // Fetched once after base setup, so callers can fill the cost list directly.
            costView = genericView.GetComponent<CostViewSubList>("costViewSubList");
        }

        public override WindowTypes Type { get { return WindowTypes.BuyWithResources; } }

        private void SetExtraPrice(bool value)
        {
            
            genericView.SetActive("btnBuyPriceText", value);
            genericView.SetActive("btnBuyPriceIcon", value);
        }

        /// <summary>
        /// Hides the three known header variants, then activates the given alias last, so it stays
        /// visible even if the loop just hid it; any other alias is shown with all three hidden.
        /// </summary>
        public UIGenericView IsolateHeader(string alias)
        {
            string[] headerAliases = new string[] { "expandStorage",
                                                   "expandGym",
                                                   "expandSportsmenLimit" };
            foreach(var headerAlias in headerAliases)
            {
                genericView.SetActive(headerAlias, false);
            }
            genericView.SetActive(alias, true);
            return genericView.GetSubView(alias);
        }
    }
}
