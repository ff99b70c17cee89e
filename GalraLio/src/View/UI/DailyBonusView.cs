/*
 * Daily bonus window: it replaces whatever sits under "Days" with five fresh day items, marks them
 * as past, today or upcoming from the current day, and shows the mandatory top reward's icon and
 * amount.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI
{
	public class DailyBonusView : UIBaseViewList<DailyBonusViewItem> {
		private Transform daysParent;
		public GameObject dayViewItemPrefab;
		private List<DayilyBonusDayViewItem> days = new List<DayilyBonusDayViewItem>();
		private Image imgTopRewardIcon;
		private Text txtTopRewardCount;
	
		public int                currentDay { set { SetCurrentDay(value); } }
		public Cost           mandatoryReward { set { SetTopReward(value); } }
		public bool                 btnCloseOn { set { genericView.SetActive("btnClose", value); } }

		void Awake() {
			itemsRoot = DefaultItemsRoot ();

			BindCloseButton ();
		
			Transform topReward = transform.Find("TopReward");
			imgTopRewardIcon    = topReward.Find("ImgIcon").GetComponent<Image>();
			txtTopRewardCount   = topReward.Find("TxtCount").GetComponent<Text>();

			daysParent = transform.Find("Days");
			// Existing children are removed so the list holds only the five items built here.
			foreach (Transform child in daysParent) Destroy(child.gameObject);
			for (int i = 0; i < 5; i++) {
				var day = NewDayItem();
				// dayIdx is 1-based, while the days list and currentDay use 0-based positions.
				day.dayIdx = i + 1;
			}
		}

		private DayilyBonusDayViewItem NewDayItem() {
			var dayObj = InstantiatePrefab<DayilyBonusDayViewItem>(dayViewItemPrefab, daysParent, "day_" + days.Count, 1f);
			days.Add(dayObj);

			return dayObj;
		}

		/// <summary>
		/// With dayIdx 2, items 0 and 1 become past, item 2 today and items 3 and 4 upcoming; a
		/// value of 5 or more marks all five as past.
		/// </summary>
		private void SetCurrentDay(int dayIdx) {
			for (int i = 0; i < 5; i++) {
				var day = days[i]; 
				if (i < dayIdx) day.type = DayilyBonusDayViewItem.DayType.PastDay;
				else if (i == dayIdx) day.type = DayilyBonusDayViewItem.DayType.ToDay;
				else day.type = DayilyBonusDayViewItem.DayType.NextDay;
			}
		}

		private void SetTopReward(Cost reward) {
			// A null reward blanks the icon and count and logs an error instead of throwing.
			if (reward != null) {
				imgTopRewardIcon.sprite = reward.sprite;
				txtTopRewardCount.text = reward.value + "";
			} else {
				imgTopRewardIcon.sprite = null;
				txtTopRewardCount.text = "";
				Debug.LogError("DailyBonusView : top reward is null");
			}
		}
	}
}
