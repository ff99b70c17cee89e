/*
 * Trainer row list rooted at its own transform, hiding the "item" template.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Trainers
{
	public class TrainersViewList : UIViewList<TrainersViewItem>
	{
		void Awake()
		{
			this.itemsRoot = this.gameObject.transform;

			this.genericView.SetActive("item", false);
		}
	}
}
