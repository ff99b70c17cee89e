/*
 * Base for HUD elements that show a running total three ways: as a level, as a slider filled
 * within that level, and as an "x/y" text. Each subclass supplies the total plus three mappings
 * from a total to the level, the progress within the level and the span of the level. Redraw reads
 * the total and either tweens from the value it drew last, over one second, or draws the total at
 * once. The style slider below maps the Club room's style points the same way and redraws whenever
 * style is updated.
 */
using JetBrains.Annotations;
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
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
	public abstract class HudSlider : HudElement
    {
        protected abstract int Total
        {
            get;
        }

        [SerializeField] [JetBrains.Annotations.EditorAssigned] protected Text level;
        [SerializeField] [JetBrains.Annotations.EditorAssigned] protected Slider slider;
        [JetBrains.Annotations.EditorAssigned] [SerializeField] protected Text representation;

        /// <summary>
        /// Holds the last total drawn; -1 means nothing has been drawn yet, so the first Redraw
        /// skips the tween.
        /// </summary>
        private float oldValue = -1;

        protected void Redraw()
        {
            var newValue = Total;
            // Tweens only when a previous total exists and has changed; LeanTween then calls
            // UpdateSlider with in-between float values. The stored total is set to the target at
            // once, so a second Redraw during a tween starts from the new target, not from the
            // value on screen.
            if (oldValue >= 0 && oldValue != newValue)
            {
                LeanTween.value(gameObject,
                    UpdateSlider,
                    oldValue,
                    newValue,
                    1f);
            }
            else
            {
                UpdateSlider(newValue);
            }

            oldValue = newValue;
        }

        private void UpdateSlider(float value)
        {
            var normalizedLevelExperience = Normalized(value);
            var ceilLevelExperience = Ceil(value);
            representation.text = string.Format("{0}/{1}", normalizedLevelExperience, ceilLevelExperience);
            // Adds the fractional part of the tweened value to the progress so the bar moves
            // smoothly between whole points; for example, value 150.4 with progress 50 and span
            // 200 gives (0.4 + 50) / 200 = 0.252.
            var sliderValue = (value - (int) value + normalizedLevelExperience)/ceilLevelExperience;
            slider.value = sliderValue;
            level.text = Level(value).ToString();
        }

        protected abstract int Normalized(float value);
        protected abstract int Ceil(float value);
        protected abstract int Level(float value);
    }

    public class StyleHudSlider : HudSlider
    {
        [Inject]
        public ILogicRoomManager LogicRoomManager { get; set; }

        [Inject]
        public StyleUpdated StyleUpdated { get; set; }

        // Style is counted for the Club room.
        private GalraLio.MyGym.Data.Room.RoomType roomName = GalraLio.MyGym.Data.Room.RoomType.Club;
        protected override int Total
        {
            get
            {
                return LogicRoomManager.RoomCapacity.GetTotalStylePoints(roomName);
            }
        }


        protected override int Normalized(float value)
        {
            return LogicRoomManager.RoomCapacity.GetNormalStylePoints(roomName, (int) value);
        }

        protected override int Ceil(float value)
        {
            return LogicRoomManager.RoomCapacity.GetNormalStylePointsMax(roomName, (int)value);
        }

        protected override int Level(float value)
        {
            // Unlike the other two mappings, the level lookup is not given the room.
            return LogicRoomManager.RoomCapacity.GetStyleLevel((int) value);
        }

        protected override void Start()
        {
            base.Start();

            // StyleUpdated is the only signal this class listens to.
            StyleUpdated.AddListener(OnStyleUpdated);
        }  

        private void OnStyleUpdated()
        {
            Redraw();
        }
    }
}
