/*
 * Decides at startup whether the player is new or returning and dispatches the matching startup
 * sequence. A read-only game always takes the usual path without touching local data. Otherwise
 * the player counts as new only when the offline save reads back null and no client ID is loaded
 * yet. In both non-read-only cases CheckLocalData runs first, so a client ID exists before either
 * sequence starts. Each path also sets a NewUser key for Crashlytics and sends an analytics event.
 */
using System;
using Fabric.Crashlytics;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class ChooseStartUpTypeCommand : Command
    {
        /// <summary>
        /// Number of random bytes in a generated client ID.
        /// </summary>
        private static readonly int clientIdBytesLength = 18;

        [Inject]
        public LocallySavedData Data { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [Inject("Offline")]
        public ISaveIoWorker SaveWorker { get; set; }

        [Inject]
        public LocalNetworkData LocalNetworkData { get; set; } 

        [Inject]
        public InitialStartUpSequence InitialStartUpSequence { get; set; }
        
        [Inject]
        public UsualStartupSequence UsualStartupSequence { get; set; }
        
        public override void Execute()
        {
            if (Game.IsReadOnly)
            {
                UsualStartup();
            }
            else if (IsFirstStartup())
            {
                CheckLocalData();
                
                InitialStartup();
            }
            else
            {
                CheckLocalData();
                                
                UsualStartup();
            }
        }

        private void CheckLocalData()
        {
            // Restore order is saved local data first, then conversion from network data; the
            // cache fallback below runs only when both fail.
            if(!Data.TryRestore() && !LocalNetworkData.TryConvertFromNetworkData())
            {
                // The final solution. We need client ID to authorize and use network data, etc.

                var clientInfoOnlyHolder = new LocallySavedData 
                {
                    LocalDataSaver = new CacheLocalDataSaver(),
                    Game = Data.Game
                };
                // The temporary holder reads through CacheLocalDataSaver and shares Data's Game,
                // so only the profile and client IDs copied from it reach Data.
                if(clientInfoOnlyHolder.TryRestore())
                {
                    //Restoring deleted profile id from cache
                   Data.SetProfileId(clientInfoOnlyHolder.ProfileId);
                   Data.InitWithClientId(clientInfoOnlyHolder.ClientId);
                }
                else
                {
                    // No saved or cached ID exists, so a fresh random one is created.
                    Data.InitWithClientId(GenerateClientId());
                }
            }
        }

        private bool IsFirstStartup()
        {            
            // Reads the offline save synchronously by waiting on the task; a non-null result means
            // a save exists and the player is returning.
            var readTask = SaveWorker.Read(null);
            readTask.Wait();
            if (readTask.Result != null)
            {
                return false;
            }
            else if (Data.ClientId != null)
            {
                return false;
            }

            return true;
        }

        private void UsualStartup()
        {
            Crashlytics.SetKeyValue("NewUser", "no");
            Analytics.GameEvent("Startup: Existing User");            
            UsualStartupSequence.Dispatch();
        }

        private void InitialStartup()
        {           
            Crashlytics.SetKeyValue("NewUser", "yes");
            Analytics.GameEvent("Startup: New User");            
            InitialStartUpSequence.Dispatch();
        }

        private string GenerateClientId()
        {           
            var buffer = new byte[clientIdBytesLength];
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(buffer);
            // Example: 18 bytes divide evenly into 3-byte groups, giving exactly 24 Base64
            // characters with no '=' padding; '+' and '/' are swapped for '-' and '_', giving the
            // URL-safe alphabet.
            return Convert.ToBase64String(buffer).Replace('+', '-').Replace('/', '_');
        }        
    }
}
