/*
 * A list item with no members of its own; all its behaviour comes from UIBaseHintableListItem.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	public class CostViewSubListItem : UIBaseHintableListItem
	{

	}
}
