/*
 * Applies remotely fetched configuration to each configurable object during startup, after first
 * giving the in-app store a chance to finish initializing. Execute retains the command across both
 * waits and releases it in a finally block, so the command is held open until both waits and the
 * fill loop end. A store wait that throws is only logged, and the fetch still runs. A failed fetch
 * is logged too, and then no configurable is filled.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using System;
    using System.Threading.Tasks;
    using GalraLio.MyGym.Core.IAP;
    using GalraLio.MyGym.Data.RemoteConfiguration;
    using UnityEngine;
    using Debug = GalraLio.Debug;
    using Command = strange.extensions.command.impl.Command;

    public class ApplyFetchedConfigsCommand : Command
    {
        [Inject(FetcherOrigin.Fetcher)]
        public IConfigFetcher RemoteFetcher { get; set; }

        [Inject]
        public ConfigTypeFiller ConfigTypeFiller { get; set; }

        [Inject]
        public IConfigurableProvider ConfigurableProvider { get; set; }

        [Inject]
        public IIapStore IapStore { get; set; }

        protected Task waitingTask;

        public override async void Execute()
        {
            // Keeps the command from completing when the first await hands control back; the
            // matching Release is in the finally block below.
            Retain();

            try
            {
                if(!IapStore.CompletedInit)
                {
                    // Waits until the store raises InitializeComplete or 20000 ms pass, whichever
                    // comes first.
                    waitingTask = WaitForStoreToBeInit(Task.Delay(20000));
                    await waitingTask;
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }

            try
            {
                // The fetcher is handed a 5000 ms delay task; filling only starts once its
                // returned task completes.
                waitingTask = RemoteFetcher.WaitFor(Task.Delay(5000));
                await waitingTask;

                foreach(var configurable in ConfigurableProvider.Configurables)
                {
                    ConfigTypeFiller.Fill(configurable);
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);                
            }
            finally
            {
                Release();
            }
        }

        Task WaitForStoreToBeInit(Task delay)
        {
            var tcs = new TaskCompletionSource<bool>();
            IapStore.InitializeComplete += (success) =>
            {
                tcs.SetResult(success);
            };

            // WhenAny finishes with whichever task ends first, and the success flag from the event
            // is never inspected, so a failed store init still lets the config step go on.
            return Task.WhenAny(new Task[]{delay, tcs.Task});
        }
    }
}
