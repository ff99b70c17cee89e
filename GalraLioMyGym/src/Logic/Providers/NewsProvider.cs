/*
 * Collects news from three sources: local provider data, public news from data tables, and server
 * messages passed to Register. It merges them into one list ordered newest first and persists that
 * list. Deserialize puts saved entries that have a body back into ServerMessages and parks the
 * rest in LoadedNews. OnGameStarted then builds the local and public entries and copies saved
 * state onto them by Id, so that state is restored only if Deserialize ran first. Each entry gets
 * SaveRequested so it can ask for a save itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Storage;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Network.Messages;
using UnityEngine;
using GameStartedData = global::Logic.FacadesBase.GameStartedData;
using NewsEntry = GalraLio.MyGym.Network.Messages.NewsEntry;
using NewsMessage = GalraLio.MyGym.Network.Messages.NewsMessage;


namespace GalraLio.MyGym.Logic.Providers
{
    public class NewsProvider: LogicComponent, INewsProvider, IPersistent<NewsSaveModel>
    {
        [Inject] public LocalNewsProvider LocalNewsProvider { get; set; }
        [Inject] public DataTables DataTables { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public NewsUpdated NewsUpdated { get; set; }
        
        private List<NewsEntry> ServerMessages { get; set; } = new List<NewsEntry>();
        private List<NewsEntry> PublicNews { get; set; } = new List<NewsEntry>();
        private List<NewsEntry> LocalNews { get; set; } = new List<NewsEntry>();
        /// <summary>
        /// Saved entries without a body that are waiting to be matched by Id in Restore; matched
        /// ones are removed.
        /// </summary>
        private List<NewsEntry> LoadedNews { get; set; } = new List<NewsEntry>();

        /// <summary>
        /// Saved entries with a body are dropped on load once 100 minutes have passed since their
        /// Date. An entry dated 12:00 is kept at 13:39 and dropped at 13:41.
        /// </summary>
        private readonly TimeSpan storeTime = TimeSpan.FromMinutes(100);

        /// <summary>
        /// Rebuilds and sorts the merged list on every read.
        /// </summary>
        public bool HasUnreadMessages => GetNews().Any(entry => !entry.IsAcquired);

        public override void OnGameStarted(GameStartedData startedData)
        {
            LocalNews = LocalNewsProvider.Data.News.Select(data => new NewsEntry(data, SaveRequested)).ToList();
            Restore(LocalNews);
            PublicNews = DataTables.PublicNews.Select(data => new NewsEntry(data, SaveRequested)).ToList();
            // Not awaited, so Restore runs at once and pictures are assigned later as downloads
            // finish.
            RestoreImageFromStorage(PublicNews);
            Restore(PublicNews);
        }
        
        private async void RestoreImageFromStorage(List<NewsEntry> publicNewsConfig)
        {
            var storage = FirebaseStorage.DefaultInstance;
            foreach (var entry in publicNewsConfig)
            {
                // Stays all zero bytes when the download fails, which the check after the download
                // relies on.
                var result = new Byte[65535];

                // Storage reference to a PNG named after the entry Id.
                var reference = storage.GetReferenceFromUrl(string.Format("gs://YOUR_FIREBASE_STORAGE_BUCKET/{0}.png", entry.Id));
                // Downloads at most 65535 bytes. Failures and cancellations are only logged, which
                // leaves the buffer unchanged.
                await reference.GetBytesAsync(65535).ContinueWith((task) =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        Debug.Log(task.Exception?.ToString());
                    }
                    else
                    {
                        result = task.Result;
                    }
                });
                        
                if (result.Any(b => b != 0))
                {
                    // LoadImage resizes the 1×1 texture to the decoded image. The sprite covers
                    // the whole texture with its pivot at the centre.
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(result);
                    var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
                    entry.Picture = sprite;
                }
            }
        }

        private void Restore(List<NewsEntry> news)
        {
            foreach (var entry in news)
            {
                // Each saved entry is removed after use, so it restores at most one entry. Saved
                // entries with no match stay in LoadedNews.
                var newsEntry = LoadedNews.FirstOrDefault(loaded => loaded.Id == entry.Id);
                if (newsEntry == null)
                    continue;
                        
                entry.RestoreWith(newsEntry);
                LoadedNews.Remove(newsEntry);
            }
        }

        /// <summary>
        /// Union drops duplicates under NewsEntry's default equality before sorting newest first by
        /// Date.
        /// </summary>
        public List<NewsEntry> GetNews() => LocalNews.Union(ServerMessages).Union(PublicNews).OrderByDescending(o => o.Date).ToList();
        
        public void Register(NewsMessage personalMessage)
        {
            var news = new NewsEntry(personalMessage, SaveRequested);
            // A message whose Id is already known is ignored, with no save and no signal.
            if(ServerMessages.Any(newsEntry => newsEntry.Id == news.Id))
                return;

            ServerMessages.Add(news);
            
            // The save is scheduled before listeners are told, so the new message is persisted in
            // the same frame.
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            NewsUpdated.Dispatch();
        }

        #region Persistence

        /// <summary>
        /// Loads at low priority; the lifecycle hooks below do nothing.
        /// </summary>
        public Priority LoadPriority => Priority.Low;
        void IPersistent.OnPreLoad() {}
        void IPersistent.OnLoaded(bool success) {}
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC) {}
        void IPersistent.OnLoadSkipped() {}
        void IPersistent.InitDefaultData() {}

        /// <summary>
        /// Saves the whole merged list, so local and public entries are written too.
        /// </summary>
        public NewsSaveModel Serialize() => new NewsSaveModel
        {
            News = GetNews().Select(entry => entry.Serialize()).ToList()
        };

        public bool Deserialize(NewsSaveModel save)
        {
            // Lazy query, evaluated once by the loop below.
            var news = save.News.Select(model => new NewsEntry(model, SaveRequested));
            foreach (var newsEntry in news)
            {
                if (newsEntry.HasBody)
                {
                    if (newsEntry.Date + storeTime > DateTime.UtcNow)
                    {
                        ServerMessages.Add(newsEntry);
                        Debug.Log($"adding to server news: {newsEntry.Id}");
                    }
                }
                else
                {
                    LoadedNews.Add(newsEntry);
                    Debug.Log($"adding to loaded news: {newsEntry.Id}");
                }
            }

            // Deserialize always reports success.
            const bool success = true;
            return success;
        }

        #endregion
    }
}
