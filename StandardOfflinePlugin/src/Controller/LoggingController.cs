using System;
using System.IO;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;

namespace StandardOfflinePlugin.Controller
{
    public class LoggingController
    {
        public ILoggerFactory Factory;

        /// <summary>
        /// Logs go to a text file in a folder under the user's Personal folder, at Debug level and
        /// above.
        /// </summary>
        public LoggingController()
        {
            // If any step throws, the log goes to the temp folder instead, so Factory is never null.
            // Later CreateForType calls go through it.
            try
            {
                string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    @"Northwind Lighting\Logs");
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }
                string logFile = Path.Combine(logDirectory, "StandardOfflineCatalogue.txt");
                Factory = new LogLevelFilterFactory(new SimpleTextLoggerFactory(logFile), LogLevel.Debug);
            }
            catch (Exception)
            {
                // Do not log nor show an error message, since this would recursively use this
                // LoggingController.
                Factory = new LogLevelFilterFactory(new SimpleTextLoggerFactory(Path.Combine(Path.GetTempPath(), "StandardOfflineCatalogue.txt")), LogLevel.Debug);
            }
        }
    }
}
