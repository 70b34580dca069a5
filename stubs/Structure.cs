// Stand-in for the catalogue database library Structure: DBA reads the SQLite file that
// ../shared/design.md describes (tables Status, Label and Node), read-only.
using System;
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

        public string PathToDatabaseFile { get; }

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
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = "SELECT a.Name, f.BinaryContent FROM Node a LEFT JOIN Node f ON f.Id = a.PhotometryId WHERE a.Id = $id";
                command.Parameters.AddWithValue("$id", nodeId);
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    return new Article
                    {
                        NodeId = nodeId,
                        Name = reader.IsDBNull(0) ? null : reader.GetString(0),
                        Photometry = reader.IsDBNull(1) ? null : (byte[])reader.GetValue(1)
                    };
                }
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
}
