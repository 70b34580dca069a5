using System.IO;

namespace StandardOfflinePlugin.Resources
{
    /// <summary>
    /// Files embedded in this assembly from the Resources folder.
    /// </summary>
    public static class Resource
    {
        /// <summary>
        /// The bytes of configuration.json, read anew on every access.
        /// </summary>
        public static byte[] configuration
        {
            get
            {
                using (var stream = typeof(Resource).Assembly.GetManifestResourceStream("StandardOfflinePlugin.Resources.configuration.json"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
