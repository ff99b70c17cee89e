/*
 * Plain data for one reward row: sprite and count text.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
	public class SportQuestRewardViewData
	{
		public Sprite icon;
		public string countTxt;
	}
}
