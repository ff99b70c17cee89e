/*
 * HQ window view whose members fetch or toggle named objects in the required UIGenericView; the
 * trainers button is the object named btnStaff.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	[RequireComponent(typeof(UIGenericView))]
	public class HQView : UIBaseView
	{
		public override WindowType Type { get { return new WindowTypes.HQ(); } }

		public GameObject trainersButton
		{
			get { return genericView.GetGameObject("btnStaff"); }
		}

		public bool trainersNew { set { genericView.SetActive("tarinersNew", value); } }
	}
}
