/*
 * Trainers window. Awake resolves the "items" list, Type returns the Trainers window type, and
 * OnShow keeps the scroll locker locked while the base show callbacks run.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Trainers
{
	[RequireComponent(typeof(UIGenericView))]
	public class TrainersView : UIBaseView
	{
		[EditorAssigned] [SerializeField] private GalraLio.View.UI.Utils.ScrollListLocker locker;

		public TrainersViewList list;

		protected void Awake()
		{
			base.Awake();

			list = genericView.GetComponent<TrainersViewList>("items");
		}

		public override WindowType Type
		{
			// Returns a new instance on each read.
			get { return new WindowTypes.Trainers(); }
		}

		protected override void OnShow()
		{
			locker.Locked = true;
			base.OnShow();
			// Unlocked only after base.OnShow returns, so content updates made by the show
			// callbacks happen while the lock is on.
			locker.Locked = false;
		}
	}
}
