/*
 * Storage window built on a tab-controlled list. Awake sets the default items root and two tab
 * aliases, then finds the capacity slider and ratio text, which the two write-only properties
 * update.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class StorageView : UITabControlledList<StorageViewItem>
    {
        public string capacityRatioStr { set { txtRatio.text = value; } }
        /// <summary>
        /// Writes straight into the slider value, so the value should fall within the slider's
        /// range.
        /// </summary>
        public float capacityRatio { set { sliderCapacity.value = value; } }

        private Slider sliderCapacity;
        private Text txtRatio;
        protected void Awake()
        {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
            tabsGenericAliases = new string[] {"storageTab_Main", "storageTab_Sports"};
            var container = transform.Find("Slider");
            sliderCapacity = container.Find("SliderCapacity").GetComponent<Slider>();
            txtRatio = container.Find("TxtRatio").GetComponent<Text>();
        }
        public override WindowType Type { get { return new WindowTypes.Storage(); } }
    }
}
