/*
 * Opens the storage window from the storage building in the city. Start subscribes to the level-up
 * and storage-updated signals. When the game starts, it finds the StorageCityObject, attaches the
 * overhead icon at that object's icon_attachment child, and wires the icon's click to the window
 * request. It then pushes the current capacity ratio to the building. Later storage updates
 * refresh that ratio, level-ups re-show the icon, and destruction unsubscribes.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Debug = GalraLio.Debug;
using Object = UnityEngine.Object;


namespace GalraLio.MyGym.Logic.Storables.Views
{
    public class StorageOpener : FeatureOpener
    {
        #region INSPECTOR_FIELDS

        [SerializeField]
        private Holder overheadIcon;

        #endregion

        #region PARAMETERS

        [UsedImplicitly, Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [UsedImplicitly, Inject]
        public IStorage Storage { get; set; }
        
        [Inject]
        public LevelUpSignal LevelUp { get; set; }

        [Inject]
        public StorageUpdatedSignal StorageUpdated { get; set; }

        #endregion

        private StorageCityObject storageObj;

        #region UNITY

        protected override void Start()
        {
            base.Start();

            LevelUp.AddListener(OnLevelUp);
            StorageUpdated.AddListener(OnStorageUpdated);
        }

        #endregion
        #region ACTIONS

        protected override void OnGameStarted(bool arg)
        {
            base.OnGameStarted(arg);

            // Looked up on each game start; OnStorageUpdated relies on this reference.
            storageObj = Object.FindObjectOfType<StorageCityObject>();

            if (overheadIcon != null)
            {
                var attacher = storageObj.transform.Find("icon_attachment");

                // Without an icon_attachment child no icon is created, but the capacity update
                // below still runs.
                if (attacher != null)
                {
                    overheadIcon.Instantiate(this, true);
                    overheadIcon.instance.onClick.AddListener(() => OnClick(null));
                    overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(attacher.position, true);
                    var data = new OverheadUIDataBuildings
                    {
                        state = OverheadUIDataBuildings.State.RoomStorage
                    };
                    data.ApplyData(overheadIcon.instance);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
            }

            // Pushes the capacity ratio right away instead of waiting for the next StorageUpdated
            // dispatch.
            OnStorageUpdated();
        }
        
        private void OnStorageUpdated()
        {
            // Unity's bool conversion also treats a destroyed object as missing.
            if (storageObj)
            {
                storageObj.OnStorageUpdated(Storage.CapacityRatio);
            }
        }

        private void OnLevelUp(int level)
        {
            UpdateOverheadUi();
        }

        private void UpdateOverheadUi()
        {
            if (overheadIcon != null && overheadIcon.icon != null)
            {
                overheadIcon.icon.gameObject.SetActive(true);
            }
        }

        #endregion
        
        #region DESTRUCTION

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // Null-conditional, so teardown does not throw when the signals were never injected.
            LevelUp?.RemoveListener(OnLevelUp);
            StorageUpdated?.RemoveListener(OnStorageUpdated);
        }

        #endregion

        #region OPENER

        protected override void OnClick(BaseEventData arg)
        {
            // The click data is ignored; every click requests the Storage window type that
            // StorageWindow reports.
            WindowRequestSignal.Dispatch(new View.UI.WindowTypes.Storage());
        }

        #endregion
    }
}
