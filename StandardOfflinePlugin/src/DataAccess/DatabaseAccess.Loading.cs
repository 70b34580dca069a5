/*
 * Finds a catalogue folder's database and search table, opens the database once to read its
 * timestamp, and has an ArticleStructureGenerator read the articles from the search table.
 * LoadProductData is the startup path and raises ArticlesRead once the generator reports
 * StructureCreated. LoadArticlesFromNewDatabase is the runtime path and raises DatabaseChanged
 * instead. Both first call BuildDataPaths, which sets DbFileFolder and the two private paths that
 * InitDba and the generator then read. The handlers replace Articles, Regions and Groups with the
 * generator's collections, so code holding an older reference keeps the old data.
 */
using Dial.Infrastructure.Logging;
using StandardOfflinePlugin.Controller;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandardOfflinePlugin.DataAccess
{
   public partial class DatabaseAccess
   {
      #region Fields

      /// <summary>
      /// Fixed name of the database file inside every catalogue folder; GetDatabaseInfo and
      /// GetInfoFromDatabase in the other part of this class also build paths with it.
      /// </summary>
      private const string _databaseFileName = "Catalogue.dxb";
      /// <summary>
      /// Format pattern with one placeholder for a language ID; for ID 7 it gives
      /// SearchTable(7).zip.
      /// </summary>
      private const string _searchZipFile = "SearchTable({0}).zip";
      private Dial.PlugInComponents.ArticleStructureGenerator _articleStructureGenerator;
      private ILogger _logger;

      /// <summary>
      /// Articles and Regions start empty from the constructor and are swapped for the generator's
      /// collections when a structure is created; Groups is not set in the constructor and stays
      /// null until then.
      /// </summary>
      public ConcurrentDictionary<int, Dial.PlugInComponents.Model.Article> Articles;
      public ConcurrentDictionary<int, Dial.PlugInComponents.Model.Region> Regions;
      public ConcurrentDictionary<string, Dial.PlugInComponents.Model.Group> Groups;
      public Dictionary<string, List<string>> SearchValues;
      #endregion

      #region Properties

      public string DbFileFolder { get; set; }

      private string _dbFilePath { get; set; }
      private string _stFilePath { get; set; }

      public List<StandardOfflinePlugin.Models.DatabaseInfo> Databases;
      public List<Dial.PlugInComponents.RegistryManager.RegistryDatabaseInfo> RegistryDatabaseInfos;
      public Dial.PlugInComponents.RegistryManager.RegistryCatalogueInfo CatalogueInfo;


      public NewDatabaseSupport.NewDbSupporter NewDbAccess { get; set; }
      public Structure.DBA Dba { get; set; }
      /// <summary>
      /// Set by InitDba to the raw string of the database status entry DBTimestamp; it keeps its
      /// previous value when InitDba fails.
      /// </summary>
      public string DatabaseTimeStamp;
      public StandardOfflinePlugin.Models.DatabaseInfo CurrentDatabase { get; set; }

      #endregion
      
      public DatabaseAccess()
      {
         _logger = ControllerLocator.LoggingController.Factory.CreateForType<DatabaseAccess>();
         Databases = new List<StandardOfflinePlugin.Models.DatabaseInfo>();
         Articles = new ConcurrentDictionary<int, Dial.PlugInComponents.Model.Article>();
         Regions = new ConcurrentDictionary<int, Dial.PlugInComponents.Model.Region>();
         SearchValues = new Dictionary<string, List<string>>();
      }

      /// <summary>
      /// Initalizes Database access with given dbFilePath
      /// </summary>
      /// <param name="dbFilePath"></param>
      private Structure.DBA InitDba(string dbFilePath)
      {
         // Any failure, whether in the constructor, while opening or while reading, is logged and
         // turns into a null result, so Dba can be null after either load method.
         try
         {
            // The connection is opened only to read the timestamp and is closed again, also when
            // reading fails. The returned instance is left closed.
            var dba = new Structure.DBA(dbFilePath);
            // Caches are bounded by size, at most 100 articles and 1000 items.
            dba.UseCatalogueCache = true;
            dba.ArticleCacheLimit = 100;
            dba.ArticleCacheStrategy = Structure.DBA.CacheStrategy.Size;
            dba.ItemCacheLimit = 1000;
            dba.ItemCacheStrategy = Structure.DBA.CacheStrategy.Size;
            dba.OpenDBConnection();
            try
            {
               this.DatabaseTimeStamp = dba.GetDatabaseStatus("DBTimestamp", false);
            }
            finally
            {
               dba.CloseDBConnection();
            }
            return dba;
         }
         catch (System.Exception ex)
         {
            _logger.Error(ex, string.Format(Translations.Resources.ErrorMessages.FailedToInitDba, ex.Message));
         }
         return null;
      }

      /// <summary>
      /// Load the articles from the catalog database file using the new methods.
      /// </summary>
      /// <param name="folderPath">Folder in which the database lies.</param>
      public void LoadArticlesFromNewDatabase(string folderPath)
      {
         // Throws FileNotFoundException from BuildDataPaths when no search table exists; unlike
         // LoadProductData, it does not check that the database file exists and does not catch
         // errors from the generator.
         BuildDataPaths(folderPath);

         Dba = InitDba(_dbFilePath);

         _articleStructureGenerator = new Dial.PlugInComponents.ArticleStructureGenerator(_stFilePath);
         // Runtime handler: once the structure is created, the collections are swapped and
         // DatabaseChanged is raised.
         _articleStructureGenerator.StructureCreated += GetProductsOnRuntime;
         _articleStructureGenerator.ReadArticles(false);
      }

      private void GetProductsOnStartup()
      {
         Articles = _articleStructureGenerator.Articles;
         Regions = _articleStructureGenerator.Regions;
         Groups = _articleStructureGenerator.Groups;

         InvokeArticlesRead();
      }

      private void GetProductsOnRuntime()
      {
         Articles = _articleStructureGenerator.Articles;
         Regions = _articleStructureGenerator.Regions;
         Groups = _articleStructureGenerator.Groups;

         InvokeDatabaseChanged();
      }

      /// <summary>
      /// Returns the region whose NodeId matches the saved LastRegion setting. It logs a warning
      /// and returns null when the setting is 0, when there is at most one region, or when nothing
      /// matches; e.g. with LastRegion 12, regions {12, 15} select 12, but a single region {12}
      /// gives null.
      /// </summary>
      private Dial.PlugInComponents.Model.Region GetSelectedRegion()
      {
         var lastRegion = StandardOfflinePlugin.Properties.Settings.Default.LastRegion;
         Dial.PlugInComponents.Model.Region selectedRegion = null;

         if (lastRegion != 0 && Regions.Count > 1 && Regions.Any(r => r.Value.NodeId == lastRegion))
         {
            selectedRegion = Regions.First(r => r.Value.NodeId == lastRegion).Value;
         }
         else
         {
            _logger.Warn(Translations.Resources.ErrorMessages.NoRegionsFound);
         }

         return selectedRegion;
      }

      public void LoadProductData(string dbFolder)
      {
         BuildDataPaths(dbFolder);

         // Checked before InitDba so that a missing database surfaces as an exception here rather
         // than only as a logged null Dba.
         if (!File.Exists(_dbFilePath))
            throw new FileNotFoundException(Translations.Resources.ErrorMessages.CouldNotFindDatabase);

         Dba = InitDba(_dbFilePath);

         // Errors while constructing the generator or reading articles are logged and not
         // rethrown.
         try
         {
            _articleStructureGenerator = new Dial.PlugInComponents.ArticleStructureGenerator(_stFilePath);
            _articleStructureGenerator.StructureCreated += GetProductsOnStartup;
            _articleStructureGenerator.ReadArticles(false);
         }
         catch (System.Exception ex)
         {
            _logger.Error(ex, string.Format(Translations.Resources.ErrorMessages.FailedReadingArticles, ex.Message));
         }
      }

      /// <summary>
      /// Prefers the search table for the current UI language and falls back to language 0: with
      /// UiLangId 7 it tries SearchTable(7).zip, then SearchTable(0).zip, and throws
      /// FileNotFoundException if neither exists. DbFileFolder and the database path are already
      /// set when it throws.
      /// </summary>
      private void BuildDataPaths(string databaseFolder)
      {
         DbFileFolder = databaseFolder;
         _dbFilePath = Path.Combine(DbFileFolder, _databaseFileName);
         _stFilePath = Path.Combine(DbFileFolder, string.Format(_searchZipFile, ControllerLocator.LanguageController.UiLangId));

         if (!File.Exists(_stFilePath))
         {
            _stFilePath = Path.Combine(DbFileFolder, string.Format(_searchZipFile, 0));
            if (!File.Exists(_stFilePath))
               throw new FileNotFoundException(Translations.Resources.ErrorMessages.CouldNotFindSearchTable);
         }
      }

      #region Event Handling

      /// <summary>
      /// Raised after a startup load through LoadProductData has taken over the generator's
      /// collections.
      /// </summary>
      public event System.Action ArticlesRead;

      private void InvokeArticlesRead()
      {
         ArticlesRead?.Invoke();
      }

      /// <summary>
      /// Raised after a runtime load through LoadArticlesFromNewDatabase has taken over the
      /// generator's collections.
      /// </summary>
      public event System.Action DatabaseChanged;

      private void InvokeDatabaseChanged()
      {
         DatabaseChanged?.Invoke();
      }

      #endregion
   }
}
