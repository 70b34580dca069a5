/*
 * Four page identifiers with implicit values, Search being 0 and Manufacturer 3.
 */
namespace StandardOfflinePlugin.Enums
{
    public enum Pages
    {
        Search,
        Details,
        Update,
        Manufacturer
    }
}
