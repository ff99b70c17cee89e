/*
 * Activates a trigger when the player reaches a configured level, both on an explicit Check
 * against the current level and on each level-up signal while subscribed.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.Triggers {
    [JsonObject(MemberSerialization.OptIn)]
    public class LevelTrigger : Trigger {
        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("allow_bigger_levels")]
        public bool AllowBiggerLevels { get; private set; }

        public override void Check() {
            TryActivate(PlayerProfile.level);
        }

        protected override void Subscribe() {
            LevelUpSignal.AddListener(OnLevelUp);
        }

        private void OnLevelUp(int lvl) {
            TryActivate(lvl);
        }

        private void TryActivate(int lvl) {
            // && binds before ||, so with Level 5 a level of 7 activates only when
            // AllowBiggerLevels is set, while level 5 always does.
            if (lvl == Level || AllowBiggerLevels && lvl >= Level) {
                Activate();
            }
        }

        protected override void Unsubscribe() {
            LevelUpSignal.RemoveListener(OnLevelUp);
        }
    }
}
