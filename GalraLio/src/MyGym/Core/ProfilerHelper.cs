/*
 * Unity component whose Awake hook runs no code.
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
