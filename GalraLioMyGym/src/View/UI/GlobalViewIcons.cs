/*
 * Asset holding the sprites for global-view markers, grouped under zone headers in the inspector.
 * It is created from the editor's asset menu and contains no logic.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/GlobalView", fileName = "GlobalViewIcons")]
    public class GlobalViewIcons : ScriptableObject
    {
        [Header("General")]
        public Sprite CoinsRewardAvailable;
        
        [Header("Hq Zone")]
        public Sprite GotAchievements;
        public Sprite MailBox;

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
