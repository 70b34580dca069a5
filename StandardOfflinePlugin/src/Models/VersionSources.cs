namespace StandardOfflinePlugin.Models
{
    /// <summary>
    /// Three version source options with explicit values; None is 0, the enum's default.
    /// </summary>
    public enum VersionSources
    {
        None = 0,
        CatalogueOnly = 1,
        DatabaseWithFallBack = 2
    }
}
