/*
 * In demo mode only messaging is started. Otherwise it tries to start a session while the app is
 * playing, in main mode and started. On OK it starts messaging, initializes social networks once
 * and runs auto-login, then stops. Each failure waits 5 seconds before the next try. The loop ends
 * without a session if the mode changes or the game stops.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Network.Messages;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
    public class TryToStartNetworkSessionCommand : Command
    {
        [Inject] public Core.Network.Session Session { get; set; }
        [Inject] public Messaging Messaging { get; set; }
        [Inject] public Game Game { get; set; }
        [Inject] public Core.Social.ISocialManager SocialManager { get; set; }
        [Inject] public Core.Network.Friends.IFriendsManager FriendsManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public Core.Legal.IUserLegal UserLegal { get; set; }

        private bool networkStartedWithDelay;

        public override async void Execute()
        {
            if (Game.IsInDemoMode)
            {
                Messaging.Init();
                return;
            }
            // Retained because the loop awaits across frames; the first failed attempt releases it,
            // so the start goes on offline while the loop keeps trying, and no later attempt
            // releases it again.
            Retain();
            while (Application.isPlaying && Game.IsInMainMode && Game.HasStarted)
            {
                Task<LoginStatus> sessionTask = Session.TryStartSession();
                await sessionTask;

                if (sessionTask.Result == LoginStatus.OK)
                {
                    Messaging.Init();
                    await InitializeSocialNetworks();
                    using (new AutoStopWatch("Auto login to socials"))
                    {
                        await AutoLoginToSocialNetworks();
                    }
                    if (retain) Release();
                    return;
                }
                if (retain) Release();
                // 5000 ms between attempts.
                await Task.Delay(5000);
            }
        }

        private async Task InitializeSocialNetworks()
        {
            // Already-initialized networks skip both steps; FriendsManager is initialized only
            // after the social manager.
            if (SocialManager.IsInitialized)
                return;
            await SocialManager.InitializeAsync();
            FriendsManager.Initialize();
        }

        private async Task AutoLoginToSocialNetworks()
        {
            // Without consent there is neither auto-login nor the relogin pass below.
            if (!UserLegal.HasGivenConsentToProcessPersonalData)
                return;

            List<SocialNetwork> networks =
                SocialManager.GetAll(network => network.AutoLogin);

            foreach (SocialNetwork network in networks)
            {
                // Networks that log in asynchronously are started but not awaited, so they may
                // still run during the next loop and the relogin pass.
                Task loginTask = network.LoginAndSync(UserLegal);
                if (!network.LoginAsynchronously)
                {
                    Debug.Log("Synchronous login");
                    await loginTask;
                }
            }

            // This pass covers every network, not only auto-login ones, and each relogin is
            // awaited before the next check.
            foreach (SocialNetwork network in SocialManager.GetAll())
            {
                if (await network.NeedRelogin(PlayerProfile))
                {
                    await network.LoginAndSync(UserLegal);
                }
            }
        }
    }
}
