using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BoardBaseClasses;
using BoardUtilities;

namespace BoardSharedStructures
{
    public enum UserSelectionMode
    {
        Select,
        Refine
    }

    [Serializable]
    public class UserSelectionElement
    {
        public UserSelectionElement()
        {
        }

        public UserSelectionElement(int elementIdx)
        {
            ElementIdx = elementIdx;
        }

        public int ElementIdx { get; set; }
    }

    /// <summary>
    /// The elements selected for one entity.
    /// </summary>
    [Serializable]
    public class UserSelection
    {
        public UserSelection()
        {
        }

        public UserSelection(int entityIdx, UserSelectionMode mode)
        {
            EntityIdx = entityIdx;
            Mode = mode;
        }

        public int EntityIdx { get; set; }

        public UserSelectionMode Mode { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<UserSelectionElement> ElementsList { get; } = new List<UserSelectionElement>();

        /// <summary>
        /// How many elements the screen counted as active under this selection.
        /// </summary>
        public int ActiveCount { get; set; }
    }

    /// <summary>
    /// The selections and pages of a client, by database.
    /// </summary>
    [Serializable]
    public class ClientFilters
    {
        /// <summary>
        /// Written as SerializedSelections.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, List<UserSelection>> Selections { get; } = new Dictionary<string, List<UserSelection>>();

        /// <summary>
        /// The selections in written form.
        /// </summary>
        public Hashtable SerializedSelections
        {
            get { return SerializableClientFilters.ToSelectHashtable(Selections); }
            set
            {
                Selections.Clear();
                foreach (KeyValuePair<string, List<UserSelection>> selections in SerializableClientFilters.FromSelectHashtable(value))
                {
                    Selections.Add(selections.Key, selections.Value);
                }
            }
        }

        /// <summary>
        /// Not written with the filters; a context carries them as its SerializedPages.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, List<UserSelection>> Pages { get; set; } = new Dictionary<string, List<UserSelection>>();

        static List<UserSelection> ListOf(Dictionary<string, List<UserSelection>> byDatabase, string databaseName)
        {
            List<UserSelection> list;
            if (!byDatabase.TryGetValue(databaseName, out list) || list == null)
            {
                byDatabase[databaseName] = list = new List<UserSelection>();
            }
            return list;
        }

        /// <summary>
        /// Adds the source's selections of the database to the target's: a selection on an entity
        /// the target already selects replaces it, the others are kept.
        /// </summary>
        public static void MergeFilters(ClientFilters target, ClientFilters source, string databaseName)
        {
            List<UserSelection> incoming;
            if (!source.Selections.TryGetValue(databaseName, out incoming) || incoming == null)
            {
                return;
            }
            List<UserSelection> current = ListOf(target.Selections, databaseName);
            foreach (UserSelection selection in incoming)
            {
                current.RemoveAll(x => x.EntityIdx == selection.EntityIdx);
                current.Add(selection);
            }
        }

        /// <summary>
        /// Selects the given elements of each entity that the dictionary knows, replacing the
        /// entity's earlier selection.
        /// </summary>
        public static void UpdateFilters(string databaseName, ClientFilters filters, SortedDictionary<int, List<int>> elementsByEntity, DataDictionary dataDictionary, UserSelectionMode mode)
        {
            var update = new ClientFilters();
            List<UserSelection> selections = ListOf(update.Selections, databaseName);
            foreach (KeyValuePair<int, List<int>> entity in elementsByEntity.Where(e => dataDictionary.GetEntity(e.Key) != null))
            {
                var selection = new UserSelection(entity.Key, mode);
                selection.ElementsList.AddRange(entity.Value.Select(e => new UserSelectionElement(e)));
                selections.Add(selection);
            }
            MergeFilters(filters, update, databaseName);
        }

        /// <summary>
        /// A copy of the filters whose pages are kept only for entities that a pager or a tuner of
        /// the screen shows; each tuner keeps its element as a page unless the copy already pages
        /// that entity or selects other elements of it.
        /// </summary>
        public static ClientFilters CopySelectionKeepingPagersAndTunersWhenPossible(ClientFilters filters, IEnumerable<IPagerControl> pagers, List<ITunerState> tuners)
        {
            ClientFilters copy = Cloner.Clone(filters);
            var shown = new HashSet<int>(pagers.Select(p => p.EntityIdx).Concat(tuners.Select(t => t.EntityIdx)));
            foreach (List<UserSelection> pages in copy.Pages.Values.Where(p => p != null))
            {
                pages.RemoveAll(p => !shown.Contains(p.EntityIdx));
            }
            foreach (string databaseName in copy.Selections.Keys)
            {
                List<UserSelection> pages = ListOf(copy.Pages, databaseName);
                foreach (ITunerState tuner in tuners)
                {
                    UserSelection selected = copy.Selections[databaseName]?.FirstOrDefault(s => s.EntityIdx == tuner.EntityIdx);
                    if (pages.Any(p => p.EntityIdx == tuner.EntityIdx)
                        || (selected != null && selected.ElementsList.All(e => e.ElementIdx != tuner.ElementIdx)))
                    {
                        continue;
                    }
                    var page = new UserSelection(tuner.EntityIdx, UserSelectionMode.Refine);
                    page.ElementsList.Add(new UserSelectionElement(tuner.ElementIdx));
                    pages.Add(page);
                }
            }
            return copy;
        }
    }

    public static class ClientFiltersExtension
    {
        public static void ClearActiveCounts(ClientFilters filters)
        {
            foreach (UserSelection selection in filters.Selections.Values.Concat(filters.Pages.Values).Where(l => l != null).SelectMany(l => l))
            {
                selection.ActiveCount = 0;
            }
        }
    }

    /// <summary>
    /// Client filters kept under a name during a procedure run.
    /// </summary>
    [Serializable]
    public class SerializableClientFilters
    {
        public SerializableClientFilters()
        {
        }

        public SerializableClientFilters(ClientFilters filters)
        {
            Filters = filters;
        }

        public ClientFilters Filters { get; set; }

        /// <summary>
        /// Selections in written form: a table of selection arrays by database.
        /// </summary>
        public static Hashtable ToSelectHashtable(Dictionary<string, List<UserSelection>> selections)
        {
            return new Hashtable(selections.ToDictionary(s => s.Key, s => (object)s.Value.ToArray()));
        }

        /// <summary>
        /// Pages from their written form: a table of selection arrays by database.
        /// </summary>
        public static Dictionary<string, List<UserSelection>> FromSelectHashtable(Hashtable table)
        {
            var pages = new Dictionary<string, List<UserSelection>>();
            if (table != null)
            {
                foreach (DictionaryEntry entry in table)
                {
                    pages.Add((string)entry.Key, ((IEnumerable)entry.Value).Cast<UserSelection>().ToList());
                }
            }
            return pages;
        }
    }

    /// <summary>
    /// A selection as the server resolved it: the selected element indexes of each entity, by
    /// database.
    /// </summary>
    [Serializable]
    public class ServerFilters
    {
        public Dictionary<string, Dictionary<int, List<int>>> Selected { get; set; } = new Dictionary<string, Dictionary<int, List<int>>>();

        public List<int> GetSelectionFilter(string databaseName, int entityIdx)
        {
            Dictionary<int, List<int>> entities;
            List<int> elements;
            if (Selected.TryGetValue(databaseName, out entities) && entities.TryGetValue(entityIdx, out elements))
            {
                return elements;
            }
            return new List<int>();
        }
    }
}
