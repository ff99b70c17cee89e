/*
 * Opens the device's mail client through a mailto link to the configured support email. The
 * support request's topic becomes the subject and its message the body. Nothing happens when no
 * email is configured.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core;
using UnityEngine;

namespace GalraLio.MyGym.Strange.Commands.Technical {
    public class ContactSupportCommand : strange.extensions.command.impl.Command {
        #region Constructor
        public ContactSupportCommand() {
        }
        #endregion // Constructor

        #region Injections
        [Inject]
        public SupportRequest SupportRequest { get; set; }

        [Inject]
        public AppSettings AppSettings { get; set; }
        #endregion // Injections

        #region Api
        public override void Execute() {
            var email = this.AppSettings.Data.SupportEmail;
            if ( !string.IsNullOrEmpty( email ) ) {
                Application.OpenURL( $"mailto:{email}?subject={this.MyEscapeURL( this.SupportRequest.Topic )}&body={this.MyEscapeURL( this.SupportRequest.Message )}" );
            }
        }
        #endregion // Api

        #region Logic
        string MyEscapeURL( string url ) {
            return WWW.EscapeURL( url ).Replace( "+", "%20" );
        }
        #endregion // Logic
    }
}
