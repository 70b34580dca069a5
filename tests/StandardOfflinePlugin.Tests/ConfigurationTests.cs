/*
 * Exercises the configuration, language, font, logging, text-validation and search-profile code
 * through the shared ControllerLocator controllers. Each test starts from Configure, which reloads
 * the embedded configuration resource into the shared ConfigurationController, applies an optional
 * change and resets the language choice to 2057. That reset keeps one test's edits from reaching
 * the next. The Collection attribute puts these tests in one xUnit collection with
 * DatabaseAccessTests, so tests that share the locator state never run in parallel. Tests that
 * change the file system or the working directory restore them in finally blocks.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using StandardOfflinePlugin.Controller;
using StandardOfflinePlugin.Impl.Validation;
using StandardOfflinePlugin.Models;
using StandardOfflinePlugin.Resources;
using StandardOfflinePlugin.Translations.Resources;
using Xunit;

namespace StandardOfflinePlugin.Tests
{
    [Collection("ControllerLocator")]
    public class ConfigurationTests
    {
        /// <summary>The shipped configuration, read as ReadConfiguration reads it.</summary>
        internal static ConfigurationController Configure(Action<ConfigurationModel> change = null)
        {
            // Assigns a new Configuration object rather than editing the old one, so a change made
            // by an earlier test's lambda is discarded here.
            var controller = ControllerLocator.ConfigurationController;
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream(Resource.configuration))))
                controller.Configuration = new JsonSerializer().Deserialize<ConfigurationModel>(reader);
            change?.Invoke(controller.Configuration);
            // Runs after change so that an edited Languages or font list already applies. The two
            // ids set the database language and the UI language, as the ChooseLanguage test below
            // shows.
            ControllerLocator.LanguageController.ChooseLanguage(new[] { "2057", "2057" });
            return controller;
        }

        private static void AssertBroken(Action<ConfigurationModel> change, string message)
        {
            var controller = Configure(change);
            // Compares the exact message, so each case must break only its own rule while the rest
            // of the shipped file stays valid; the right exception type with another message still
            // fails.
            Assert.Equal(message, Assert.Throws<InvalidConfigException>(() => controller.ValidateConfiguration()).Message);
        }

        [Fact]
        public void ValidateConfigurationPassesTheShippedFileAndNamesEachBrokenRule()
        {
            // Baseline check: the unchanged shipped file must validate before single rules are
            // broken one at a time.
            Configure().ValidateConfiguration();

            AssertBroken(c => c.Languages.Clear(), ErrorMessages.LanguageListEmpty);
            // The assignment chains right to left, so both flags become true at once.
            AssertBroken(c => c.EnableMultipleDatabases = c.EnableRegions = true, ErrorMessages.BothRegionsAndMultipleDatabasesActive);
            // 1031 is not in the shipped Languages list, so it is rejected as the default
            // language, and the expected message has the id formatted into it.
            AssertBroken(c => c.DefaultLanguage = 1031, string.Format(ErrorMessages.DefaultLanguageNotSupported, 1031));
            AssertBroken(c => c.ResultListOutput.Add("Article_Colour"), ErrorMessages.InvalidResultListCriterion);
            AssertBroken(c => c.ResultListOrderedBy = "Lamp_Name", ErrorMessages.InvalidResultlistSortation);
            AssertBroken(c => c.SearchCriteria.Add("article_name"), ErrorMessages.InvalidSearchCriterion);
        }

        [Fact]
        public void ChooseLanguageTakesListedIdsAndFallsBackForOthers()
        {
            Configure(c => c.Languages.Add(1031));
            var language = ControllerLocator.LanguageController;

            language.ChooseLanguage(new[] { "1031", "1031" });
            Assert.Equal((1031, 1031), (language.DatabaseLanguage, language.UiLangId));
            language.ChooseLanguage(new[] { "1036", "1036" });
            // An id that is not listed is expected to give database language 0, while the UI falls
            // back to 2057.
            Assert.Equal((0, 2057), (language.DatabaseLanguage, language.UiLangId));
            // With a single element, the database language still takes 1031 but the UI id falls
            // back to 2057.
            language.ChooseLanguage(new[] { "1031" });
            Assert.Equal((1031, 2057), (language.DatabaseLanguage, language.UiLangId));
            // Non-numeric ids are expected to give 2057 for both, unlike the unlisted but numeric
            // id above, which gives 0 for the database.
            language.ChooseLanguage(new[] { "x", "y" });
            Assert.Equal((2057, 2057), (language.DatabaseLanguage, language.UiLangId));
        }

        [Fact]
        public void FontIsTheLanguageFontOrTheDefault()
        {
            var controller = Configure(c =>
            {
                c.Languages.Add(1031);
                c.DefaultFont = "DejaVu Sans";
                c.LanguageDependentFonts.Add(1031, "DejaVu Serif");
            });

            // The language is still 2057 from Configure, and 2057 has no entry in
            // LanguageDependentFonts, so DefaultFont applies.
            Assert.Equal("DejaVu Sans", controller.Font.Name);
            ControllerLocator.LanguageController.ChooseLanguage(new[] { "1031", "1031" });
            Assert.Equal("DejaVu Serif", controller.Font.Name);
        }

        [Fact]
        public void LoggingControllerWritesWarningsToItsFile()
        {
            // A fresh Guid makes the line unique, so finding it in a log file that earlier runs
            // also wrote to still proves this write.
            var message = "warning " + Guid.NewGuid();

            ControllerLocator.LoggingController.Factory.CreateForType<ConfigurationTests>().Warn(message);

            var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Northwind Lighting\Logs", "StandardOfflineCatalogue.txt");
            Assert.Contains("WARN\tConfigurationTests\t" + message, File.ReadAllText(logFile));
        }

        [Fact]
        public void LoggingControllerStillLogsWhenItsFolderCannotBeMade()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Northwind Lighting");
            var aside = folder + " " + Guid.NewGuid();
            if (Directory.Exists(folder))
                Directory.Move(folder, aside);
            // With any existing folder moved aside, a plain file at the folder's path makes
            // creating the log folder fail. The test passes as long as Warn does not throw.
            File.WriteAllText(folder, "a file where the log folder belongs");
            try
            {
                new LoggingController().Factory.CreateForType<ConfigurationTests>().Warn("no log folder");
            }
            finally
            {
                // Removes the blocking file and puts the original folder back, whatever the
                // outcome.
                File.Delete(folder);
                if (Directory.Exists(aside))
                    Directory.Move(aside, folder);
            }
        }

        [Fact]
        public void TextValidatorDetectsTextTypesAndWrapsTextInHtml()
        {
            Configure(c => c.DefaultFont = "DejaVu Sans");
            var validator = new TextValidator();

            Assert.Equal(TextValidator.TextType.Richtext, validator.DetectTextType(@"{\rtf1\ansi text}"));
            Assert.Equal(TextValidator.TextType.Html, validator.DetectTextType("<html><head></head></html>"));
            // An upper-case, unclosed HTML tag is expected to count as plain text, and null as
            // plain text rather than an error.
            Assert.Equal(TextValidator.TextType.Plaintext, validator.DetectTextType("<HTML><head>"));
            Assert.Equal(TextValidator.TextType.Plaintext, validator.DetectTextType(null));
            var html = validator.ConvertTextToHtml("first\nsecond");
            // The DefaultFont set in Configure is expected in the generated style, and the newline
            // is expected to become a br tag.
            Assert.Contains("font-family: DejaVu Sans;", html);
            Assert.Contains("first<br>second", html);
        }

        [Fact]
        public void CompareSearchTableProfilesChecksTheNewestProfileOnTheShare()
        {
            Configure();
            // The share folder the comparison is expected to read. The test creates it and removes
            // it again in finally.
            var share = @"\\fileserver.example\share$\profiles\Manufacturer_Links\Northwind Lighting\Konfiguration\Leuchte Offline\";
            var workingDirectory = Environment.CurrentDirectory;
            var comparison = new SearchTableProfileComparison();
            Directory.CreateDirectory(share);
            try
            {
                // The comparison finds the project's profile from the project's bin/Debug/net48.
                Environment.CurrentDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "StandardOfflinePlugin", "bin", "Debug", "net48");

                // While the share holds no profile, the comparison throws FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => comparison.CompareSearchTableProfiles());
                File.Copy(@"..\..\..\Resources\SearchProfile.stp", share + "SearchProfile.stp");
                // A copy of the project's own profile on the share matches, so no exception is
                // thrown.
                comparison.CompareSearchTableProfiles();
                File.WriteAllText(share + "SearchProfile-new.stp", "Article_Name\n");
                // Setting the write time a minute ahead makes this differing file the newest one,
                // so the comparison must now throw SearchTableProfilesNotEqual.
                File.SetLastWriteTime(share + "SearchProfile-new.stp", DateTime.Now.AddMinutes(1));
                Assert.Throws<SearchTableProfilesNotEqual>(() => comparison.CompareSearchTableProfiles());
            }
            finally
            {
                // The working directory belongs to the whole process, so it is restored before
                // other tests run.
                Environment.CurrentDirectory = workingDirectory;
                Directory.Delete("/fileserver.example", true);
            }
        }
    }
}
