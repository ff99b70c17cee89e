/*
 * Fills a trainer details panel through write-only properties that forward to named elements, and
 * handles renaming in place. The rename button enters input mode: a blinking cursor symbol is
 * placed after the name, and an input helper opens with the current name. Each string the helper
 * returns updates the name, and null ends input mode. Leaving input mode, including when the
 * window hides, closes the helper and calls OnNameEditFinishCallback.
 */
using System;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Trainers
{
	[RequireComponent(typeof(UIGenericView))]
	public class TrainerInfoView : UIBaseView
	{
		/// <summary>
		/// Only one portrait is held; SetPortrait hides the previous one before showing a new one.
		/// </summary>
		protected CharacterPortrait portraitObject = null;
		Transform portraitHolder = null;

		public Action OnNameEditFinishCallback = null;

		public CharacterPortrait portrait
		{
			set { SetPortrait(value); }
		}

		public string nameOfPerson       { set { genericView.SetText("name", value); } }
		public int level                 { set {genericView.SetText("level", value.ToString()); } }
		public string expTxt             { set {genericView.SetText("expTxt", value); } }
		public float expProgress         { set {genericView.SetSliderValue("expProgress", value); } }
		public int maxClients            { set {genericView.SetText("maxClients", value.ToString()); } }
		public string bestWorkstation    { set {genericView.SetText("bestWorkstation", value); } }
		/// <summary>
		/// Appends a percent sign, so 15 shows as "15%".
		/// </summary>
		public int coinsBonus            { set {genericView.SetText("coinsBonus", value + "%"); } }
		public bool inputOn              { set { SetInputMode(value); } }
		public Sprite nextUnlockSprite   { set {genericView.SetSprite("nextUnlockSprite", value); } }
		public string nextUnlockText     { set {genericView.SetText("nextUnlockText", value); } }

        public Text trainerName          { get { return genericView.GetComponent<Text>("name"); } }

		bool inputMode = false;
		Text inputSymbol = null;
		Outline outlineSymbol = null;
		/// <summary>
		/// Captured in Awake from the name text and used as the base colour of the blinking cursor.
		/// </summary>
		Color nameColor;

        Action OnTrainerRenameClick { set { genericView.SetButtonCallback("rename", value); } }

		protected void Awake()
		{
			base.Awake();

			portraitHolder = this.genericView.GetTransform("portrait");

			inputSymbol = genericView.GetComponent<Text>("inputSympol");
			genericView.SetActive("inputSympol", false);
			outlineSymbol = genericView.GetComponent<Outline>("inputSympol");
			nameColor = trainerName.color;

            OnTrainerRenameClick = ()=>
            {
                if(!inputMode)
                    SetInputMode(true);
            };
		}

		void Update()
		{
			if(inputMode)
			{
				// Alpha is the absolute sine of real time times 5, so it pulses about every 0.63 s
				// and ignores Time.timeScale; at t = 0.1 it is sin(0.5), about 0.48.
				float deltaAlpha = (float)Math.Abs(Math.Sin(Time.realtimeSinceStartup * 5));
				Color c = new Color(nameColor.r, nameColor.g, nameColor.b, deltaAlpha);
				inputSymbol.color = c;

				c = outlineSymbol.effectColor;
				c.a = deltaAlpha;
				outlineSymbol.effectColor = c;
			}
		}

		private void SetPortrait(CharacterPortrait portrait)
		{
			// Without the holder found in Awake, portraits are ignored.
			if(portraitHolder == null)
				return;

			if(portraitObject != null)
			{
				portraitObject.Hide();
				portraitObject = null;
			}

			// Passing null just clears the current portrait.
			if(portrait != null)
			{
				portrait.Show(portraitHolder);
				portraitObject = portrait;
			}
		}

		public void SetInputMode(bool on)
		{
			// Turning input mode on places the cursor and opens the helper with the current name.
			// Turning it off runs OnNameEditFinish even if input mode was already off.
			inputMode = on;

			inputSymbol.gameObject.SetActive(on);

			if(inputMode)
			{
				OnNameChanged();
				Helpers.InputHelper._instance.ShowInput(trainerName.text, InputCallback, 18);
			}
			else
			{
				OnNameEditFinish();
			}
		}

		private void OnNameEditFinish()
		{
			GUIRoot.ResetIsolatedRect();
			Helpers.InputHelper.Close();
			// Logs an error when no finish callback is set.
			if (OnNameEditFinishCallback != null)
				OnNameEditFinishCallback();
			else
				Debug.LogError("OnNameEditFinishCallback == null");
		}

		private void OnNameChanged()
		{
			// Moves the cursor half the name's preferred width along x; for example, a name 120
			// wide puts the cursor at x = 60.
			float nameWidth = LayoutUtility.GetPreferredWidth(trainerName.rectTransform);
			Vector3 cursorShift = new Vector3(nameWidth/2, 0, 0);
			inputSymbol.transform.localPosition = cursorShift;
		}

		private void InputCallback(string data)
		{
			// A null from the input helper ends editing through inputOn, which calls
			// SetInputMode(false).
			if(data != null)
			{
				nameOfPerson = data;
				OnNameChanged();
			}
			else
				inputOn = false;
		}
		
		/// <summary>
		/// Runs the hide callback and handler, then ends input mode so the input helper is closed
		/// along with the window.
		/// </summary>
		protected override void OnHide()
		{
			if (OnHide_Callback != null)
				OnHide_Callback();

			if (OnHideHandler != null)
				OnHideHandler.Invoke();

			if (inputMode)
				SetInputMode(false);
		}

		public override WindowType Type
		{
			get { return new WindowTypes.TrainerInfoWindowType(); }
		}

		public System.Action<IPersonTrainerInfo> ShowTrainer;
	}
}
