/*
 * Implements IDateTime directly on the system clock, with local time for Now and UTC for UtcNow.
 */
#region

using System;

#endregion

namespace GalraLio.MyGym.Core
{
    public class RealDateTime : IDateTime
    {
        public System.DateTime Now
        {
            get { return System.DateTime.Now; }
        }

        public System.DateTime UtcNow
        {
            get { return System.DateTime.UtcNow; }
        }
    }
}
