/*
 * Composes a support email from the injected SupportRequest and opens it as a mailto link in the
 * device's mail handler. The subject is the request's topic, with the profile ID and the
 * application version appended when the request asks for them, and both subject and body are
 * URL-escaped through MyEscapeURL. When AppSettings holds no support address, nothing is opened.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;
using UnityEngine;

namespace GalraLio.MyGym.Strange.Commands.Technical
{
    public class ContactSupportCommand : Command
    {
        #region Dependencies

        [Inject] public SupportRequest SupportRequest { get; set; }
        [Inject] public AppSettings AppSettings { get; set; }
        [Inject] public LocallySavedData LocallySavedData { get; set; }

        #endregion


        #region Commands execution

        public override void Execute()
        {
            string supportEmail = AppSettings.Data.SupportEmail;
            string topic = SupportRequest.Topic;
            if (SupportRequest.IncludeProfileId)
            {
                // For example, topic "Bug" with both flags set becomes "Bug; Profile ID: "
                // followed by the id, then "; v." and the version.
                topic += string.Format("; Profile ID: {0}", LocallySavedData.ProfileId);
            }
            if (SupportRequest.IncludeApplicationVersion)
            {
                topic += string.Format("; v.{0}", Application.version);
            }

            if (!string.IsNullOrEmpty(supportEmail))
            {
                Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", supportEmail,
                    MyEscapeURL(topic), MyEscapeURL(SupportRequest.Message)));
            }
        }

        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        #endregion
    }
}
