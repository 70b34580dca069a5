/*
 * Tests Exporter against a three-article catalogue read through DBA. The tests cover PDF export
 * and cleanup in the temp folder, photometry file-name patterns, photometry export driven through
 * its folder dialog, and SendToDialux. Articles 1 and 2 carry distinct photometry texts and
 * article 3 has none. Only 1 and 2 go into the article list, so each test can tell which bytes
 * landed in which file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PhotometryExport;
using StandardOfflinePlugin.Export;
using Structure;
using Xunit;
using Article = Dial.PlugInComponents.Model.Article;

namespace StandardOfflinePlugin.Tests
{
    public class ExportTests
    {
        private static Exporter NewExporter(out List<Article> articles)
        {
            // The photometry texts become nodes 101 and 102; node 3 gets none.
            var folder = TestCatalogue.Create((1, "Downlight 40", "LDT one"), (2, "Panel 60", "LDT two"), (3, "Spot 10", null));
            articles = new List<Article> { new Article { NodeId = 1, Name = "Downlight 40" }, new Article { NodeId = 2, Name = "Panel 60" } };
            // DBA only stores the path. Each query opens and then closes the read-only file unless
            // a connection is already open.
            return new Exporter(new DBA(Path.Combine(folder, "Catalogue.dxb")));
        }

        [Fact]
        public void ExportPdfWritesANewFileEachTimeAndDeleteOldPdfFilesRemovesThem()
        {
            var exporter = NewExporter(out var articles);
            // A random manufacturer name keeps this test's PDFs apart from others in the shared
            // TmpPdfOutput folder, and DeleteOldPdfFiles later cleans up by that name.
            var manufacturer = "Northwind " + Guid.NewGuid().ToString("N");
            var pdfFolder = Path.Combine(Path.GetTempPath(), "TmpPdfOutput");
            var first = Path.Combine(pdfFolder, manufacturer + ".pdf");
            var second = Path.Combine(pdfFolder, manufacturer + " (2).pdf");

            // An empty article list is expected to write no file at all.
            exporter.ExportPdf(new List<Article>(), 2057, manufacturer, "info@example.test", "https://example.test", "", "1.0", null);
            Assert.False(File.Exists(first));

            exporter.ExportPdf(articles, 2057, manufacturer, "info@example.test", "https://example.test", "", "1.0", null);
            // A second export under the same name does not overwrite the first; it is expected to
            // get the " (2)" suffix.
            exporter.ExportPdf(articles, 2057, manufacturer, "info@example.test", "https://example.test", "", "1.0", null);
            var text = File.ReadAllText(first);
            // In PDF, text drawn as a literal string sits in parentheses, so the names are
            // searched for in that form.
            Assert.StartsWith("%PDF-", text);
            Assert.Contains("(Downlight 40)", text);
            Assert.Contains("(Panel 60)", text);
            Assert.True(File.Exists(second));

            var other = Path.Combine(pdfFolder, "Other " + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(other, "");
            exporter.DeleteOldPdfFiles(manufacturer);
            Assert.False(File.Exists(first) || File.Exists(second));
            // A PDF under another name must survive, so deletion is limited to this manufacturer's
            // files.
            Assert.True(File.Exists(other));
            File.Delete(other);
        }

        [Fact]
        public void BuildPhotometryFileNamePatternJoinsElements()
        {
            var exporter = NewExporter(out _);

            Assert.Equal("Manufacturer_Name_NodeId", exporter.BuildPhotometryFileNamePattern(new List<string> { "Manufacturer", "Name", "NodeId" }));
            // Elements are joined with underscores, and an empty list gives an empty pattern.
            Assert.Equal("", exporter.BuildPhotometryFileNamePattern(new List<string>()));
        }

        /// <summary>Plays the user: once the dialog is open, picks the folder and presses a button.</summary>
        private static void ExportWithUser(Exporter exporter, List<Article> articles, string pattern, string folder, bool ok)
        {
            // ExportPhotometry does not return while its dialog is open, so the user's actions
            // come from this WinForms timer, whose ticks run on the message loop the open dialog
            // keeps pumping. It polls until the dialog appears among the open forms.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<PhotometricFolderBrowser>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    // Stopped before clicking so that a later tick cannot click a second time.
                    timer.Stop();
                    dialog.FolderPath = folder;
                    (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                };
                timer.Start();
                exporter.ExportPhotometry(articles, 2057, "Northwind", pattern);
            }
        }

        [Fact]
        public void ExportPhotometryWritesOneFileAnArticleIntoTheChosenFolder()
        {
            var exporter = NewExporter(out var articles);
            var folder = Path.Combine(Path.GetTempPath(), "photometry-" + Guid.NewGuid().ToString("N"));

            // Cancelling writes nothing and is expected not to create the folder at all.
            ExportWithUser(exporter, articles, "", folder, ok: false);
            Assert.False(Directory.Exists(folder));

            ExportWithUser(exporter, articles, "", folder, ok: true);
            // An empty pattern names files after the article. "Manufacturer_NodeId" gives names
            // such as Northwind_1. The list holds two articles, so two exports give four files.
            ExportWithUser(exporter, articles, "Manufacturer_NodeId", folder, ok: true);
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f);
            Assert.Equal(new[] { "Downlight 40.ldt", "Northwind_1.ldt", "Northwind_2.ldt", "Panel 60.ldt" }, files);
            // The file must hold exactly the photometry bytes of node 102.
            Assert.Equal("LDT two", File.ReadAllText(Path.Combine(folder, "Northwind_2.ldt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SendToDialuxSendsOnlyArticlesWithAPhotometry()
        {
            var exporter = NewExporter(out _);
            var sent = Path.Combine(Path.GetTempPath(), "SentToProject");
            // Removes files from earlier runs so the asserts only see what this run writes.
            File.Delete(Path.Combine(sent, "1.uld"));
            File.Delete(Path.Combine(sent, "3.uld"));

            exporter.SendToDialux(1);
            exporter.SendToDialux(3);

            // Article 1's photometry text arrives unchanged. Article 3 has no photometry node, so
            // no file is written for it.
            Assert.Equal("LDT one", File.ReadAllText(Path.Combine(sent, "1.uld")));
            Assert.False(File.Exists(Path.Combine(sent, "3.uld")));
        }
    }
}
