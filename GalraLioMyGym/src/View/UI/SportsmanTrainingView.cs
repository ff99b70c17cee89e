/*
 * Training window with one card per exercise. Awake takes the card views from the inspector or,
 * when none are set, from child components. It subscribes to each card's button so that a press
 * reports the card's position in the array through onExerciseSelected. FillExercisesFields sets
 * the header and fills the cards in order.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
	public class SportsmanTrainingView : UIBaseView
	{
		public SportsmanTrainingExerciceView[] exerciceViews;
		/// <summary>
		/// Starts as an empty delegate, so it can be invoked without a null check.
		/// </summary>
		public SportExerciseSelectedAction onExerciseSelected = (exerciseIndex) => { };

		protected override void Awake()
		{
			base.Awake();
			if (exerciceViews == null || exerciceViews.Length == 0)
			{
				exerciceViews = gameObject.GetComponentsInChildren<SportsmanTrainingExerciceView>();
			}
			foreach (var exerciceView in exerciceViews)
			{
				exerciceView.onButtonPressed += (v) => {
					
					// find selected view index
					int selectedIndex = -1;
					// Linear search by reference. The handler receives -1 only if the pressed view
					// is not in the array.
					for (int i = 0; i < exerciceViews.Length; ++i)
					{
						if (exerciceViews[i] == v)
						{
							selectedIndex = i;
							break;
						}
					}

					onExerciseSelected(selectedIndex);
				};	
			}
		}

		public override WindowType Type
		{
			get { return new SportsmanTraining(); }
		}

		public void FillExercisesFields(SportTrainingViewData viewData)
		{
			// A count mismatch is only logged. Filling stops at the shorter of the two, so with
			// three exercises and four cards the fourth card is left untouched.
			if (viewData.exercisesCount != exerciceViews.Length)
			{
				Debug.LogErrorFormat("Count of exercises {0} no same than exercisec view {1}, can fill wrong valuers", viewData.exercisesCount, exerciceViews.Length);
			}

			// filling window
			genericView.SetText("headerText", viewData.headerText);

			// filling cards views
			for (int i = 0; i < Mathf.Min(viewData.exercisesCount, exerciceViews.Length); ++i) 
			{
				var cardData = viewData.exercises[i];
				var cardView = exerciceViews[i];

				cardView.FillData(cardData);
			}
		}

		public delegate void SportExerciseSelectedAction(int exerciseIndex);
	}
}
