/*
 * Fills one buy-option list entry. Awake finds the child icon image, label text and Price object
 * by name, then the first Text in Price or its children. The write-only properties push values
 * into those components, so they must not be set before Awake has run.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Item of options to buy
    /// </summary>
    public class BuyWithResourcesViewItem : UIBaseViewListItem {
        
        Image imgIcon;
        Text txt;
        GameObject objPrice;
        Text txtPrice;
        
	    public Sprite sprite { set { imgIcon.sprite = value; } }
        public string text { set { txt.text = value; } }
        public bool priceOn { set { objPrice.SetActive(value); } }
        /// <summary>
        /// The integer is shown as its plain decimal string, e.g. 150 becomes "150".
        /// </summary>
        public int price { set { txtPrice.text = value.ToString(); } }

	    void Awake() {
		    base.Awake();
		    imgIcon = transform.Find("ImgIcon").GetComponent<Image>();
		    txt = transform.Find("Text").GetComponent<Text>();
		    objPrice = transform.Find("Price").gameObject;
		    txtPrice = objPrice.transform.GetComponentInChildren<Text>();
	    }
    }
}
