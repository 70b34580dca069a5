/*
 * Builds throwaway catalogue folders in the temp directory. Each folder gets a SQLite
 * Catalogue.dxb with Status, Label and Node tables, and can also get a time stamp, label texts and
 * SearchTable zips holding articles as JSON. Create must run first, because AddInfo and
 * AddSearchTable write into the folder it returns. DBA later opens the same file read-only.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace StandardOfflinePlugin.Tests
{
    /// <summary>Writes a catalogue folder in the layout of ../shared/design.md.</summary>
    internal static class TestCatalogue
    {
        /// <summary>
        /// A new folder holding Catalogue.dxb. Article n becomes node n; its photometry, where it
        /// has one, node n + 100.
        /// </summary>
        public static string Create(params (int NodeId, string Name, string Photometry)[] articles)
        {
            // A GUID folder name keeps concurrent and repeated runs from colliding.
            var folder = Path.Combine(Path.GetTempPath(), "catalogue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // With pooling off, disposing the connection releases the file, so tests can delete it
            // or open it read-only right away.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "Catalogue.dxb") + ";Pooling=False"))
            {
                connection.Open();
                // Status keys compare case-insensitively. A Node row serves as an article (Name,
                // PhotometryId) or as a file (BinaryContent).
                Execute(connection, "CREATE TABLE Status (Key TEXT PRIMARY KEY COLLATE NOCASE, Value TEXT); CREATE TABLE Label (LangID INTEGER, Content TEXT); CREATE TABLE Node (Id INTEGER PRIMARY KEY, Name TEXT, PhotometryId INTEGER, BinaryContent BLOB)");
                foreach (var article in articles)
                {
                    // Without photometry, PhotometryId is NULL. For example, (2, "Panel 60", null)
                    // gives node 2 with no node 102, so the LEFT JOIN in DBA returns a null
                    // Photometry.
                    Execute(connection, "INSERT INTO Node (Id, Name, PhotometryId) VALUES ($a, $b, $c)", article.NodeId, article.Name, article.Photometry == null ? (object)DBNull.Value : article.NodeId + 100);
                    if (article.Photometry != null)
                        Execute(connection, "INSERT INTO Node (Id, BinaryContent) VALUES ($a, $b)", article.NodeId + 100, Encoding.ASCII.GetBytes(article.Photometry));
                }
            }
            return folder;
        }

        /// <summary>Stores the time stamp and the label's texts in the folder's Catalogue.dxb.</summary>
        public static void AddInfo(string folder, DateTime timeStamp, params (int LangID, string Content)[] labels)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "Catalogue.dxb") + ";Pooling=False"))
            {
                connection.Open();
                // The time stamp is stored as the decimal text of its Ticks.
                Execute(connection, "INSERT INTO Status VALUES ('DBTimestamp', $a)", timeStamp.Ticks.ToString());
                foreach (var label in labels)
                    Execute(connection, "INSERT INTO Label VALUES ($a, $b)", label.LangID, label.Content);
            }
        }

        /// <summary>Writes SearchTable(lcid).zip holding the articles as articles.json.</summary>
        public static void AddSearchTable(string folder, int lcid, params Dial.PlugInComponents.Model.Article[] articles)
        {
            // ZipArchiveMode.Create requires a new file, so a second call for the same folder and
            // lcid throws. Disposing the writer before the zip flushes the JSON into the entry.
            using (var zip = ZipFile.Open(Path.Combine(folder, "SearchTable(" + lcid + ").zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("articles.json").Open()))
                writer.Write(JsonConvert.SerializeObject(articles));
        }

        public static void Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$" + (char)('a' + i), values[i]);
                command.ExecuteNonQuery();
            }
        }
    }
}
