/*
 * Tracks newly created equipment, and the first non-restored one whose estate type id is 3 becomes
 * this tutorial's subject. That equipment gets its own skip pricing, and the tutorial logic is
 * then asked to start the sequences it needs. IsNeeded stays true only while that equipment is
 * held. Its death event clears the reference, and the game-mode-removed signal detaches every
 * handler.
 */
namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    using JetBrains.Annotations;

    using GalraLio.MyGym.Core.EventSystem;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
    using GalraLio.MyGym.Logic.Estate;
    using GalraLio.MyGym.Logic.Estate.Events;
    using GalraLio.MyGym.Logic.Estate.Facade;
    using GalraLio.MyGym.Logic.Scenarios.Tutorial;

    /// <summary>
    /// Watches for the first new equipment of a particular type, gives it custom skip pricing and
    /// then triggers this tutorial.
    /// </summary>
    public class SkipDeliveryTutorialSequence : TutorialSequence
    {
        [Inject]
        [UsedImplicitly]
        public LogicTutorial Logic { get; set; }
        
        [Inject]
        [UsedImplicitly]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public GameModeContextRemoved GameModeContextRemoved { get; set; }

        /// <summary>
        /// True only from the matching birth until that equipment's death event arrives.
        /// </summary>
        public override bool IsNeeded => equipment != null;
        public override string Id => "TutorSkipLegExtension";

        private Equipment equipment;

        public override bool Init()
        {
            if (base.Init() == false)
            {
                return false;
            }

            // The event handlers are static, so they stay attached until CleanUp runs on game-mode
            // removal, or for the birth handler, until it detaches itself.
            EquipmentBirthEvent.Event += OnEquipmentBirth;
            EquipmentDeathEvent.Event += OnEquipmentDeath;
            GameModeContextRemoved.AddListener(CleanUp);

            return true;
        }

        private void CleanUp()
        {
            GameModeContextRemoved?.RemoveListener(CleanUp);
            EquipmentBirthEvent.Event -= OnEquipmentBirth;
            EquipmentDeathEvent.Event -= OnEquipmentDeath;
        }

        private void OnEquipmentBirth(Equipment equipment, bool restored)
        {
            // Equipment restored from a save never triggers the tutorial, so only freshly built
            // equipment of this estate type counts.
            if (restored || equipment.estateType.id != 3)
            {
                return;
            }

            var assemblyMachineSettings = EquipmentManager.AssemblySkipSettings;
            // The free-skip threshold and ratio are copied from the assembly settings, while ad
            // skipping is turned off and a fixed per-minute cost replaces the normal one.
            equipment.SkipSettings = new CustomSkipSettings()
            {
                FreeSkipThreshold = assemblyMachineSettings.FreeSkipThreshold,
                SkipRatio = assemblyMachineSettings.SkipRatio,
                AdvertisementSkipThreshold = 0f,
                AllowSkipForAdvertisement = false,
                SkipCostPerMinute = .5f,
            };
            this.equipment = equipment;
            // Detaching here means only the first matching equipment is handled, while the death
            // handler stays attached so that equipment's removal can still clear it.
            EquipmentBirthEvent.Event -= OnEquipmentBirth;
            Logic.StartNeededSequences();
        }

        private void OnEquipmentDeath(int id)
        {
            // Compares ids because the death event carries only an id, and clearing the field
            // makes IsNeeded false.
            if (equipment != null && equipment.id == id)
                equipment = null;
        }
    }
}
