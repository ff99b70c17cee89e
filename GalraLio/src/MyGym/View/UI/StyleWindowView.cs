/*
 * View for the style window. It turns its two buttons into the onGymExpandPress and
 * onBuyDecorPress events. Its setters write the style level, gym-size and decor figures into named
 * text and slider elements of the generic view.
 */
namespace GalraLio.MyGym.View.UI {
    using System;
    using GalraLio.MyGym.View.UI.Base;
    using UnityEngine;

    public class StyleWindowView : UIBaseView {
        public event Action onGymExpandPress;
        public event Action onBuyDecorPress;

        protected void Awake() {
            base.Awake();

            // The button callbacks are registered once in Awake and check for subscribers only at
            // press time, so listeners can be added later.
            genericView.SetButtonCallback("gymExpandBtn", () => {
                if (onGymExpandPress != null) {
                    onGymExpandPress();
                }
            });

            genericView.SetButtonCallback("buyDecorBtn", () => {
                if (onBuyDecorPress != null) {
                    onBuyDecorPress();
                }
            });
        }


        public override WindowType Type {
            get {
                return new WindowTypes.Style();
            }
        }

        public void SetStyleLevelData(int level, int currentStylePoints, int maxStylePoints) {
            genericView.SetText("styleLevel", level.ToString());
            // The slider shows the filled fraction, so 30 of 120 points gives 0.25. A
            // maxStylePoints of 0 yields a non-finite value.
            genericView.SetSliderValue("styleSlider", (float)currentStylePoints / maxStylePoints);
            genericView.SetText("styleValue", string.Format("{0}/{1}", currentStylePoints, maxStylePoints));
        }

        public void SetStyleExpandData(int currentGymSize, int gymSizeStylePoints) {
            genericView.SetText("currentGymSize", MyGym.Data.Loc.Get("styleWindowCurrentGymSize", currentGymSize));
            genericView.SetText("gymSizeStylePoints", gymSizeStylePoints.ToString());
        }

        public void SetDecorStylePoints(int currentDecorsCount, int decorStylePoints) {
            genericView.SetText("currentDecorsCount", MyGym.Data.Loc.Get("styleWindowCurrentDecors", currentDecorsCount));
            genericView.SetText("decorStylePoints", decorStylePoints.ToString());
        }
    }
}
