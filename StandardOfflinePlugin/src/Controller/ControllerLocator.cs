/*
 * Holds one shared instance of each controller in public static fields, created by the static
 * constructor the first time the type is used.
 */
using System.ComponentModel.Design;
using System.Security;

namespace StandardOfflinePlugin.Controller
{
    public class ControllerLocator
    {
        public static DataAccessController DataAccessController;
        public static LoggingController LoggingController;
        public static LanguageController LanguageController;
        public static ConfigurationController ConfigurationController;

        public ControllerLocator()
        {
        }

        static ControllerLocator()
        {
            DataAccessController = new DataAccessController();
            // LoggingController must exist before LanguageController and ConfigurationController,
            // whose constructors read LoggingController.Factory through this class.
            LoggingController = new LoggingController();
            LanguageController = new LanguageController();
            ConfigurationController = new ConfigurationController();
        }
    }
}
