/*
 * Installs a UnityLogger as the logger behind GalraLio.Debug and then logs a confirmation through
 * it. A nested UnityLogger subclass sends each message from its six overrides to the Crashlytics
 * log as well, with a level prefix, and masks the client ID taken from the saved data it is given.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    using GalraLio.MyGym.Logic.Core.Saves;
    using strange.extensions.command.impl;
    using GalraLio;
    using Fabric.Crashlytics;

    public class InitLoggingCommand : Command
    {
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        public override void Execute()
        {
            // Set before the confirmation line, so that line already goes through the new logger.
            DebugLoggerAccess.Logger = new UnityLogger();
            GalraLio.Debug.Log("Logging set up.");
        }

        class UnityLoggerWithFabric : UnityLogger
        {
            LocallySavedData lsd { get; set; }

            public UnityLoggerWithFabric(LocallySavedData lsd)
            {
                this.lsd = lsd;
            }

            /// <summary>
            /// Each override writes through the base Unity logger first, then sends a copy prefixed
            /// "Info: ", "Warn: " or "Error: " to Crashlytics.
            /// </summary>
            public override void Log(object message)
            {
                base.Log(message);
                Crashlytics.Log("Info: " + RemoveSecrets(message));
            }

            public override void LogFormat(string format, params object[] args)
            {
                base.LogFormat(format, args);
                Crashlytics.Log("Info: " + RemoveSecrets(string.Format(format, args)));
            }


            public override void LogWarningFormat(string format, params object[] args)
            {
                base.LogWarningFormat(format, args);
                Crashlytics.Log("Warn: " + RemoveSecrets(string.Format(format, args)));
            }

            public override void LogWarning(object message)
            {
                base.LogWarning(message);
                Crashlytics.Log("Warn: " + RemoveSecrets(message));
            }

            public override void LogError(object message)
            {
                base.LogError(message);
                Crashlytics.Log("Error: " + RemoveSecrets(message));
            }

            public override void LogErrorFormat(string format, params object[] args)
            {
                base.LogErrorFormat(format, args);
                Crashlytics.Log("Error: " + RemoveSecrets(string.Format(format, args)));
            }

            string RemoveSecrets(object message)
            {
                // A null message becomes null, so the Crashlytics line carries only its prefix.
                if (message == null)
                {
                    return null;
                }

                var s = message.ToString();
                // Every occurrence of the client ID is replaced with asterisks; with no saved data
                // or no client ID yet, the text passes through unchanged.
                if (lsd?.ClientId != null)
                {
                    return s.Replace(lsd.ClientId, "*******");
                }

                return s;
            }
        }
    }
}
