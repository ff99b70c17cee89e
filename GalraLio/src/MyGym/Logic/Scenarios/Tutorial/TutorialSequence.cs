/*
 * Base for tutorial scenarios. Subclasses say when they are needed and may veto the start in Init.
 * Editor-set fields choose the game mode and whether the HUD and game saving are blocked; both are
 * blocked by default.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Serialization;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public abstract class TutorialSequence : Scenario
    {
        [SerializeField]
        [EditorAssigned]
        protected GameMode Mode;

        public abstract bool IsNeeded { get; }

        [SerializeField]
        [EditorAssigned]
        protected bool blockHud = true;

        [SerializeField]
        [EditorAssigned]
        protected bool blockSave = true;

        [SerializeField]
        [EditorAssigned]
        protected Priority priority = Priority.Simple;

        public bool BlockHud => blockHud;

        public bool NeedBlockGameSave => blockSave;

        public virtual bool Init()
        {
            return true;
        }

        public virtual Priority Priority => priority;

        /// <summary>
        /// This is an exact match, so a sequence is available in the single mode it was given.
        /// </summary>
        public bool IsAvailableOn(GameMode mode)
        {
            return mode == Mode;
        }
    }
}
