/*
 * Names the output kinds a print can produce and the printer settings a print job carries. A new
 * job starts with an empty printer settings object rather than null.
 */
namespace BoardBaseClasses
{
    public enum PrintType
    {
        PDF,
        XPS,
        RTF,
        Word,
        PPT,
        Excel,
        ExcelFlattened,
        ExcelWithFormulasExport,
        Broadcast
    }

    public class BoardPrinterSettings
    {
        public string PrinterName { get; set; }

        public string PrintServerName { get; set; }
    }

    public class BoardPrintJobSettings
    {
        public BoardPrinterSettings PrinterSettings { get; set; } = new BoardPrinterSettings();
    }
}
