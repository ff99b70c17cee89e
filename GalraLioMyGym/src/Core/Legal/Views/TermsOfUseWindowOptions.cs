/*
 * Carries the action to run once the user accepts the terms of use.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class TermsOfUseWindowOptions : IWindowOptions
    {
        public Action OnAccepted { get; set; }
    }
}
