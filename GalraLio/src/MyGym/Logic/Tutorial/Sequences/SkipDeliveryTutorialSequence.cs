/*
 * Tutorial sequence about skipping the assembly of a leg press machine. After base init succeeds,
 * it listens for equipment being created and removed. The first new, non-restored LegPressMachine
 * gets custom skip settings, is stored, and triggers LogicTutorial.StartNeededSequences, which now
 * sees IsNeeded as true. If that equipment is removed, the stored reference is cleared and
 * IsNeeded becomes false again. Handlers are detached when the game mode context is removed.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    using GalraLio.MyGym.Core.EventSystem;
    using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
    using GalraLio.MyGym.Logic.Estate;
    using GalraLio.MyGym.Logic.Estate.Events;
    using GalraLio.MyGym.Logic.Scenarios.Tutorial;

    public class SkipDeliveryTutorialSequence : TutorialSequence
    {
        /// <summary>
        /// Tracked leg press machine: null until one is created, and reset to null when its id is
        /// reported by a death event.
        /// </summary>
        private Equipment equipment;

        [Inject]
        public LogicTutorial Logic { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public Core.Strange.GameModeContextRemoved GameModeContextRemoved { get; set; }

        public override bool IsNeeded
        {
            get
            {
                return equipment != null;
            }
        }

        public override string Id
        {
            get
            {
                return "TutorSkipLegExtension";
            }
        }

        public override bool Init()
        {
            // Only when the base Init succeeds are the event handlers attached.
            if (!base.Init())
            {
                return false;
            }

            StaticEvent< EquipmentBirthEvent.Delegate, Equipment, bool>.Event += OnEquipmentBirth;
            StaticEvent< EquipmentDeathEvent.Delegate, int>.Event += OnEquipmentDeath;
            GameModeContextRemoved.AddListener(CleanUp);
            return true;
        }

        private void CleanUp()
        {
            GameModeContextRemoved?.RemoveListener(CleanUp);
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirth;
            StaticEvent<EquipmentDeathEvent.Delegate, int>.Event -= OnEquipmentDeath;
        }
        
        private void OnEquipmentBirth(Equipment equipment, bool restored)
        {
            // Equipment flagged as restored is ignored, as is any type other than LegPressMachine.
            if (restored || equipment.estateType.id != (int)EquipmentType.LegPressMachine)
            {
                return;
            }
            var assemblySkipSettings = EquipmentManager.AssemblySkipSettings;
            // Free-skip threshold and skip ratio copy the manager's assembly settings. Skipping
            // for advertisement is turned off and the cost is fixed at 0.5 per minute.
            equipment.SkipSettings = new CustomSkipSettings
            {
                FreeSkipThreshold = assemblySkipSettings.FreeSkipThreshold,
                SkipRatio = assemblySkipSettings.SkipRatio,
                AdvertisementSkipThreshold = 0.0f,
                AllowSkipForAdvertisement = false,
                SkipCostPerMinute = 0.5f
            };
            this.equipment = equipment;
            // Unsubscribing after the first match means only one machine gets these settings. The
            // death handler stays attached until CleanUp.
            StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Event -= OnEquipmentBirth;
            // Called after the field is set, so IsNeeded already returns true when sequences are
            // re-evaluated.
            Logic.StartNeededSequences();
        }

        private void OnEquipmentDeath(int id)
        {
            if (equipment != null && equipment.id == id)
            {
                equipment = null;
            }
        }
        
    }
}
