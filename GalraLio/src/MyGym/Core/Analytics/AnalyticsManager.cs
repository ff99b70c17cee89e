/*
 * Sends analytics calls on to platform back-ends found at startup. Init scans every loaded
 * assembly for types assignable to IAnalyticsPlatform and constructs each one that has a
 * constructor taking IAnalyticsPlatformController, passing this manager in. Each IAnalytics method
 * logs through LogEvent and then raises its matching event if anyone has subscribed, so the events
 * are the only way calls leave the manager. The last level set is stored so that detailed events
 * can be dropped above a threshold. A successful login on the injected Session is forwarded as the
 * customer id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Core.Analytics.Platforms;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Core.Analytics
{
    /// <summary>
    /// Serves as both the call surface used by game code and the controller object handed to every
    /// platform constructor.
    /// </summary>
    public sealed class AnalyticsManager : IAnalytics, IAnalyticsPlatformController
    {
        #region Events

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

        #endregion

        #region Dependencies
        
        [Inject("Global")]
        public ICoroutineProvider Coroutiner { get; set; }

        /// <summary>
        /// Must be injected before Init runs, because Init subscribes to its onLoginSuccess.
        /// </summary>
        [Inject]
        public Session Session { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs after injection, so Session is already set when it is dereferenced below.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            var platformType = typeof (IAnalyticsPlatform);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Matches every type assignable to the interface except the interface type itself.
            var platformTypes = from p in assemblies.SelectMany(s => s.GetTypes())
                where platformType != p && platformType.IsAssignableFrom(p)
                select p;

            foreach (var type in platformTypes)
            {
                // Only a public instance constructor with exactly one IAnalyticsPlatformController
                // parameter qualifies. A type that has only a parameterless constructor takes the
                // else branch and is just logged.
                var constructor = type.GetConstructor(platformConstructorParameters);
                if (constructor != null)
                {
                    // The manager passes itself as the controller argument.
                    var analyticsPlatformInstance = constructor.Invoke(new object[] {this});
                    var analyticsPlatform = analyticsPlatformInstance as IAnalyticsPlatform;
                    if (analyticsPlatform != null)
                    {
                        Debug.Log($"Analytics platform {type.Name} instantiated.");
                        platforms.Add(analyticsPlatform);
                    }
                }
                else
                    Debug.Log($"Skipping analytics platform {type.Name}: not supported or disabled.");
            }

            // Each call to Init adds another login subscription and constructs another set of
            // platforms.
            Session.onLoginSuccess += OnLoginSuccess;
        }

        /// <summary>
        /// The id is passed on unchanged. With no subscribers the call does nothing.
        /// </summary>
        public void SetCustomerId(string id)
        {
            if (onSetCustomerId != null)
                onSetCustomerId(id);
        }

        #endregion

        #region IAnalytics

        /// <summary>
        /// IsDetailAnalyticsEnable compares against this stored value, which stays 0 until the
        /// first call.
        /// </summary>
        void IAnalytics.SetCurrentLevel(int level)
        {
            this.level = level;
            if (onSetCurrentLevel != null)
                onSetCurrentLevel(level);
        }

        /// <summary>
        /// The receipt and transaction id reach subscribers but are left out of the log text.
        /// </summary>
        void IAnalytics.BusinessEvent(string currency, decimal amount, MoneyInfo info, string cartType, string receiptInApp, string transactionId)
        {
            LogEvent("Business Event", "fuchsia",
                $"Currency: {currency}, Amount: {amount}, Money info: {info}, Cart Type: {cartType}.");

            if (onBusinessEvent != null)
                onBusinessEvent(currency, amount, info, cartType, receiptInApp, transactionId);
        }

        void IAnalytics.ProgressionEvent(int newLevel)
        {
            LogEvent("Progression Event", "cyan", $"Level: {newLevel}");

            if (onProgressionEvent != null)
                onProgressionEvent(newLevel);
        }

        void IAnalytics.GameEvent(string eventName)
        {
            LogEvent("Game Event", "cyan", eventName);

            if (onGameEvent != null)
                onGameEvent(eventName);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, double value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            if (onDoubleParameterGameEvent != null)
                onDoubleParameterGameEvent(eventName, paramName, value);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, int value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            if (onIntParameterGameEvent != null)
                onIntParameterGameEvent(eventName, paramName, value);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, long value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            if (onLongParameterGameEvent != null)
                onLongParameterGameEvent(eventName, paramName, value);
        }

        void IAnalytics.GameEvent(string eventName, string paramName, string value)
        {
            LogEvent("Game Event", "cyan", $"{eventName}: {paramName} = {value}");

            if (onStringParameterGameEvent != null)
                onStringParameterGameEvent(eventName, paramName, value);
        }

        void IAnalytics.GameEvent(string eventName, params GameEventParam[] parameters)
        {
            // Each parameter is rendered by its own ToString. An empty array yields text like
            // "Start: ".
            LogEvent("Game Event", "cyan", $"{eventName}: {string.Join("; ", parameters)}");

            if (onMultiParameterGameEvent != null)
                onMultiParameterGameEvent(eventName, parameters);
        }

        /// <summary>
        /// Detailed events reuse the plain GameEvent overloads, so they arrive on onGameEvent or
        /// onStringParameterGameEvent rather than on an event of their own.
        /// </summary>
        void IAnalytics.DetailedGameEvent(string eventName, string paramName, string value)
        {
            if (!IsDetailAnalyticsEnable())
            {
                return;
            }

            // A null paramName drops the value entirely. A null value with a name becomes an empty
            // string, so ("Open", "screen", null) raises a string event whose value is "".
            if (paramName == null)
                ((IAnalytics)this).GameEvent(eventName);
            else
                ((IAnalytics)this).GameEvent(eventName, paramName, value ?? string.Empty);
        }

        void IAnalytics.DetailedGameEvent(string eventName, params GameEventParam[] parameters)
        {
            if (!IsDetailAnalyticsEnable())
            {
                return;
            }
            ((IAnalytics)this).GameEvent(eventName, parameters);
        }

        /// <summary>
        /// When MoneyInfo is not valid, nothing is logged and no event is raised.
        /// </summary>
        void IAnalytics.SpendMoneyEvent(string currency, int amount, MoneyInfo info)
        {
            if (info.IsValid)
            {
                LogEvent("Spend Money", "cyan", currency + ", " + amount + ", " + info);
                if (onSpendMoneyEvent != null)
                    onSpendMoneyEvent(currency, amount, info);
            }
        }

        /// <summary>
        /// Uses the same validity gate as spending. isInApp is forwarded but not written into the
        /// log text.
        /// </summary>
        void IAnalytics.AddMoneyEvent(string currency, int amount, MoneyInfo info, bool isInApp)
        {
            if (info.IsValid)
            {
                LogEvent("Add Money", "cyan", currency + ", " + amount + ", " + info);
                if (onAddMoneyEvent != null)
                    onAddMoneyEvent(currency, amount, info, isInApp);
            }
        }

        void IAnalytics.TutorialStepEvent(TutorialStepId step)
        {
            LogEvent("Tutorial Step", "cyan", step.ToString());
            if (onTutorialStepEvent != null)
                onTutorialStepEvent(step);
        }

        void IAnalytics.TutorialStartEvent()
        {
            LogEvent("Tutorial Start", "cyan", string.Empty);
            if (onTutorialStartEvent != null)
                onTutorialStartEvent();
        }

        void IAnalytics.TutorialFinishEvent()
        {
            LogEvent("Tutorial Finish", "cyan", string.Empty);
            if (onTutorialFinishEvent != null)
                onTutorialFinishEvent();
        }

        #endregion

        #region Event Log

        /// <summary>
        /// The body is empty, so the type, color and text built by each caller are discarded, while
        /// subscribers still receive every event.
        /// </summary>
        public void LogEvent(string eventType, string color, string text)
        {
        }

        #endregion

        #region Internal

        /// <summary>
        /// The 8 is only the starting capacity, and the list grows as more platforms are added.
        /// </summary>
        private List<IAnalyticsPlatform> platforms = new List<IAnalyticsPlatform>(8);

        private int level;

        /// <summary>
        /// Returns true only when the level is at or below the configured threshold and the game is
        /// in the main mode. With a threshold of 5, levels 0 to 5 pass and level 6 is rejected.
        /// </summary>
        private bool IsDetailAnalyticsEnable()
        {
            var detailAnalyticSettings = DataTables.instance.balanceData.Tutorial;
            if (level > detailAnalyticSettings.levelForDetailAnalytics)
            {
                return false;
            }
            if (PersistentCore.gameMode != GameMode.MainGame)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Wired up in Init. Maps the login's profile id onto the customer id event.
        /// </summary>
        private void OnLoginSuccess(LoginData loginData)
        {
            SetCustomerId(loginData.profileId);
        }

        /// <summary>
        /// This is the constructor signature Init looks up. As a static field it is initialized
        /// before any instance exists, so Init can use it even though it is declared further down.
        /// </summary>
        private static readonly Type[] platformConstructorParameters = { typeof(IAnalyticsPlatformController) };

        #endregion

    }
}
