/*
 * Keeps one LanguageHelper, created by the static constructor and reached through Instance. Its
 * ResourceManager looks up localized resources tied to the LanguageHelper type.
 */
using System.Resources;

namespace SELSALIO.SignageMonitor.SDK.Driver.CommonDriver
{
    public sealed class LanguageHelper
    {
        private static readonly LanguageHelper instance;
        private System.Resources.ResourceManager _resourceManager;

        static LanguageHelper()
        {
            instance = new LanguageHelper();
        }

        private LanguageHelper()
        {
            // The manager derives its base name and assembly from this type, so the resource files
            // must carry that name to be found.
            ResourceManager = new System.Resources.ResourceManager(typeof(LanguageHelper));
        }

        public static LanguageHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The texts of LanguageHelper.resx, and of LanguageHelper.ko.resx for Korean.
                return _resourceManager;
            }
            private set
            {
                _resourceManager = value;
            }
        }
    }
}
