/*
 * Single reward slot of the daily bonus list: its setters switch it between a closed box and an
 * open item with its count, show or hide an unlock price panel, and write a bucks-only price.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI {
	public class DailyBonusViewItem : UIBaseViewListItem {
		private Image imgBox;
		private Image imgItem;
		private Text txt;
		private Text txtUnlockPrice;
		private GameObject objUnlockPrice;

		public bool      closed { set { SetClosed(value); } }
		public bool        paid { set { SetPaid(value); } }
		public Sprite    sprite { set { imgItem.sprite = value; } }
		public int        count { set { txt.text = value.ToString(); } }
		public Cost unlockPrice { set { SetUnlockPrice(value); } }
		
		void Awake() {
			base.Awake();

			imgBox   = transform.Find("ImgBox").GetComponent<Image>();
			imgItem  = transform.Find("ImgItem").GetComponent<Image>();
			txt      = transform.Find("Text").GetComponent<Text>();

			objUnlockPrice = transform.Find("UnlockPrice").gameObject;
			txtUnlockPrice = objUnlockPrice.transform.Find("Text").GetComponent<Text>();
		}

		/// <summary>
		/// Closed shows only the box; open shows the item image and count text instead.
		/// </summary>
		private void SetClosed(bool value) {
			imgBox.gameObject.SetActive(value);
			imgItem.gameObject.SetActive(!value);
			txt.gameObject.SetActive(!value);
		}

		private void SetPaid(bool value) {
			objUnlockPrice.SetActive(value);
		}

		private void SetUnlockPrice(Cost value) {
			// Only bucks prices are written; any other type logs an error and leaves the previous
			// text.
			if (value.type == Cost.CostType.BucksOnly) {
				txtUnlockPrice.text = value.value + "";
			} else {
				Debug.LogError("DailyBonusViewItem price not in bucks");
			}
		}
	}
}
