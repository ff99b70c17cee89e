/*
 * Keeps the user's legal state in a saved component and drives the terms and consent windows. The
 * state is the under-16 flag, terms acceptance with its version, and the data-processing consent.
 * PerformStartupCheck returns at once when consent was revoked or when the stored acceptance
 * covers the current version. Otherwise it opens the terms window and completes only after the
 * user accepts and then answers the consent window. Each window is bridged to async code by a
 * TaskCompletionSource that its callback completes. The data field is set by InitDefaultData or
 * Deserialize, which must run before any other member reads it.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Legal.Views;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal
{
    [SaveComponent("Legal")]
    public class LegalSaveModel : IComponentSave
    {
        public bool IsUnder16 { get; set; }
        public bool TermsOfUseAccepted { get; set; }
        /// <summary>
        /// Revoked means the terms are no longer accepted although some version once was. A save
        /// with LastAcceptedTermsOfUseVersion 2 and TermsOfUseAccepted false is revoked, while a
        /// fresh save with version 0 is not.
        /// </summary>
        public bool ConsentRevoked => !TermsOfUseAccepted && LastAcceptedTermsOfUseVersion != 0;
        public int LastAcceptedTermsOfUseVersion { get; set; }
        public bool PersonalDataProcessingConsentGiven { get; set; }
    }

    public class UserLegal : LogicComponent, IUserLegal, IPersistent<LegalSaveModel>
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public LegalDataProvider LegalDataProvider { get; set; }

        private LegalSaveModel data;

        /// <summary>
        /// Only a stored true answer short-circuits; a stored refusal leads to the consent window
        /// being shown again.
        /// </summary>
        public async Task<bool> TryGetConsentToProcessPersonalDataAsync()
        {
            // If user has already given the consent then
            // there is no point in asking him to do it again
            if (HasGivenConsentToProcessPersonalData)
            {
                return true;
            }
            
            var tcs = new TaskCompletionSource<bool>();
            WindowWithOptionsRequest.Dispatch(new LegalConsent(), new ConsentWindowOptions
            {
                ResultCallback = (isUnder16, consent) =>
                {
                    // The age flag is written from inside the window callback, before the awaited
                    // result is stored.
                    data.IsUnder16 = isUnder16;
                    tcs.SetResult(consent);
                }
            });

            var result = await tcs.Task;
            data.PersonalDataProcessingConsentGiven = result;
            Debug.Log($"Consent to process personal data: {result}");
            
            // Saving here persists both the consent and the IsUnder16 value set in the callback.
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return result;
        }

        public async Task<bool> PerformStartupCheck()
        {
            // A revoked consent makes the check fail without showing the terms window again.
            if (data.ConsentRevoked)
            {
                return false;
            }
            
            if (AcceptedCurrentRules())
            {
                return true;
            }

            var tcs = new TaskCompletionSource<bool>();
            // The task is completed only from OnTermsOfUseAccepted, so the await lasts until the
            // user accepts the terms.
            WindowWithOptionsRequest.Dispatch(new TermsOfUse(), new TermsOfUseWindowOptions
            {
                OnAccepted = () => OnTermsOfUseAccepted(tcs)
            });
            return await tcs.Task;
        }

        private bool AcceptedCurrentRules()
        {
            if (!data.TermsOfUseAccepted)
            {
                return false;
            }

            // Acceptance counts only for the current version or a later one. A stored version 3
            // against a current version 4 returns false, and the terms window is shown again.
            return data.LastAcceptedTermsOfUseVersion >= LegalDataProvider.Version;
        }

        /// <summary>
        /// Acceptance and its version are saved before consent is requested, so acceptance persists
        /// even if the consent step is never answered. The startup check's result is the consent
        /// answer, not the acceptance.
        /// </summary>
        private async void OnTermsOfUseAccepted(TaskCompletionSource<bool> tcs)
        {
            data.TermsOfUseAccepted = true;
            data.LastAcceptedTermsOfUseVersion = LegalDataProvider.Version;
            ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            var result = await TryGetConsentToProcessPersonalDataAsync();
            tcs.SetResult(result);
        }

        public bool HasGivenConsentToProcessPersonalData => data.PersonalDataProcessingConsentGiven;
        public Priority LoadPriority => Priority.Simple;
        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
        {
        }

        public void OnLoadSkipped()
        {
        }

        public void InitDefaultData()
        {
            // A fresh model starts with every flag false and version 0, so the first startup check
            // shows the terms window.
            data = new LegalSaveModel();
        }

        /// <summary>
        /// Returns the live model instance that the other members mutate.
        /// </summary>
        public LegalSaveModel Serialize() => data;

        /// <summary>
        /// Adopts the loaded instance as the live state and reports success.
        /// </summary>
        public bool Deserialize(LegalSaveModel save)
        {
            data = save;
            return true;
        }
    }
}
