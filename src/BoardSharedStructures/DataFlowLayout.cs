using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BoardSharedStructures
{
    /// <summary>
    /// A block of a layout: the cube it reads or writes, and the formula that computes it.
    /// </summary>
    [Serializable]
    public class InfocubeBlock
    {
        public string CubeName { get; set; }

        public string Algorithm { get; set; }

        public bool AllowChanges { get; set; } = true;
    }

    /// <summary>
    /// A layout of a database: entities by row and blocks by letter.
    /// </summary>
    [Serializable]
    public class CoreLayout
    {
        public string DatabaseName { get; set; }

        public List<int> Entities { get; set; } = new List<int>();

        public Dictionary<string, InfocubeBlock> Blocks { get; set; } = new Dictionary<string, InfocubeBlock>();

        /// <summary>
        /// Points the layout at another database, keeping its blocks.
        /// </summary>
        public void SetNewDatabaseWithoutResetting(string databaseName)
        {
            DatabaseName = databaseName;
        }
    }

    /// <summary>
    /// A data flow: its layout, the letter of the block it computes and the expression over the
    /// other blocks' letters.
    /// </summary>
    [Serializable]
    public class DataFlowLayout
    {
        public CoreLayout CoreLayout { get; set; } = new CoreLayout();

        public string TargetLetter { get; set; }

        public string Expression { get; set; }

        public InfocubeBlock GetBlockBasedOnLetter(string letter)
        {
            InfocubeBlock block;
            return letter != null && CoreLayout.Blocks.TryGetValue(letter, out block) ? block : null;
        }

        /// <summary>
        /// True when the target block has a cube and every letter of the expression names a
        /// block with a cube.
        /// </summary>
        public bool IsExecutable()
        {
            IEnumerable<string> letters = Regex.Matches(Expression ?? string.Empty, @"\b[A-Za-z]\b").Cast<Match>().Select(m => m.Value);
            return letters.Concat(new[] { TargetLetter }).All(l => !string.IsNullOrEmpty(GetBlockBasedOnLetter(l)?.CubeName));
        }
    }

    /// <summary>
    /// A row of a layout: the element of each row entity and the amount of each block's cube.
    /// </summary>
    [Serializable]
    public class LayoutRow
    {
        public Dictionary<int, int> Elements { get; set; } = new Dictionary<int, int>();

        public Dictionary<string, double> Amounts { get; set; } = new Dictionary<string, double>();
    }
}
