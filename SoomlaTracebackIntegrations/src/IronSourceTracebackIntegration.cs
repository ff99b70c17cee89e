/*
 * Describes an IronSource integration to the NativeTracebackIntegration base by overriding its
 * accessors with fixed values: an identifier, a display name, a version string, native library
 * paths and class names. A single instance is created lazily through a private property, because
 * the constructor is private.
 */
using Soomla.Traceback;

namespace Soomla.Traceback.Integrations
{
    public class IronSourceTracebackIntegration : NativeTracebackIntegration
    {
        #region Constants

        private const string TAG = "SoomlaTraceback IronSourceIntegration";

        #endregion

        #region Ctors

        /// <summary>
        /// Being private, this leaves Instance as the only way to get an object of this class.
        /// </summary>
        private IronSourceTracebackIntegration()
        {
        }

        private static IronSourceTracebackIntegration instance;

        /// <summary>
        /// Builds the object on first access and returns that same object on every later access.
        /// </summary>
        private static IronSourceTracebackIntegration Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IronSourceTracebackIntegration();
                }

                return instance;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// This identifier differs from the display name returned below.
        /// </summary>
        public override string GetIntegrationName()
        {
            return "supersonic";
        }

        public override string GetIntegrationDisplayName()
        {
            return "IronSource";
        }

        public override string GetIntegrationVersion()
        {
            return "3.2.2";
        }

        /// <summary>
        /// A new array is built on each call, holding one iOS static library path and one Android
        /// jar path.
        /// </summary>
        public override string[] GetDependencies()
        {
            return new [] {
                "Plugins/iOS/SoomlaTraceback/libIronSourceTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/IronSourceTracebackIntegration.jar"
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
        #endregion

    }
}
