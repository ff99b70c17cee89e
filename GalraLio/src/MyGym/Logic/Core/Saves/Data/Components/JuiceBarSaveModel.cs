/*
 * Holds juice bar state: how many order slots are open, the pending orders, and fruit trees keyed
 * by string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.JuiceBar;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("JuiceBarData")]
    public class JuiceBarSaveModel : IComponentSave
    {
        /// <summary>
        /// A new model starts with 2 order slots; a save that carries orderSlotsAvailable overrides
        /// this.
        /// </summary>
        public const int DefaultSlotsCount = 2;

        [JsonProperty]
        public int orderSlotsAvailable = DefaultSlotsCount;

        /// <summary>
        /// 8 and 16 are starting capacities only; neither list nor dictionary is capped at them.
        /// </summary>
        [JsonProperty]
        public List<JuiceOrder> orders = new List<JuiceOrder>( 8 );

        [JsonProperty]
        public Dictionary<string, FruitTree> fruitTrees = new Dictionary<string, FruitTree>( 16 );
    }
}
