/*
 * Carries the same four values, namely level, experience text, experience ratio and time elapsed,
 * once for the cloud copy and once for the device copy.
 */
using System;

namespace GalraLio.MyGym.Core.Network
{
	internal struct ConflictViewData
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
