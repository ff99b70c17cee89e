/*
 * Drives the news window by turning news entries into NewsViewModel items, tracking which one is
 * shown, and exposing loading and error flags for binding. News arrives either through UpdateNews,
 * called by the window with preloaded options, or through Load on Start, which asks the injected
 * provider. The _needUpdate flag links these paths. UpdateNews clears it, and OnDisable sets it
 * again, so the next Start reloads only if nothing was pushed in the meantime. Selection is
 * one-based: the toggle group is reset to 1 and LoadNewsContent maps ToggleGroupIndex back to a
 * zero-based list position.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    [Binding]
    public class NewsWindowViewModel : WindowViewModel
    {
        [Binding]
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                    return;

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        [Binding]
        public float ScrollPosition
        {
            get => scrollPosition;
            set
            {
                if (scrollPosition == value)
                    return;

                scrollPosition = value;
                OnPropertyChanged(nameof(ScrollPosition));
            }
        }

        [Inject]
        public INewsProvider NewsProvider { get; set; }
        [Inject]
        public NewsUpdated NewsUpdated { get; set; }
        [Inject]
        public IRewarder Rewarder { get; set; }
        [Inject]
        public UserGainedSomething UserGainedSomething { get; set; }
        

        [Binding]
        public ObservableList<NewsViewModel> AllNews
        {
            get => allNews;
            set
            {
                if (Equals(allNews, value))
                    return;
                
                allNews = value;
                OnPropertyChanged(nameof(AllNews));
            }
        }

        [Binding]
        public bool NewsChosen
        {
            get => newsChosen;
            set
            {
                if (newsChosen == value)
                    return;
                
                newsChosen = value;
                OnPropertyChanged(nameof(NewsChosen));
            }
        }
        
        [Binding]
        public NewsViewModel CurrentNews
        {
            get => currentNews;
            set
            {
                if (Equals(currentNews, value))
                    return;
                
                currentNews = value;
                OnPropertyChanged(nameof(CurrentNews));
            }
        }

        [SerializeField]
        private Sprite defaultIcon;
        
        /// <summary>
        /// Loading ends here whether or not data arrived. A null list sets ErrorHappened and leaves
        /// the previous news and selection untouched.
        /// </summary>
        public void UpdateNews(List<NewsEntry> data)
        {
            IsLoading = false;
            _needUpdate = false;

            if (data == null)
            {
                ErrorHappened = true;
                return;
            }

            ErrorHappened = false;
            
            // Entries without a picture get the serialized default icon before their view models
            // are built, so every item has an image. Null entries are skipped here and in the
            // projection below.
            data.Where(x => x != null && x.Picture == null).ToList().ForEach(x => x.OverrideIcon(defaultIcon));
            // Each item's collecting callback turns a granted currency into a UserGainedSomething
            // dispatch. The dispatch uses the currency type name, the amount and a "Mailbox
            // Reward" spending tag.
            AllNews = new ObservableList<NewsViewModel>(data.Where(entry => entry != null).Select(x => NewsViewModel.FromEntry(x, Rewarder,
                reward =>
                    UserGainedSomething.Dispatch(reward.CurrencyType.ToString(), reward.Amount,
                        new SpendingInfo("Mailbox Reward", "Currency"), false))));

            // The first entry is shown by default. With an empty list CurrentNews becomes null and
            // NewsChosen false.
            CurrentNews = AllNews.FirstOrDefault();
            NewsChosen = AllNews != null && AllNews.Any();
            // Resets the toggle group to its first toggle, which matches ToggleGroupIndex 1 and so
            // the CurrentNews chosen above.
            GetComponentInChildren<ToggleGroupWithEvents>()?.ReInitialize(1);
        }

        [Binding]
        public void LoadNewsContent()
        {
            // ToggleGroupIndex is one-based, so index 1 selects AllNews[0]. It must lie between 1
            // and AllNews.Count.
            CurrentNews = AllNews[ToggleGroupIndex - 1];
        }

        private async void Load()
        {
            // Prevents a second load while one is in progress. UpdateNews clears the flag again.
            if (IsLoading)
                return;

            IsLoading = true;

            List<NewsEntry> newsData = NewsProvider.GetNews();
            
            UpdateNews(newsData);
        }

        protected override void Start()
        {
            // This is skipped when UpdateNews already ran since the last disable, for example
            // through window options.
            if (_needUpdate)
            {
                Load();
            }

            base.Start();
        }

        protected override void OnDisable()
        {
            // Hiding the window drops the selection, announces that news was seen or changed, and
            // marks the data stale so the next Start fetches again.
            NewsChosen = false;
            NewsUpdated.Dispatch();
            _needUpdate = true;
            base.OnDisable();
        }

        private bool isLoading;
        private float scrollPosition;
        private bool newsChosen;
        private ObservableList<NewsViewModel> allNews = new ObservableList<NewsViewModel>();
        private bool _needUpdate = true;
        private NewsViewModel currentNews;
        private int toggleGroupIndex;
        private bool errorHappened;

        [Binding]
        public int ToggleGroupIndex
        {
            get => toggleGroupIndex;
            set
            {
                if (toggleGroupIndex == value)
                    return;
                
                toggleGroupIndex = value;
                OnPropertyChanged(nameof(ToggleGroupIndex));
            }
        }

        [Binding]
        public bool ErrorHappened
        {
            get => errorHappened;
            set
            {
                if (errorHappened == value)
                    return;
                
                errorHappened = value;
                OnPropertyChanged(nameof(ErrorHappened));
            }
        }
    }
}
