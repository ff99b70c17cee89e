/*
 * Carries the callback that receives the under-16 flag first and the consent answer second.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class ConsentWindowOptions : IWindowOptions
    {
        public Action<bool, bool> ResultCallback { get; set; }
    }
}
