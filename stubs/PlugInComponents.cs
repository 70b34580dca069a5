// Stand-in for the catalogue components Dial.PlugInComponents: ArticleStructureGenerator reads the
// search table zip and RegistryManager the registry key that ../shared/design.md describes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Dial.PlugInComponents.Model;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Dial.PlugInComponents
{
    public class ArticleStructureGenerator
    {
        private readonly string _searchTablePath;

        public ArticleStructureGenerator(string searchTablePath)
        {
            _searchTablePath = searchTablePath;
        }

        public ConcurrentDictionary<int, Article> Articles { get; } = new ConcurrentDictionary<int, Article>();
        public ConcurrentDictionary<int, Region> Regions { get; } = new ConcurrentDictionary<int, Region>();
        public ConcurrentDictionary<string, Group> Groups { get; } = new ConcurrentDictionary<string, Group>();

        public event Action StructureCreated;

        /// <summary>
        /// Reads the articles from the zip's articles.json, with every region and group once, then
        /// raises StructureCreated. The stand-in always reads synchronously.
        /// </summary>
        public void ReadArticles(bool inBackground)
        {
            List<Article> articles;
            using (var zip = ZipFile.OpenRead(Path.GetFullPath(_searchTablePath)))
            using (var reader = new StreamReader(zip.GetEntry("articles.json").Open()))
                articles = JsonConvert.DeserializeObject<List<Article>>(reader.ReadToEnd());

            foreach (var article in articles)
            {
                Articles[article.NodeId] = article;
                foreach (var region in article.Regions)
                    Regions.TryAdd(region.NodeId, region);
                foreach (var group in article.Groups)
                {
                    var elements = Groups.GetOrAdd(group.Key, key => new Group()).Elements;
                    foreach (var element in group.Value.Elements)
                        elements[element.Key] = element.Value;
                }
            }
            StructureCreated?.Invoke();
        }
    }
}

namespace Dial.PlugInComponents.RegistryManager
{
    public class RegistryManager
    {
        private readonly string _setupGuid;

        public RegistryManager(string setupGuid)
        {
            _setupGuid = setupGuid;
        }

        /// <summary>
        /// The databases under HKCU\Software\StandardOfflineCatalogue\&lt;SetupGuid&gt;\Databases, in
        /// subkey-name order. Throws ArgumentException when no catalogue has that SetupGuid.
        /// </summary>
        public RegistryCatalogueInfo GetCatalogueInfo()
        {
            using (var catalogue = Registry.CurrentUser.OpenSubKey(@"Software\StandardOfflineCatalogue\" + _setupGuid))
            {
                if (catalogue == null)
                    throw new ArgumentException("No catalogue is registered under " + _setupGuid);
                var info = new RegistryCatalogueInfo();
                using (var databases = catalogue.OpenSubKey("Databases"))
                {
                    foreach (var name in (databases?.GetSubKeyNames() ?? new string[0]).OrderBy(n => n, StringComparer.Ordinal))
                    {
                        using (var database = databases.OpenSubKey(name))
                        {
                            info.Databases.Add(new RegistryDatabaseInfo
                            {
                                Label = database.GetValue("Label") as string,
                                DatabasePath = database.GetValue("DatabasePath") as string,
                                DatabaseUpdateIndex = database.GetValue("DatabaseUpdateIndex") as string
                            });
                        }
                    }
                }
                return info;
            }
        }
    }

    public class RegistryCatalogueInfo
    {
        public List<RegistryDatabaseInfo> Databases { get; set; } = new List<RegistryDatabaseInfo>();
    }

    public class RegistryDatabaseInfo
    {
        public string Label { get; set; }
        /// <summary>The catalogue folder.</summary>
        public string DatabasePath { get; set; }
        public string DatabaseUpdateIndex { get; set; }
    }
}
