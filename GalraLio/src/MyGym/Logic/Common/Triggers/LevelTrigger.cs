/*
 * Trigger that activates when the player's level reaches a configured value. Check tests the
 * current level once, and while subscribed, each LevelUpSignal tests the new level the same way.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;

namespace GalraLio.MyGym.Logic.Common.Triggers
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LevelTrigger : Trigger
    {
        public LevelTrigger()
        {
        }

        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        /// <summary>
        /// Get desired level
        /// </summary>
        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("allow_bigger_levels")]
        public bool AllowBiggerLevels { get; private set; }

        public override void Check() => TryActivate(PlayerProfile.level);

        protected override void Subscribe() => LevelUpSignal.AddListener(OnLevelUp);

        private void OnLevelUp(int lvl) => TryActivate(lvl);

        private void TryActivate(int lvl)
        {
            // With Level 5, a level of 7 activates the trigger only when AllowBiggerLevels is
            // true; without it, only exactly 5 does.
            if (lvl == Level || (AllowBiggerLevels && lvl >= Level))
            {
                Activate();
            }
        }

        protected override void Unsubscribe() => LevelUpSignal.RemoveListener(OnLevelUp);
    }
}
