/*
 * Scene component whose DateTime property builds a new RealDateTime on every read, so callers
 * always read the system clock.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core
{
#pragma warning disable
    public class DateTimeProvider : MonoBehaviour
    {
        public IDateTime DateTime
        {
            get => new RealDateTime();
        }
    }
#pragma warning restore
}
