/*
 * Inspector-edited asset with one sprite slot per general UI picture, such as avatar, daily bonus
 * and visitor; it contains no logic.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/General", fileName = "GeneralIcons")]
    public class GeneralIcons : ScriptableObject
    {
        public Sprite DefaultAvatar;
        public Sprite DailyBonus;
        public Sprite AnyExercise;
        public Sprite AnyEquipment;
        public Sprite AdIcon;
        public Sprite Visitor;
    }
}
