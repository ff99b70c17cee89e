/*
 * Scene component that returns a new system-clock RealDateTime on every read.
 */
#region

using UnityEngine;

#endregion

namespace GalraLio.MyGym.Core
{
    public class DateTimeProvider : MonoBehaviour
    {
        public IDateTime DateTime
        {
            get { return new RealDateTime(); }
        }
    }
}
