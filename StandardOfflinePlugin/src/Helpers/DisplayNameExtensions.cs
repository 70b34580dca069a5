using System.Linq;
using Structure;

namespace StandardOfflinePlugin.Helpers
{
    /// <summary>
    /// Reads and writes a database label's display name for one language id.
    /// </summary>
    public static class DisplayNameExtensions
    {
        public static void SetDisplayName(this DatabaseLabel label, int langId, string text)
        {
            var info = label.LangDepInfos.FirstOrDefault(l => l.LangID == langId);
            if (info == null)
            {
                label.LangDepInfos.Add(new LanguageDependentInformation { LangID = langId, Content = text });
            }
            else
            {
                info.Content = text;
            }
        }

        /// <summary>
        /// Null when the label has no entry for langId.
        /// </summary>
        public static string GetDisplayName(this DatabaseLabel label, int langId)
        {
            return label.LangDepInfos.FirstOrDefault(l => l.LangID == langId)?.Content;
        }
    }
}
