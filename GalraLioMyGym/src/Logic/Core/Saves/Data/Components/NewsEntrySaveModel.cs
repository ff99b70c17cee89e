/*
 * Saved form of one in-game news entry. It holds an id, localized messages, a date, acquired and
 * startup flags, a FullSerialization flag and an optional currency reward.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    public class NewsEntrySaveModel
    {
        public string Id { get; set; }

        /// <summary>
        /// When Message is null, the key is left out of the JSON instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<NewsLocalization> Message { get; set; }

        public DateTime Date { get; set; }
        public bool IsAcquired { get; set; }

        public bool FullSerialization { get; set; }

        public bool ShowOnstartup { get; set; }

        /// <summary>
        /// The list holds ICurrency interface values. CurrenciesListJsonConverter reads and writes
        /// them, and a null list is omitted.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(CurrenciesListJsonConverter))]
        public List<ICurrency> CurrenciesReward { get; set; }
    }
}
