/*
 * Collects, for each requested search key, the distinct values that a list of articles holds for
 * that key, and narrows an article list by the values a caller has picked for such keys.
 * GetSearchValues reads each key once, gathers values per article through the Add helpers, and
 * returns sorted, de-duplicated lists headed by a "*" entry. All of those helpers end in
 * AddStringValue, which drops null or empty strings and rebuilds the list as a set. FilterArticles
 * hands the list to one ArticleFilter method per selected key, and each call's output becomes the
 * next call's input. In both methods an unknown key goes to ThrowSearchCriterionNotImplemented,
 * which logs the key when logging is on and then throws.
 */
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using Dial.PlugInComponents.Model;
using StandardOfflinePlugin.Translations.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace StandardOfflinePlugin.Search
{
    /// <summary>
    /// Holds only a logger and a logging switch, so one instance can serve many calls. Each public
    /// method takes its articles as arguments and keeps no article state between calls.
    /// </summary>
    public class SearchEngine
    {
        #region Members

        /// <summary>
        /// Built once in the constructor for this type. It writes through a level filter set to
        /// DEBUG that wraps a plain text logger factory.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Checked before every logger call in this class. When it is false, errors are still
        /// thrown, just not written to the log.
        /// </summary>
        private bool _logging;

        #endregion

        #region Constructors

        /// <summary>
        /// The logger is created even when logging is false. Only the later calls to it are
        /// skipped, so the log path under the user's personal folder is computed either way.
        /// </summary>
        public SearchEngine(bool logging = true)
        {
            // The log file path is the user's personal folder, then a vendor folder, then a Logs
            // folder, then a fixed file name.
            _logger = new LogLevelFilterFactory(
                new SimpleTextLoggerFactory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExampleVendor", "Logs", "StandardOfflineCatalogue.txt")), LogLevel.DEBUG).CreateForType<SearchEngine>();
            // Stored as given. The default of true means callers that pass nothing get logging.
            _logging = logging;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns one entry per distinct key string in criteria, using the caller's spelling as
        /// the dictionary key. Keys are matched to cases without regard to case. A key spelled two
        /// ways, such as "Article_Name" and "article_name", therefore gets two entries holding the
        /// same values. Every list starts with "*", so a key whose articles hold no values maps to
        /// a list with just "*".
        /// </summary>
        public Dictionary<string, List<string>> GetSearchValues(List<Article> articles, List<string> criteria)
        {
            // Both null and empty inputs for either argument are rejected. The exception is logged
            // as fatal, when logging is on, before it is thrown to the caller.
            if (articles == null || !articles.Any() || criteria == null || !criteria.Any())
            {
                ArgumentException ex = new ArgumentException(ErrorMessages.NoArticlesOrSearchCriteriaGiven);
                if (_logging)
                    _logger.Fatal(ex);
                throw ex;
            }

            Dictionary<string, List<string>> searchValues = new Dictionary<string, List<string>>();

            // search all given criteria
            foreach (string criterion in criteria)
            {
                // KeyCollection.Contains uses the dictionary's default ordinal comparer, so only
                // exact repeats are skipped.
                if (!searchValues.Keys.Contains(criterion))
                {
                    // Reassigned many times below, because each helper returns a new list rather
                    // than only adding to this one.
                    List<string> values = new List<string>();

                    // The key is matched without regard to case, but the group key looked up in
                    // Groups is the exact string "Group1".
                    if (criterion.ToLower().Equals("group1_name"))
                    {
                        // Only articles that contain a Group1 entry give values; the other
                        // criteria still see all articles.
                        List<Article> groupArticles = articles.Where(x => x.Groups.ContainsKey("Group1")).ToList();
                        // Names are ordered by SortNo, then by Name, before duplicates are
                        // removed, so each name stays at its first sorted position. Unlike the
                        // other branch, this list is not sorted again afterwards.
                        values = groupArticles.SelectMany(a => a.Groups["Group1"].Elements.Select(e => e.Value)).OrderBy(e => e.SortNo).ThenBy(e => e.Name).Select(e => e.Name).Distinct().ToList();
                        // The "*" entry is added after sorting, so it is always first.
                        values.Insert(0, "*");
                    }
                    else if (criterion.ToLower().Equals("group2_name"))
                    {
                        // Same as the group1 branch: articles without a Group2 entry give no values.
                        List<Article> groupArticles = articles.Where(x => x.Groups.ContainsKey("Group2")).ToList();
                        // Built like the Group1 list and also kept in SortNo-then-Name order with
                        // "*" in front.
                        values = groupArticles.SelectMany(a => a.Groups["Group2"].Elements.Select(e => e.Value)).OrderBy(e => e.SortNo).ThenBy(e => e.Name).Select(e => e.Name).Distinct().ToList();
                        // Unlike the non-group branch, no numeric or alphabetical sort follows
                        // this insert.
                        values.Insert(0, "*");
                    }
                    else
                    {
                        // check all articles and save found values to values list
                        foreach (Article article in articles)
                        {
                            // The key is lower-cased again for each article. The chosen case is
                            // the same for every article, so only the values differ.
                            switch (criterion.ToLower())
                            {
                                // Each string case passes one article property through
                                // AddStringValue, which skips null or empty values and drops
                                // duplicates.
                                case "article_name":
                                    // add article name
                                    values = AddStringValue(article.Name, values);
                                    break;
                                case "article_number":
                                    // add article number
                                    values = AddStringValue(article.Number, values);
                                    break;
                                case "article_eannumber":
                                    // add article ean number
                                    values = AddStringValue(article.EanNumber, values);
                                    break;
                                // Only the first mounting type of each article is read. An article
                                // with none gives null, which AddStringValue ignores.
                                case "article_mountingtype":
                                    // add article mounting type
                                    values = AddStringValue(article.MountingTypes.FirstOrDefault()?.MountingType, values);
                                    break;
                                // The DC cases add every item's Value in the article's list, not
                                // just the first.
                                case "article_dclightdistribution":
                                    // add article light distribution
                                    values = AddDCItems(article.DCLightDistribution, values);
                                    break;
                                case "article_dcmountingtype":
                                    // add article mounting type
                                    values = AddDCItems(article.DCMountingType, values);
                                    break;
                                case "article_dcadjustability":
                                    // add article adjustability
                                    values = AddDCItems(article.DCAdjustability, values);
                                    break;
                                case "article_dcshape":
                                    // add article shape
                                    values = AddDCItems(article.DCShape, values);
                                    break;
                                case "article_dcprotection":
                                    // add article protection
                                    values = AddDCItems(article.DCProtection, values);
                                    break;
                                case "article_dccontrollable":
                                    // add article controlable
                                    values = AddDCItems(article.DCControlable, values);
                                    break;
                                case "article_lightsourcename":
                                    // add article light source name
                                    values = AddStringValue(article.LightSourceName, values);
                                    break;
                                case "article_producttypename":
                                    // add article product type name
                                    values = AddStringValue(article.ProductTypeName, values);
                                    break;
                                // Numbers are formatted with the current culture. The numeric sort
                                // after the loop parses them back with the same culture, so "1,5"
                                // in a comma-decimal culture is read as 1.5.
                                case "article_nrlamps":
                                    // add article nr lamps
                                    values = AddStringValue(article.NrLamps.ToString(CultureInfo.CurrentCulture), values);
                                    break;
                                case "article_nrleos":
                                    // add article nr leds
                                    values = AddStringValue(article.NrLeos.ToString(CultureInfo.CurrentCulture), values);
                                    break;
                                case "article_ikrating":
                                    // add article ik rating
                                    values = AddStringValue(article.IkRating, values);
                                    break;
                                case "article_applianceclass":
                                    // add article appliance class
                                    values = AddStringValue(article.ApplianceClass, values);
                                    break;
                                case "article_nominalvoltage":
                                    // add article nominal voltage
                                    values = AddStringValue(article.NominalVoltage, values);
                                    break;
                                // Only the entry whose key is exactly "AdditionalText1" is read,
                                // and its Value goes through AddStringValue like the other
                                // strings.
                                case "article_additionaltext1":
                                    // add article additional text1
                                    values = AddStringValue(article.AdditionalInfos.FirstOrDefault(k => k.Key == "AdditionalText1").Value, values);
                                    break;
                                case "article_flux":
                                    // add article flux
                                    values = AddStringValue(article.Flux.ToString(CultureInfo.CurrentCulture), values);
                                    break;
                                case "article_totalflux":
                                    // add article total flux
                                    values = AddStringValue(article.TotalFlux.ToString(CultureInfo.CurrentCulture), values);
                                    break;
                                // Both keys read the same Power property, so they give identical
                                // value lists.
                                case "article_totalpower":
                                case "article_power":
                                    // add article total power
                                    values = AddStringValue(article.Power.ToString(CultureInfo.CurrentCulture), values);
                                    break;
                                // The lamp cases add one value per lamp of the article, taken by
                                // the selector, through AddLampData.
                                case "lamp_name":
                                    // add lamp name values
                                    values = AddLampData(article.Lamps, values, l => l.Name);
                                    break;
                                case "lamp_colortemperature":
                                    // add lamp color temperature
                                    values = AddLampData(article.Lamps, values, l => l.ColorTemperature);
                                    break;
                                case "lamp_power":
                                    // add lamp power
                                    values = AddLampData(article.Lamps, values, l => l.Power.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_dclamptype":
                                    // add lamp dc lamp type
                                    values = AddLampData(article.Lamps, values, l => l.DCLampType);
                                    break;
                                case "lamp_flux":
                                    // add lamp flux
                                    values = AddLampData(article.Lamps, values, l => l.Flux.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_ilcos":
                                    // add lamp ilcos
                                    values = AddLampData(article.Lamps, values, l => l.ILCOS);
                                    break;
                                case "lamp_manufacturer":
                                    // add lamp manufacturer
                                    values = AddLampData(article.Lamps, values, l => l.Manufacturer);
                                    break;
                                case "lamp_efficacy":
                                    // add lamp efficacy
                                    values = AddLampData(article.Lamps, values, l => l.Efficacy.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_socket":
                                    // add lamp socket
                                    values = AddLampData(article.Lamps, values, l => l.Socket);
                                    break;
                                case "lamp_color":
                                    // add lamp color
                                    values = AddLampData(article.Lamps, values, l => l.Color);
                                    break;
                                case "lamp_colorindex":
                                    // add lamp color index
                                    values = AddLampData(article.Lamps, values, l => l.ColorIndex.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_halfspreaddivergence":
                                    // add lamp half spread divergence
                                    values = AddLampData(article.Lamps, values, l => l.HalfSpreadDivergence.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_utilityfrequency":
                                    // add lamp utility frequency
                                    values = AddLampData(article.Lamps, values, l => l.UtilityFrequency);
                                    break;
                                case "lamp_integratedballast":
                                    // add lamp intgreated ballast
                                    values = AddLampData(article.Lamps, values, l => l.IntegratedBallast.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_requiredballast":
                                    // add lamp required ballast
                                    values = AddLampData(article.Lamps, values, l => l.RequiredBallast.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_length":
                                    // add lamp length
                                    values = AddLampData(article.Lamps, values, l => l.Length.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_width":
                                    // add lamp width
                                    values = AddLampData(article.Lamps, values, l => l.Width.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_height":
                                    // add lamp height
                                    values = AddLampData(article.Lamps, values, l => l.Height.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_lifetime":
                                    // add lamp life time
                                    values = AddLampData(article.Lamps, values, l => l.LifeTime.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "lamp_voltage":
                                    // add lamp voltage
                                    values = AddLampData(article.Lamps, values, l => l.Voltage.ToString(CultureInfo.CurrentCulture));
                                    break;
                                // The equipment cases work like the lamp cases, with one value per
                                // equipment entry through AddEquipmentData.
                                case "equipment_power":
                                    // add equipment power
                                    values = AddEquipmentData(article.Equipments, values, e => e.Power.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "equipment_nrlamps":
                                    // add equipment nr lamps
                                    values = AddEquipmentData(article.Equipments, values, e => e.NrLamps.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "equipment_nrlampsandname":
                                    // add equipment nr lamps and name
                                    values = AddEquipmentData(article.Equipments, values, e => e.NrLampsAndName);
                                    break;
                                // Only Item1 of the pair is shown. A missing pair gives null
                                // through the null-conditional operator, and that entry is then
                                // skipped.
                                case "equipment_nrlampsandpower":
                                    // add equipment nr lamps and power
                                    values = AddEquipmentData(article.Equipments, values, e => e.NrLampsAndPower?.Item1.ToString(CultureInfo.CurrentCulture));
                                    break;
                                case "equipment_nrlampsandnameandpower":
                                    // add equipment nr lamps and name and power
                                    values = AddEquipmentData(article.Equipments, values, e => e.NrLampsAndNameAndPower?.Item1.ToString(CultureInfo.CurrentCulture));
                                    break;
                                // The two case keys read ready-made dimension strings from every
                                // luminaire case of the article.
                                case "luminairecase_dimensionsinmeter":
                                    // add luminare case dimension in meter
                                    values = AddLuminareCaseData(article.LuminaireCases, values, c => c.DimensionsInMeters);
                                    break;
                                case "luminairecase_dimensionsinmillimeter":
                                    // add luminare case dimension in milli meter
                                    values = AddLuminareCaseData(article.LuminaireCases, values, c => c.DimensionsInMilliMeters);
                                    break;
                                default:
                                    // Unknown criteria throw on the first article, which aborts
                                    // the whole call.
                                    ThrowSearchCriterionNotImplemented(criterion);
                                    break;
                            }
                        }

                        // sort the values with ascending order
                        if (values.All(x => double.TryParse(x, out _)))
                        {
                            // Used when every value parses as a double in the current culture,
                            // which also holds for an empty list. Example: ["10","9","100"] sorts
                            // to 9, 10, 100, where a string sort would give "10","100","9". Each
                            // comparison parses both strings again.
                            values.Sort((x, y) => double.Parse(x).CompareTo(double.Parse(y)));
                        }
                        else
                        {
                            // The default string comparer is culture-sensitive, so the order can
                            // change with the current culture.
                            values.Sort();
                        }

                        // insert the * at front
                        values.Insert(0, "*");
                    }
                    // add search criterion with values
                    searchValues.Add(criterion, values);
                }
            }
            // Returned only when every key was recognised. An unknown key throws part-way through,
            // and the values already gathered are not returned.
            return searchValues;
        }
        /// <summary>
        /// Adds one selector value per lamp and returns the resulting list. A null lamps list
        /// returns a new empty list. Because the caller assigns the result back to values, values
        /// gathered from earlier articles are then replaced by that empty list.
        /// </summary>
        internal List<string> AddLampData(List<Lamp> lamps, List<string> values, Func<Lamp, string> callback)
        {
            // A null selector or a null values list also returns a fresh empty list instead of
            // throwing.
            if (lamps == null || values == null || callback == null)
                return new List<string>();

            foreach (Lamp lamp in lamps)
            {
                // The selector may return null, for example from a null string property.
                // AddStringValue then leaves the list unchanged apart from removing duplicates.
                string data = callback(lamp);
                values = AddStringValue(data, values);
            }
            return values;
        }

        /// <summary>
        /// Same pattern as AddLampData, applied to equipment entries. A null equipment list
        /// likewise replaces the caller's list with an empty one.
        /// </summary>
        internal List<string> AddEquipmentData(List<Equipment> equipments, List<string> values, Func<Equipment, string> callback)
        {
            if (equipments == null || values == null || callback == null)
                return new List<string>();

            foreach (Equipment equipment in equipments)
            {
                string data = callback(equipment);
                values = AddStringValue(data, values);
            }
            return values;
        }

        /// <summary>
        /// Same pattern as AddLampData, applied to luminaire cases, with the same result on null
        /// input.
        /// </summary>
        internal List<string> AddLuminareCaseData(List<LuminaireCase> cases, List<string> values, Func<LuminaireCase, string> callback)
        {
            if (cases == null || values == null || callback == null)
                return new List<string>();

            foreach (LuminaireCase lumcase in cases)
            {
                string data = callback(lumcase);
                values = AddStringValue(data, values);
            }
            return values;
        }

        /// <summary>
        /// Adds every item's Value in order. A null item list returns a new empty list, which the
        /// caller then uses in place of its gathered values.
        /// </summary>
        internal List<string> AddDCItems(List<DcItem> dataList, List<string> values)
        {
            if (dataList == null || values == null)
                return new List<string>();

            // An empty list skips the loop and returns values unchanged. With no items,
            // AddStringValue is never called, so no re-deduplication happens.
            if (dataList.Any())
            {
                // add all dc item values
                foreach (DcItem data in dataList)
                {
                    // values is replaced on each step, so each later item is added to the
                    // de-duplicated list from the step before.
                    values = AddStringValue(data.Value, values);
                }
            }
            return values;
        }

        /// <summary>
        /// Appends the value to the list passed in, then returns a new list built from a HashSet of
        /// it. The passed list keeps the appended entry while the returned one has exact duplicates
        /// removed. Example: ["A","B"] with "A" becomes ["A","B","A"] in place, and the call
        /// returns the two names A and B.
        /// </summary>
        internal List<string> AddStringValue(string value, List<string> values)
        {
            if (values == null)
                return new List<string>();

            // Null and empty strings are never added, so missing properties add nothing to the
            // search values.
            if (!string.IsNullOrEmpty(value))
            {
                values.Add(value);
            }
            // HashSet<string> uses ordinal comparison, so "LED" and "led" both stay. Its
            // enumeration order is not defined, which is why GetSearchValues sorts afterwards. The
            // whole list is rebuilt on every call.
            return new List<string>(new HashSet<string>(values));
        }

        /// <summary>
        /// Adds the element names of the first group whose key equals groupName exactly, ordered by
        /// SortNo and then Name. Names already in the list are skipped. Unlike the other helpers,
        /// it changes and returns the same list it was given.
        /// </summary>
        internal List<string> AddGroupName(string groupName, Article article, List<string> values)
        {
            if (!article.Groups.IsEmpty)
            {
                // FirstOrDefault on a key/value sequence gives a default pair when nothing
                // matches, so group can be null, which the next check handles.
                Group group = article.Groups.FirstOrDefault(g => g.Key == groupName).Value;
                if (group?.Elements != null)
                {
                    foreach (var groupElement in group.Elements.OrderBy(e => e.Value.SortNo).ThenBy(e => e.Value.Name))
                    {
                        // Contains makes this a linear scan per element, and it keeps the first
                        // position of each name.
                        if (!values.Contains(groupElement.Value.Name))
                            values.Add(groupElement.Value.Name);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Applies up to six of the selected key/value pairs in turn, narrowing the article list
        /// each time. It returns the list left after the last one. An empty selection returns the
        /// given list as is.
        /// </summary>
        public List<Article> FilterArticles(List<Article> articles, Dictionary<string, string> selectedSearchValues)
        {
            if (articles == null || selectedSearchValues == null)
            {
                ArgumentNullException ex = new ArgumentNullException(ErrorMessages.ArgumentsNull);
                if (_logging)
                    _logger.Fatal(ex);
                throw ex;
            }

            ArticleFilter filter = new ArticleFilter();

            // Keys are read in the dictionary's enumeration order. ElementAt walks the key
            // collection from the start on every pass.
            for (int i = 0; i < selectedSearchValues.Keys.Count; i++)
            {
                // Only indexes 0 to 5 are used. With eight selected keys, the seventh and eighth
                // are ignored without any error.
                if (i > 5)
                    break;

                string criterion = selectedSearchValues.Keys.ElementAt(i);

                // The caller's key is matched without regard to case. Except in the power cases,
                // the filter receives the lower-case literal instead of the caller's spelling.
                switch (criterion.ToLower())
                {
                    case "article_name":
                        // filter article name data
                        articles = filter.ByArticleData("article_name", selectedSearchValues, articles, a => a.Name);
                        break;
                    case "article_number":
                        // filter article number data
                        articles = filter.ByArticleData("article_number", selectedSearchValues, articles, a => a.Number);
                        break;
                    case "article_eannumber":
                        // filter article ean number
                        articles = filter.ByArticleData("article_eannumber", selectedSearchValues, articles, a => a.EanNumber);
                        break;
                    case "article_mountingtype":
                        // filter article mounting type
                        articles = filter.ByArticleData("article_mountingtype", selectedSearchValues, articles, a => a.MountingType);
                        break;
                    case "article_dclightdistribution":
                        // filter article light distribution
                        articles = filter.ByArticleData("article_dclightdistribution", selectedSearchValues, articles, a => a.DCLightDistribution.FirstOrDefault()?.Value);
                        break;
                    case "article_dcmountingtype":
                        // filter article mounting type
                        articles = filter.ByArticleData("article_dcmountingtype", selectedSearchValues, articles, a => a.DCMountingType.FirstOrDefault()?.Value);
                        break;
                    case "article_dcadjustability":
                        // filter article adjustability
                        articles = filter.ByArticleData("article_dcadjustability", selectedSearchValues, articles, a => a.DCAdjustability.FirstOrDefault()?.Value);
                        break;
                    case "article_dcshape":
                        // filter article shape
                        articles = filter.ByArticleData("article_dcshape", selectedSearchValues, articles, a => a.DCShape.FirstOrDefault()?.Value);
                        break;
                    case "article_dcprotection":
                        // filter article protection
                        articles = filter.ByArticleData("article_dcprotection", selectedSearchValues, articles, a => a.DCProtection.FirstOrDefault()?.Value);
                        break;
                    case "article_dccontrollable":
                        // filter article controlable
                        articles = filter.ByArticleData("article_dccontrollable", selectedSearchValues, articles, a => a.DCControlable.FirstOrDefault()?.Value);
                        break;
                    case "article_lightsourcename":
                        // filter article light source name
                        articles = filter.ByArticleData("article_lightsourcename", selectedSearchValues, articles, a => a.LightSourceName);
                        break;
                    case "article_producttypename":
                        // filter article product type name
                        articles = filter.ByArticleData("article_producttypename", selectedSearchValues, articles, a => a.ProductTypeName);
                        break;
                    case "article_nrlamps":
                        // filter article nr lamps
                        articles = filter.ByArticleData("article_nrlamps", selectedSearchValues, articles, a => a.NrLamps.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "article_nrleos":
                        // filter article nr leos
                        articles = filter.ByArticleData("article_nrleos", selectedSearchValues, articles, a => a.NrLeos.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "article_ikrating":
                        // filter article ikrating
                        articles = filter.ByArticleData("article_ikrating", selectedSearchValues, articles, a => a.IkRating);
                        break;
                    case "article_applianceclass":
                        // filter article appliance class
                        articles = filter.ByArticleData("article_applianceclass", selectedSearchValues, articles, a => a.ApplianceClass);
                        break;
                    case "article_nominalvoltage":
                        // filter article nominal voltage
                        articles = filter.ByArticleData("article_nominalvoltage", selectedSearchValues, articles, a => a.NominalVoltage);
                        break;
                    case "article_additionaltext1":
                        // filter article additional text1
                        articles = filter.ByArticleData("article_additionaltext1", selectedSearchValues, articles, a =>
                        {
                            // Reads the same AdditionalText1 entry that GetSearchValues lists for
                            // this key.
                            return a.AdditionalInfos.FirstOrDefault(k => k.Key == "AdditionalText1").Value;
                        });
                        break;
                    case "article_flux":
                        // filter article flux
                        articles = filter.ByArticleData("article_flux", selectedSearchValues, articles, a => a.Flux.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "article_totalflux":
                        // filter article total flux
                        articles = filter.ByArticleData("article_totalflux", selectedSearchValues, articles, a => a.TotalFlux.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "article_totalpower":
                    case "article_power":
                        // filter article total power
                        articles = filter.ByArticleData(criterion, selectedSearchValues, articles, a => a.Power.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "group1_name":
                        // filter by group element data
                        articles = filter.ByGroupElementData("group1", selectedSearchValues, articles, e => e.Name);
                        break;
                    case "group2_name":
                        // filter by group element data
                        articles = filter.ByGroupElementData("group2", selectedSearchValues, articles, e => e.Name);
                        break;
                    case "lamp_name":
                        // filter by lamp name values
                        articles = filter.ByLampData("lamp_name", selectedSearchValues, articles, l => l.Name);
                        break;
                    case "lamp_colortemperature":
                        // filter by lamp color temperature
                        articles = filter.ByLampData("lamp_colortemperature", selectedSearchValues, articles, l => l.ColorTemperature);
                        break;
                    case "lamp_power":
                        // filter by lamp power
                        articles = filter.ByLampData("lamp_power", selectedSearchValues, articles, l => l.Power.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_dclamptype":
                        // filter by lamp dc lamp type
                        articles = filter.ByLampData("lamp_dclamptype", selectedSearchValues, articles, l => l.DCLampType);
                        break;
                    case "lamp_flux":
                        // filter by lamp flux
                        articles = filter.ByLampData("lamp_flux", selectedSearchValues, articles, l => l.Flux.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_ilcos":
                        // filter by lamp ilcos
                        articles = filter.ByLampData("lamp_ilcos", selectedSearchValues, articles, l => l.ILCOS);
                        break;
                    case "lamp_manufacturer":
                        // filter by lamp manufacturer
                        articles = filter.ByLampData("lamp_manufacturer", selectedSearchValues, articles, l => l.Manufacturer);
                        break;
                    case "lamp_efficacy":
                        // filter by lamp efficacy
                        articles = filter.ByLampData("lamp_efficacy", selectedSearchValues, articles, l => l.Efficacy.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_socket":
                        // filter by lamp socket
                        articles = filter.ByLampData("lamp_socket", selectedSearchValues, articles, l => l.Socket);
                        break;
                    case "lamp_color":
                        // filter by lamp color
                        articles = filter.ByLampData("lamp_color", selectedSearchValues, articles, l => l.Color);
                        break;
                    case "lamp_colorindex":
                        // filter by lamp color index
                        articles = filter.ByLampData("lamp_colorindex", selectedSearchValues, articles, l => l.ColorIndex.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_halfspreaddivergence":
                        // filter by lamp half spread divergence
                        articles = filter.ByLampData("lamp_halfspreaddivergence", selectedSearchValues, articles, l => l.HalfSpreadDivergence.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_utilityfrequency":
                        // filter by lamp utility frequency
                        articles = filter.ByLampData("lamp_utilityfrequency", selectedSearchValues, articles, l => l.UtilityFrequency);
                        break;
                    case "lamp_integratedballast":
                        // filter by intgreated ballast
                        articles = filter.ByLampData("lamp_integratedballast", selectedSearchValues, articles, l => l.IntegratedBallast.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_requiredballast":
                        // filter by required ballast
                        articles = filter.ByLampData("lamp_requiredballast", selectedSearchValues, articles, l => l.RequiredBallast.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_length":
                        // filter by length
                        articles = filter.ByLampData("lamp_length", selectedSearchValues, articles, l => l.Length.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_width":
                        // filter by width
                        articles = filter.ByLampData("lamp_width", selectedSearchValues, articles, l => l.Width.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_height":
                        // filter by height
                        articles = filter.ByLampData("lamp_height", selectedSearchValues, articles, l => l.Height.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_lifetime":
                        // filter by life time
                        articles = filter.ByLampData("lamp_lifetime", selectedSearchValues, articles, l => l.LifeTime.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "lamp_voltage":
                        // filter by voltage
                        articles = filter.ByLampData("lamp_voltage", selectedSearchValues, articles, l => l.Voltage.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "equipment_power":
                        // filter by power
                        articles = filter.ByEquipmentData("equipment_power", selectedSearchValues, articles, e => e.Power.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "equipment_nrlamps":
                        // filter by nr lamps
                        articles = filter.ByEquipmentData("equipment_nrlamps", selectedSearchValues, articles, e => e.NrLamps.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "equipment_nrlampsandname":
                        // filter by nr lamps and name
                        articles = filter.ByEquipmentData("equipment_nrlampsandname", selectedSearchValues, articles, e => e.NrLampsAndName);
                        break;
                    case "equipment_nrlampsandpower":
                        // filter by nr lamps and power
                        articles = filter.ByEquipmentData("equipment_nrlampsandpower", selectedSearchValues, articles, e => e.NrLampsAndPower?.Item1.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "equipment_nrlampsandnameandpower":
                        // filter by nr lamps and name and power
                        articles = filter.ByEquipmentData("equipment_nrlampsandnameandpower", selectedSearchValues, articles, e => e.NrLampsAndNameAndPower?.Item1.ToString(CultureInfo.CurrentCulture));
                        break;
                    // This key has a case only here. GetSearchValues has none for it and throws
                    // the not-implemented exception when asked for it.
                    case "article_dcmountingplace":
                        // filter by mounting place
                        articles = filter.ByArticleData("article_dcmountingplace", selectedSearchValues, articles, a => a.DCMountingPlace.FirstOrDefault()?.Value.ToString(CultureInfo.CurrentCulture));
                        break;
                    case "luminairecase_dimensionsinmeter":
                        // filter by dimensions in meter
                        articles = filter.ByLuminaireCaseData("luminairecase_dimensionsinmeter", selectedSearchValues, articles, c => c.DimensionsInMeters);
                        break;
                    case "luminairecase_dimensionsinmillimeter":
                        // filter by dimensions in milli meter
                        articles = filter.ByLuminaireCaseData("luminairecase_dimensionsinmillimeter", selectedSearchValues, articles, c => c.DimensionsInMilliMeters);
                        break;
                    default:
                        // An unknown key throws, so no partly narrowed list is returned, even when
                        // earlier keys were already applied.
                        ThrowSearchCriterionNotImplemented(criterion);
                        break;
                }
            }
            return articles;
        }

        /// <summary>
        /// Flattens every article's regions and puts a "*" region with NodeId 0 and no articles
        /// first. An empty article list gives just that entry. The articles argument is not
        /// null-checked.
        /// </summary>
        public List<Region> GetRegions(List<Article> articles)
        {
            // Distinct uses Region's own Equals and GetHashCode. If Region does not override them,
            // it only drops repeated references to the same object.
            List<Region> regions = articles.SelectMany(a => a.Regions).Distinct().ToList();
            regions.Insert(0, new Region { Name = "*", NodeId = 0, UsedInArticles = null });
            return regions;
        }

        /// <summary>
        /// Shared by both public methods. Unlike the fatal logs for argument errors, this is logged
        /// at error level.
        /// </summary>
        private void ThrowSearchCriterionNotImplemented(string criterion)
        {
            // The criterion is put into the resource format string through string.Format, so the
            // message shows the key as the caller spelled it.
            SearchCriteriaNotImplementedException ex = new SearchCriteriaNotImplementedException(string.Format(ErrorMessages.SearchCriterionNotImplemented, criterion));
            if (_logging)
                _logger.Error(ex);
            throw ex;
        }
        #endregion

        #region Exceptions

        /// <summary>
        /// Nested in SearchEngine, so outside code refers to it as
        /// SearchEngine.SearchCriteriaNotImplementedException when catching it.
        /// </summary>
        public class SearchCriteriaNotImplementedException : Exception
        {
            public SearchCriteriaNotImplementedException() : base() { }
            /// <summary>
            /// The only constructor this class calls, with the formatted message.
            /// </summary>
            public SearchCriteriaNotImplementedException(string message) : base(message) { }
        }
        #endregion
    }
}
