/*
 * Carries the catalogue settings as plain read-write properties with no defaults or checks, so any
 * setting never assigned stays null, zero or false.
 */
using System.Collections.Generic;

namespace StandardOfflinePlugin.Models
{
    /// <summary>
    /// The catalogue settings, read from the embedded configuration.json.
    /// </summary>
    public class ConfigurationModel
    {
        public List<int> Languages { get; set; }
        public int DefaultLanguage { get; set; }
        public string DefaultFont { get; set; }
        public Dictionary<int, string> LanguageDependentFonts { get; set; }
        public bool EnableMultipleDatabases { get; set; }
        public bool EnableRegions { get; set; }
        /// <summary>
        /// Program passes this list to SearchEngine.GetSearchValues each time articles are read.
        /// </summary>
        public List<string> SearchCriteria { get; set; }
        public List<string> ResultListOutput { get; set; }
        public string ResultListOrderedBy { get; set; }
        public string ManufacturerName { get; set; }
        public string SetupGuid { get; set; }
    }
}
