/*
 * Loads translations from JSON files embedded in this assembly and keeps them in static state for
 * UI code. Each static property reads one text from that state. LoadTranslations reads the
 * "Global" and "Custom" sets for a language id, falling back first to the given default and then
 * to 2057, and merges them so custom texts win for keys that global also has. Until
 * LoadTranslations runs, the state is empty and every property returns the not-found message.
 * _lcid, set by that call, also picks the font and the manufacturer rich text. SetLogger provides
 * the logger for debug output on missing keys and for error output on load failures.
 */
using Dial.Infrastructure.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using StandardOfflinePlugin.Translations.Models;
using System.IO;
using System.Reflection;
using StandardOfflinePlugin.Translations.Resources;

namespace StandardOfflinePlugin.Translations.Repository
{
    public static class ResourceRepository
    {
        #region Members

        /// <summary>
        /// Stays null until SetLogger is called. GetTranslation skips logging while it is null.
        /// </summary>
        private static ILogger _logger;
        /// <summary>
        /// Set by LoadTranslations and 0 before it. GetLanguageDependendFontName,
        /// ManufacturerRichText and the load error messages read it.
        /// </summary>
        private static int _lcid;
        private static int _defaultLanguage;
        /// <summary>
        /// Starts as an empty instance and is replaced as a whole by each LoadTranslations call.
        /// Every property and GetTranslations read this reference.
        /// </summary>
        private static Models.Translations _translatedTexts = new Models.Translations();
        /// <summary>
        /// ManufacturerRichText also falls back to this id. When no translation file exists even
        /// for it, this id is the one named in the FileNotFoundException message.
        /// </summary>
        private static int _fallbackLcid = 2057; //English is the default backup if no translation is found for the given language id.

        #endregion


        #region Public Properties

        /// <summary>
        /// Each property looks up its key again on every read, so a later LoadTranslations changes
        /// what it returns without any caching. Keys are matched without regard to case.
        /// </summary>
        public static string ManufacturerWebsite
        {
            get { return GetTranslation("ManufacturerWebsite"); }
        }

        public static string ManufName
        {
            get { return GetTranslation("ManufName"); }
        }

        public static string ManufacturerEmail
        {
            get { return GetTranslation("ManufacturerEmail"); }
        }

        public static string VersionText
        {
            get { return GetTranslation("VersionText"); }
        }

        public static string NavigationSearchLabel
        {
            get { return GetTranslation("NavigationSearchLabel"); }
        }

        public static string NavigationDetailsLabel
        {
            get { return GetTranslation("NavigationDetailsLabel"); }
        }

        public static string NavigationUpdateLabel
        {
            get { return GetTranslation("NavigationUpdateLabel"); }
        }

        public static string NavigationManufacturerLabel
        {
            get { return GetTranslation("NavigationManufacturerLabel"); }
        }

        public static string ManufacturerPDFInformation
        {
            get { return GetTranslation("ManufacturerPDFInformation"); }
        }

        public static string ManufacturerDescriptionText
        {
            get { return GetTranslation("ManufacturerDescriptionText"); }
        }

        /// <summary>
        /// The resource key differs from the property name here. Renaming the JSON entry
        /// "ManufacturerInformationText" changes this text.
        /// </summary>
        public static string ManufacturerContactText
        {
            get { return GetTranslation("ManufacturerInformationText"); }
        }

        public static string SearchTitle
        {
            get { return GetTranslation("SearchTitle"); }
        }

        public static string DatabaseLabel
        {
            get { return GetTranslation("DatabaseLabel"); }
        }

        public static string RegionLabel
        {
            get { return GetTranslation("RegionLabel"); }
        }

        public static string FoundText
        {
            get { return GetTranslation("FoundText"); }
        }

        public static string TooltipSendToDialux
        {
            get { return GetTranslation("TooltipSendToDialux"); }
        }

        public static string TooltipPhotometryExport
        {
            get { return GetTranslation("TooltipPhotometryExport"); }
        }

        public static string TooltipCreatePdf
        {
            get { return GetTranslation("TooltipCreatePdf"); }
        }

        public static string TooltipReset
        {
            get { return GetTranslation("TooltipReset"); }
        }

        public static string SelectedArticlesText
        {
            get { return GetTranslation("SelectedArticlesText"); }
        }

        public static string CatalogueUpdateLabelText
        {
            // Reads key "CatalogueUpdate", not the property name, and the next property likewise
            // reads "CatalogueUpdateAvailable".
            get { return GetTranslation("CatalogueUpdate"); }
        }

        public static string CatalogueUpdateLinkLabelTextUpdateAvailable
        {
            get { return GetTranslation("CatalogueUpdateAvailable"); }
        }

        public static string UpdateAll
        {
            get { return GetTranslation("UpdateAll"); }
        }

        public static string DatabaseUpdate
        {
            get { return GetTranslation("DatabaseUpdate"); }
        }

        public static string NoUpdateAvailable
        {
            get { return GetTranslation("NoUpdateAvailable"); }
        }

        public static string DatabaseUpdateAvailable
        {
            get { return GetTranslation("DatabaseUpdateAvailable"); }
        }

        public static string NewUpdatesAvailableTitle
        {
            get { return GetTranslation("NewUpdatesAvailableTitle"); }
        }

        public static string NewUpdatesAvailableMessage
        {
            get { return GetTranslation("NewUpdatesAvailableMessage"); }
        }

        public static string Dimension
        {
            get { return GetTranslation("Dimension"); }
        }

        public static string PdfExportCreatedByDialuxPlugin
        {
            get
            {
                return GetTranslation("PdfExportCreatedByDialuxPlugin");
            }
        }

        public static string PleaseReferToTheCatalogueForFurtherInfo
        {
            get { return GetTranslation("PleaseReferToTheCatalogueForFurtherInfo"); }
        }

        public static string MultipleEquipmentAvailable
        {
            get { return GetTranslation("MultipleEquipmentAvailable"); }
        }

        public static string MultipleLdcsAvailable
        {
            get { return GetTranslation("MultipleLdcsAvailable"); }
        }

        public static string Cancel
        {
            get { return GetTranslation("Cancel"); }
        }

        public static string ExportFormat
        {
            get { return GetTranslation("ExportFormat"); }
        }

        public static string Ok
        {
            // Key "OK" is lowercased to "ok" by the lookup, so a JSON entry "Ok" or "OK" both
            // match.
            get { return GetTranslation("OK"); }
        }

        public static string PhotometryExportTitle
        {
            get { return GetTranslation("PhotometryExportTitle"); }
        }

        public static string Article_Name
        {
            get { return GetTranslation("Article_Name"); }
        }

        public static string Article_Number
        {
            get
            {
                return GetTranslation("Article_Number");
            }
        }

        public static string Article_EanNumber
        {
            get { return GetTranslation("Article_EanNumber"); }
        }

        public static string Article_MountingType
        {
            get { return GetTranslation("Article_MountingType"); }
        }

        public static string Article_DcMountingType
        {
            get { return GetTranslation("Article_DcMountingType"); }
        }

        public static string Article_DCLightDistribution
        {
            // The key spelling "Article_DcLightDistribution" differs from the property name in
            // case only. That is harmless because lookups lowercase both sides.
            get { return GetTranslation("Article_DcLightDistribution"); }
        }

        public static string Article_DcAdjustability
        {
            get { return GetTranslation("Article_DcAdjustability"); }
        }

        public static string Article_DcShape
        {
            get { return GetTranslation("Article_DcShape"); }
        }

        public static string Article_DcProtection
        {
            get { return GetTranslation("Article_DcProtection"); }
        }

        public static string Article_DcControllable
        {
            get { return GetTranslation("Article_DcControllable"); }
        }

        public static string Article_LightSourceName
        {
            get { return GetTranslation("Article_LightSourceName"); }
        }

        public static string Article_ProductTypeName
        {
            get { return GetTranslation("Article_ProductTypeName"); }
        }

        public static string Article_NrLamps
        {
            get { return GetTranslation("Article_NrLamps"); }
        }

        public static string Article_NrLeos
        {
            get { return GetTranslation("Article_NrLeos"); }
        }

        public static string Article_IkRating
        {
            get { return GetTranslation("Article_IkRating"); }
        }

        public static string Article_ApplianceClass
        {
            get { return GetTranslation("Article_ApplianceClass"); }
        }

        public static string Article_NominalVoltage
        {
            get { return GetTranslation("Article_NominalVoltage"); }
        }

        public static string Article_AdditionalText1
        {
            get { return GetTranslation("Article_AdditionalText1"); }
        }

        public static string Article_Flux
        {
            get { return GetTranslation("Article_Flux"); }
        }

        public static string Article_TotalFlux
        {
            get { return GetTranslation("Article_TotalFlux"); }
        }

        public static string Article_Power
        {
            get { return GetTranslation("Article_Power"); }
        }

        public static string Article_TotalPower
        {
            get { return GetTranslation("Article_TotalPower"); }
        }

        public static string Group1_Name
        {
            get { return GetTranslation("Group1_Name"); }
        }

        public static string Group2_Name
        {
            get { return GetTranslation("Group2_Name"); }
        }
        
        public static string Lamp_Name
        {
            get { return GetTranslation("Lamp_Name"); }
        }

        public static string Lamp_ColorTemperature
        {
            get { return GetTranslation("Lamp_ColorTemperature"); }
        }

        public static string Lamp_Power
        {
            get { return GetTranslation("Lamp_Power"); }
        }

        public static string Lamp_DcLampType
        {
            get { return GetTranslation("Lamp_DcLampType"); }
        }

        public static string Lamp_Flux
        {
            get { return GetTranslation("Lamp_Flux"); }
        }

        public static string Lamp_Ilcos
        {
            get { return GetTranslation("Lamp_Ilcos"); }
        }

        public static string Lamp_Manufacturer
        {
            get { return GetTranslation("Lamp_Manufacturer"); }
        }

        public static string Lamp_Efficacy
        {
            get { return GetTranslation("Lamp_Efficacy"); }
        }

        public static string Lamp_Socket
        {
            get { return GetTranslation("Lamp_Socket"); }
        }

        public static string Lamp_Color
        {
            get { return GetTranslation("Lamp_Color"); }
        }

        public static string Lamp_ColorIndex
        {
            get { return GetTranslation("Lamp_ColorIndex"); }
        }

        public static string Lamp_HalfSpreadDivergence
        {
            get { return GetTranslation("Lamp_HalfSpreadDivergence"); }
        }

        public static string Lamp_UtilityFrequency
        {
            get { return GetTranslation("Lamp_UtilityFrequency"); }
        }

        public static string Lamp_IntegratedBallast
        {
            get { return GetTranslation("Lamp_IntegratedBallast"); }
        }

        public static string Lamp_RequiredBallast
        {
            get { return GetTranslation("Lamp_RequiredBallast"); }
        }

        public static string Lamp_Length
        {
            get { return GetTranslation("Lamp_Length"); }
        }

        public static string Lamp_Width
        {
            get { return GetTranslation("Lamp_Width"); }
        }

        public static string Lamp_Height
        {
            get { return GetTranslation("Lamp_Height"); }
        }

        public static string Lamp_LifeTime
        {
            get { return GetTranslation("Lamp_LifeTime"); }
        }

        public static string Lamp_Voltage
        {
            get { return GetTranslation("Lamp_Voltage"); }
        }

        public static string LuminaireCase_DimensionsInMeter
        {
            get { return GetTranslation("LuminaireCase_DimensionsInMeter"); }
        }

        public static string LuminaireCase_DimensionsInMillimeter
        {
            get { return GetTranslation("LuminaireCase_DimensionsInMillimeter"); }
        }

        public static string Equipment
        {
            get { return GetTranslation("Equipment"); }
        }

        public static string Equipment_Power
        {
            get { return GetTranslation("Equipment_Power"); }
        }

        public static string Equipment_NrLamps
        {
            get { return GetTranslation("Equipment_NrLamps"); }
        }

        public static string Equipment_NrLampsAndName
        {
            get { return GetTranslation("Equipment_NrLampsAndName"); }
        }

        public static string Equipment_NrLampsAndPower
        {
            get { return GetTranslation("Equipment_NrLampsAndPower"); }
        }

        public static string Equipment_NrLampsAndNameAndPower
        {
            get { return GetTranslation("Equipment_NrLampsAndNameAndPower"); }
        }

        public static string DatabaseNameText
        {
            // The database texts below drop the "Text" suffix in their keys, e.g. DatabaseNameText
            // reads "DatabaseName".
            get { return GetTranslation("DatabaseName"); }
        }

        public static string DatabaseDateText
        {
            get { return GetTranslation("DatabaseDate"); }
        }

        public static string DatabaseIsAvailableText
        {
            get { return GetTranslation("DatabaseIsAvailable"); }
        }

        public static string DatabaseUpdateSizeText
        {
            get { return GetTranslation("DatabaseUpdateSize"); }
        }

        public static string DatabaseDownloadText
        {
            get { return GetTranslation("DatabaseDownload"); }
        }

        public static string PhotometryExportDialog
        {
            get { return GetTranslation("PhotometryExportDialog"); }
        }

        public static string PdfExportDialog
        {
            get { return GetTranslation("PdfExportDialog"); }
        }

        public static string SendToDialuxTitle
        {
            get
            {
                return GetTranslation("SendToDialuxTitle");
            }
        }

        public static string MoreThanTenArticlesAreSelectedToSendToDialux
        {
            get
            {
                return GetTranslation("MoreThanTenArticlesAreSelectedToSendToDialux");
            }
        }

        public static string MoreThanTenArticlesAreSelectedToExportPhotometry
        {
            get
            {
                return GetTranslation("MoreThanTenArticlesAreSelectedToExportPhotometry");
            }
        }

        public static string MoreThanTenArticlesAreSelectedToCreatePdf
        {
            get
            {
                return GetTranslation("MoreThanTenArticlesAreSelectedToCreatePdf");
            }
        }

        public static string TechnicalAndDesignSpecificationsSubjectToChange
        {
            get
            {
                return GetTranslation("TechnicalAndDesignSpecificationsSubjectToChange");
            }
        }

        public static string PdfExportLdcPartNotice
        {
            get
            {
                return GetTranslation("PdfExportLdcPartNotice");
            }
        }

        public static string MultipleEquipmentHeadline
        {
            get
            {
                return GetTranslation("MultipleEquipmentHeadline");
            }
        }

        public static string LoadingError
        {
            get { return GetTranslation("LoadingError"); }
        }

        public static string ErrorTitle
        {
            get
            {
                return GetTranslation("ErrorTitle");
            }
        }

        public static string UnexpectedErrorTitle
        {
            get
            {
                return GetTranslation("UnexpectedErrorTitle");
            }
        }

        public static string DatabaseNotFound
        {
            get { return GetTranslation("DatabaseNotFound"); }
        }

        public static string PageNotFound
        {
            get { return GetTranslation("PageNotFound"); }
        }

        public static string SearchCriterionNotImplemented
        {
            get { return GetTranslation("SearchCriterionNotImplemented"); }
        }

        public static string CouldNotParseArticle
        {
            get { return GetTranslation("CouldNotParseArticle"); }
        }

        public static string CouldNotCreateSearchtable
        {
            get { return GetTranslation("CouldNotCreateSearchtable"); }
        }

        public static string PdfIsAlreadyOpen
        {
            get { return GetTranslation("PdfIsAlreadyOpen"); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the live instance held in the static field. Changing its Texts dictionary
        /// changes what every property returns until the next LoadTranslations replaces it.
        /// </summary>
        public static Models.Translations GetTranslations()
        {
            return _translatedTexts;
        }

        /// <summary>
        /// Can be called at any time. Calls made before it do not log.
        /// </summary>
        public static void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Finds misses by comparing the result with the not-found message formatted for the same
        /// key. For example, a missing "Cancel" yields "no translation found for key Cancel", which
        /// matches and is logged at debug level. A stored text that happens to equal that message
        /// would be logged as well.
        /// </summary>
        private static string GetTranslation(string key)
        {
            string translation = _translatedTexts.GetTranslation(key);
            if (translation == string.Format(_translatedTexts.ErrorMessage, key))
            {
                if (_logger != null)
                {
                    _logger.Debug(translation);
                }
            }
            return translation;
        }

        /// <summary>
        /// This method must be called before any translations can be loaded. Merges the translations, prefering custom translations. 
        /// </summary>
        /// <param name="uiLcid">The language to be loaded</param>
        /// <param name="defaultLanguage">A fallback option, inf the given language code is not known.</param>
        public static void LoadTranslations(int uiLcid, int defaultLanguage)
        {
            // _lcid is stored before reading so that load error messages and later font or
            // rich-text lookups use the requested id. This holds even when the texts come from a
            // fallback language.
            _lcid = uiLcid;
            _defaultLanguage = defaultLanguage;

            // The Global and Custom sets each pick their language on their own. Global may come
            // from the requested id while Custom comes from the default or 2057. Either call
            // throwing leaves the previous _translatedTexts in place.
            var globalTranslations = GetTranslationsForType(_lcid, defaultLanguage, "Global");
            var customTranslations = GetTranslationsForType(_lcid, defaultLanguage, "Custom");

            //merge global and custom translation dictionary
            _translatedTexts = MergeTranslations(globalTranslations, customTranslations);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tries the requested id, then defaultLanguage, then 2057, and reads the first resource
        /// found. Example: lcid 1031 with no Global.1031.json and defaultLanguage 1036 present
        /// reads Global.1036.json. If all three are absent, it throws FileNotFoundException naming
        /// 2057.
        /// </summary>
        private static Models.Translations GetTranslationsForType(int lcid, int defaultLanguage, string type)
        {
            Stream stream = GetTranslationFile(lcid, type);
            // The fallback stream is opened up front whatever the outcome, which is why it must be
            // disposed below when another stream was read.
            Stream fallback = GetTranslationFile(_fallbackLcid, type);

            if (stream == null)
            {
                //use this as defaultLanguage, if no language is provided
                stream = GetTranslationFile(defaultLanguage, type);

                if (stream == null)
                {
                    //use english, if no language is found at all
                    stream = fallback;
                    if (stream == null)
                    {
                        throw new FileNotFoundException(string.Format(ErrorMessages.NoTranslationsFoundForLanguage, _fallbackLcid));
                    }
                }
            }
            // Only called with a non-null stream, because every null case above ends in a throw.
            Models.Translations translations = ReadTranslationsFromFile(stream, type);
            // The reader closes the stream it read; the fallback is closed here unless it was read.
            if (fallback != stream)
            {
                fallback?.Dispose();
            }
            return translations;
        }

        /// <summary>
        /// Expects a JSON object whose values are strings. It rebuilds the dictionary with
        /// lowercased keys so that GetTranslation's lowercased lookup can find them. Any parse or
        /// conversion failure is logged with the set type and _lcid, then rethrown.
        /// </summary>
        private static Models.Translations ReadTranslationsFromFile(Stream translationFile, string translationsType)
        {
            Models.Translations translations = new Models.Translations();
            JsonSerializer serializer = new JsonSerializer();
            if (translationFile != null)
            {
                using (StreamReader streamReader = new StreamReader(translationFile))
                {
                    using (JsonReader reader = new JsonTextReader(streamReader))
                    {
                        try
                        {
                            Dictionary<string, string> texts = serializer.Deserialize<Dictionary<string, string>>(reader);
                            var dict = new Dictionary<string, string>();
                            // Two JSON keys that differ only in case collapse to the same
                            // lowercase key. Dictionary.Add then throws ArgumentException, which
                            // the catch below logs and rethrows.
                            foreach (var keyValuePair in texts)
                            {
                                dict.Add(keyValuePair.Key.ToLowerInvariant(), keyValuePair.Value);
                            }
                            translations.Texts = dict;
                            return translations;
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(string.Format(ErrorMessages.CouldNotLoadTranslationsForLanguage, translationsType, _lcid, ex.Message));
                            throw ex;
                        }
                    }
                }
            }
            else
            {
                // The message reports _lcid, the requested id, even when the stream was sought for
                // a fallback id.
                string message = string.Format(ErrorMessages.CouldNotLoadTranslationsForLanguage, translationsType, _lcid, ErrorMessages.FileNotFound);
                _logger.Error(message);
                throw new FileNotFoundException(message);
            }
        }

        /// <summary>
        /// Builds the embedded resource name from type and id. For example, "Custom" and 2057 give
        /// "StandardOfflinePlugin.Translations.Resources.Translations.Custom.2057.json".
        /// GetManifestResourceStream returns null when no such resource exists.
        /// </summary>
        private static Stream GetTranslationFile(int lcid, string translationsType)
        {
            // The caller owns the returned stream and must dispose it.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream($"StandardOfflinePlugin.Translations.Resources.Translations.{translationsType}.{lcid}.json");
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Merges custom translations with global translations, using custom translations whenever possible
        /// </summary>
        /// <param name="global">global translations</param>
        /// <param name="custom">custom translations</param>
        /// <returns>A merged dictionary containing the best translations for all keys</returns>
        internal static Models.Translations MergeTranslations(Models.Translations global, Models.Translations custom)
        {
            // Either argument being null stops the merge with a NullReferenceException before any
            // work is done.
            if(global == null || custom == null)
            {
                throw new NullReferenceException();
            }

            // A fresh instance is built, so neither input is changed.
            Models.Translations translations = new Models.Translations();
            // Only keys from the global set reach the result, and keys found only in the custom
            // set are dropped. Example: global {a: "A", b: "B"} and custom {b: "b2", c: "C"} give
            // {a: "A", b: "b2"}.
            foreach(var translation in global.Texts)
            {
                if(custom.Texts.ContainsKey(translation.Key))
                {
                    // The key is already lowercase from ReadTranslationsFromFile, so
                    // custom.GetTranslation finds it and returns the custom value, never the
                    // not-found message.
                    translations.Texts.Add(translation.Key, custom.GetTranslation(translation.Key));
                }
                else
                {
                    translations.Texts.Add(translation.Key, translation.Value);
                }
            }
            return translations;
        }

        /// <summary>
        /// In the translated rtf document some chars must be displayed in a special font (e.g. asian chars in meiryo UI).
        /// This method can be used to determine the used font per language id.
        /// </summary>
        /// <param name="fonts">list of languages and the font. If the requested language is not part, a default is set.</param>
        /// <param name="defaultFont">the default font (e.g. times new roman)</param>
        /// <returns></returns>
        public static string GetLanguageDependendFontName(Dictionary<int, string> fonts, string defaultFont)
        {
            // Uses _lcid from the last LoadTranslations, which is 0 before any load. An id missing
            // from the map falls back to defaultFont, and a null map throws.
            if(!fonts.TryGetValue(_lcid, out string font))
            {
                font = defaultFont;
            }
            return font;
        }

        /// <summary>
        /// Reads the manufacturer RTF resource for _lcid as one string. If that resource is missing
        /// it uses the 2057 file instead, without the defaultLanguage step that the JSON path uses.
        /// The resource is read again on every access.
        /// </summary>
        public static string ManufacturerRichText
        {
            get
            {
                try
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"StandardOfflinePlugin.Translations.Resources.Translations.ManufText.{_lcid}.rtf");

                    // A stream is also missing when LoadTranslations has not run, because _lcid is
                    // then 0.
                    if (stream == null)
                    {
                        stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"StandardOfflinePlugin.Translations.Resources.Translations.ManufText.{_fallbackLcid}.rtf");
                    }
                    
                    // When both resources are missing, the StreamReader constructor throws on the
                    // null stream. The catch then turns that, or any read failure, into an empty
                    // string.
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        #endregion
    }
}
