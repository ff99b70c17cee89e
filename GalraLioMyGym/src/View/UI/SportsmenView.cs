/*
 * Shows the sportsmen list window: a base list view of sportsmen items that places its items under
 * the default items root and exposes a count text setter.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
	public class SportsmenView : UIBaseViewList<SportsmenViewItem>
	{
		public string sportsmenCount { set { genericView.SetText ("count", value); } }

		protected void Awake()
		{
			base.Awake();

			itemsRoot = DefaultItemsRoot();
		}

		public override WindowType Type { get { return new SportsmansList(); } }
	}
}
