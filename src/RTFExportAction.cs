/*
 * Exports the current screen to RTF as an interactive procedure step. When FilePath is non-empty
 * it replaces the screen's SaveRTFFilePath just for the generation call, and the screen's own
 * value is then restored. An empty FilePath lets the screen's own path be used. OperationCompleted
 * is set here only when there is no screen to export.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace Procedures.Action
{
    [Serializable]
    public class RTFExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to RTF";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // Example: FilePath "report.rtf" with the screen holding "base.rtf" means the
                // screen reads "report.rtf" while generating and "base.rtf" afterwards. The
                // changed flag limits the write-back to that case.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveRTFFilePath;
                    BoardContext.Current.CurrentScreen.SaveRTFFilePath = FilePath;
                    changed = true;
                }

                try
                {
                    // Both the screen and this action are handed to the generator.
                    DocumentGeneration.GenerateRTF(BoardContext.Current.CurrentScreen, this);
                }
                finally
                {
                    // The old path is put back whenever it was overridden, even if generation throws.
                    if (changed)
                    {
                        BoardContext.Current.CurrentScreen.SaveRTFFilePath = tempPath;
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
            get { return PrintType.RTF; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // No server call; the response only moves to the next action.
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
