/*
 * A news item kept on the client, built from a server NewsMessage, a save model, a local config or
 * a public config. fullSerialization is set only by the server-message constructor, or restored
 * from a save model's flag. Serialize then adds the localized body and rewards to the save model;
 * otherwise it writes only the id, date, acquired and startup flags. MarkAsAcquired sets the flag
 * and asks for a save this frame. RestoreWith copies the acquired flag and date from a saved entry
 * with the same Id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.MyGym.Network.Messages
{
    public class NewsEntry : Message
    {
        /// <summary>
        /// True when Serialize must also store Message and CurrenciesReward.
        /// </summary>
        private bool fullSerialization;
        
        public List<NewsLocalization> Message { get; private set; }
        public Sprite Picture { get; set; }
        public bool ShowOnStartup { get; private set; }
        public bool IsAcquired { get; set; }

        /// <summary>
        /// True whenever the list reference is set, even if the list is empty.
        /// </summary>
        public bool HasBody => Message != null;
        
        /// <summary>
        /// Set by every constructor; MarkAsAcquired dispatches through it.
        /// </summary>
        private SaveRequested SaveRequested { get; set; }
        
        public void OverrideIcon(Sprite sprite)
        {
            Picture = sprite;
        }
        
        public void MarkAsAcquired()
        {
            IsAcquired = true;
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }

        /// <summary>
        /// The initializer runs before each constructor body. The server, save and public-config
        /// constructors then replace it with the source's list reference. The local-config
        /// constructor appends to this fresh list instead.
        /// </summary>
        public List<ICurrency> CurrenciesReward { get; set; }= new List<ICurrency>();
        
        public NewsEntry(NewsMessage message, SaveRequested saveRequested)
        {
            SaveRequested = saveRequested;
            fullSerialization = true;
            // The arrival time is used, not the message's own Date.
            Date = DateTime.UtcNow;
            Id = message.Id;
            Message = message.Message;
            CurrenciesReward = message.CurrenciesReward;
            ShowOnStartup = message.ShowOnStartup;
        }

        public NewsEntry(NewsEntrySaveModel saveModel, SaveRequested saveRequested)
        {
            SaveRequested = saveRequested;
            Id = saveModel.Id;
            Message = saveModel.Message;
            Date = saveModel.Date;
            CurrenciesReward = saveModel.CurrenciesReward;
            IsAcquired = saveModel.IsAcquired;
            fullSerialization = saveModel.FullSerialization;
            ShowOnStartup = saveModel.ShowOnstartup;
        }

        public NewsEntry(LocalNewsConfig config, SaveRequested saveRequested)
        {
            SaveRequested = saveRequested;
            Message = config.Message;
            Picture = config.Picture;
            Id = config.Id;
            Date = DateTime.UtcNow;
            ShowOnStartup = config.ShowOnStartup;
            fullSerialization = false;

            // Zero amounts are skipped. For example, CoinsReward 50 and BucksReward 0 give a
            // single Coins(50) entry.
            if (config.CoinsReward != 0)
            {
                CurrenciesReward.Add(new Coins(config.CoinsReward));
            }
            if (config.BucksReward != 0)
            {
                CurrenciesReward.Add(new FitBucks(config.BucksReward));
            }
        }

        public NewsEntry(PublicNewsConfig config, SaveRequested saveRequested)
        {
            SaveRequested = saveRequested;
            Id = config.Id;
            Message = config.Message;
            Date = DateTime.UtcNow;
            CurrenciesReward = config.CurrenciesReward;
            fullSerialization = false;
            ShowOnStartup = config.ShowOnStartup;
        }

        public NewsEntrySaveModel Serialize()
        {
            NewsEntrySaveModel saveModel = new NewsEntrySaveModel
            {
                Id = Id,
                Date = Date,
                IsAcquired = IsAcquired,
                FullSerialization = fullSerialization,
                ShowOnstartup = ShowOnStartup
            };
            
            // Without full serialization, the saved Message and CurrenciesReward stay at the save
            // model's defaults.
            if (fullSerialization)
            {
                saveModel.Message = Message;
                saveModel.CurrenciesReward = CurrenciesReward;
            }
            Debug.Log($"serializing: {saveModel.Id}; FullSerialization:{fullSerialization}");
            return saveModel;
        }

        public void RestoreWith(NewsEntry saved)
        {
            // An entry with a different Id is ignored, leaving this one unchanged.
            if (saved.Id != Id)
                return;
            IsAcquired = saved.IsAcquired;
            Date = saved.Date;
        }
    }

    [Serializable]
    public class NewsLocalization
    {
        [JsonProperty("Language")] public string Language;
        [TextArea] [JsonProperty("Text")] public string Message;
    }
}
