/*
 * Binds the user report form to the injected reporting service. On Awake it copies the service's
 * state and subscribes to its state, progress and thumbnail events. On Start it asks the service
 * to create a report, so the listeners are already attached by then. State changes drive the bound
 * Idle, Submitting, ShowError and ShowForm flags. Submit sends the form fields plus the window's
 * description postfix, and a return to Idle after submitting closes the window.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.UserReport.api;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    [Binding]
    public class UserReportWindowViewModel : WindowViewModel
    {
        [Inject]
        public IUserReporting UserReporting
        {
            private get => userReporting;
            set
            {
                if (Equals(userReporting, value))
                    return;
                userReporting = value;
                OnPropertyChanged("UserReporting");
            }
        }
        

        [SerializeField] [JetBrains.Annotations.EditorAssigned] private InputField summary;
        [SerializeField] [JetBrains.Annotations.EditorAssigned] private InputField description;
        [SerializeField] [JetBrains.Annotations.EditorAssigned] private Dropdown categoryDropdown;
        [SerializeField] [JetBrains.Annotations.EditorAssigned] private Image thumbnailViewer;
        [SerializeField] [JetBrains.Annotations.EditorAssigned] private Toggle sendSave;
        
        private IUserReporting userReporting;

        /// <summary>
        /// Shown until the first progress event arrives.
        /// </summary>
        private string progress = "...";
        
        /// <summary>
        /// Set by the window from its options and appended to every submitted description.
        /// </summary>
        private string descriptionPostfix = string.Empty;
        private UserReportingState reportingState;

        [Binding]
        public bool Idle => State == UserReportingState.Idle || State == UserReportingState.ShowingForm;

        [Binding]
        public bool Submitting => State == UserReportingState.SubmittingForm;

        [Binding]
        public bool ShowError => State == UserReportingState.Error;

        /// <summary>
        /// Unlike Idle, which names two states, ShowForm is true for every state except submitting
        /// and error.
        /// </summary>
        [Binding]
        public bool ShowForm => !Submitting && !ShowError;

        [Binding]
        public string Progress
        {
            get => progress;
            set
            {
                if (string.Equals(progress, value, StringComparison.Ordinal))
                    return;
                progress = value;
                OnPropertyChanged("Progress");
            }
        }

        [Binding]
        public UserReportingState State
        {
            get => reportingState;
            private set
            {
                // The four flags are computed from State, so each one is announced whenever the
                // state actually changes; without this, bound views would keep stale values.
                if (reportingState == value)
                    return;
                reportingState = value;
                OnPropertyChanged("Idle");
                OnPropertyChanged("Submitting");
                OnPropertyChanged("ShowForm");
                OnPropertyChanged("ShowError");
                OnPropertyChanged("State");
            }
        }

        [Binding]
        public string LocTitleUserReport => Loc.Get("idTitleReport");

        [Binding]
        public string LocSummary => Loc.Get("idSummary");

        [Binding]
        public string LocDescription => Loc.Get("idDescription");

        [Binding]
        public string LocSendSave => Loc.Get("idSendSave");

        [Binding]
        public string LocSubmit => Loc.Get("idSubmit");

        [Binding]
        public string LocCancel => Loc.Get("idCancel");

        [Binding]
        public string LocUserReportSubmitting => Loc.Get("idSubmitting");

        [Binding]
        public string LocUserReportError => Loc.Get("idUserReportError");

        public string DescriptionPostfix
        {
            private get => descriptionPostfix;
            set
            {
                if (string.Equals(descriptionPostfix, value, StringComparison.Ordinal))
                    return;
                descriptionPostfix = value;
                OnPropertyChanged("DescriptionPostfix");
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Copies the current state first, so the flags are correct before any event arrives.
            State = UserReporting.State;

            UserReporting.ChangeState.AddListener(StateHandler);
            UserReporting.Progress.AddListener(ProgressHandler);
            UserReporting.ThumbnailView.AddListener(TextureHandler);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches from the service, which outlives this window.
            UserReporting.ChangeState.RemoveListener(StateHandler);
            UserReporting.Progress.RemoveListener(ProgressHandler);
            UserReporting.ThumbnailView.RemoveListener(TextureHandler);
        }

        protected override void Start()
        {
            base.Start();
            // Creating the report runs after the subscriptions made in Awake, so events raised
            // from then on reach the handlers.
            UserReporting.Create();
        }

        void StateHandler(UserReportingState state)
        {
            // Going from submitting back to idle means the submission finished, so the window
            // closes instead of showing the form again. Every other change is mirrored into State.
            if (State.Equals(UserReportingState.SubmittingForm) && state.Equals(UserReportingState.Idle))
            {
                Close();
            }
            else
            {
                State = state;
            }
        }

        void TextureHandler(Texture2D texture)
        {
            // Wraps the whole texture in a sprite pivoted at its centre and keeps its aspect ratio
            // in the image.
            thumbnailViewer.sprite = Sprite.Create(texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));
            thumbnailViewer.preserveAspect = true;
        }

        void ProgressHandler(float percent)
        {
            // Uses the standard percent specifier, so 0.25 becomes 25 percent with two decimals in
            // the current culture's style.
            Progress = $"{percent:P}";
        }

        [Binding]
        public void Submit()
        {
            // The category is the text of the selected dropdown option. The save is attached only
            // when the toggle exists and is on.
            UserReporting.Submit(categoryDropdown.options[categoryDropdown.value].text, summary.text, description.text + DescriptionPostfix, sendSave && sendSave.isOn, true);
        }

        [Binding]
        public void Close()
        {
            // Cancels the service's report before the window is released; this also runs when a
            // finished submission closes the window.
            UserReporting.Cancel();
            ReadyToClose();
        }
    }
}
