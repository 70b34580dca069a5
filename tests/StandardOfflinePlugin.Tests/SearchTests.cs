/*
 * Tests SearchEngine's option lists, its filtering and its region list over four fixed articles.
 * Each article gets the same lamp count on itself and on its single equipment entry, plus one
 * lamp, one mounting type, optional regions and an optional Group1 element. This lets each
 * expected result be traced from the Articles table by hand. Articles() builds new objects on
 * every call, so no test sees another's changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using StandardOfflinePlugin.Search;
using Xunit;

namespace StandardOfflinePlugin.Tests
{
    public class SearchTests
    {
        private static Article NewArticle(int nodeId, string name, int nrLamps, double power, string lamp, string mountingType, string group1, int sortNo, params int[] regions)
        {
            var article = new Article { NodeId = nodeId, Name = name, NrLamps = nrLamps, Power = power };
            article.Lamps.Add(new Lamp { Name = lamp });
            article.MountingTypes.Add(new ArticleMountingType { MountingType = mountingType });
            article.Equipments.Add(new Equipment { NrLamps = nrLamps, NrLampsAndPower = Tuple.Create(nrLamps, power) });
            article.Regions.AddRange(regions.Select(r => new Region { NodeId = r, Name = "Region " + r }));
            if (group1 != null)
            {
                var group = new Group();
                group.Elements.Add(group1, new GroupElement { Name = group1, SortNo = sortNo });
                article.Groups.TryAdd("Group1", group);
            }
            return article;
        }

        /// <summary>
        /// Article 4 has no Group1 element and article 3 no region. Region 8 is shared by articles
        /// 1 and 2, and 10 lamps by articles 1 and 4.
        /// </summary>
        private static List<Article> Articles() => new List<Article>
        {
            NewArticle(1, "Gamma", 10, 40, "LED", "mt-1", "Shop", 1, 7, 8),
            NewArticle(2, "Alpha", 9, 20, "T5", "mt-2", "Office", 2, 8),
            NewArticle(3, "Beta", 2, 40, "LED", "mt-1", "Office", 2),
            NewArticle(4, "Delta", 10, 60, "T5", "mt-2", null, 0, 9),
        };

        [Fact]
        public void GetSearchValuesListsSortedDistinctOptionsAfterTheWildcard()
        {
            var values = new SearchEngine().GetSearchValues(Articles(), new List<string> { "Article_NrLamps", "Article_Name", "Lamp_Name", "Group1_Name" });

            // Options are expected to sort numerically, with 10 after 9, and to follow the "*"
            // wildcard.
            Assert.Equal(new[] { "*", "2", "9", "10" }, values["Article_NrLamps"]);
            Assert.Equal(new[] { "*", "Alpha", "Beta", "Delta", "Gamma" }, values["Article_Name"]);
            Assert.Equal(new[] { "*", "LED", "T5" }, values["Lamp_Name"]);
            // Group1 options are expected in SortNo order, Shop (1) before Office (2), not
            // alphabetically. Article 4's missing group adds nothing.
            Assert.Equal(new[] { "*", "Shop", "Office" }, values["Group1_Name"]);
        }

        [Fact]
        public void GetSearchValuesRejectsUnknownCriteriaAndEmptyInput()
        {
            var engine = new SearchEngine();

            // An unknown criterion name, an empty article list and an empty criteria list are each
            // rejected.
            Assert.Throws<SearchEngine.SearchCriteriaNotImplementedException>(() => engine.GetSearchValues(Articles(), new List<string> { "Article_Colour" }));
            Assert.Throws<ArgumentException>(() => engine.GetSearchValues(new List<Article>(), new List<string> { "Article_Name" }));
            Assert.Throws<ArgumentException>(() => engine.GetSearchValues(Articles(), new List<string>()));
        }

        private static int[] Filter(params string[] picks)
        {
            var selected = new Dictionary<string, string>();
            // The picks come as criterion/value pairs; naming the same criterion twice makes Add
            // throw.
            for (int i = 0; i < picks.Length; i += 2)
                selected.Add(picks[i], picks[i + 1]);
            return new SearchEngine().FilterArticles(Articles(), selected).Select(a => a.NodeId).ToArray();
        }

        [Fact]
        public void FilterArticlesNarrowsByEachPick()
        {
            Assert.Equal(new[] { 2 }, Filter("Article_Name", "Alpha"));
            Assert.Equal(new[] { 1, 3 }, Filter("Lamp_Name", "LED"));
            // "10" is expected to match on the lamp count: articles 1 and 4 both have 10 lamps.
            Assert.Equal(new[] { 1, 4 }, Filter("Equipment_NrLampsAndPower", "10"));
            Assert.Equal(new[] { 2, 3 }, Filter("Group1_Name", "Office"));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Filter("Article_Name", "*"));
            // Picks combine as AND: LED alone gives 1 and 3, Office alone gives 2 and 3, so
            // together they give only 3.
            Assert.Equal(new[] { 3 }, Filter("Lamp_Name", "LED", "Group1_Name", "Office"));
            // Only article 4 has power 60.
            Assert.Equal(new[] { 4 }, Filter("Article_TotalPower", "60"));
            Assert.Equal(new[] { 1, 3 }, Filter("Article_MountingType", "mt-1"));
            // None of the four articles is expected to match these criteria.
            Assert.Empty(Filter("Article_DCLightDistribution", "wide"));
            Assert.Empty(Filter("Article_DCMountingPlace", "ceiling"));
            Assert.Empty(Filter("Equipment_NrLampsAndNameAndPower", "10"));
        }

        [Fact]
        public void FilterArticlesRejectsNullArguments()
        {
            var engine = new SearchEngine();

            Assert.Throws<ArgumentNullException>(() => engine.FilterArticles(null, new Dictionary<string, string>()));
            Assert.Throws<ArgumentNullException>(() => engine.FilterArticles(Articles(), null));
        }

        [Fact]
        public void GetRegionsListsEachRegionOnceAfterTheWildcard()
        {
            var regions = new SearchEngine().GetRegions(Articles());

            // Region 8 comes from two articles but is listed once. A wildcard entry with NodeId 0
            // comes first, and article 3 adds no region.
            Assert.Equal(new[] { 0, 7, 8, 9 }, regions.Select(r => r.NodeId));
            Assert.Equal("*", regions[0].Name);
        }
    }
}
