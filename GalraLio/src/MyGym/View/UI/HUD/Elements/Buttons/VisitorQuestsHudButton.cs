/*
 * Opens the visitor quests window and shows a current/max counter, redrawn each time the injected
 * quests signal fires.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Quests.Facade;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	public class VisitorQuestsHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected Text count;

		[Inject]
		public LogicQuests LogicQuests { get; set; }

		[Inject]
		public VisitorQuestsUpdated QuestsUpdated { get; set; }

		public override WindowTypes Type
		{
			get { return WindowTypes.VisitorQuests; }
		}

		protected override void Start()
		{
			base.Start();

			QuestsUpdated.AddListener(UpdateView);
		}

		/// <summary>
		/// The text stays as authored until the first signal after Start.
		/// </summary>
		private void UpdateView(int current, int max)
		{
			// For example, current 3 and max 5 display as "3/5".
			count.text = string.Format("{0}/{1}", current, max);
		}
	}
}
