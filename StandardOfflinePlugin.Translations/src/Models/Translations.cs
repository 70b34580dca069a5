/*
 * Holds a key-to-text map and returns the text for a key. On a miss it returns a message built
 * from ErrorMessage with the key as the caller gave it.
 */
using StandardOfflinePlugin.Translations.Resources;
using System.Collections.Generic;

namespace StandardOfflinePlugin.Translations.Models
{
    public class Translations
    {
        #region Members
        public Dictionary<string, string> Texts;
        public string ErrorMessage { get; private set; }
        #endregion

        #region Constructor
        public Translations()
        {
            ErrorMessage = "no translation found for key {0}";
            Texts = new Dictionary<string, string>();
        }
        #endregion

        #region Methods
        public string GetTranslation(string key)
        {
            string text;
            // Only the lookup key is lowercased, so stored keys must already be lowercase. A null
            // key throws at ToLower.
            if (!this.Texts.TryGetValue(key.ToLower(), out text))
            {
                text = string.Format(ErrorMessage, key);
            }
            return text;
        }
        #endregion
    }
}
