using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BoardSharedStructures;

namespace Procedures
{
    /// <summary>
    /// Writes the rows of a layout, as the server answers them under the context's selection,
    /// to an XML file: a Row element per row, holding an element per row entity (its element
    /// name) and per block (its cube's amount).
    /// </summary>
    public static class LayoutExportWriterUtilities
    {
        /// <summary>
        /// One row per record.
        /// </summary>
        public static void CreateFlattenedXML(CoreLayout layout, string databaseName, string filePath, ProcedureContext context)
        {
            Write(BoardServerInterface.BoardServerInterface.ExecuteLayout(context, databaseName, layout), layout, databaseName, filePath);
        }

        /// <summary>
        /// One row per set of entity elements, with the amounts of its records summed.
        /// </summary>
        public static void CreateGroupedXML(CoreLayout layout, string databaseName, string filePath, ProcedureContext context)
        {
            IEnumerable<LayoutRow> rows = BoardServerInterface.BoardServerInterface.ExecuteLayout(context, databaseName, layout)
                .GroupBy(r => string.Join(",", layout.Entities.Select(e => r.Elements[e])))
                .Select(g => new LayoutRow
                {
                    Elements = g.First().Elements,
                    Amounts = layout.Blocks.Values.ToDictionary(b => b.CubeName, b => g.Sum(r => r.Amounts[b.CubeName]))
                });
            Write(rows, layout, databaseName, filePath);
        }

        static void Write(IEnumerable<LayoutRow> rows, CoreLayout layout, string databaseName, string filePath)
        {
            DataDictionary dd = BoardServerInterface.BoardServerInterface.GetDataDictionary(databaseName);
            new XElement("Layout", new XAttribute("Database", databaseName),
                rows.Select(r => new XElement("Row",
                    layout.Entities.Select(e => dd.GetEntity(e)).Select(e => new XElement(XmlConvert.EncodeLocalName(e.Description), e.Elements[r.Elements[e.Idx] - 1])),
                    layout.Blocks.Values.Select(b => new XElement(XmlConvert.EncodeLocalName(b.CubeName), r.Amounts[b.CubeName])))))
                .Save(filePath);
        }
    }
}
