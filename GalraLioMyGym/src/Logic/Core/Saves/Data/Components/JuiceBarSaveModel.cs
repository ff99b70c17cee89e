/*
 * Save component "JuiceBarData". It holds the count of available order slots, the juice orders and
 * the fruit trees keyed by string.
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
        /// Initial value of orderSlotsAvailable, kept when the JSON omits that field.
        /// </summary>
        public const int DefaultSlotsCount = 2;        
        
        [JsonProperty]
        public int orderSlotsAvailable = DefaultSlotsCount;
        [JsonProperty]
        public List<JuiceOrder> orders = new List<JuiceOrder>(8);

        [JsonProperty]
        public Dictionary<string, FruitTree> fruitTrees = new Dictionary<string, FruitTree>(16);
    }
}
