// Stand-in for the Unity engine's audio mixer (UnityEngine.Audio): an AudioMixer keeps its exposed
// parameters as named values; nothing is played.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter; every name counts as exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        /// <summary>False (and 0) for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return m_Parameters.TryGetValue(name, out value);
        }
    }
}
