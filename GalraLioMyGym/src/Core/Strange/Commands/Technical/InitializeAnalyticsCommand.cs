/*
 * Initializes analytics asynchronously. Retain holds the command, so anything sequenced after it
 * waits until InitAsync completes and Release is called.
 */
using System.Security.Policy;
using strange.extensions.command.impl;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class InitializeAnalyticsCommand : Command
    {
        [Inject]
        public IAnalytics AnalyticsManager { get; set; }

        public override async void Execute()
        {
            Retain();

            await AnalyticsManager.InitAsync();

            Release();
        }
    }
}
