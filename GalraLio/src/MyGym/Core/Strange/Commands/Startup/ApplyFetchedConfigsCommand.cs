/*
 * Startup command that applies remotely fetched configuration. It passes a five-second delay task
 * to the remote fetcher's WaitFor, awaits the result, fills every configurable from the provider,
 * and then releases.
 */
using System.Threading.Tasks;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using Data.RemoteConfiguration;

    public class ApplyFetchedConfigsCommand : Command
    {
        protected Task waitingTask;

        [Inject(FetcherOrigin.Remote)]
        public IConfigFetcher RemoteFetcher { get; set; }

        [Inject]
        public ConfigTypeFiller ConfigTypeFiller { get; set; }

        [Inject]
        public IConfigurableProvider ConfigurableProvider { get; set; }

        public override async void Execute()
        {
            // Retain keeps the command sequence paused after the async Execute returns at the
            // first await, until Release runs.
            Retain();

            waitingTask = RemoteFetcher.WaitFor(Task.Delay(5000));
            await waitingTask;

            foreach (var configurable in ConfigurableProvider.Configurables)
            {
                ConfigTypeFiller.Fill(configurable);
            }

            Release();
        }
    }
}
