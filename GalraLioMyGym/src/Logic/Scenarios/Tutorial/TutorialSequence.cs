/*
 * Base for tutorial sequences: editor-set flags for HUD blocking, save blocking, blocking and
 * priority, plus the game mode the sequence runs in. Subclasses must supply IsNeeded and may
 * override Init to refuse a start.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Tutorial;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public abstract class TutorialSequence : Scenario
    {
        [SerializeField, EditorAssigned] protected bool blockHud = true;
        [SerializeField, EditorAssigned] protected bool blockSave = true;
        [SerializeField, EditorAssigned] protected bool isBlocking = true;
        [SerializeField, EditorAssigned] protected Priority priority = Priority.Simple;
        [SerializeField, EditorAssigned] protected TutorMode Mode;

        public bool BlockHud => blockHud;
        public bool NeedBlockGameSave => blockSave;
        public bool IsBlocking => isBlocking;
        public virtual bool Init() => true;
        public virtual Priority Priority => priority;
        public abstract bool IsNeeded { get; }

        /// <summary>
        /// Matches by enum name, not by number. TutorMode.DemoLevel matches a game mode named
        /// DemoLevel, and All matches every mode.
        /// </summary>
        public bool IsAvailableOn(Core.GameMode mode)
        {
            return Mode == TutorMode.All || mode.ToString().Equals(Mode.ToString());
        }

        protected enum TutorMode
        {
            MainGame = 1,
            DemoLevel = 2,
            All = 3,
        }
    }
}
