/*
 * Runs the legal startup check as a command and holds the command until the asynchronous check
 * finishes.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal
{
    public class CheckLegalIssuesCommand : Command
    {
        [Inject]
        public IUserLegal UserLegal { get; set; }

        public override async void Execute()
        {
            // Retain keeps the command from being released during the await, and Release
            // afterwards lets it go.
            Retain();
            await UserLegal.PerformStartupCheck();

            Release();
        }
    }
}
