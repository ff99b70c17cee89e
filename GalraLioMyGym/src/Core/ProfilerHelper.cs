/*
 * Unity component whose Awake body is empty, so it performs no work.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public class ProfilerHelper : MonoBehaviour
    {
        protected void Awake()
        {
        }
    }
}
