/*
 * Base Unity view for UI elements that open a game feature when clicked. When the game-started
 * signal fires, it wires a pointer-click entry on the required EventTrigger to the subclass's
 * OnClick, but only in main mode or when the serialized demo flag is set. TryClick applies the
 * same check and calls OnClick from code with null event data.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Presentation.Openers
{
    [RequireComponent(typeof(EventTrigger))]
    public abstract class FeatureOpener : strange.extensions.mediation.impl.View
    {
        [Inject, UsedImplicitly] public Game Game { get; set; }
        [Inject, UsedImplicitly] public GameStarted GameStarted { get; set; }

        [SerializeField, EditorAssigned]
        protected bool activeInDemoMode;

        protected override void Start()
        {
            base.Start();
            GameStarted.AddListener(OnGameStarted);
        }

        protected virtual void OnGameStarted(bool arg)
        {
            if (Game.IsInMainMode || activeInDemoMode) {
                PrepareClickHandler();
            }
        }

        protected virtual void PrepareClickHandler()
        {
            var et = GetComponent<EventTrigger>();
            var callback = new EventTrigger.TriggerEvent();
            // Clearing first means a repeated game-started signal replaces the click entry instead
            // of adding a second one that would call OnClick twice.
            et.triggers.Clear();
            callback.AddListener(OnClick);
            
            et.triggers.Add(new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick,
                callback = callback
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
