using System;
using UnityEngine;

namespace Soomla.Traceback.Integrations
{
	/// <summary>
	/// Describes one ad network to the tracking layer: its internal name, display name, version,
	/// and the native iOS and Android libraries to bundle.
	/// </summary>
	public class AppLovinTracebackIntegration : NativeTracebackIntegration
	{
		/// <summary>
		/// TAG for logging.
		/// </summary>
		private const string TAG = "SoomlaTraceback AppLovinIntegration";

		/// <summary>
		/// The single shared instance of this class.
		/// </summary>
		private static AppLovinTracebackIntegration instance = null;
		
		private AppLovinTracebackIntegration() { }
		
		/// <summary>
		/// Created lazily on first access with no locking, so first use from two threads at once
		/// could build two instances.
		/// </summary>
		private static AppLovinTracebackIntegration Instance {
			get {
				if (instance == null) {
					instance = new AppLovinTracebackIntegration();
				}
				return instance;
			}
		}
		

		
		/**
		 * This method returns your provider's id.
		 */
		public override string GetIntegrationName()
		{
			return "applovin";
		}

		public override string GetIntegrationDisplayName()
		{
			return "AppLovin";
		}

		public override string GetIntegrationVersion()
		{
			 return "2.2.1";
		}


		public override string[] GetDependencies()
		{
			// Return a string array containing the paths to the dependencies for this integration:
            return new String[]{"Plugins/iOS/SoomlaTraceback/libAppLovinTracebackIntegration.a", "Plugins/Android/SoomlaTraceback/libs/AppLovinTracebackIntegration.jar"};
		}

        public override string GetiOSClassName()
        {
            // Empty string, not null, returned for the native class name.
            return "";
        }
        
        public override string GetAndroidClassName()
        {
            return "";
        }
		
		
	}
	
}
