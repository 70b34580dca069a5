// Stand-in for the catalogue database library Structure: DBA reads the SQLite file that
// ../shared/design.md describes (tables Status, Label and Node), read-only.
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;
using System.IO;

namespace Structure
{
    public class DBA
    {
        private SqliteConnection _connection;

        public DBA(string path)
        {
            PathToDatabaseFile = path;
        }

        public enum CacheStrategy { Size }

        public string PathToDatabaseFile { get; }
        // The stand-in keeps the cache settings but caches nothing.
        public bool UseCatalogueCache { get; set; }
        public int ArticleCacheLimit { get; set; }
        public int ItemCacheLimit { get; set; }
        public CacheStrategy ArticleCacheStrategy { get; set; }
        public CacheStrategy ItemCacheStrategy { get; set; }

        /// <summary>Does nothing when the connection is already open.</summary>
        public void OpenDBConnection()
        {
            if (_connection != null)
                return;
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = Path.GetFullPath(PathToDatabaseFile),
                Mode = SqliteOpenMode.ReadOnly,
                Pooling = false
            };
            _connection = new SqliteConnection(builder.ToString());
            _connection.Open();
        }

        /// <summary>Does nothing when the connection is already closed.</summary>
        public void CloseDBConnection()
        {
            _connection?.Dispose();
            _connection = null;
        }

        /// <summary>The article node with the bytes of its photometry file node; null for an unknown id.</summary>
        public Article GetLuminaireUsingFileCache(int nodeId, int lcid)
        {
            var rows = ExecuteDBQuery("SELECT a.Name, f.BinaryContent FROM Node a LEFT JOIN Node f ON f.Id = a.PhotometryId WHERE a.Id = $id",
                new Dictionary<string, object> { { "$id", nodeId } }, false).Rows;
            if (rows.Count == 0)
                return null;
            return new Article { NodeId = nodeId, Name = rows[0][0] as string, Photometry = rows[0][1] as byte[] };
        }

        /// <summary>The Value stored under key in Status, null when there is none.</summary>
        public string GetDatabaseStatus(string key, bool useCache)
        {
            var rows = ExecuteDBQuery("SELECT Value FROM Status WHERE Key = $key", new Dictionary<string, object> { { "$key", key } }, false).Rows;
            return rows.Count == 0 ? null : rows[0][0] as string;
        }

        /// <summary>The label's texts by language, null when the Label table is empty.</summary>
        public DatabaseLabel GetDatabaseLabel(bool useCache)
        {
            var label = new DatabaseLabel();
            foreach (DataRow row in ExecuteDBQuery("SELECT LangID, Content FROM Label", null, false).Rows)
                label.LangDepInfos.Add(new LanguageDependentInformation { LangID = Convert.ToInt32(row[0]), Content = row[1] as string });
            return label.LangDepInfos.Count == 0 ? null : label;
        }

        public DatabaseFile GetFile(int id, bool useCache, bool withContent)
        {
            var rows = ExecuteDBQuery("SELECT BinaryContent FROM Node WHERE Id = $id", new Dictionary<string, object> { { "$id", id } }, false).Rows;
            return rows.Count == 0 ? null : new DatabaseFile { BinaryContent = rows[0][0] as byte[] };
        }

        /// <summary>
        /// Runs sql with the given parameters, if any. A closed connection is opened for the query
        /// and closed again.
        /// </summary>
        public DataTable ExecuteDBQuery(string sql, IDictionary<string, object> parameters, bool useCache)
        {
            var wasOpen = _connection != null;
            OpenDBConnection();
            try
            {
                using (var command = _connection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (var parameter in parameters ?? new Dictionary<string, object>())
                        command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    using (var reader = command.ExecuteReader())
                    {
                        var table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                            table.Columns.Add(reader.GetName(i), typeof(object));
                        var values = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            reader.GetValues(values);
                            table.Rows.Add(values);
                        }
                        return table;
                    }
                }
            }
            finally
            {
                if (!wasOpen)
                    CloseDBConnection();
            }
        }
    }

    public class Article : ICloneable
    {
        public int NodeId { get; set; }
        public string Name { get; set; }
        /// <summary>The bytes of the article's photometry file, null when it has none.</summary>
        public byte[] Photometry { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class DatabaseFile
    {
        public byte[] BinaryContent { get; set; }
    }

    public class DatabaseLabel
    {
        public List<LanguageDependentInformation> LangDepInfos { get; set; } = new List<LanguageDependentInformation>();
    }

    public class LanguageDependentInformation
    {
        public int LangID { get; set; }
        public string Content { get; set; }
    }
}
