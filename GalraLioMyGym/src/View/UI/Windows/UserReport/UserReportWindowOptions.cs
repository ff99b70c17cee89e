/*
 * Defaults include the profile id and add no extra text to reports.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    public class UserReportWindowOptions : IWindowOptions
    {
        public bool IncludeProfileId = true;
        public string AdditionalInformation = string.Empty;
    }
}
