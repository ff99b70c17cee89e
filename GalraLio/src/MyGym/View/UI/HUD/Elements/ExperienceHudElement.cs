/*
 * Shows the player's experience on a HUD slider. The total experience comes from the player
 * profile, and the profile's level table turns it into the current level, the progress within that
 * level and the span of that level. The level-up and experience-changed signals both lead to the
 * base class's Redraw, and so does the element being shown; Redraw animates from the last total it
 * drew.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Actors;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    public class ExperienceHudElement : HudSlider
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public ExperienceChanged ExperienceChanged { get; set; }

        protected override void Start()
        {
            base.Start();

            // Both signals go to UpdateView overloads that ignore their arguments, because Redraw
            // rereads the total from the profile itself.
            LevelUpSignal.AddListener(UpdateView);
            ExperienceChanged.AddListener(UpdateView);
        }

        private void UpdateView(int i)
        {
            Redraw();
        }

        private void UpdateView(int newValue, int delta)
        {
            Redraw();
        }

        protected override void OnElementShown(bool value)
        {
            if (value)
            {
                Redraw();
            }
        }


        protected override int Total
        {
            get
            {
                return PlayerProfile.experience;
            }
        }


        /// <summary>
        /// Subtracts the threshold that the table returns as the previous one for the value's
        /// level; for example, value 150 with a previous threshold of 100 gives 50.
        /// </summary>
        protected override int Normalized(float value)
        {
            return (int)(value - PlayerProfile.expLevels.GetPrevExpThreshold(Level(value)));
        }

        /// <summary>
        /// Gives the span of the current level as the current threshold minus the previous one;
        /// UpdateSlider divides by this, so equal thresholds would give it a zero divisor.
        /// </summary>
        protected override int Ceil(float value)
        {
            return PlayerProfile.expLevels.GetCurrentExpThreshold((int) value) -
                   PlayerProfile.expLevels.GetPrevExpThreshold(Level(value));
        }

        protected override int Level(float value)
        {
            return PlayerProfile.expLevels.GetLevelByTable((int)value);
        }
    }
}
