/*
 * The Xmas save component, stored as JSON under the name "Xmas". Its static constructor registers
 * the type with SaveInjector the first time the class is used. Lists start empty, so a fresh model
 * works without loading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    [SaveComponent("Xmas")]
    public class XmasSaveModel : IComponentSave
    {
        static XmasSaveModel()
        {
            SaveInjector.Register<XmasSaveModel>();
        }

        [JsonProperty("gifts_collected")]
        public List<GiftBox> Gifts { get; set; } = new List<GiftBox>();

        [JsonProperty("gifts_not_collected")]
        public List<Gift> AvailableGifts { get; set; } = new List<Gift>();

        [JsonProperty("opened")]
        public int GiftsOpened { get; set; }
        
        [JsonProperty("last_gift")]
        public DateTime LastFreeGiftTime { get; set; }
    }
}
