/*
 * Starts the local config fetch and calls Wait on it. It then gives the remote fetcher the local
 * key/value pairs as defaults and starts the remote fetch without waiting for it.
 */
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using Data.RemoteConfiguration;

    public class InitConfigsFetchingCommand : Command
    {
        [Inject(FetcherOrigin.Local)]
        public IConfigFetcher  LocalFetcher { get; set; }

        [Inject(FetcherOrigin.Remote)]
        public IConfigFetcher  RemoteFetcher { get; set; }

        public override void Execute()
        {
            LocalFetcher.StartFetching();
            LocalFetcher.Wait();
            RemoteFetcher.SetDefault(LocalFetcher.GetAllConfigPairs());
            RemoteFetcher.StartFetching();
        }
    }
}
