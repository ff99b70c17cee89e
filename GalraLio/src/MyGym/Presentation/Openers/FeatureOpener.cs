/*
 * A base for scene objects that open a feature on click. When the game-started signal arrives, and
 * the game is in main mode or the editor flag allows demo mode, it replaces every trigger on the
 * required EventTrigger with a single pointer-click entry that calls the subclass's OnClick.
 * TryClick applies the same mode check and passes null event data, so subclass OnClick overrides
 * must accept null.
 */
using GalraLio.MyGym.Core.Strange.Commands.Game;
using GalraLio.MyGym.Core.Strange.Signals;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Presentation.Openers
{
	[RequireComponent(typeof(EventTrigger))]
	public abstract class FeatureOpener : View
	{
		[Inject] public Game Game { get; set; }
		[Inject] public GameStarted GameStarted { get; set; }
		[SerializeField][EditorAssigned]protected bool activeInDemoMode;


		protected override void Start()
		{
			base.Start();
			GameStarted.AddListener(OnGameStarted);
		}

		void OnGameStarted(bool arg)
		{
			if (Game.IsInMainMode || activeInDemoMode) {
				PrepareClickHandler();
			}
		}

		protected virtual void PrepareClickHandler()
		{
			var trigger = GetComponent<EventTrigger>();
			var eventActionClick = new EventTrigger.TriggerEvent();
			// Clearing first means that a repeated game-started signal still leaves exactly one
			// click entry.
			trigger.triggers.Clear();
			eventActionClick.AddListener(OnClick);
			trigger.triggers.Add(new EventTrigger.Entry { 
				eventID = EventTriggerType.PointerClick, 
				callback = eventActionClick 
			});
		}

		protected abstract void OnClick(BaseEventData arg);

		public void TryClick()
		{
			if (Game.IsInMainMode || activeInDemoMode) {
				OnClick(null);
			}
		}
	}
}
