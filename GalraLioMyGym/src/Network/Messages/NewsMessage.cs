/*
 * Server news message with localized texts, a startup flag and reward currencies read through
 * CurrenciesListJsonConverter. On arrival it registers itself with the news provider and at once
 * asks the server to delete it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Providers;

namespace GalraLio.MyGym.Network.Messages
{
    public class NewsMessage : Message
    {
        [Inject] public INewsProvider NewsProvider { get; set; }
        [JsonProperty("Message")] public List<NewsLocalization> Message { get; set; } = new List<NewsLocalization>();
        [JsonProperty("ShowOnStartup")] public bool ShowOnStartup { get; set; }

        [JsonConverter(typeof(CurrenciesListJsonConverter))]
        [JsonProperty("CurrenciesReward")]
        public List<ICurrency> CurrenciesReward { get; set; } = new List<ICurrency>();

        public override void OnMessageArrived()
        {
            NewsProvider.Register(this);
            Remove();
        }
    }
}
