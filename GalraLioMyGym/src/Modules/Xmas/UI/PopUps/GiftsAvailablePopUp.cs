/*
 * Shows how many gifts XmasLogic reports as available, using a localized text that is refreshed at
 * Start and on every GiftAdded signal.
 */
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    public class GiftsAvailablePopUp : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] protected Text text;
        
        [Inject]
        public IXmasLogic XmasLogic { get; set; }
        
        [Inject]
        public GiftAdded GiftAdded { private get; set; }

        protected override void Awake()
        {
            base.Awake();
            // The listener is added in Awake and removed in OnDestroy, so a gift added before
            // Start also refreshes the text.
            GiftAdded.AddListener(UpdateView);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GiftAdded.RemoveListener(UpdateView);
        }

        protected override  void Start()
        {
            base.Start();
            UpdateView();
        }

        private void UpdateView()
        {
            // The count is passed as an argument to the localized format.
            text.text = Loc.Get("XmasGiftsAvailable", XmasLogic.GetAvailableGifts().Count);
        }
    }
}
