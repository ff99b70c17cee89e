/*
 * Splits the privacy policy table text into a leading version number and the policy body, and
 * exposes both together with the terms of use text for the legal windows.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Legal
{
    public class LegalDataProvider
    {
        [Inject]
        public DataTables DataTables { get; set; }

        public string PrivacyPolicy { get; private set; }
        public string TermsOfUse { get; private set; }
        public int Version { get; private set; }

        [PostConstruct]
        public void Init()
        {
            var privacyPolicyText = DataTables.PrivacyPolicy;
            
            // First line contains a version while the rest of a text
            // contains actual legal information
            var lineBreak = privacyPolicyText.IndexOf('\n');
            // Substring(lineBreak) keeps the newline at the start of the body, so "3\nText" gives
            // Version 3 and PrivacyPolicy "\nText". If the text has no newline, IndexOf returns -1
            // and Substring throws.
            PrivacyPolicy = privacyPolicyText.Substring(lineBreak);
            // A first line that is not an integer makes int.Parse throw a FormatException.
            Version = int.Parse(privacyPolicyText.Substring(0, lineBreak));
            
            TermsOfUse = DataTables.TermsOfUse;
        }
    }
}
