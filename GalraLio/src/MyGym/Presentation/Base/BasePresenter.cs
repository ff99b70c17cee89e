/*
 * Base Strange IoC view for presenters. It supplies an injected options-window signal, the gui
 * taken from basePresentationCommon, and interaction providers fetched from components on the same
 * GameObject. Each provider is looked up on first access and cached in its own field.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresenter : strange.extensions.mediation.impl.View
    {
        private BasePresentationCommon basePresentationCommon;

        [Inject] public WindowWithOptionsRequestSignal WindowWithOptionsRequestSignal { get; set; }

        protected GUIRoot gui { get { return basePresentationCommon.gui; } }

        private IClubInteractionProvider _clubInteractionProvider;

        public IClubInteractionProvider clubInteractionProvider
        {
            get { return LazyGet(ref _clubInteractionProvider); }
        }

        private ICharacterInteractionProvider _characterInteractionProvider;

        public ICharacterInteractionProvider characterInteractionProvider
        {
            get { return LazyGet(ref _characterInteractionProvider); }
        }

        private IEquipmentInteractionProvider _equipmentInteractionProvider;

        public IEquipmentInteractionProvider equipmentInteractionProvider
        {
            get { return LazyGet(ref _equipmentInteractionProvider); }
        }

        private IQuestsInteractionProvider _questsInteractionProvider;

        public IQuestsInteractionProvider questsInteractionProvider
        {
            get { return LazyGet(ref _questsInteractionProvider); }
        }

        private IShopInteractionProvider _shopInteractionProvider;

        public IShopInteractionProvider shopInteractionProvider
        {
            get { return LazyGet(ref _shopInteractionProvider); }
        }
        
        private IPlayerProfileInteractionProvider _playerProfileInteractionProvider;

        /// <summary>
        /// Method form of playerProfileInteractionProvider; both share one cached field.
        /// </summary>
        public IPlayerProfileInteractionProvider GetPlayerProfileInteractionProvider()
        {
            return LazyGet(ref _playerProfileInteractionProvider);
        }

        public IPlayerProfileInteractionProvider playerProfileInteractionProvider
        {
            get { return LazyGet(ref _playerProfileInteractionProvider); }
        }

        /// <summary>
        /// Looks up a component of type T on this GameObject once and caches it in the given field.
        /// A missing component leaves the field null, so the lookup repeats on each access until
        /// one exists. The null test is a plain reference check, since T is constrained only to
        /// class.
        /// </summary>
        private T LazyGet<T>(ref T link) where T : class
        {
            if (link != null)
            {
                return link;
            }

            link = gameObject.GetComponent<T>();

            return link;
        }
    }
}
