/*
 * Holds a DatabaseAccess instance in a public field, which stays null until something assigns it.
 */
using StandardOfflinePlugin.DataAccess;
using StandardOfflinePlugin.Translations.Resources;

namespace StandardOfflinePlugin.Controller
{
    public class DataAccessController
    {
        public DatabaseAccess DataBaseAccess;

        public DataAccessController()
        {
        }
    }
}
