using Dial.PlugInComponents.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandardOfflinePlugin.Search
{
    /// <summary>
    /// Narrows a list of articles by the value a user picked for one criterion. Every method returns
    /// a new list; with no pick, or the wildcard "*", it holds all the given articles.
    /// </summary>
    internal class ArticleFilter
    {
        public List<Article> ByArticleData(string key, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<Article, string> getValue)
        {
            return Filter(key, selectedSearchValues, articles, (a, picked) => getValue(a) == picked);
        }

        public List<Article> ByLampData(string key, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<Lamp, string> getValue)
        {
            return Filter(key, selectedSearchValues, articles, (a, picked) => a.Lamps.Any(l => getValue(l) == picked));
        }

        public List<Article> ByEquipmentData(string key, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<Equipment, string> getValue)
        {
            return Filter(key, selectedSearchValues, articles, (a, picked) => a.Equipments.Any(e => getValue(e) == picked));
        }

        public List<Article> ByLuminaireCaseData(string key, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<LuminaireCase, string> getValue)
        {
            return Filter(key, selectedSearchValues, articles, (a, picked) => a.LuminaireCases.Any(c => getValue(c) == picked));
        }

        /// <summary>
        /// groupKey is a group name such as "group1"; the pick is read under groupKey + "_name".
        /// </summary>
        public List<Article> ByGroupElementData(string groupKey, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<GroupElement, string> getValue)
        {
            return Filter(groupKey + "_name", selectedSearchValues, articles, (a, picked) => a.Groups
                .Where(g => string.Equals(g.Key, groupKey, StringComparison.OrdinalIgnoreCase))
                .Any(g => g.Value.Elements.Values.Any(e => getValue(e) == picked)));
        }

        private static List<Article> Filter(string key, Dictionary<string, string> selectedSearchValues, List<Article> articles, Func<Article, string, bool> matches)
        {
            var pick = selectedSearchValues.FirstOrDefault(s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase));
            if (pick.Key == null || pick.Value == "*")
                return articles.ToList();

            return articles.Where(a => matches(a, pick.Value)).ToList();
        }
    }
}
