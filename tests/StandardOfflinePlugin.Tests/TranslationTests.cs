/*
 * Tests that load languages into ResourceRepository and check the translated texts, fallbacks,
 * font choice, rich text and error messages it then returns; each test that reads translated texts
 * calls LoadTranslations first, so test order does not matter.
 */
using System.Collections.Generic;
using StandardOfflinePlugin.Translations.Repository;
using StandardOfflinePlugin.Translations.Resources;
using Xunit;

namespace StandardOfflinePlugin.Tests
{
    /// <summary>One class, so one collection: ResourceRepository holds process-wide state.</summary>
    public class TranslationTests
    {
        [Fact]
        public void LoadedLanguageMergesGlobalAndCustomTexts()
        {
            // Both ids are 2057, and the expected texts mix product-specific names with shared
            // labels such as OK.
            ResourceRepository.LoadTranslations(2057, 2057);

            Assert.Equal("Product search", ResourceRepository.SearchTitle);
            Assert.Equal("Northwind Lighting", ResourceRepository.ManufName);
            Assert.Equal("Call us on +44 23 0000 0000 or write to info@northwind-lighting.example.", ResourceRepository.ManufacturerContactText);
            Assert.Equal("OK", ResourceRepository.Ok);
        }

        [Fact]
        public void LanguageWithoutTablesFallsBackToDefaultThenToEnglish()
        {
            ResourceRepository.LoadTranslations(1031, 2057);
            Assert.Equal("Product search", ResourceRepository.SearchTitle);

            // Here the second id is 1036 rather than 2057, yet the product name is still expected
            // in English.
            ResourceRepository.LoadTranslations(1031, 1036);
            Assert.Equal("Northwind Lighting", ResourceRepository.ManufName);
        }

        [Fact]
        public void FontRichTextAndUnknownKeyFollowTheLoadedLanguage()
        {
            ResourceRepository.LoadTranslations(2057, 2057);
            var fonts = new Dictionary<int, string> { { 1041, "Meiryo UI" } };

            // The dictionary holds only 1041, not the loaded 2057, so the passed default Arial is
            // expected.
            Assert.Equal("Arial", ResourceRepository.GetLanguageDependendFontName(fonts, "Arial"));
            fonts.Add(2057, "Calibri");
            Assert.Equal("Calibri", ResourceRepository.GetLanguageDependendFontName(fonts, "Arial"));
            Assert.StartsWith(@"{\rtf1", ResourceRepository.ManufacturerRichText);
            Assert.Contains("Northwind Lighting", ResourceRepository.ManufacturerRichText);
            // An unknown key is expected to yield a message naming the key rather than an
            // exception.
            Assert.Equal("no translation found for key NoSuchKey", ResourceRepository.GetTranslations().GetTranslation("NoSuchKey"));
        }

        [Fact]
        public void ErrorMessagesReturnTheirTexts()
        {
            // These texts are read without loading any language first.
            Assert.Equal("File not found.", ErrorMessages.FileNotFound);
            Assert.Equal("No translations files for language 2057 found.", string.Format(ErrorMessages.NoTranslationsFoundForLanguage, 2057));
        }
    }
}
