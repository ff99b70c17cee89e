/*
 * Switches the HUD between its visitor and trainer child panels through the generic view, hiding
 * an optional overlapping object while a panel is shown and showing it again when the character is
 * deselected.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
	public class HUDPersonPanel : UIGenericMonoBehaviour {

		public HUDVisitorPanel visitor { get; private set; }

		public HUDTrainerPanel trainer { get; private set; }


		public bool SomePanelActiveAndEnabled
		{
			get
			{
				return visitor.isActiveAndEnabled || trainer.isActiveAndEnabled;
			}
		}

		public GameObject overlappingObjToHide;

		void Awake()
		{
			// The search includes inactive children, so both panels are found even when disabled;
			// they are then switched on.
			visitor = GetComponentInChildren<HUDVisitorPanel>(true);
			trainer = GetComponentInChildren<HUDTrainerPanel>(true);
			visitor.gameObject.SetActive(true);
			trainer.gameObject.SetActive(true);
		}

		public void ShowVisitor()
		{
			// Isolates the visitor sub view and hides the overlapping object; ShowTrainer does the
			// same for the trainer.
			genericView.IsolateSubView("visitor");
			overlappingObjToHide?.SetActive(false);
			
		}

		public void ShowTrainer()
		{
			genericView.IsolateSubView("trainer");
			overlappingObjToHide?.SetActive(false);
		}

		public void OnCharacterDeselected()
		{
			visitor.OnCharacterDeselected();
			trainer.OnCharacterDeselected();
			overlappingObjToHide?.SetActive(true);
			
		}

	}
}
