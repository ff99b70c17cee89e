/*
 * Starts the analytics service and keeps the command retained until InitAsync completes. The
 * command therefore finishes only once analytics are initialized, not when Execute first returns.
 */
using System;
using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical {
    public class InititalizeAnalyticsCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public InititalizeAnalyticsCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public IAnalytics AnalyticsManager { get; set; }
        #endregion // Injections
        
        #region Invoker
        public async override void Execute() {
            this.Retain();

            await this.AnalyticsManager.InitAsync();

            this.Release();
        }
        #endregion // Invoker
    }
}
