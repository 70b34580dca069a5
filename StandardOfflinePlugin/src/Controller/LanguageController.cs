/*
 * Picks the database and UI languages from command-line arguments, checks them against the
 * configured language list, and applies the UI language to the current thread's culture.
 * ChooseLanguage needs ConfigurationController.Configuration loaded first, since both helpers read
 * Languages from it. An unsupported database language becomes 0, while an unsupported UI language
 * becomes DefaultLanguage.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Dial.Infrastructure.Logging;

namespace StandardOfflinePlugin.Controller
{
    public class LanguageController
    {
        private readonly ILogger _logger;
        public int DatabaseLanguage;
        public int GuiLanguage;

        public LanguageController()
        {
            _logger = ControllerLocator.LoggingController.Factory.CreateForType<LanguageController>();
        }

        public int UiLangId => GuiLanguage;

        public void ChooseLanguage(string[] args)
        {
            int databaseLanguage = GetDatabaseLanguageFromArguments(args);
            int uiLanguage = GetUiLanguageFromArguments(args);
            // The CultureInfo is built before either field is assigned, so if it throws for an
            // unknown LCID, both fields keep their previous values.
            var culture = new CultureInfo(uiLanguage);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            DatabaseLanguage = databaseLanguage;
            GuiLanguage = uiLanguage;
        }

        private int GetDatabaseLanguageFromArguments(string[] args)
        {
            var dbLangId = 0;
            // args[0] is the database LCID; if it is missing or not numeric, the current culture's
            // LCID is used instead, e.g. no arguments on culture 1031 gives 1031.
            if (args.Length > 0)
            {
                if (!int.TryParse(args[0], out dbLangId))
                {
                    dbLangId = Thread.CurrentThread.CurrentCulture.LCID;
                }
            }
            else
            {
                dbLangId = Thread.CurrentThread.CurrentCulture.LCID;
            }
            if (!ControllerLocator.ConfigurationController.Configuration.Languages.Contains(dbLangId))
            {
                // An unsupported database language yields 0 rather than the configured default.
                return 0;
            }
            return dbLangId;
        }

        private int GetUiLanguageFromArguments(string[] args)
        {
            var uiLangId = 0;
            // args[1] is the UI LCID, with the current UI culture as the fallback when it is
            // missing or not numeric.
            if (args.Length > 1)
            {
                if (!int.TryParse(args[1], out uiLangId))
                {
                    uiLangId = Thread.CurrentThread.CurrentUICulture.LCID;
                }
            }
            else
            {
                uiLangId = Thread.CurrentThread.CurrentUICulture.LCID;
            }
            // Zero is rejected explicitly, so an argument of "0" yields DefaultLanguage even if 0
            // were in Languages.
            if (uiLangId == 0 || !ControllerLocator.ConfigurationController.Configuration.Languages.Contains(uiLangId))
            {
                return ControllerLocator.ConfigurationController.Configuration.DefaultLanguage;
            }
            return uiLangId;
        }
    }
}
