using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BoardClientLibrary.DataStructures;
using BoardSharedStructures;
using Procedures;

namespace BoardClientLibrary
{
    public static class BoardClientUtils
    {
        public static string GetProcedureFileNameLight(CoreProcedure cp)
        {
            return Path.GetFileNameWithoutExtension(cp.PreviousFileLocation);
        }

        /// <summary>
        /// The text with @user, @database, @screen and @date (yyyyMMdd) replaced by their values.
        /// </summary>
        public static string ParseSubtitutionString(string text, string screenName, string databaseName = null, ClientFilters filters = null, ServerFilters serverFilters = null, string userName = null, Func<string, string> localizer = null, Func<string, string> capsuleFunction = null)
        {
            return Regex.Replace(text, "@(user|database|screen|date)", m =>
            {
                switch (m.Groups[1].Value.ToLowerInvariant())
                {
                    case "user": return userName;
                    case "database": return databaseName;
                    case "screen": return screenName;
                    default: return DateTime.Now.ToString("yyyyMMdd");
                }
            }, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The names of the entity's selected elements, as the server resolved them or, when it
        /// resolved none, as the client selected them; cut to the configuration's length.
        /// </summary>
        public static string GetFiltersTextEx(string databaseName, ClientFilters clientFilters, List<int> selectionFilter, DataDictionary dd, int entityIdx, SelectionExParser configuration, EntityElementsListFactory factory, Func<string, string> localizer)
        {
            List<int> selected = selectionFilter;
            if (selected.Count == 0 && clientFilters.Selections.ContainsKey(databaseName))
            {
                selected = clientFilters.Selections[databaseName].Where(s => s.EntityIdx == entityIdx).SelectMany(s => s.ElementsList).Select(e => e.ElementIdx).ToList();
            }
            List<string> elements = factory.Create(dd, entityIdx);
            string text = string.Join("; ", selected.Take(configuration.MaxElements).Select(i => elements[i - 1]));
            if (selected.Count > configuration.MaxElements)
            {
                text += string.Format(localizer(" and {0} more"), selected.Count - configuration.MaxElements);
            }
            return text;
        }
    }

    /// <summary>
    /// How a selection is written as text.
    /// </summary>
    public class SelectionExParser
    {
        public static SelectionExParser LimitedDefaultConfigurations { get; } = new SelectionExParser { MaxElements = 10 };

        /// <summary>
        /// How many elements are named before the rest is counted.
        /// </summary>
        public int MaxElements { get; set; }
    }
}
