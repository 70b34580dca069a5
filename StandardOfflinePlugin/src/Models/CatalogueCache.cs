/*
 * Holds each DatabaseInfo saved in this process in a static thread-safe dictionary keyed by Label,
 * compared case-sensitively; GetDatabaseInfo throws for an unknown label, so check
 * IsDatabaseInCache first.
 */
using System.Collections.Concurrent;

namespace StandardOfflinePlugin.Models
{
    /// <summary>
    /// Database infos read in this process, kept in memory by their Label.
    /// </summary>
    public static class CatalogueCache
    {
        private static readonly ConcurrentDictionary<string, DatabaseInfo> _databaseInfos = new ConcurrentDictionary<string, DatabaseInfo>();

        public static bool IsDatabaseInCache(string label)
        {
            return _databaseInfos.ContainsKey(label);
        }

        public static DatabaseInfo GetDatabaseInfo(string label)
        {
            return _databaseInfos[label];
        }

        public static void SaveDbInfoInCache(DatabaseInfo databaseInfo)
        {
            // A second save under the same Label replaces the first.
            _databaseInfos[databaseInfo.Label] = databaseInfo;
        }
    }
}
