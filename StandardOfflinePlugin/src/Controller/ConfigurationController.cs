/*
 * Loads the plugin configuration from an embedded JSON resource into Configuration, checks it
 * against a fixed series of rules, and picks the UI font from it. ReadConfiguration must run
 * before ValidateConfiguration or Font, since both dereference Configuration. Validation stops at
 * the first rule that fails and reports it as an InvalidConfigException with a translated message.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using StandardOfflinePlugin.Impl.Validation;
using StandardOfflinePlugin.Models;
using StandardOfflinePlugin.Resources;
using StandardOfflinePlugin.Translations.Resources;
using Dial.Infrastructure.Logging;
using System.Drawing;

namespace StandardOfflinePlugin.Controller
{
    public class ConfigurationController
    {
        /// <summary>
        /// Null until ReadConfiguration runs; LanguageController reads Languages and
        /// DefaultLanguage straight from this field.
        /// </summary>
        public ConfigurationModel Configuration;
        private ILogger _logger;
        public ConfigurationController()
        {
            // This needs ControllerLocator.LoggingController to be set already, which the
            // locator's static constructor does before creating this controller; the logger is
            // created for the ControllerLocator type rather than this class.
            _logger = ControllerLocator.LoggingController.Factory.CreateForType<ControllerLocator>();
        }

        public void ValidateConfiguration()
        {
            var validator = new ConfigurationValidator(Configuration);
            var searchCriteriaValidator = new SearchCriteriaValidator();
            if (!validator.AreLanguagesValid())
            {
                throw new InvalidConfigException(ErrorMessages.LanguageListEmpty);
            }
            // Regions and multiple databases may each be enabled alone, but not both together.
            if (Configuration.EnableMultipleDatabases && Configuration.EnableRegions)
            {
                throw new InvalidConfigException(
                    ErrorMessages.BothRegionsAndMultipleDatabasesActive);
            }
            if (!validator.IsDefaultLanguageSupported())
            {
                throw new InvalidConfigException(
                    string.Format(ErrorMessages.DefaultLanguageNotSupported, Configuration.DefaultLanguage));
            }
            // LastInvalidSearchCriterion is read right after the failing call, so the message
            // names the criterion rejected by that check.
            if (!searchCriteriaValidator.AreResultListColumnsValid(Configuration.ResultListOutput))
            {
                throw new InvalidConfigException(
                    string.Format(ErrorMessages.InvalidResultListCriterion,
                        searchCriteriaValidator.LastInvalidSearchCriterion));
            }
            if (!validator.IsResultListOrderedByValid())
            {
                throw new InvalidConfigException(
                    string.Format(ErrorMessages.InvalidResultlistSortation, Configuration.ResultListOrderedBy));
            }
            // The same validator is reused here, so LastInvalidSearchCriterion now reflects this
            // check rather than the result-list check.
            if (!searchCriteriaValidator.AreSearchCriteriaValid(Configuration.SearchCriteria))
            {
                throw new InvalidConfigException(
                    string.Format(ErrorMessages.InvalidSearchCriterion, searchCriteriaValidator.LastInvalidSearchCriterion));
            }
        }

        public void ReadConfiguration()
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StreamReader sr = new StreamReader(new MemoryStream(Resource.configuration)))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                Configuration = serializer.Deserialize<ConfigurationModel>(reader);
            }

            // Too many search criteria is not fatal: the user is warned in the log and by a
            // message box, then the list is cut to its first five, e.g. seven entries keep indices
            // 0 to 4.
            if (Configuration.SearchCriteria.Count > 5)
            {
                _logger.Warn(ErrorMessages.MoreThan5SearchCriteriaAreNotAllowed);
                MessageBox.Show(ErrorMessages.MoreThan5SearchCriteriaAreNotAllowed);
                Configuration.SearchCriteria = Configuration.SearchCriteria.Take(5).ToList();
            }
        }
        /// <summary>
        /// gets the font family for the UI language, or the default font if none is set for it
        /// </summary>
        public FontFamily Font => Configuration.LanguageDependentFonts.Any(x => x.Key == ControllerLocator.LanguageController.UiLangId) ? new FontFamily(Configuration.LanguageDependentFonts.FirstOrDefault(x => x.Key == ControllerLocator.LanguageController.UiLangId).Value) : new FontFamily(Configuration.DefaultFont);
    }
}
