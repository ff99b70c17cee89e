/*
 * Shows the modal message MessageId spoken by the IPersonView on PersonGameObject. OnEnter returns
 * at the await, so the step finishes only after the dialog task completes.
 */
using System;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.UI
{
	public class ShowPersonModalDialogStep : TutorialStep
	{
		public FsmString MessageId;

		public FsmGameObject PersonGameObject;

		[Inject]
		public IModalDialog ModalDialog { get; set; }

		public override async void OnEnter()
		{
			base.OnEnter();
			IPersonView personView = this.PersonGameObject.Value.GetComponent<IPersonView>();
			await this.ModalDialog.AskAsGymPerson(this.MessageId.Value, personView);
			base.Finish();
		}
	}
}
