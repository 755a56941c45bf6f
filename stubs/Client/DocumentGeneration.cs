// Stand-in for the client's document generation, which renders screens through WPF and Office
// and is not rebuilt here (see README): it writes a plain text file naming what it would render.
using System;
using System.IO;
using BoardBaseClasses;
using BoardSharedStructures;
using Procedures.Action;

namespace BoardClientLibrary
{
    public static class DocumentGeneration
    {
        public static void WriteDocument(string filePath, string kind, Screen screen)
        {
            File.WriteAllText(filePath, kind + " of screen " + screen.ScreenName + " (" + screen.Guid + ")" + Environment.NewLine);
        }

        static void Generate(string filePath, string kind, Screen screen, AbstractPrintAction action)
        {
            WriteDocument(filePath, kind, screen);
            action.OperationCompleted = true;
        }

        public static void GeneratePDF(Screen screen, AbstractPrintAction action) => Generate(screen.SavePDFFilePath, "PDF", screen, action);

        public static void GenerateXPS(Screen screen, AbstractPrintAction action) => Generate(screen.SaveXPSFilePath, "XPS", screen, action);

        public static void GenerateRTF(Screen screen, AbstractPrintAction action) => Generate(screen.SaveRTFFilePath, "RTF", screen, action);

        public static void GenerateWord(Screen screen, AbstractPrintAction action) => Generate(screen.SaveDocFilePath, "Word", screen, action);

        public static void GeneratePPT(Screen screen, AbstractPrintAction action) => Generate(screen.SavePPTFilePath, "PowerPoint", screen, action);

        public static void BroadcastWord(Screen screen, string filePath, Guid dataViewId, Guid emailBlockId, BroadcastingAction action, string messageBody)
        {
            WriteDocument(filePath, "Word broadcast, data view " + dataViewId + ", addresses " + emailBlockId + ": " + messageBody, screen);
            action.OperationCompleted = true;
        }

        public static void BroadcastExcel(Screen screen, string filePath, Guid dataViewId, Guid emailBlockId, BroadcastingAction action, string messageBody, bool withFormulas)
        {
            WriteDocument(filePath, (withFormulas ? "Excel with formulas" : "Excel") + " broadcast, data view " + dataViewId + ", addresses " + emailBlockId + ": " + messageBody, screen);
            action.OperationCompleted = true;
        }

        /// <summary>
        /// Refreshing an Office file needs Office, which is not here.
        /// </summary>
        public static void RefreshOfficeFile(string filePath, ClientFilters filters, RefreshOfficeFilesAction action, bool printFile, bool saveFile)
        {
            throw new InvalidOperationException("No Office application is installed to refresh " + filePath + ".");
        }
    }

    public enum OfficeApplication
    {
        Word,
        Excel
    }

    public enum OfficeVersion
    {
        None,
        Unknown
    }

    public static class ReportingUtilities
    {
        /// <summary>
        /// No Office application is installed here.
        /// </summary>
        public static OfficeVersion FindOfficeVersion(OfficeApplication application)
        {
            return OfficeVersion.None;
        }
    }
}
