/*
 * Exports the current screen to PDF as an interactive procedure step. When FilePath is set, the
 * screen's SavePDFFilePath is replaced by it only for the generation call, so the screen keeps its
 * own setting afterwards. An empty FilePath leaves the screen's path in use. OperationCompleted is
 * set here only when there is no screen.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.Security.Permissions;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Procedures.Action
{
    [Serializable]
    public class PDFExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to PDF";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // Example: FilePath "out.pdf" while the screen holds "a.pdf" means the screen
                // reads "out.pdf" during generation and "a.pdf" after it. The changed flag means
                // only an overridden path is written back.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SavePDFFilePath;
                    BoardContext.Current.CurrentScreen.SavePDFFilePath = FilePath;
                    changed = true;
                }

                try
                {
                    // The action itself is passed along with the screen.
                    DocumentGeneration.GeneratePDF(BoardContext.Current.CurrentScreen, this);
                }
                finally
                {
                    // The old path is put back whenever it was overridden, even if generation throws.
                    if (changed)
                    {
                        BoardContext.Current.CurrentScreen.SavePDFFilePath = tempPath;
                    }
                }
            }
            else
            {
                // With no screen there is nothing to generate, and nothing to wait for.
                OperationCompleted = true;
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PrintType PrintType
        {
            get { return PrintType.PDF; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // Only names the next action; no server response is involved.
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
