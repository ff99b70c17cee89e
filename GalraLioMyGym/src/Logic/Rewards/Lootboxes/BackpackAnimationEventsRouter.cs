/*
 * Passes two parameterless calls, marked as called implicitly, on to settable delegates.
 * OnBackpackOpenedEvent raises OnBackOpened and ShowGlow raises OpeningStarted; either call does
 * nothing when its delegate is unset.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class BackpackAnimationEventsRouter : MonoBehaviour
    {
        public Action OnBackOpened;
        public Action OpeningStarted;

        [UsedImplicitly]
        public void OnBackpackOpenedEvent()
        {
            OnBackOpened?.Invoke();
        }

        [UsedImplicitly]
        public void ShowGlow()
        {
            OpeningStarted?.Invoke();
        }
    }
}
