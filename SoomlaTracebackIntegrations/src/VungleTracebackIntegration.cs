/*
 * Describes the Vungle integration to the Traceback framework by overriding
 * NativeTracebackIntegration with fixed values: a lookup name, a display name, a version and the
 * native library paths it depends on. A single instance is created lazily.
 */
using Soomla;

namespace Soomla.Traceback.Integrations
{		
    public class VungleTracebackIntegration : NativeTracebackIntegration {
        private const string TAG = "SoomlaTraceback VungleIntegration";
        private static VungleTracebackIntegration instance;

        /// <summary>
        /// Being private, it leaves Instance as the only way to get an object.
        /// </summary>
        private VungleTracebackIntegration() {}

        /// <summary>
        /// Builds the instance on the first read and returns that same object on every later read.
        /// </summary>
        private static VungleTracebackIntegration Instance {
            get {
                if(instance == null) {
                    instance = new VungleTracebackIntegration();
                }
                return instance;
            }
        }

        public override string GetIntegrationName() {
            return "vungle";
        }

        public override string GetIntegrationDisplayName() {
            return "Vungle";
        }

        public override string GetIntegrationVersion() {
            return "3.3.1";
        }

        /// <summary>
        /// One path points to the iOS static library and the other to the Android jar.
        /// </summary>
        public override string[] GetDependencies() {
            return new[] { "Plugins/iOS/SoomlaTraceback/libVungleTracebackIntegration.a",
                           "Plugins/Android/SoomlaTraceback/libs/VungleTracebackIntegration.jar"};
        }

        public override string GetiOSClassName() {
            return "";
        }

        public override string GetAndroidClassName() {
            return "";
        }
    }
}
