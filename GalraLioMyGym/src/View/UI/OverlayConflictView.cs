/*
 * Routes save-conflict prompts to the conflict view on the scene's OverlayUi, passing the data and
 * both choice callbacks through unchanged.
 */
using System;
using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayConflictView : IConflictView
    {
        private SaveConflictView conflictView;

        [PostConstruct]
        public void Init()
        {
            // Init must run before either Show method; otherwise conflictView is null and the
            // calls throw.
            conflictView = UnityEngine.Object.FindObjectOfType<OverlayUi>().saveConflict;
        }

        public void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.ShowSocialConflict(data, onUseCloud, onUseDevice);
        }

        public void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.Show(data, onUseCloud, onUseDevice);
        }
    }
}
