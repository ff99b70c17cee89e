/*
 * Holds the social networks given by the provider and looks them up. InitializeAsync runs once. It
 * copies the provider's list, injects each network's dependencies and awaits each initialization
 * in order, then marks itself initialized. Until then, the lookups see an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Requests.Social;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social.Networks;
using strange.extensions.injector.api;
using UnityEngine;

namespace GalraLio.MyGym.Core.Social
{
    public class SocialManager : ISocialManager
    {
        [Inject]
        public ISocialNetworksProvider SocialNetworksProvider { get; set; }

        [Inject]
        public IInjectionBinder Binder { get; set; }

        [Inject]
        public IServerApi ServerApi { get; set; }

        public async Task InitializeAsync()
        {
            if (IsInitialized)
            {
                return;
            }

            networks = SocialNetworksProvider.Networks.ToList();

            foreach (var network in networks)
            {
                Debug.Log($"Social Manager ({SocialNetworksProvider}) provided {network.Type} network");
                // Each network's [Inject] properties are filled here, before it initializes.
                Binder.injector.Inject(network, false);
                // Each initialization result is ignored, so a failed network stays in the list in
                // its Unitialized state.
                await network.InitializeAsync();
            }

            IsInitialized = true;
        }

        public bool IsInitialized { get; private set; }

        public SocialNetwork Get<T>() where T : SocialNetwork
        {
            return networks.FirstOrDefault(network => network is T);
        }

        private List<SocialNetwork> networks = new List<SocialNetwork>();

        /// <summary>
        /// With onlyLoggedIn true, only networks in the LoggedInAndSynced state reach the rule.
        /// </summary>
        public List<SocialNetwork> GetAll(Predicate<SocialNetwork> rule, bool onlyLoggedIn = true)
        {
            return networks.Where(network => !onlyLoggedIn || network.State == SocialNetworkState.LoggedInAndSynced)
                .Where(network => rule(network))
                .ToList();
        }

        public List<SocialNetwork> GetAll()
        {
            // Returns a copy, so callers cannot change the managed list.
            return networks.ToList();
        }

        public void SignOutEveryWhere()
        {
            foreach (var network in networks)
            {
                network.SignOut();
            }
        }

        public SocialNetwork Get(SocialNetworkType type)
        {
            return networks.FirstOrDefault(network => network.Type == type);
        }
    }
}
