/*
 * Starts the catalogue: it reads and validates the configuration, chooses the languages from the
 * arguments and loads translations, then sets up DatabaseAccess, reads the registered databases
 * and loads the first one's product data.
 */
using System;
using System.Linq;
using StandardOfflinePlugin.Controller;
using StandardOfflinePlugin.DataAccess;
using StandardOfflinePlugin.Search;
using StandardOfflinePlugin.Translations.Repository;

namespace StandardOfflinePlugin
{
    public class Program
    {
        /// <summary>
        /// args[0] is the database language and args[1] the UI language, both as LCIDs.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var configurationController = ControllerLocator.ConfigurationController;
            configurationController.ReadConfiguration();
            configurationController.ValidateConfiguration();
            ControllerLocator.LanguageController.ChooseLanguage(args);
            ResourceRepository.SetLogger(ControllerLocator.LoggingController.Factory.CreateForType<Program>());
            // This needs the configuration read first, for DefaultLanguage, and ChooseLanguage run
            // first, for UiLangId.
            ResourceRepository.LoadTranslations(ControllerLocator.LanguageController.UiLangId, configurationController.Configuration.DefaultLanguage);

            var dataAccess = new DatabaseAccess();
            ControllerLocator.DataAccessController.DataBaseAccess = dataAccess;
            // This handler is subscribed before LoadProductData, so the search values are rebuilt
            // from all read articles each time ArticlesRead fires.
            dataAccess.ArticlesRead += () => dataAccess.SearchValues = new SearchEngine().GetSearchValues(
                dataAccess.Articles.Values.ToList(), configurationController.Configuration.SearchCriteria);
            dataAccess.Databases = dataAccess.GetDatabasesFromRegistry();
            // First() throws InvalidOperationException when Databases is empty.
            dataAccess.CurrentDatabase = dataAccess.Databases.First();
            dataAccess.LoadProductData(dataAccess.CurrentDatabase.FolderPath);
        }
    }
}
