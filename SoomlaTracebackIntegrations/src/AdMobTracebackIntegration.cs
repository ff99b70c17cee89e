/*
 * Describes the AdMob integration to its NativeTracebackIntegration base through fixed values: an
 * identifier, a display name, a version, an iOS library path and an Android jar path as
 * dependencies, and empty native class names for both platforms.
 */
using UnityEngine;

namespace Soomla.Traceback.Integrations
{         
	/// This is the AdMob integration class which derives from NativeTracebackIntegration.
	public class AdMobTracebackIntegration : NativeTracebackIntegration
	{
		private const string TAG = "SoomlaTraceback AdMobIntegration";
		
		private static AdMobTracebackIntegration instance;
		
		/// <summary>
		/// Private so that objects come only from Instance, which creates one on first access and
		/// returns that same object afterwards.
		/// </summary>
		private AdMobTracebackIntegration () {}
		private static AdMobTracebackIntegration Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new AdMobTracebackIntegration();
				}
				return instance;
			}
		}
		
		public override string GetIntegrationName() {
			return "admob";
		}
		
		public override string GetIntegrationDisplayName() {
			return "AdMob";
		}
		
		public override string GetIntegrationVersion() {
			return "2.2.0";
		}
		
		public override string[] GetDependencies() {
			return new string[]{
					"Plugins/iOS/SoomlaTraceback/libAdMobTracebackIntegration.a",
					"Plugins/Android/SoomlaTraceback/libs/AdMobTracebackIntegration.jar"
			};
		}
		
		public override string GetiOSClassName()
		{
			 return "";    
		}

		public override string GetAndroidClassName()
		{
			return "";
		}
		
	}
}
