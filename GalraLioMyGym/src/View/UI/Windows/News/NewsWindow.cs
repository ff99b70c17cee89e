/*
 * Opens the news window and forwards an optional, already fetched list of news entries from its
 * options to the view model.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    public class NewsWindow : Window<NewsWindowViewModel,NewsWindowOptions>
    {
        public override WindowType Type => new NewsWindowType();

        protected override NewsWindowOptions DefaultOptions => new NewsWindowOptions();

        protected override void ParseOptions(NewsWindowOptions opts)
        {
            // When no list is supplied, the view model keeps whatever it already holds and can
            // load news on its own when it starts.
            if (opts.allNews == null)
            {
                return;
            }
            
            ViewModel.UpdateNews(opts.allNews);
        }
    }

    public class NewsWindowOptions : IWindowOptions
    {
        public List<NewsEntry> allNews { get; set; }
    }
}
