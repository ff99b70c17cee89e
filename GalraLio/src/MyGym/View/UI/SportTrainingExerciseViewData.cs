/*
 * Plain data holder for one sport training exercise row: the icons, texts and flags a view copies
 * into its widgets. It has no behavior of its own.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SportTrainingExerciseViewData
    {
        public Sprite targetSportsmanIcon;
        public Sprite needResourceIcon;
        public Sprite baseSportsmanIcon;
        public string durationText;
        public string needResourceText;
        public string needSportsmanText;
        public string sportNameText;
        public bool isBuyTextEnabled;
        public bool isTrainLabelEnabled;
        public bool buyButtonGrayMode;
    }
}
