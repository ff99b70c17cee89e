/*
 * Zone info provider that returns String.Empty for both its name key and its name.
 */
using System;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public class DefaultZoneInfoProvider : ZoneInfoProvider
    {
        protected override string ZoneNameKey { get { return String.Empty; } }
        public override string Name => String.Empty;
    }
}
