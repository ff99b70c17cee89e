/*
 * Opens the daily quests window from the HUD and shows a quest count badge fed by the
 * DailyQuestsCountUpdated signal, which it listens to from Start to OnDestroy. It can be enabled
 * only outside edit mode and once daily quests are available by level.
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

	public class DailyQuestsHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected Text questsCount;

		#region Injections

		[Inject]
		public LogicQuests LogicQuests { get; set; }

		[Inject]
		public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }

		#endregion Injections

		#region Overrides

		public override WindowType Type
		{
			get { return new DailyQuests(); }
		}

		protected override bool CanBeEnabled
		{
			get { return !Gui.windows.states.inEditMode && LogicQuests.DailyQuests.IsAvailableByLevel(); }
		}

		protected override void Start()
		{
			base.Start();
			DailyQuestsCountUpdated.AddListener(OnDailyQuestsUpdated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DailyQuestsCountUpdated.RemoveListener(OnDailyQuestsUpdated);
		}

		#endregion Overrides

		#region Methods

		private void OnDailyQuestsUpdated(int count)
		{
			// Counts above three collapse to "3+", so 2 shows "2" and 5 shows "3+"; a count of
			// zero or less hides the badge's parent object.
			this.questsCount.text = count <= 3 ? count.ToString() : "3+";
			this.questsCount.transform.parent.gameObject.SetActive(count > 0);
		}

		#endregion Methods
	}
}
