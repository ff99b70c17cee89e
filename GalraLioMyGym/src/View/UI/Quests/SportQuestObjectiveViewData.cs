/*
 * Plain data for one objective row: sprite and count text.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
	public class SportQuestObjectiveViewData
	{
		public Sprite icon;
		public string countText;
	}
}
