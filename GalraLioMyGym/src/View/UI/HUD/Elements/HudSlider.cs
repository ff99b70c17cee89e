/*
 * Base for HUD progress bars whose subclasses supply the current Total and how to split it into a
 * level, the progress within it and its ceiling. Redraw animates from the previously drawn total
 * to the new one, and UpdateSlider writes the text and the fill for each value.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using Logic.Core;
    using Logic.PlayerProfile.Facade;


    using UnityEngine;
    using UnityEngine.UI;

    using Utils.Application;

    public abstract class HudSlider : HudElement
    {
        private float oldValue = -1;
        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected Text level;
        [JetBrains.Annotations.EditorAssigned, SerializeField]
        protected Slider slider;
        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected Text representation;

        protected abstract int Total { get; }

        protected abstract int Normalized(float value);
        protected abstract int Ceil(float value);
        protected abstract int Level(float value);
        protected abstract bool IsMaximum(float value);

        protected void Redraw()
        {
            var total = Total;
            // oldValue starts at -1, so the first draw, and any draw after a total of 0, jumps
            // straight to the value; later changes tween over one second, calling UpdateSlider on
            // each step.
            if (oldValue > 0 && oldValue != total)
            {
                LeanTween.value(gameObject, UpdateSlider, oldValue, total, 1);
            }
            else
            {
                UpdateSlider(total);
            }

            oldValue = total;
        }

        private void UpdateSlider(float value)
        {
            if (IsMaximum(value))
            {
                representation.text = "MAX";
                slider.value = 1;
            }
            else
            {
                var level = Normalized(value);
                var ceil = Ceil(value);
                representation.text = $"{level}/{ceil}";
                // The fractional part of value is added to the whole progress: for value 7.5 with
                // level 2 and ceil 5, the fill is (0.5 + 2) / 5 = 0.5.
                float fillAmount = (value - (int) value + level) / ceil;
                slider.value = fillAmount;
            }

            this.level.text = $"{Level(value)}";
        }
    }
}
