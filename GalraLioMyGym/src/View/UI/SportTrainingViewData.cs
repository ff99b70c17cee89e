/*
 * Builds the display data for a sport training screen, one entry per exercise in the given list.
 * For each exercise it reads the stock of the needed resource from storage and the number of ready
 * sportsmen of the source type. It turns these into red or green "count/1" labels, icons, a
 * duration string and a localized name, and uses the sportsman count to choose between the buy
 * text and the train label.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using UnityEngine;


namespace GalraLio.MyGym.View.UI
{
    public class SportTrainingViewData
    {
        public int exercisesCount;
        public SportTrainingExerciseViewData[] exercises;

        public string headerText;

        /// <summary>
        /// Builds display data for each exercise. The needs for one resource unit and one sportsman
        /// are hard-coded as "/1".
        /// </summary>
        public SportTrainingViewData(List<SportExercise> exercises, IStorage storage, LogicSportsmen sportsmanManager,
			LogicSportAgency sportAgencyLogic)
		{
			exercisesCount = exercises.Count;
			this.exercises = new SportTrainingExerciseViewData[exercisesCount];

			for (var i = 0; i < exercisesCount; i++)
			{
                var exercise = exercises[i];

				var resourceCount = storage.GetResourcesCount(exercise.needResource);

				// Only sportsmen of the source type in these states count as ready to train.
				var baseSportsmanCount = sportsmanManager.GetSportsmanCount(exercise.trainFrom, null,
						PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete );

				// One ready sportsman is enough, so a count of 0 shows the buy text and hides the
				// train label, while a count of 2 does the reverse.
				var isSportsmanReadyToTrain = baseSportsmanCount > 0;

				// A resource count of 3 gives "<color=green>3/1</color>" and a count of 0 gives
				// red "0/1". Both icons are looked up by casting the sportsman type to an index
				// into sportsmenIcons.
				this.exercises[i] = new SportTrainingExerciseViewData
				{
					durationText = PrintHelper.GetTimeString(exercise.duration),
					targetSportsmanIcon = GUICollections.instance.sportsmenIcons.items[(int)exercise.trainTo].sprite,
					baseSportsmanIcon = GUICollections.instance.sportsmenIcons.items[(int)exercise.trainFrom].sprite,
					needResourceIcon = Storable.GetIcon(exercise.needResource),
					needResourceText = $"<color={(resourceCount < 1 ? "red" : "green")}>{resourceCount}/1</color>",
					needSportsmanText = $"<color={(baseSportsmanCount < 1 ? "red" : "green")}>{baseSportsmanCount}/1</color>",
					isBuyTextEnabled = !isSportsmanReadyToTrain,
					isTrainLabelEnabled = isSportsmanReadyToTrain,
					buyButtonGrayMode = false,
					sportNameText = Loc.Get(exercise.sportLocNameId)
				};
			}
        }
    }

    public class SportTrainingExerciseViewData
    {
        public Sprite targetSportsmanIcon;
        public Sprite needResourceIcon, baseSportsmanIcon;
        public string durationText, needResourceText, needSportsmanText, sportNameText;
        public bool isBuyTextEnabled, isTrainLabelEnabled, buyButtonGrayMode;
    }
}
