/*
 * Tests DatabaseAccess against catalogue folders built by TestCatalogue and against registry
 * entries under HKCU keyed by a fresh setup GUID. xUnit creates a new instance for each test, so
 * each test gets its own GUID. The constructor stores that GUID as the shared configuration's
 * SetupGuid, so DatabaseAccess reads only keys this test wrote, and Dispose deletes the subtree
 * afterwards. The class shares the ControllerLocator collection with ConfigurationTests because
 * both edit the same configuration.
 */
using System;
using System.IO;
using System.Linq;
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.RegistryManager;
using Microsoft.Win32;
using StandardOfflinePlugin.Controller;
using StandardOfflinePlugin.DataAccess;
using Xunit;

namespace StandardOfflinePlugin.Tests
{
    [Collection("ControllerLocator")]
    public class DatabaseAccessTests : IDisposable
    {
        /// <summary>
        /// Fixed UTC stamp written into each test catalogue's Status table and expected back
        /// unchanged from GetDatabaseInfo.
        /// </summary>
        private static readonly DateTime TimeStamp = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
        private readonly string _setupGuid = Guid.NewGuid().ToString("B");

        public DatabaseAccessTests()
        {
            ConfigurationTests.Configure(c => c.SetupGuid = _setupGuid);
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when the key was never created, as in
            // tests that never call Register.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\StandardOfflineCatalogue\" + _setupGuid, false);
        }

        /// <summary>A catalogue folder whose database has the label in language 0 and, in 2057, with " (English)".</summary>
        private static string LabelledCatalogue(string label)
        {
            var folder = TestCatalogue.Create((1, "Downlight 40", "LDT one"));
            // The label goes in twice: the plain text under language 0 and a suffixed text under
            // 2057, so tests can tell which language a display name came from.
            TestCatalogue.AddInfo(folder, TimeStamp, (0, label), (2057, label + " (English)"));
            return folder;
        }

        private void Register(params string[] labels)
        {
            // Each label gets a numbered subkey, Databases\0, Databases\1 and so on, each pointing
            // to its own new catalogue folder.
            for (int i = 0; i < labels.Length; i++)
            {
                using (var key = Registry.CurrentUser.CreateSubKey($@"Software\StandardOfflineCatalogue\{_setupGuid}\Databases\{i}"))
                {
                    key.SetValue("Label", labels[i]);
                    key.SetValue("DatabasePath", LabelledCatalogue(labels[i]));
                    key.SetValue("DatabaseUpdateIndex", "https://updates.example/index.xml");
                }
            }
        }

        [Fact]
        public void GetDatabasesFromRegistryReadsTheFirstOrEveryDatabase()
        {
            var access = new DatabaseAccess();
            // Before Register, no Databases key exists under this GUID, and the read is expected
            // to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => access.GetDatabasesFromRegistry());
            var labels = new[] { "Indoor " + Guid.NewGuid(), "Outdoor " + Guid.NewGuid() };
            Register(labels);

            // While EnableMultipleDatabases is off, only the first registered database is
            // returned. After it is set, all are returned in key order.
            Assert.Equal(labels.Take(1), access.GetDatabasesFromRegistry().Select(d => d.Label));
            ControllerLocator.ConfigurationController.Configuration.EnableMultipleDatabases = true;
            Assert.Equal(labels, access.GetDatabasesFromRegistry().Select(d => d.Label));
            Assert.Equal(labels, access.GetCatalogueInfoFromRegistry().Databases.Select(d => d.Label));
        }

        [Fact]
        public void GetDatabaseInfoReadsLabelDisplayNamesAndTimeStampOnce()
        {
            // 1031 has no label in the database, so its display name is expected to fall back to
            // the language-0 text.
            ControllerLocator.ConfigurationController.Configuration.Languages.Add(1031);
            var label = "Indoor " + Guid.NewGuid();
            var database = new RegistryDatabaseInfo { Label = label, DatabasePath = LabelledCatalogue(label), DatabaseUpdateIndex = "https://updates.example/index.xml" };
            var access = new DatabaseAccess();

            var info = access.GetDatabaseInfo(database);

            Assert.Equal((label, database.DatabasePath, "https://updates.example/index.xml", TimeStamp), (info.Label, info.FolderPath, info.UpdateIndexUrl, info.TimeStamp));
            Assert.Equal(label + " (English)", info.DisplayNames[2057]);
            Assert.Equal(label, info.DisplayNames[1031]);
            // The second call returns the same instance, so the info is cached per database rather
            // than read again.
            Assert.Same(info, access.GetDatabaseInfo(database));
        }

        [Fact]
        public void DatabaseWithoutLabelTakesTheRegistryLabel()
        {
            var label = "Unlabelled " + Guid.NewGuid();
            var folder = TestCatalogue.Create();
            // The time stamp is written but the Label table stays empty, so the registry label is
            // expected for Label and for the 2057 display name.
            TestCatalogue.AddInfo(folder, TimeStamp);

            var info = new DatabaseAccess().GetDatabaseInfo(new RegistryDatabaseInfo { Label = label, DatabasePath = folder });

            Assert.Equal(label, info.Label);
            Assert.Equal(label, info.DisplayNames[2057]);
        }

        private static Article SearchArticle(int nodeId, string group1)
        {
            // The node id also serves as SortNo, and every article goes into region 7, so a load
            // yields a single region key.
            var article = new Article { NodeId = nodeId, Name = "Article " + nodeId };
            article.Regions.Add(new Region { NodeId = 7, Name = "Europe" });
            var group = new Group();
            group.Elements.Add(group1, new GroupElement { Name = group1, SortNo = nodeId });
            article.Groups.TryAdd("Group1", group);
            return article;
        }

        [Fact]
        public void LoadProductDataRaisesArticlesReadWithArticlesRegionsAndGroups()
        {
            // Node 2 has no photometry, so the catalogue gets node 101 but no node 102.
            var folder = TestCatalogue.Create((1, "Downlight 40", "LDT one"), (2, "Panel 60", null));
            TestCatalogue.AddSearchTable(folder, 0, SearchArticle(1, "Office"), SearchArticle(2, "Shop"));
            var access = new DatabaseAccess();
            var read = false;
            access.ArticlesRead += () => read = true;

            access.LoadProductData(folder);

            Assert.True(read);
            Assert.Equal(new[] { 1, 2 }, access.Articles.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 7 }, access.Regions.Keys);
            Assert.Equal(new[] { "Office", "Shop" }, access.Groups["Group1"].Elements.Values.Select(e => e.Name).OrderBy(n => n));
            // Article 1's photometry is stored as node 101, and article 2 has none, so 102 is
            // absent.
            Assert.True(access.DoesFileExistInDb(101));
            Assert.False(access.DoesFileExistInDb(102));
        }

        [Fact]
        public void NewDatabaseRaisesDatabaseChangedAndAMissingOneThrows()
        {
            var folder = TestCatalogue.Create((1, "Downlight 40", "LDT one"));
            // Only a 2057 search table is written here, unlike the language-0 table in the
            // previous test.
            TestCatalogue.AddSearchTable(folder, 2057, SearchArticle(1, "Office"));
            var access = new DatabaseAccess();
            var changed = false;
            access.DatabaseChanged += () => changed = true;

            access.LoadArticlesFromNewDatabase(folder);

            Assert.True(changed);
            Assert.Equal("Article 1", access.Articles[1].Name);
            // Deleting the database file makes a later load throw FileNotFoundException, even
            // though the search-table zip is still there.
            File.Delete(Path.Combine(folder, "Catalogue.dxb"));
            Assert.Throws<FileNotFoundException>(() => access.LoadProductData(folder));
        }
    }
}
