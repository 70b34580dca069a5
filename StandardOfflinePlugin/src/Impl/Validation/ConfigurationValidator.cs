/*
 * Checks a ConfigurationModel: whether the language list is non-empty and contains the default
 * language, and whether the result-list sort column is one of the output columns.
 */
using System.Linq;
using StandardOfflinePlugin.Models;

namespace StandardOfflinePlugin.Impl.Validation
{
    public class ConfigurationValidator
    {
        private ConfigurationModel _config;

        public ConfigurationValidator(ConfigurationModel config)
        {
            _config = config;
        }

        /// <summary>
        /// Any throws on a null Languages list, so AreLanguagesValid needs to pass first.
        /// </summary>
        public bool IsDefaultLanguageSupported()
        {
            return _config.Languages.Any(l => l == _config.DefaultLanguage);
        }

        public bool AreLanguagesValid()
        {
            return _config.Languages != null && _config.Languages.Count != 0;
        }

        public bool IsResultListOrderedByValid()
        {
            return _config.ResultListOutput.Any(s => s == _config.ResultListOrderedBy);
        }
    }
}
