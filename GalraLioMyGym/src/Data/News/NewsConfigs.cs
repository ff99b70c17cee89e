using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Network.Messages;
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Data.News
{
    /// <summary>A news item shipped with the game: its texts, picture and a coins/bucks gift.</summary>
    [Serializable]
    public class LocalNewsConfig
    {
        public string Id;
        public List<NewsLocalization> Message;
        /// <summary>Name of the picture under Resources (News/...).</summary>
        public string PictureName;
        public bool ShowOnStartup;
        public int CoinsReward;
        public int BucksReward;

        [JsonIgnore]
        public Sprite Picture => string.IsNullOrEmpty(PictureName) ? null : Resources.Load<Sprite>(LocalNewsProvider.Folder + PictureName);
    }

    /// <summary>All news shipped with the game.</summary>
    [Serializable]
    public class LocalNewsData
    {
        public List<LocalNewsConfig> News = new List<LocalNewsConfig>();
    }

    /// <summary>A news item published through the remote configs, with its currency gifts.</summary>
    [Serializable]
    public class PublicNewsConfig
    {
        public string Id;
        public List<NewsLocalization> Message;
        public List<ICurrency> CurrenciesReward = new List<ICurrency>();
        public bool ShowOnStartup;
    }

    /// <summary>
    /// Reads the news shipped with the game from the text asset News/LocalNews (JSON of
    /// LocalNewsData) the first time they are asked for; no asset means no local news.
    /// </summary>
    [Implements]
    public class LocalNewsProvider
    {
        public const string Folder = "News/";
        public const string ResourceName = Folder + "LocalNews";

        private LocalNewsData data;

        public LocalNewsData Data
        {
            get
            {
                if (data == null)
                {
                    var asset = Resources.Load<TextAsset>(ResourceName);
                    data = asset != null && !string.IsNullOrEmpty(asset.text)
                        ? JsonConvert.DeserializeObject<LocalNewsData>(asset.text) ?? new LocalNewsData()
                        : new LocalNewsData();
                }
                return data;
            }
        }
    }
}
