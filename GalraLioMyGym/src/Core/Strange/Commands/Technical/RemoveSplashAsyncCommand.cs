/*
 * Hides the splash without waiting for it, stops the startup stopwatch and reports the loading
 * time to analytics. The event name and the name of the level parameter depend on the game's load
 * reason.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Custom;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public sealed class RemoveSplashAsyncCommand : Command
    {
        [Inject]
        public ISplash Splash { private get; set; }
        [Inject]
        public StartupWatch StartupWatch { private get; set; }
        [Inject]
        public IPlayerProfileManager ProfileManager { private get; set; }
        [Inject]
        public IAnalytics Analytics { private get; set; }
        [Inject]
        public Logic.Core.Game Game { get; set; }

        public override void Execute()
        {
            Splash.Hide();
            // Stopped before SendAnalytics reads ElapsedMilliseconds, so the reported duration
            // excludes the analytics call itself.
            StartupWatch.Stop();
            
            SendAnalytics();
        }

        private void SendAnalytics()
        {
            string log = string.Empty;

            List<GameEventParam>
                param = new List<GameEventParam> {
                    new GameEventParam("Duration", (int) TimeSpan.FromMilliseconds(StartupWatch.ElapsedMilliseconds).TotalSeconds)
                };
            // A load reason not listed here leaves log as an empty string, and the event is still
            // sent carrying only Duration.
            switch (Game.LoadReason) {
                case Logic.Core.LoadReason.General:
                    log = "Total Loading Duration";
                    param.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
                case Logic.Core.LoadReason.Friend:
                    log = "Visit Friend Loading Duration";
                    // A friend visit uses the "Friend level" key, but its value still comes from
                    // ProfileManager.level.
                    param.Add(new GameEventParam("Friend level", ProfileManager.level));
                    break;
                case Logic.Core.LoadReason.AfterFriend:
                    log = "Return from Friend Loading Duration";
                    param.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
                case Logic.Core.LoadReason.Pause:
                    log = "Return from Pause Loading Duration";
                    param.Add(new GameEventParam("Level", ProfileManager.level));
                    break;
            }
            
            Analytics.GameEvent(log, param.ToArray());
        }
    }
}
