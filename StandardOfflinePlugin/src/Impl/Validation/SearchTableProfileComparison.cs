/*
 * Checks that the newest search table profile on a manufacturer's network share matches the
 * profile in this project's resources by comparing MD5 hashes of their text. A missing file on
 * either side throws FileNotFoundException, and different hashes throw
 * SearchTableProfilesNotEqual, so a normal return means the two match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using StandardOfflinePlugin.Controller;

namespace StandardOfflinePlugin.Impl.Validation
{
    public class SearchTableProfileComparison
    {

        public void CompareSearchTableProfiles()
        {
            var filePathServer = GetLatestProfileFromServer();

            // Resolved relative to the process's current working directory, three folders up.
            var localPath = @"..\..\..\Resources\SearchProfile.stp";

            if (String.IsNullOrEmpty(filePathServer))
                throw new FileNotFoundException("Auf dem fileserver.example gibt es kein SearchTableProfil! Bitte erstelle eines und lege es sowohl dort als auch im Katalog ab!");

            if (!File.Exists(localPath))
                throw new FileNotFoundException("Es gibt kein SearchTableProfil in den Ressourcen dieses Projektes! Bitte stelle sicher, dass dort das aktuelle Profil liegt und \"SearchProfile.stp\" heißt!");

            var remoteFileHash = GetFileContentAsMd5(filePathServer);
            var localFileHash = GetFileContentAsMd5(localPath);

            if (remoteFileHash != localFileHash)
                throw new SearchTableProfilesNotEqual("Die SearchTableProfile auf dem fileserver.example und im Katalog sind nicht gleich!\nBitte stelle sicher, dass das aktuelle sowohl auf dem Server liegt als auch vom Katalog genutzt wird!");
        }


        /// <summary>
        /// The share path includes the configured ManufacturerName. Files are sorted by last write
        /// time, then creation time, and the last one, the newest, is returned, or an empty string
        /// when none match. An unreachable folder throws from Directory.GetFiles rather than giving
        /// an empty result.
        /// </summary>
        private string GetLatestProfileFromServer()
        {
            var manufacturerFolder = ControllerLocator.ConfigurationController.Configuration.ManufacturerName;

            var folderPath =
                $@"\\fileserver.example\share$\profiles\Manufacturer_Links\{manufacturerFolder}\Konfiguration\Leuchte Offline\";

            var filesInFolder = GetFilesFromFolder(folderPath)
                    .OrderBy(f => f.LastWriteTime)
                    .ThenBy(f => f.CreationTime)
                    .ToList();

            if (filesInFolder.Count > 0)
                return filesInFolder.Last().FullName;

            return String.Empty;
        }

        private List<FileInfo> GetFilesFromFolder(string folder)
        {
            var filePaths = Directory.GetFiles(folder);
            var files = new List<FileInfo>();

            // Matches .stp anywhere in the file path, not only as the extension, so name.stp.bak
            // is included too.
            foreach (var filePath in filePaths.Where(name => name.Contains(".stp")).ToArray())
               files.Add(new FileInfo(filePath));

            return files;
        }

        /// <summary>
        /// Hashes the text as decoded by StreamReader and re-encoded with Encoding.Default, not the
        /// raw file bytes; both sides go through the same steps, so equal text gives equal hashes
        /// of 32 lowercase hex characters.
        /// </summary>
        private string GetFileContentAsMd5(string filePath)
        {
            using (var sr = new StreamReader(filePath))
            {
                return ToMd5(sr.ReadToEnd());
            }
        }

        private static string ToMd5(string value)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                var byteData = Encoding.Default.GetBytes(value);
                var hash = md5.ComputeHash(byteData);
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
