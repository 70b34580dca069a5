/*
 * Builds descriptive information about catalogue databases registered in the registry under the
 * configured setup GUID. GetDatabasesFromRegistry reads the registry entries, stores them in
 * RegistryDatabaseInfos and maps each one through GetDatabaseInfo. GetDatabaseInfo returns a
 * cached DatabaseInfo by label, or opens the database file and builds one with
 * GetInfoFromDatabase. That method resolves the label, folder, update index, UTC timestamp and
 * per-language display names, then stores the result in CatalogueCache so later calls for the same
 * label can skip the database. GetCatalogueInfoFromRegistry separately keeps the catalogue info in
 * CatalogueInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.Infrastructure.Logging;
using Structure;
using StandardOfflinePlugin.Controller;
using StandardOfflinePlugin.Helpers;
using StandardOfflinePlugin.Models;

namespace StandardOfflinePlugin.DataAccess
{
    public partial class DatabaseAccess
   {
      #region DatabaseAccessFunctions

      /// <summary>
      /// Retrieves the info of a database registered in the registry, using the cache where possible.
      /// </summary>
      /// <param name="database">Registry entry of the database whose info shall be retrieved.</param>
      /// <returns>The database info.</returns>
      public DatabaseInfo GetDatabaseInfo(Dial.PlugInComponents.RegistryManager.RegistryDatabaseInfo database)
      {
         // Check if databaseInfo is already in Cache
         if (StandardOfflinePlugin.Models.CatalogueCache.IsDatabaseInCache(database.Label))
         {
            return StandardOfflinePlugin.Models.CatalogueCache.GetDatabaseInfo(database.Label);
         }

         // The file path is built by appending a backslash and Catalogue.dxb to the registry's
         // DatabasePath; the finally block closes the connection even when reading the info
         // throws.
         var dba = new Structure.DBA(database.DatabasePath +"\\"+ _databaseFileName);
         dba.OpenDBConnection();
         try
         {
            return GetInfoFromDatabase(database, dba);
         }
         finally
         {
            dba.CloseDBConnection();
         }
      }

      /// <summary>
      /// Requires a non-null registry entry, otherwise it logs and throws ArgumentException. It
      /// opens the given connection itself and closes it at the end on success; when an exception
      /// leaves early, the finally block in GetDatabaseInfo does the closing.
      /// </summary>
      public DatabaseInfo GetInfoFromDatabase(Dial.PlugInComponents.RegistryManager.RegistryDatabaseInfo database, DBA dba)
      {
         dba.OpenDBConnection();
         if (database == null)
         {
            var errorMessage = Translations.Resources.ErrorMessages.GivenDatabaseNull;
            _logger.Error(errorMessage);
            throw new ArgumentException(errorMessage);
         }

         DatabaseInfo dbInfo = new DatabaseInfo();

         // Without a label in the database, a substitute is built from the registry label as
         // neutral text and display name with LangID 0, so the neutral lookup below finds it.
         if (!TryGetDatabaseLabel(dba, out DatabaseLabel label))
         {
            _logger.Warn(Translations.Resources.ErrorMessages.DbLabelMissing);
            label = new DatabaseLabel();
            label.LangDepInfos.Add(new LanguageDependentInformation()
            {
               LangID = 0,
               Content = database.Label,
            });
            label.SetDisplayName(0, database.Label);
         }

         // The LangID 0 entry is mandatory; a stored label lacking it throws ArgumentException.
         var neutralLabel = label.LangDepInfos.FirstOrDefault(l => l.LangID == 0);
         if (neutralLabel == null)
         {
            throw new ArgumentException(string.Format(Translations.Resources.ErrorMessages.CouldNotGetDatabaseProperty, "label", "Label not existing in database"));
         }
         dbInfo.Label = neutralLabel.Content;

         // Removes the database file name wherever it appears in the path; a path without it is
         // kept unchanged.
         dbInfo.FolderPath = database.DatabasePath.Replace(_databaseFileName, "");

         dbInfo.UpdateIndexUrl = database.DatabaseUpdateIndex;

         // The status text is parsed as a tick count and marked UTC; e.g. "0" gives
         // DateTime.MinValue, and non-numeric text throws FormatException.
         dbInfo.TimeStamp = new DateTime(Convert.ToInt64(dba.GetDatabaseStatus("DBTimeStamp", false)), DateTimeKind.Utc);

         // For each configured language, the display name falls back in order: the label's name
         // for that language, then the neutral label, then the last folder segment, e.g.
         // C:\Catalogues\Lights gives Lights.
         foreach (var id in ControllerLocator.ConfigurationController.Configuration.Languages)
         {
            var displayName = label.GetDisplayName(id);
            if (!String.IsNullOrWhiteSpace(displayName))
            {
               dbInfo.DisplayNames.Add(id, displayName);
            }
            else
            {
               if (!String.IsNullOrWhiteSpace(dbInfo.Label))
               {
                  dbInfo.DisplayNames.Add(id, dbInfo.Label);
               }
               else
               {
                  dbInfo.DisplayNames.Add(id, dbInfo.FolderPath.Split('\\').Last());
               }
            }
         }
         dba.CloseDBConnection();
         // Cached only after a complete build, so a read that throws is attempted again on the
         // next call.
         StandardOfflinePlugin.Models.CatalogueCache.SaveDbInfoInCache(dbInfo);
         return dbInfo;
      }

      /// <summary>
      /// Utilize TryParse-Pattern to encounter parsing problems
      /// </summary>
      /// <param name="dba"></param>
      /// <param name="label"></param>
      /// <returns></returns>
      private bool TryGetDatabaseLabel(DBA dba, out DatabaseLabel label)
      {
         // A null label is reported as false; exceptions from the read are not caught here.
         label = dba.GetDatabaseLabel(false);
         return label != null;
      }

      /// <summary>
      /// Retrieves the infos of the databases registered for this catalogue.
      /// </summary>
      /// <returns>The database infos.</returns>
      public List<DatabaseInfo> GetDatabasesFromRegistry()
      {
         // The registry entry that is read is selected by the configured SetupGuid.
         var registryManager = new Dial.PlugInComponents.RegistryManager.RegistryManager(ControllerLocator.ConfigurationController.Configuration.SetupGuid);
         Dial.PlugInComponents.RegistryManager.RegistryCatalogueInfo info;
         var databaseInfos = new List<DatabaseInfo>();

         try
         {
            info = registryManager.GetCatalogueInfo();
         }
         catch (ArgumentException ex)
         {
            _logger.Error(ex);
            throw ex;
         }
         // In multi-database mode every registry entry is kept and converted, and each conversion
         // opens its database unless its label is already cached.
         if (ControllerLocator.ConfigurationController.Configuration.EnableMultipleDatabases)
         {
            RegistryDatabaseInfos = info.Databases;
            foreach (var d in info.Databases)
            {
               databaseInfos.Add(GetDatabaseInfo(d));
            }
         }
         else
         {
            // Single-database mode uses only the first registry entry. With no entries, both
            // lists stay empty, as in the branch above.
            RegistryDatabaseInfos = info.Databases.Take(1).ToList();
            databaseInfos = RegistryDatabaseInfos.Select(GetDatabaseInfo).ToList();
         }

         return databaseInfos;
      }

      /// <summary>
      /// Reads the catalogue info from the registry again on every call and overwrites
      /// CatalogueInfo with it.
      /// </summary>
      public Dial.PlugInComponents.RegistryManager.RegistryCatalogueInfo GetCatalogueInfoFromRegistry()
      {
         var registryManager = new Dial.PlugInComponents.RegistryManager.RegistryManager(ControllerLocator.ConfigurationController.Configuration.SetupGuid);
         CatalogueInfo = registryManager.GetCatalogueInfo();
         return CatalogueInfo;
      }

      #endregion

   }
}
