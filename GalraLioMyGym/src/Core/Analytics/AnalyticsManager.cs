/*
 * Fans analytics calls from game code out to the tracking platforms found at startup. InitAsync
 * scans the loaded assemblies for IAnalyticsPlatform types, constructs each one with this manager
 * as its IAnalyticsPlatformController, injects it and awaits its own init. Platforms attach to the
 * events below in their constructors. Most IAnalytics calls end by raising a matching event, so
 * every subscribed platform sees the call and picks what it forwards. The stored level and the
 * game mode decide whether detailed events pass, and a Session login later supplies the customer
 * id.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Threading.Tasks;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Core.Analytics.Platforms;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange;

namespace GalraLio.MyGym.Core.Analytics
{
    public sealed class AnalyticsManager : IAnalytics, IAnalyticsPlatformController
    {
        /// <summary>
        /// Last value given to SetCurrentLevel. It starts at 0, so detailed events pass the level
        /// check until a level is set, as long as the tutorial threshold is 0 or more.
        /// </summary>
        private int level = 0;
        /// <summary>
        /// Platforms whose InitAsync reported success; null until the first InitAsync call. Only
        /// its count is read here, because events reach platforms through the subscriptions they
        /// made themselves.
        /// </summary>
        private List<IAnalyticsPlatform> platforms;

        /// <summary>
        /// Constructor signature looked up on each found type: a public constructor taking only the
        /// controller. Types without it are skipped.
        /// </summary>
        private static readonly Type[] platformConstructorParameters = new Type[] { typeof(IAnalyticsPlatformController) };

        #region Manager Interface

        [Inject("Global")]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        public event SetCurrentLevel onSetCurrentLevel;

        public event SetCustomerId onSetCustomerId;

        public event BusinessEvent onBusinessEvent;

        public event ProgressionEvent onProgressionEvent;

        public event GameEvent onGameEvent;

        public event GameEvent<double> onDoubleParameterGameEvent;

        public event GameEvent<int> onIntParameterGameEvent;

        public event GameEvent<long> onLongParameterGameEvent;

        public event GameEvent<string> onStringParameterGameEvent;

        public event MultiParameterGameEvent onMultiParameterGameEvent;

        public event SpendMoneyEvent onSpendMoneyEvent;

        public event AddMoneyEvent onAddMoneyEvent;
        
        public event TutorialStepEvent onTutorialStepEvent;
        public event TutorialStartEvent onTutorialStartEvent;
        public event TutorialFinishEvent onTutorialFinishEvent;

        public event SetInAppsCount onSetInAppsCountEvent;
        #endregion

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public Session Session { get; set; }

        /// <summary>
        /// Returns true when at least one platform initialized. Later calls skip the scan and
        /// report the current count, so the login handler is attached once. The list is created
        /// before the first await, so a call made while the first call is still running returns the
        /// count so far.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            if (platforms == null)
            {
                platforms = new List<IAnalyticsPlatform>(8);

                Type interfaceType = typeof(IAnalyticsPlatform);
                // Every loaded type assignable to IAnalyticsPlatform, across all assemblies in the
                // domain, except the interface itself.
                IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(p => p != interfaceType && interfaceType.IsAssignableFrom(p));

                foreach (Type t in types)
                {
                    ConstructorInfo c = t.GetConstructor(platformConstructorParameters);
                    if (c != null)
                    {
                        // Passing this lets the constructor attach to the manager's events
                        // immediately.
                        object instance = c.Invoke(new object[] { this });
                        if (instance is IAnalyticsPlatform platform)
                        {
                            Debug.Log($"Analytics platform {t.Name} instantiated.");

                            // Fills the platform's [Inject] members before its own init runs.
                            Binder.injector.Inject(platform, false);

                            // Platforms are awaited one at a time, so a slow init delays the ones
                            // after it. A platform that reports false stays out of the list, but
                            // any handlers its constructor attached remain attached.
                            bool initResult = await platform.InitAsync();
                            if (initResult)
                            {
                                platforms.Add(platform);
                            }
                            else
                            {
                                Debug.Log($"Analytics platform {t.Name} failed to initialize, ignoring it.");
                            }
                        }
                    }
                    else
                    {
                        Debug.Log($"Skipping analytics platform {t.Name}: not supported or disabled.");
                    }
                }

                // Attached after all platforms are set up, so the profile id from a login reaches
                // those subscribed to onSetCustomerId.
                Session.onLoginSuccess += OnLoginSuccess;
            }

            return platforms.Count > 0;
        }

        #region Manager Implementation
        
        public void SetCustomerId(string id)
        {
            onSetCustomerId?.Invoke(id);
        }

        void IAnalytics.SetCurrentLevel(int level)
        {
            // Stored for IsDetailAnalyticsEnable before the event goes out.
            this.level = level;
            onSetCurrentLevel?.Invoke(level);
        }

        void IAnalytics.SetInAppsCount(int count)
        {
            onSetInAppsCountEvent?.Invoke(count);
        }

        void IAnalytics.BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType,
            string receiptInApp, string transactionId)
        {
            LogEvent("Business Event", "fuchsia", $"Currency: {currency}, Amount: {amount}, Money info: {info}, Cart Type: {cartType}.");
            onBusinessEvent?.Invoke(currency, amount, info, cartType, receiptInApp, transactionId);
        }

        void IAnalytics.ProgressionEvent(int newLevel)
        {
            LogEvent("Progression Event", "cyan", $"Level: {newLevel}");
            onProgressionEvent?.Invoke(newLevel);
        }

        void IAnalytics.GameEvent(string eventName)
        {
            LogEvent("Game Event", "cyan", eventName);
            onGameEvent?.Invoke(eventName);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, double value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");
            onDoubleParameterGameEvent?.Invoke(eventName, paramName, value);
        }
        
        void IAnalytics.GameEvent(string eventName, string paramName, int value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");
            onIntParameterGameEvent?.Invoke(eventName, paramName, value);
        }
        
        void IAnalytics.GameEvent(string eventName, string paramName, long value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");
            onLongParameterGameEvent?.Invoke(eventName, paramName, value);
        }
        
        void IAnalytics.GameEvent(string eventName, string paramName, string value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");
            onStringParameterGameEvent?.Invoke(eventName, paramName, value);
        }

        /// <summary>
        /// Parameters are joined through their ToString, giving text such as "Level = 5; Equipment
        /// ID = 12".
        /// </summary>
        void IAnalytics.GameEvent(string eventName, params GameEventParam[] parameters)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {string.Join("; ", parameters)}");
            onMultiParameterGameEvent?.Invoke(eventName, parameters);
        }

        /// <summary>
        /// Sent only while detail analytics is enabled. A null paramName sends the bare event.
        /// Otherwise a null value becomes an empty string, so ("Shop Open", "Tab", null) raises
        /// onStringParameterGameEvent with value "".
        /// </summary>
        void IAnalytics.DetailedGameEvent(string eventName, string paramName, string value)
        {
            if (!IsDetailAnalyticsEnable())
                return;

            if (paramName == null)
                (this as IAnalytics).GameEvent(eventName);
            else
                (this as IAnalytics).GameEvent(eventName, paramName, value ?? string.Empty);
        }
        
        void IAnalytics.DetailedGameEvent(string eventName, params GameEventParam[] parameters)
        {
            if (!IsDetailAnalyticsEnable())
                return;

            (this as IAnalytics).GameEvent(eventName, parameters);
        }

        /// <summary>
        /// Dropped unless info carries both an item type and an item id.
        /// </summary>
        void IAnalytics.SpendMoneyEvent(string currency, int amount, SpendingInfo info)
        {
            if (info.IsValid)
            {
                LogEvent("Spend Money", "cyan", $"{currency}, {amount}, {info}");
                onSpendMoneyEvent?.Invoke(currency, amount, info);
            }
        }

        void IAnalytics.AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp)
        {
            // Dropped when info is null or lacks either its type or its id.
            if (info != null && info.IsValid)
            {
                LogEvent("Add Money", "cyan", $"{currency}, {amount}, {info}");
                onAddMoneyEvent?.Invoke(currency, amount, info, isInApp);
            }
        }

        void IAnalytics.TutorialStepEvent(int step)
        {
            onTutorialStepEvent?.Invoke(step);
            LogEvent("Tutorial Step", "cyan", $"{step}");
        }

        void IAnalytics.TutorialStartEvent()
        {
            LogEvent("Tutorial Start", "cyan", string.Empty);
            onTutorialStartEvent?.Invoke();
        }

        void IAnalytics.TutorialFinishEvent()
        {
            LogEvent("Tutorial Finish", "cyan", string.Empty);
            onTutorialFinishEvent?.Invoke();
        }

        /// <summary>
        /// Routed to the int overload with the source as the parameter name. Amount 50 from "Quest"
        /// raises onIntParameterGameEvent("Fitbucks Received", "Quest", 50).
        /// </summary>
        void IAnalytics.FitbucksReceived(int amount, string source)
        {
            (this as IAnalytics).GameEvent("Fitbucks Received", source, amount);
        }

        #endregion

        public void LogEvent(string eventType, string color, string text)
        {
        }

        /// <summary>
        /// True only while the current level is at or below the tutorial balance's
        /// levelForDetailAnalytics and the game is in its main mode. With a threshold of 10, level
        /// 10 passes and level 11 does not.
        /// </summary>
        private bool IsDetailAnalyticsEnable()
        {
            BalanceData.TutorialBalance tutorial = DataTables.instance.balanceData.Tutorial; 
            if (level > tutorial.levelForDetailAnalytics)
                return false;
            
            if (!Game.IsInMainMode)
                return false;
            
            return true;
        }

        /// <summary>
        /// Uses the profile id both as the analytics customer id, through onSetCustomerId, and as
        /// the Crashlytics user identifier.
        /// </summary>
        private void OnLoginSuccess(LoginData loginData)
        {
            SetCustomerId(loginData.profileId);
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(loginData.profileId);
        }
    }
}
