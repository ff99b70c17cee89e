/*
 * Describes an AdColony integration for the native traceback framework by overriding
 * NativeTracebackIntegration with a fixed name, display name, version and native library paths,
 * and keeps one lazily created instance behind a private constructor.
 */
using Soomla.Traceback;

namespace Soomla.Traceback.Integrations {
    public class AdColonyTracebackIntegration : NativeTracebackIntegration {
        
        /** Private Members **/
        
        private const string TAG = "SoomlaTraceback AdColonyIntegration";
        
        /** Private Methods **/
        
        private AdColonyTracebackIntegration() { }

        private static AdColonyTracebackIntegration instance = null;

        /// <summary>
        /// Creates the instance on first read and returns that same object on every later read;
        /// being private, it is reachable only from within this class.
        /// </summary>
        private static AdColonyTracebackIntegration Instance {
            get {
                if (instance == null) {
                    instance = new AdColonyTracebackIntegration();
                }

                return instance;
            }
        }
        
        public override string GetIntegrationName() {
            return "adcolony";
        }
        
        public override string GetIntegrationDisplayName() {
            return "AdColony";
        }
        
        public override string GetIntegrationVersion() {
            return "3.2.1";
        }
        
        /// <summary>
        /// Lists one iOS static library and one Android jar, both as paths under Plugins.
        /// </summary>
        public override string[] GetDependencies() {
            return new string[]{
                "Plugins/iOS/SoomlaTraceback/libAdColonyTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/AdColonyTracebackIntegration.jar"
            };
        }
        
        public override string GetiOSClassName() {
            return "";
        }
        
        public override string GetAndroidClassName() {
            return "";
        }
    }
}
