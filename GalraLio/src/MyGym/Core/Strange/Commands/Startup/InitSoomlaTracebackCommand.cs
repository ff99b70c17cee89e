/*
 * Initializes the Soomla Traceback context with a user id. The id is the platform advertising
 * identifier, or the device's unique identifier when no advertising id comes back. Execute returns
 * at once if the context is already initialized or is not supported. Otherwise the command is
 * retained across the asynchronous lookup and released after Init or the warning. The command
 * therefore finishes only once the id has been handled.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics.Platforms;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup {
    public class InitSoomlaTracebackCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public InitSoomlaTracebackCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public SoomlaGlobalContext SoomlaGlobalContext { get; set; }
        #endregion // Injections

        #region Api
        public async override void Execute() {
            if ( this.SoomlaGlobalContext.IsInitialized || !this.SoomlaGlobalContext.IsSupported ) {
                return;
            }

            // Keeps the command from counting as finished when Execute returns at the first await;
            // the matching Release runs after the id is handled.
            this.Retain();

            var advertisingId = await GetAdvertisingIdAsync();
            // A null or empty advertising id switches to the device id. This includes the null
            // returned when no request was started.
            if ( string.IsNullOrEmpty( advertisingId ) ) {
                advertisingId = GetDeviceId();
            }

            if ( !string.IsNullOrEmpty( advertisingId ) ) {
                UnityEngine.Debug.Log( "Initializing Soomla Traceback..." );
                this.SoomlaGlobalContext.Init( advertisingId );
            } else {
                UnityEngine.Debug.LogWarning( "Soomla Traceback will not be initialized, because we cannot provide some User Id to it!" );
            }

            this.Release();
        }
        #endregion // Api

        #region Logic
        private static string GetDeviceId() {
            string deviceId = SystemInfo.deviceUniqueIdentifier;
            UnityEngine.Debug.Log( deviceId == "n/a"
                ? "No Unique Device ID available..."
                : $"Got valid Device ID ({deviceId}), will use it..."
            );
            return deviceId;
        }

        private static async Task<string> GetAdvertisingIdAsync() {
            var requestIdTcs = new TaskCompletionSource< string >();
            var requestStarted = Application.RequestAdvertisingIdentifierAsync( ( advertisingId, trackingEnabled, error ) => {
                UnityEngine.Debug.Log( $"Request for Advertising ID completed. Advertising ID: {advertisingId}, Tracking enabled: {trackingEnabled}, Error: '{error}'." );
                requestIdTcs.SetResult( advertisingId );
            } );

            // When the platform does not start the request, the callback never fires and awaiting
            // the task would never finish, so null is returned instead.
            if ( requestStarted ) {
                return await requestIdTcs.Task;
            }

            UnityEngine.Debug.Log( "Request for Advertising ID not performed, will use fallback mechanism (Device ID)..." );
            return null;
        }
        #endregion // Logic
    }
}
