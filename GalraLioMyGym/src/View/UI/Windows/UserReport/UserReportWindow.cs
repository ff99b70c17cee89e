/*
 * Sets up the user report window by turning its options into the postfix that the view model
 * appends to the report description.
 */
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    public class UserReportWindow : Window<UserReportWindowViewModel, UserReportWindowOptions>
    {
        public override WindowType Type => new UserReportWindowType();
        protected override UserReportWindowOptions DefaultOptions => new UserReportWindowOptions();

        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        protected override void ParseOptions(UserReportWindowOptions opts)
        {
            if (opts.IncludeProfileId)
            {
                // Appends to the options object itself, so the profile id line becomes part of
                // AdditionalInformation.
                opts.AdditionalInformation += "\nProfileId: " + LocallySavedData.ProfileId;
            }
            
            // Non-empty text is wrapped in square brackets; null or empty text yields no postfix.
            ViewModel.DescriptionPostfix = opts.AdditionalInformation?.Length > 0 ? $"[{opts.AdditionalInformation}]" : string.Empty;
        }
    }
}
