/*
 * Shows storage fill as "total/capacity" text plus a slider set to the capacity ratio. It
 * refreshes on every storage-updated signal, once on game start, and once immediately in Start.
 * Every refresh is skipped until Game.HasStarted, so the GameStarted listener covers a Start that
 * runs before the game is ready.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class StorageIndicator : strange.extensions.mediation.impl.View
    {
        [SerializeField, EditorAssigned] protected Text count;
        [SerializeField, EditorAssigned] protected Slider slider;

        #region Inject
        [Inject] public StorageUpdatedSignal StorageUpdatedSignal { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public Game Game { get; set; }
        #endregion
        
        protected override void Start()
        {
            base.Start();
            StorageUpdatedSignal.AddListener(OnStorageUpdated);
            // AddOnce removes the listener after the first dispatch; later refreshes come only
            // from the storage signal.
            GameStarted.AddOnce(OnGameStarted);

            OnStorageUpdated();
        }

        private void OnGameStarted(bool isInitialSave)
        {
            OnStorageUpdated();
        }

        private void OnStorageUpdated()
        {
            if (!Game.HasStarted)
            {
                return;
            }
            
            // For example, 12 stored items with capacity 50 give "12/50".
            count.text = Storage.CountTotal + "/" + Storage.Capacity;
            slider.value = Storage.CapacityRatio;
        }
    }
}
