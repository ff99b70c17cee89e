/*
 * Opens the trainers window from the HUD, creating a new Trainers window type on each read of
 * Type. The button can be enabled only while the trainers feature reports that it can be used.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Logic.Trainers.Facade;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;
	using GalraLio.MyGym.View.UI.WindowTypes;

	public class TrainersHudButton : HudWindowOpener
	{
		#region Injections

		[Inject]
		public LogicTrainers Trainers { get; set; }

		#endregion Injections

		public override WindowType Type
		{
			get { return new Trainers(); }
		}

		protected override bool CanBeEnabled
		{
			get { return Trainers.CanUseMyFeature.CanUse; }
		}
	}
}
