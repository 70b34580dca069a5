using System;
using System.Collections.Generic;

namespace StandardOfflinePlugin.Models
{
    /// <summary>
    /// A registered catalogue database as the catalogue shows it.
    /// </summary>
    public class DatabaseInfo
    {
        public string Label { get; set; }
        public string FolderPath { get; set; }
        public string UpdateIndexUrl { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// The name to show, by language id.
        /// </summary>
        public Dictionary<int, string> DisplayNames { get; set; } = new Dictionary<int, string>();
    }
}
