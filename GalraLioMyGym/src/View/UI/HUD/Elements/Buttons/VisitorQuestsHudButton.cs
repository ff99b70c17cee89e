/*
 * Opens the visitor quests window from the HUD. From Start on, it writes each VisitorQuestsUpdated
 * dispatch into its count label.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.Logic.Quests.Facade;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;
	using UnityEngine.UI;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class VisitorQuestsHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected Text count;

		#region Injections

		[Inject]
		public LogicQuests LogicQuests { get; set; }

		[Inject]
		public VisitorQuestsUpdated QuestsUpdated { get; set; }

		#endregion Injections

		#region Overrides

		public override WindowType Type
		{
			get { return new VisitorQuests(); }
		}

		protected override void Start()
		{
			base.Start();
			QuestsUpdated.AddListener(UpdateView);
		}

		#endregion Overrides

		/// <summary>
		/// The label keeps its prefab text until the first dispatch after Start.
		/// </summary>
		private void UpdateView(int current, int max)
		{
			// Shown as current over max, so current 2 and max 5 give "2/5".
			this.count.text = string.Format("{0}/{1}", current, max);
		}
	}
}
