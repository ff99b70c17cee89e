/*
 * Supplies the NativeTracebackIntegration base with fixed values for a Unity Ads integration: an
 * identifier, a display name, a version string and the iOS and Android native library paths it
 * depends on. Every override returns a constant, and the only state is one lazily created
 * instance.
 */
using UnityEngine;
using Soomla.Traceback;

namespace Soomla.Traceback.Integrations {
    public class UnityAdsTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback UnityAdsIntegration";

        private static UnityAdsTracebackIntegration instance;
        /// <summary>
        /// A private constructor means no code outside this class can create an instance, so
        /// instances come from the Instance property.
        /// </summary>
        private UnityAdsTracebackIntegration() { }
        private static UnityAdsTracebackIntegration Instance {
            get {
                // The instance is created on first access and the same object is returned after
                // that.
                if(instance == null) {
                    instance = new UnityAdsTracebackIntegration();
                }
                return instance;
            }
        }

        /**
         * Overriding interface functions
         */
        public override string GetIntegrationName() {
            return "unityads";
        }

        public override string GetIntegrationDisplayName() {
            return "UnityAds";
        }

        public override string GetIntegrationVersion() {
            return "3.2.0";
        }

        public override string[] GetDependencies() {
            // Lists one dependency per platform, a static library for iOS and a jar for Android.
            return new string[] { 
                "Plugins/iOS/SoomlaTraceback/libUnityAdsTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/UnityAdsTracebackIntegration.jar",
            };
        }

        /// <summary>
        /// Returns an empty string instead of a class name, as GetAndroidClassName does.
        /// </summary>
        public override string GetiOSClassName() {
            return "";
        }

        public override string GetAndroidClassName() {
            return "";
        }
    }
}
