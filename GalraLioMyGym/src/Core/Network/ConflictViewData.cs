#if !JAPAN_AS_USSR && !UNITY_TVOS && (!UNITY_WEBGL || YANDEX_GAMES)
using System;

namespace GalraLio.MyGym.Core.Network
{
    public class ConflictViewData
    {
        public int CloudLevel;
        public string CloudExp;
        public float CloudExpRatio;
        public TimeSpan CloudDateAgo;
        public int DeviceLevel;
        public string DeviceExp;
        public float DeviceExpRatio;
        public TimeSpan DeviceDateAgo;
    }
}
#endif
