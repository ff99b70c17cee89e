/*
 * Initializes the GameAnalytics SDK with the game key and secret taken from the injected keys
 * provider; nothing else is configured here.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Core.PlatformSpecific;
using strange.extensions.command.impl;
using GameAnalyticsSDK;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class InititalizeGameAnalyticsCommand : Command
    {
        [Inject]
        public IGameAnalyticsKeysProvider KeysProvider { get; set; }
        public override void Execute() {
            GameAnalytics.Initialize(KeysProvider.GameKey, KeysProvider.GameSecret);
        }
    }
}
