using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// One exercise card of the sportsman training window: shows the card's data under generic
	/// view aliases named like the fields of SportTrainingExerciseViewData, and reports a press of
	/// its train button with itself so the window can tell which card was chosen.
	/// </summary>
	public class SportsmanTrainingExerciceView : UIGenericMonoBehaviour
	{
		[SerializeField, EditorAssigned]
		public Button trainButton;

		public event Action<SportsmanTrainingExerciceView> onButtonPressed;

		protected virtual void Awake()
		{
			if (trainButton != null)
			{
				trainButton.onClick.AddListener(() => onButtonPressed?.Invoke(this));
			}
		}

		public void FillData(SportTrainingExerciseViewData data)
		{
			genericView.SetSprite("targetSportsmanIcon", data.targetSportsmanIcon);
			genericView.SetSprite("baseSportsmanIcon", data.baseSportsmanIcon);
			genericView.SetSprite("needResourceIcon", data.needResourceIcon);
			genericView.SetText("durationText", data.durationText);
			genericView.SetText("needResourceText", data.needResourceText);
			genericView.SetText("needSportsmanText", data.needSportsmanText);
			genericView.SetText("sportNameText", data.sportNameText);
			genericView.SetActive("buyText", data.isBuyTextEnabled);
			genericView.SetActive("trainLabel", data.isTrainLabelEnabled);

			// A gray-mode card still shows its button, but the button cannot be pressed.
			if (trainButton != null)
			{
				trainButton.interactable = !data.buyButtonGrayMode;
			}
		}
	}
}
