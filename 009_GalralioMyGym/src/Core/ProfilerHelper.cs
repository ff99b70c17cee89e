using UnityEngine;
using UnityEngine.Profiling;

namespace GalraLio.MyGym.Core
{
    public class ProfilerHelper : MonoBehaviour
    {
        protected void Awake()
        {
        }
    }
}
