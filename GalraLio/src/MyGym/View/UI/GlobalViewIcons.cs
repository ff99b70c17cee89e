/*
 * ScriptableObject asset, created from the MyGym/Icons/GlobalView menu, that holds the sprites for
 * global view zone signs, grouped by zone in the Inspector. Icons loads it from
 * Resources/UI/Icons/GlobalViewIcons.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI {

    [CreateAssetMenu(menuName = "MyGym/Icons/GlobalView", fileName = "GlobalViewIcons")]
    public class GlobalViewIcons : ScriptableObject {

        [Header("General")]
        public Sprite CoinsRewardAvailable;

        [Header("Hq Zone")]
        public Sprite GotAchievements;

        [Header("Sport Club")]
        public Sprite LaneQuestsAvailable;
        public Sprite BoxingRoomIcon;
        public Sprite TennisRoomIcon;

        [Header("Gym Zone icons")]
        public Sprite NewClient;
        public Sprite AthletRewardAvailable;
        public Sprite TrainerWorkComplete;
        public Sprite BrokenEquipment;
    }
}
